/*
 * A treasure chest that may start buried under sand, then must be unlocked with a key before it
 * opens and closes on click. When NeedDigTheBox is set, a touch on the sand starts digging, each
 * drag point erases the CutOutImage, and a release anywhere stops it. Once 30% or less of the sand
 * remains, the box is found and the unlock area and tap lock are enabled. Dropping the key in the
 * unlock area hides it, then unlocks and opens the chest. Opening and closing switch the chest and
 * link areas, the cover collider, the chest's items and the cover graphics together.
 */
using UnityEngine;
using DRATEREX.Town.Core;
using DRATEREX.Town.Core.Dependency;
using DPCommon;

namespace DRATEREX.Town.Holiday
{
    public class HunterTreasureBox : SaveableObjectStatic
    {
        [SerializeField]
        private CutOutImage hideTreasureBoxSand;
        [SerializeField]
        private DPRaycastReceiver hideSandRaycastReceiver;
        [SerializeField]
        private BoxCollider2D hideSandCurrentBoxCollider;

        [SerializeField]
        private Collider2D tapColliderCover;
        [SerializeField]
        private Collider2D tapLock;

        //Link
        [SerializeField]
        private ActionAreaLink linkArea;
        //unlock
        [SerializeField]
        private ActionAreaAttach unLockArea;
        //chest
        [SerializeField]
        private ActionAreaAttach chestArea;

        [SerializeField]
        private GameObject coverFrontOpened;
        [SerializeField]
        private SVGImporter.SVGRenderer coverFrontSvg;
        [SerializeField]
        private bool NeedDigTheBox = false;

        [SerializeField]
        private EffectController openEffect;
        [SerializeField]
        private EffectController keyEffect;

        const string unlockSound = "Beach_Chest_Unlock";
        const string openSound = "Beach_Chest_Open";
        const string closeSound = "Beach_Chest_Close";

        private bool foundTreasureBox;
        private bool isOpen;
        private bool isUnlocked;

        protected override void OnItemInPositionInOwnedArea(ActionAreaAttach area, ItemDraggable item)
        {
            base.OnItemInPositionInOwnedArea(area, item);

            // The key is taken out of play: the area closes, and the key is hidden and handed to
            // the scene manager as orphaned.
            if (area == unLockArea)
            {
                unLockArea.ToggleArea(ObjectState.InActive);
                item.gameObject.SetActive(false);
                LocalSceneManager.Instance.NotifyOrphanItem(item);
                area.InterruptAction(item);
            }
        }

        protected override void OnItemAttachedToOwnedArea(ActionAreaAttach area, ItemDraggable item)
        {
            base.OnItemAttachedToOwnedArea(area, item);

            // Unlocking opens the chest at once, since Toggle flips it from closed.
            if (area == unLockArea)
            {
                keyEffect.Play(0);
                UnLockPlayedOver();
                PlaySound(unlockSound);
            }
        }

        public override void Initialize()
        {
            base.Initialize();
            // Everything starts closed, with the areas hidden and the key area and tap lock off
            // until the box is found.
            ToggleAreaAndCollider(false);
            unLockArea.GetComponent<BoxCollider2D>().enabled = false;
            canDigSand = false;
            tapLock.enabled = false;

            foundTreasureBox = false;

            // Without digging, the box counts as found right away and the sand receiver is never
            // subscribed.
            if (!NeedDigTheBox)
            {
                FindTheBox();
            }
            else if (hideSandRaycastReceiver != null)
            {
                hideSandRaycastReceiver.OnTouch += OnTouchRaycast;
                hideSandRaycastReceiver.OnTouching += OnTouchingRaycast;
            }
        }

        private void OnDestroy()
        {
            if (hideSandRaycastReceiver != null)
            {
                hideSandRaycastReceiver.OnTouch -= OnTouchRaycast;
                hideSandRaycastReceiver.OnTouching -= OnTouchingRaycast;
            }
            DPInput.Instance.OnTouchUp -= OnTouchReleaseAnywhere;
        }

        private void OnTouchRaycast(DPRaycastHit touch)
        {
            // The guard keeps one OnTouchUp subscription per touch. The wipe sound starts only
            // while the box is still buried.
            if (canDigSand) return;
            canDigSand = true;
            DPInput.Instance.OnTouchUp += OnTouchReleaseAnywhere;

            if (!foundTreasureBox)
            {
                PlaySound("Beach_Sand_Wipe");
            }
        }

        /// <summary>
        /// This fires for a release anywhere, not just on the sand, and unsubscribes itself so the
        /// next touch on the sand starts a new dig.
        /// </summary>
        private void OnTouchReleaseAnywhere(DPTouch touch)
        {
            canDigSand = false;
            DPInput.Instance.OnTouchUp -= OnTouchReleaseAnywhere;

            LocalSceneManager.Instance.SoundPlayer.Stop("Beach_Sand_Wipe");
        }

        private bool canDigSand;

        private void OnTouchingRaycast(DPRaycastHit touch)
        {
            if (!canDigSand) return;

            hideTreasureBoxSand.CutOutAt(touch.worldPosition);
            float remaining = hideTreasureBoxSand.GetRemainingPercentage();

            // The fraction is of the sand's initially opaque mask pixels: with 1000 at the start,
            // 300 left gives 0.3 and reveals the box.
            if (remaining <= 0.3f)
            {
                FindTheBox();
                LocalSceneManager.Instance.SoundPlayer.Stop("Beach_Sand_Wipe");
            }
        }

        private void FindTheBox()
        {
            foundTreasureBox = true;
            hideSandCurrentBoxCollider.enabled = false;
            hideTreasureBoxSand.gameObject.SetActive(false);
            unLockArea.GetComponent<BoxCollider2D>().enabled = true;
            tapLock.enabled = true;
        }

        public void OnClick()
        {
            if (isUnlocked)
            {
                Toggle();
                // Toggle has already flipped isOpen, so opening plays the open sound and closing
                // plays the close sound.
                PlaySound(isOpen ? openSound : closeSound);
            }
        }

        public void Toggle()
        {
            PlayCoverAnimation(!isOpen);
        }

        public void UnLockPlayedOver()
        {
            isUnlocked = true;
            Toggle();
        }

        private void PlayCoverAnimation(bool open)
        {
            isOpen = open;

            if (isOpen)
            {
                ToggleItemsEnable(true);
                if (openEffect) openEffect.Play();
            }
            else
            {
                coverFrontSvg.enabled = true;
                coverFrontOpened.SetActive(false);
            }

            // The visual switch happens right away, and CoverAnimationPlayedOver finishes the
            // state change in the same call.
            CoverAnimationPlayedOver();
        }

        public void CoverAnimationPlayedOver()
        {
            ToggleAreaAndCollider(isOpen);

            // Closing hides the items after the areas go hidden, while opening enabled them
            // earlier, before the areas became active.
            if (!isOpen)
            {
                ToggleItemsEnable(false);
            }
            else
            {
                coverFrontSvg.enabled = false;
                coverFrontOpened.SetActive(true);
            }
        }

        private void ToggleAreaAndCollider(bool isEnable)
        {
            ObjectState state = isEnable ? ObjectState.Active : ObjectState.InActiveAndHiding;
            chestArea.ToggleArea(state);
            linkArea.ToggleArea(state);
            tapColliderCover.enabled = isEnable;
        }

        private void ToggleItemsEnable(bool isEnable)
        {
            foreach (SaveableObject item in chestArea.PossessedObjects)
            {
                item.gameObject.SetActive(isEnable);
                ObjectState state = isEnable ? ObjectState.Active : ObjectState.InActiveAndHiding;
                item.ToggleObject(state);
            }
        }

        private int soundId = -1;
        private void PlaySound(string soundName)
        {
            // Stops the last sound started here before playing the next; -1 means none has been
            // started yet.
            if (soundId >= 0)
            {
                LocalSceneManager.Instance.SoundPlayer.Stop(soundId);
            }
            soundId = LocalSceneManager.Instance.SoundPlayer.Play(soundName);
        }


    }
}
