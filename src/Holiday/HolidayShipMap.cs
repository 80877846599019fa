/*
 * Moves a ship marker on a map. Each update looks up the waypoints of the leg's two scenes and
 * places the marker on the straight line between them at the leg fraction, so lerp 0.5 puts it
 * halfway.
 */
using UnityEngine;
using DRATEREX.Town.Core;


namespace DRATEREX.Town.Holiday
{
    [System.Serializable]
    public class HolidayShipMapMark
    {
        public HolidayScenes Scene;
        public Transform WayPoint;
    }

    public class HolidayShipMap : MonoBehaviour, IShipNavigationDisplayer
    {
        [SerializeField]
        private HolidayShipMapMark[] marks;
        [SerializeField]
        private Transform ship;

        void IShipNavigationDisplayer.Setup(HolidayShipDestinationResolver resolver)
        {
            
        }

        void IShipNavigationDisplayer.SetDestination(HolidayScenes from, HolidayScenes to, float lerp)
        {
            Vector3 fromPosition = GetMarkPosition(from);
            Vector3 toPosition = GetMarkPosition(to);
            Vector3 position = Vector3.Lerp(fromPosition, toPosition, lerp);
            ship.position = position;
        }


        /// <summary>
        /// The first mark for the scene is used. A scene with no mark gives the world origin, so
        /// the marker is lerped toward (0, 0, 0).
        /// </summary>
        private Vector3 GetMarkPosition(HolidayScenes scene)
        {
            Vector3 position = Vector3.zero;
            for (int i = 0; i < marks.Length; i++)
            {
                if (marks[i].Scene == scene)
                {
                    position = marks[i].WayPoint.position;
                    break;
                }
            }
            return position;
        }
    }
}
