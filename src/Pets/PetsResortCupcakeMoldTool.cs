/*
 * Cupcake mold tool. A cake bowl hovering over its mold area shows the unbaked art, and
 * BakeTheCake enables the optional cake area and hides that art again. When an item settles in the
 * cake area and its food type is Cupcake, its input collider is turned off.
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
    public class PetsResortCupcakeMoldTool : PetsResortCakeTools
    {
        #region Field
        [SerializeField] private SVGRenderer noBakeCakeSVG;
        [SerializeField] private ActionAreaAttachHover moldHoverArea;
        [SerializeField] private ActionAreaAttach cakeArea;
        #endregion

        #region ----> Properties
        /// <summary>
        /// 是否可进行烘烤
        /// </summary>
        public bool CanBake
        {
            get
            {
                // True while the unbaked art is showing; a bowl hover sets it and baking clears
                // it.
                return noBakeCakeSVG.enabled;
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
                // cakeArea may be left unassigned, and every use of it checks first.
                if(cakeArea)
                {
                    cakeArea.OnItemInPosition += OnItemInPosition;
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            moldHoverArea.OnItemIsHovering -= OnItemHovering;
            if(cakeArea)
            {
                cakeArea.OnItemInPosition -= OnItemInPosition;
            }
        }
        #endregion

        /// <summary>
        /// 烘烤蛋糕
        /// </summary>
        public void BakeTheCake()
        {
            if(cakeArea)
            {
                // Enables the component itself, not its GameObject as the big cake mold does.
                cakeArea.enabled = true;
            }

            SetBakeCakeState(false);
        }

        #region ----> Method
        private void OnItemInPosition(ActionAreaAttach area, ItemDraggable item)
        {
            PetResortCookieItem cookie = item as PetResortCookieItem;
            // Only items whose food type is Cupcake have their input collider switched off.
            if(cookie.FoodType == FoodItemTypes.Cupcake)
            {
                cookie.ToggleInputCollider(false);
            }
        }

        private void OnItemHovering(ActionAreaAttach area, ItemDraggable item)
        {
            PetsResortCakeTools tool = item as PetsResortCakeTools;
            if(tool != null && tool.CurrentCakeToolType == CakeToolTypeEnum.CakeBowl)
            {
                SetBakeCakeState(true);
            }
        }

        private void SetBakeCakeState(bool active)
        {
            noBakeCakeSVG.enabled = active;
        }
        #endregion
    }
}
