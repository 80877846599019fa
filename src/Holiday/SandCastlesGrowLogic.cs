/*
 * Shows one sand castle stage by swapping the SVG asset on sandSVG, and tells the caller whether a
 * further stage exists.
 */
using UnityEngine;
using DRATEREX.Town.Core;

namespace DRATEREX.Town.Holiday
{
    public class SandCastlesGrowLogic : MonoBehaviour
    {
        [SerializeField]
        private SVGImporter.SVGRenderer sandSVG;
        [SerializeField]
        private SVGImporter.SVGAsset[] sandKinds;
        [SerializeField]
        private EffectController growEffect;

        public bool SetSandState(SandStateEnum state)
        {
            // Example with three assets: stages 0 and 1 show their asset, play growEffect and
            // return true. Stage 2 returns false as the last. Stage 5 is clamped to 2 without the
            // effect and also returns false.
            int stage = (int)state;
            if (stage < 0)
                return false;

            if(sandKinds.Length <= stage)
            {
                stage = sandKinds.Length - 1;
                sandSVG.vectorGraphics = sandKinds[stage];
                return false;
            }

            sandSVG.vectorGraphics = sandKinds[stage];
            if(growEffect != null)
            {
                growEffect.Play(0);
            }

            return !(stage == sandKinds.Length - 1);
        }
    }
}
