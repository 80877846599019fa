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

        /// <summary>
        /// Returns true only when a stage before the last was shown. With 3 kinds, 0 and 1 return
        /// true and 2 returns false. Values of 3 or more show the last kind with no effect and
        /// return false. A negative value changes nothing.
        /// </summary>
        public bool SetSandState(SandStateEnum state)
        {
            int num = (int)state;
            if (num < 0)
                return false;

            if(sandKinds.Length <= num)
            {
                num = sandKinds.Length - 1;
                sandSVG.vectorGraphics = sandKinds[num];
                return false;
            }

            sandSVG.vectorGraphics = sandKinds[num];
            if(growEffect != null)
            {
                growEffect.Play(0);
            }

            return !(num == sandKinds.Length - 1);
        }
    }
}
