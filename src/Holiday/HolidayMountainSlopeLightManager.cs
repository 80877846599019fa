/*
 * Keeps a pair of on/off masks in step with a set of slope lights. On each touch notification it
 * shows the on mask if at least one light is on, and the off mask otherwise. With an empty list,
 * the off mask is shown.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DRATEREX.Town.Holiday
{
    public class HolidayMountainSlopeLightManager : MonoBehaviour
    {
        [SerializeField]
        private List<HolidayMountainSlopeLight> lightList = null;

        [SerializeField]
        private GameObject onMask;

        [SerializeField]
        private GameObject offMask;

        public void OnLightTouch()
        {
            var anyLightIsOn = isAnyLightsOn();
            onMask.SetActive(anyLightIsOn);
            offMask.SetActive(!anyLightIsOn);
        }

        private bool isAnyLightsOn()
        {
            foreach (var light in lightList)
            {
                if (light.IsOn)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
