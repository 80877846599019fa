using System;
using UnityEngine;

namespace DRATEREX.Town.Core
{
    public enum TimeState
    {
        Day,
        Night
    }

    /// <summary>
    /// Tells day from night by the device clock: night runs from nightStartHour up to
    /// nightEndHour (local time, may wrap past midnight). Asked again each time, so the state
    /// changes while a scene is open.
    /// </summary>
    public class DayNightController : MonoBehaviour
    {
        [SerializeField]
        private int nightStartHour = 20;
        [SerializeField]
        private int nightEndHour = 7;

        public TimeState GetTimeState()
        {
            int hour = DateTime.Now.Hour;
            bool night = nightStartHour <= nightEndHour
                ? hour >= nightStartHour && hour < nightEndHour
                : hour >= nightStartHour || hour < nightEndHour;
            return night ? TimeState.Night : TimeState.Day;
        }
    }
}
