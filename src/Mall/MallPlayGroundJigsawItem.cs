using System;
using System.Collections.Generic;
using DG.Tweening;
using DRATEREX.Town.Core;
using SVGImporter;
using UnityEngine;

namespace DRATEREX.Town.Mall
{
    /// <summary>
    /// The puzzles a jigsaw piece can belong to; the value indexes the piece's art.
    /// </summary>
    public enum JigsawTypeEnum
    {
        JigsawA,
        JigsawB,
        JigsawC,
        JigsawD
    }

    /// <summary>
    /// Which way a dinosaur's art faces by default.
    /// </summary>
    public enum DirectorTypeEnum
    {
        NormalDirector,
        SpecialDirector
    }

    public enum ActionTypeEnum
    {
        Walk,
        Idle
    }

    /// <summary>
    /// A puzzle piece: its slot locks it in when JigsawIndex matches; a reset frees it, shows the art
    /// of the new puzzle and sends it back to where it started.
    /// </summary>
    public class MallPlayGroundJigsawItem : ItemDraggable
    {
        [SerializeField]
        private int jigsawIndex;
        [SerializeField]
        private SVGRenderer jigsawRender;
        [SerializeField]
        private SVGAsset[] jigsawAssets;

        private bool isRightPosition;
        private Vector3 startPosition;

        public int JigsawIndex { get { return jigsawIndex; } }

        public override void Initialize()
        {
            base.Initialize();
            startPosition = transform.position;
        }

        public void SetRightPositionState(bool isRight)
        {
            isRightPosition = isRight;
        }

        public void ResetJigsawItem(JigsawTypeEnum jigsawType)
        {
            if (jigsawRender != null && (int)jigsawType < jigsawAssets.Length)
            {
                jigsawRender.vectorGraphics = jigsawAssets[(int)jigsawType];
            }
            // A piece locked in its slot takes input again.
            if (isRightPosition)
            {
                SetRightPositionState(false);
                ToggleObject(ObjectState.Active, true);
            }
            // Never back into a jigsaw slot: the piece returns to its start.
            TryToAttach(new List<Type> { typeof(PlayGroundJigsawAreaSlot) }, startPosition, true);
            if (CurrentArea == null)
            {
                // A piece that started in no area goes back there on its own.
                transform.SetParent(null);
                transform.DOMove(startPosition, ItemTweener.GetMoveTime(transform.position, startPosition));
            }
        }
    }

    /// <summary>
    /// A pet's mouth; its Owner is the pet.
    /// </summary>
    public class ActionAreaPetMouth : ActionAreaAttachSlot
    {
    }
}
