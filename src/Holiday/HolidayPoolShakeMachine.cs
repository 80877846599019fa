/*
 * Runs a drink machine controlled by colored buttons. Each button reports its category through a
 * callback. Touching a new category turns the machine on in that button's color, and touching the
 * active category again turns it off. While a category is active, an empty drink in the slot is
 * filled with its color, either when the category is chosen or when a drink is positioned in the
 * slot. The machine also disables an item's SortingGroup while it is attached to the slot and
 * enables it again on detach.
 */
using SVGImporter;
using System;
using DRATEREX.Town.Core;
using UnityEngine;
using UnityEngine.Rendering;

namespace DRATEREX.Town.Holiday
{
    /// <summary>
    /// Serialized per-button data. Setup must run before touches are forwarded, because the
    /// delegate starts null.
    /// </summary>
    [Serializable]
    public class ShakeButton
    {
        public ShakeCategory Category;
        public DPCommon.DPRaycastReceiver TouchReceiver;
        public Color ShakeColor;

        private Action<ShakeCategory> TouchDelegate;

        public void Setup(Action<ShakeCategory> touchCallback)
        {
            TouchDelegate = touchCallback;
            TouchReceiver.OnTouchAndRelease += HandleOnTouchAndRelease;
        }

        private void HandleOnTouchAndRelease(DPCommon.DPRaycastHit touch)
        {
            if (TouchDelegate != null)
            {
                TouchDelegate(Category);
            }
        }
    }

    public class HolidayPoolShakeMachine : MonoBehaviour, IInitializeable
    {
        [SerializeField]
        private ShakeButton[] buttons;
  
        [SerializeField]
        private ActionAreaAttachSlot drinkSlot;
        [SerializeField]
        private EffectController effect;

        private ShakeCategory currentCategory = ShakeCategory.None;
        private int? soundId;

        public void Initialize()
        {
            // Outside play mode no button or slot handlers are subscribed.
            if (!Application.isPlaying)
            {
                return;
            }

            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].Setup(OnButtonTouch);
            }

            drinkSlot.OnItemInPosition += HandleOnItemInPosition;
            drinkSlot.OnItemAttached += HandleOnItemAttached;
            drinkSlot.OnItemDetached += HandleOnItemDetached;
        }

        private void OnButtonTouch(ShakeCategory category)
        {
            ChangeCategory(category);
        }

        private void HandleOnItemInPosition(ActionAreaAttach area, ItemDraggable item)
        {
            // A drink that arrives while the machine is off stays as it is.
            if (currentCategory != ShakeCategory.None)
            {
                ChangeDrinkCategory(currentCategory);
            }
        }

        /// <summary>
        /// Example: with category A active, pressing A sets None and turns the machine off, while
        /// pressing B switches the color and keeps the running sound.
        /// </summary>
        private void ChangeCategory(ShakeCategory category)
        {
            if (category != currentCategory)
            {
                currentCategory = category;
                TurnOnMachine();
            }
            else
            {
                currentCategory = ShakeCategory.None;
                TurnOffMachine();
            }
        }

        private void TurnOnMachine()
        {
            // The sound starts only once; switching categories while on keeps the same sound id.
            if (!soundId.HasValue)
            {
                soundId = LocalSceneManager.Instance.SoundPlayer.Play("SwimmingPool_ShakeMachine", transform);
            }
            // Stops and restarts the particle effect in the new color.
            ChangeParticleColor(GetCategoryColor(currentCategory));

            if (HasDrink())
            {
                ChangeDrinkCategory(currentCategory);
            }
        }

        private void TurnOffMachine()
        {
            if (soundId.HasValue)
            {
                LocalSceneManager.Instance.SoundPlayer.Stop(soundId.Value);
                soundId = null;
            }
            effect.Stop();
        }

        private Color GetCategoryColor(ShakeCategory category)
        {
            // White is returned when no button matches, including for None.
            Color drinkColor = Color.white;
            for (int i = 0; i < buttons.Length; i++)
            {
                if (buttons[i].Category == category)
                {
                    drinkColor = buttons[i].ShakeColor;
                    break;
                }
            }

            return drinkColor;
        }

        private bool HasDrink()
        {
            // Only the first possessed object is checked, and it must be drinkable.
            return drinkSlot.PossessedObjects.Count > 0 && drinkSlot.PossessedObjects[0] is ItemDrinkable;
        }

        private void ChangeParticleColor(Color c)
        {
            effect.Stop();
            effect.Play(c);
        }

        private void ChangeDrinkCategory(ShakeCategory category)
        {
            // Only a drink that is still empty is filled, so a full drink keeps its color when the
            // category changes.
            ItemDrinkable drink = drinkSlot.PossessedObjects[0] as ItemDrinkable;
            if (drink != null && drink.IsEmpty)
            {
                drink.Fill(GetCategoryColor(category), true);
                // Shake cups also get their shake-specific fill after the colored fill.
                if (drink is SwimmingPoolShakeCup)
                {
                    (drink as SwimmingPoolShakeCup).FillShake();
                }
            }
        }

        private void HandleOnItemAttached(ActionAreaAttach area, ItemDraggable item)
        {
            ToggleItemSortingGroup(item, false);
        }

        private void HandleOnItemDetached(ActionAreaAttach area, ItemDraggable item)
        {
            ToggleItemSortingGroup(item, true);
        }

        private void ToggleItemSortingGroup(ItemDraggable item, bool enable)
        {
            // Items without a SortingGroup are left unchanged.
            SortingGroup sortingGroup = item.GetComponent<SortingGroup>();
            if (sortingGroup != null)
            {
                sortingGroup.enabled = enable;
            }
        }
    }
}
