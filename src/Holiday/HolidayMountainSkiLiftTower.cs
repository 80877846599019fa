/*
 * Shows a lift tower's switch state and spins its wheel. ToggleWheel(true) starts a 4 s InOutQuad
 * turn of three full circles, toward negative z for direction true and positive z otherwise,
 * matching the seat's ride time. ToggleWheel(false) and destruction kill any running wheel tween.
 */
using DG.Tweening;
using UnityEngine;

namespace DRATEREX.Town.Holiday
{
    public class HolidayMountainSkiLiftTower : MonoBehaviour
    {
        [SerializeField]
        private GameObject switchOn;

        [SerializeField]
        private GameObject switchOff;

        [SerializeField]
        private Transform wheel;

        private Tweener tween;

        private void OnDestroy()
        {
            TryToKillTween();
        }

        public void ToggleSwitch(bool isOn)
        {
            this.switchOn.SetActive(isOn);
            this.switchOff.SetActive(!isOn);
        }

        public void ToggleWheel(bool isOn, bool direction = true)
        {
            if(isOn)
            {
                tween = wheel.DOLocalRotate(new Vector3(0, 0, direction ? -1080 : 1080), 4, RotateMode.FastBeyond360).SetEase(Ease.InOutQuad);
            }
            else
            {
                TryToKillTween();
            }
        }

        private void TryToKillTween()
        {
            if (tween != null)
            {
                tween.Kill();
                // Clearing the reference makes a second call do nothing.
                tween = null;
            }
        }

    }
}
