using DRATEREX.Town.Core;
using SVGImporter;
using UnityEngine;

namespace DRATEREX.Town.Holiday
{
    /// <summary>
    /// Shake flavours of the pool's machine; None is the machine switched off.
    /// </summary>
    public enum ShakeCategory
    {
        None,
        Strawberry,
        Blueberry
    }

    /// <summary>
    /// A cup the shake machine fills; a filled cup shows the shake (topping and straw).
    /// </summary>
    public class SwimmingPoolShakeCup : ItemDrinkable
    {
        [SerializeField]
        private SVGRenderer[] shakeRenderers;

        public override void Initialize()
        {
            base.Initialize();
            // A shake cup is only ever filled with a shake.
            ToggleShake(!IsEmpty);
        }

        public void FillShake()
        {
            ToggleShake(true);
        }

        private void ToggleShake(bool on)
        {
            for (int i = 0; i < shakeRenderers.Length; i++)
            {
                shakeRenderers[i].enabled = on;
            }
        }
    }
}
