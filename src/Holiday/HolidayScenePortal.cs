/*
 * A scene portal that switches scenes when an Animal is dropped on a door-portal area, or when it
 * is tapped while active. Both paths restart its SVG animators, play its effects and animations,
 * and play a sound. On a drop, that feedback plays only if SwitchScene returns true. ToggleIsland
 * turns the portal object on or off and gates taps.
 */
namespace DRATEREX.Town.Holiday
{
    using UnityEngine;
    using Town.Core;

    public class HolidayScenePortal : ScenePortal
    {
        [SerializeField]
        private DPTapChecker tapChecker;

        [SerializeField]
        private StreetSVGAnimator[] animators;

        [SerializeField]
        private EffectController[] effects;

        [SerializeField]
        private Animation[] animations;

        [SerializeField]
        private string soundName;

        [SerializeField]
        private string enableSoundName;

        /// <summary>
        /// Starts true, so taps work before ToggleIsland is ever called.
        /// </summary>
        private bool isActive = true;

        /// <summary>
        /// Forces the first ToggleIsland call to apply its state, even when it passes true, the
        /// default.
        /// </summary>
        private bool isInitialized;

        public override void Initialize()
        {
            base.Initialize();

            // The tap handler is attached only while the game is playing, not in edit mode.
            if (Application.isPlaying)
            {
                tapChecker.OnTap += OnTap;
            }
        }

        protected override void OnItemInPositionInOwnedArea(ActionAreaAttach area, ItemDraggable item)
        {
            base.OnItemInPositionInOwnedArea(area, item);
            if (item is Animal && area is ActionAreaDoorPortal)
            {
                if (SwitchScene(item as Animal, area))
                {
                    PlayAnimationAndEffect();
                }
            }
        }

        private void OnTap(TapInfo info)
        {
            if (isActive)
            {
                PlayAnimationAndEffect();
                // The tap path plays feedback before switching and passes empty portal data with
                // no area.
                SwitchScene(new ActionAreaDoorPortal.PortalData(), null);
            }
        }

        public void ToggleIsland(bool active)
        {
            // Repeated calls with the same value return early. Two calls with true play the enable
            // sound once.
            if (isActive == active && isInitialized)
            {
                return;
            }
            isInitialized = true;

            isActive = active;

            ToggleIslandState(active);

            if (active)
            {
                LocalSceneManager.Instance.SoundPlayer.Play(enableSoundName, transform);
            }
        }

        private void ToggleIslandState(bool active)
        {
            ToggleObject(active ? ObjectState.Enabled : ObjectState.Disabled, true);
        }

        private void PlayAnimationAndEffect()
        {
            for (int i = 0; i < animators.Length; i++)
            {
                animators[i].Restart();
            }

            for (int i = 0; i < effects.Length; i++)
            {
                effects[i].Play(0f);
            }

            for (int i = 0; i < animations.Length; i++)
            {
                animations[i].Play();
            }

            LocalSceneManager.Instance.SoundPlayer.Play(soundName, transform);
        }
    }
}
