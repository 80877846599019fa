/*
 * Cake mold tool whose unbaked-cake art appears when a cake bowl hovers over its mold area.
 * BakeTheCake enables every big-cake area and hides the unbaked art. Each big-cake area switches
 * itself off again when its item detaches. CanBake reads only the first unbaked renderer, so the
 * array must not be empty; all renderers are toggled together.
 */
using UnityEngine;
using EasyEditor;
using DG.Tweening;
using SVGImporter;
using DPCommon;
using DRATEREX.Town.Core;
using DRATEREX.Town.Pets;

namespace DRATEREX.Town.Pets
{
    public class PetsResortCakeMoldTool : PetsResortCakeTools
    {
        #region Field
        [SerializeField] private SVGRenderer[] noBakeCakeSVG;
        [SerializeField] private ActionAreaAttachHover moldHoverArea;
        [SerializeField] private ActionAreaAttach[] bigCakeArea;
        #endregion

        #region ----> Properties
        /// <summary>
        /// 是否可进行烘烤
        /// </summary>
        public bool CanBake
        {
            get
            {
                return noBakeCakeSVG[0].enabled;
            }
        }
        #endregion

        #region ----> Interface
        public override void Initialize()
        {
            base.Initialize();

            if(Application.isPlaying)
            {
                moldHoverArea.OnItemIsHovering += OnItemHovering;
                for(int i = 0; i < bigCakeArea.Length; i++)
                {
                    bigCakeArea[i].OnItemDetached += OnBigCakeDetached;
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            moldHoverArea.OnItemIsHovering -= OnItemHovering;
            for(int i = 0; i < bigCakeArea.Length; i++)
            {
                bigCakeArea[i].OnItemDetached -= OnBigCakeDetached;
            }
        }
        #endregion

        /// <summary>
        /// 烘烤蛋糕
        /// </summary>
        public void BakeTheCake()
        {
            for(int i = 0; i < bigCakeArea.Length; i++)
            {
                // Areas are reactivated on each bake, including those emptied since the last bake.
                bigCakeArea[i].gameObject.SetActive(true);
            }

            SetBakeCakeState(false);
        }

        #region ----> Method
        private void OnBigCakeDetached(ActionAreaAttach area, ItemDraggable item)
        {
            // Once its cake is taken, an area stays off until the next BakeTheCake.
            area.gameObject.SetActive(false);
        }

        private void OnItemHovering(ActionAreaAttach area, ItemDraggable item)
        {
            PetsResortCakeTools tool = item as PetsResortCakeTools;
            // Only a tool whose type is CakeBowl fills the mold; other tools and non-tool items
            // are ignored.
            if(tool != null && tool.CurrentCakeToolType == CakeToolTypeEnum.CakeBowl)
            {
                SetBakeCakeState(true);
            }
        }

        private void SetBakeCakeState(bool active)
        {
            for(int i = 0; i < noBakeCakeSVG.Length; i++)
            {
                noBakeCakeSVG[i].enabled = active;
            }
        }
        #endregion
    }
}
