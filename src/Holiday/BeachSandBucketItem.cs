using DRATEREX.Town.Core;
using SVGImporter;
using UnityEngine;

namespace DRATEREX.Town.Holiday
{
    /// <summary>
    /// Stages of a sand castle; None is the bare sand, each bucket adds one stage.
    /// </summary>
    public enum SandStateEnum
    {
        None,
        Small,
        Medium,
        Big
    }

    /// <summary>
    /// A bucket that is filled at the sand and emptied onto the castle.
    /// </summary>
    public class BeachSandBucketItem : ItemDraggable
    {
        [SerializeField]
        private SVGRenderer sandRenderer;

        private bool isFull;

        public bool IsFull { get { return isFull; } }

        public override void Initialize()
        {
            base.Initialize();
            sandRenderer.enabled = isFull;
        }

        public void SetBucketState(bool full)
        {
            isFull = full;
            sandRenderer.enabled = full;
        }
    }

    /// <summary>
    /// A sand castle item; the sea washes it away.
    /// </summary>
    public class BeachSandCastlesItem : ItemDraggable
    {
    }
}
