/*
 * Drives a drift bottle that surfaces and sinks in the sea. After the scene finishes initializing,
 * it starts sunk: half transparent, with the wave shade hidden and its slot closed to items.
 * MoveUp and MoveDown tween the bottle by moveDistance and switch its colour and sound. Only when
 * the tween ends do they open or close the slot and its held item through WaveShadeState.
 * PlayEffect gives a bubble cue in between, and every sound goes through PlaySound, which cuts the
 * previous one off.
 */
using DG.Tweening;
using DRATEREX.Town.Core;
using DPCommon;
using UnityEngine;


namespace DRATEREX.Town.Holiday
{
    public class BeachDriftBottle : SaveableObjectStatic
    {
        [SerializeField]
        private GameObject waveShade;
        [SerializeField]
        private Transform bottleTransform;
        [SerializeField]
        private BeachDriftBottleAreaSlot driftBottleAreaSlot;
        [SerializeField]
        private EffectController driftBottleEffect;
        [SerializeField]
        private SVGImporter.SVGRenderer[] tranparencySVGRenderer;
        [SerializeField]
        private string bubbleSound;
        [SerializeField]
        private string surfaceSound;
        [SerializeField]
        private string sinkSound;

        /// <summary>
        /// Handle of the sound now playing; -1 means none has been started.
        /// </summary>
        private int soundId = -1;
        private float moveDistance = 0.7f;
        private Color transparency = new Color(1, 1, 1, 0.5f);
        public override void Initialize()
        {
            base.Initialize();
            // The sunk look is applied only once the scene is initialized, not here.
            LocalSceneManager.Instance.OnSceneInitialized += OnSceneInitialized;
        }

        private void OnSceneInitialized()
        {
            // Unsubscribes itself so the setup runs once per instance.
            LocalSceneManager.Instance.OnSceneInitialized -= OnSceneInitialized;
            WaveShadeState(false);
            ChangeSVGTransparency(transparency);
        }

        public void MoveUp()
        {
            // Completing rather than dropping a running tween jumps the bottle to that tween's end
            // and fires its OnComplete. The moveDistance offset is then measured from a settled
            // position, and the cut-off move's slot state is still applied.
            DOTween.Kill(bottleTransform, true);
            PlaySound(surfaceSound);
            driftBottleEffect.Stop();
            ChangeSVGTransparency(Color.white);
            // Example: a bottle at y 2.0 rises to 2.7, starting after 0.5 s and taking 1 s; the
            // slot opens only at the end.
            bottleTransform.DOMoveY((bottleTransform.position.y + moveDistance), 1).SetDelay(0.5f).OnComplete(() =>
            {
                WaveShadeState(true);
            });
        }

        public void MoveDown()
        {
            DOTween.Kill(bottleTransform, true);
            PlaySound(sinkSound);
            ChangeSVGTransparency(transparency);
            bottleTransform.DOMoveY((bottleTransform.position.y - moveDistance), 1).SetDelay(0.5f).OnComplete(() =>
            {
                WaveShadeState(false);
            });
        }

        void OnDestroy()
        {
            // Killing without completing keeps the OnComplete callbacks from touching the slot
            // after destruction.
            DOTween.Kill(bottleTransform, false);
        }

        public void PlayEffect()
        {
            driftBottleEffect.Play(0);
            PlaySound(bubbleSound);
        }

        void WaveShadeState(bool active)
        {
            waveShade.SetActive(active);
            // Only the first held item has its raycast receiver switched, so only it becomes
            // touchable while surfaced.
            if (driftBottleAreaSlot.PossessedObjects.Count > 0)
            {
                var heldItem = driftBottleAreaSlot.PossessedObjects[0];
                heldItem.GetComponent<DPRaycastReceiver>().enabled = active;
            }
            driftBottleAreaSlot.CanItemTriggerState = active;
        }

        void ChangeSVGTransparency(Color color)
        {
            for (int i = 0; i < tranparencySVGRenderer.Length; i++)
            {
                tranparencySVGRenderer[i].color = color;
            }
        }

        private void PlaySound(string soundName)
        {
            if (soundId >= 0)
            {
                LocalSceneManager.Instance.SoundPlayer.Stop(soundId);
            }
            soundId = LocalSceneManager.Instance.SoundPlayer.Play(soundName, transform);
        }
    }
}
