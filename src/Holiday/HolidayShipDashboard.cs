/*
 * Turns a dial with the ship's progress: each update sets the assigned transform to minus progress
 * times 180 degrees about z, so 0.5 gives -90 and a full loop of the route spans half a turn.
 */
using UnityEngine;
using DRATEREX.Town.Core;

namespace DRATEREX.Town.Holiday
{
    public class HolidayShipDashboard : MonoBehaviour, IShipNavigationDisplayer
    {
        [SerializeField]
        private Transform rotateTransform;

        private HolidayShipDestinationResolver resolver;

        void IShipNavigationDisplayer.Setup(HolidayShipDestinationResolver resolver)
        {
            this.resolver = resolver;
        }

        void IShipNavigationDisplayer.SetDestination(HolidayScenes from, HolidayScenes to, float lerp)
        {
            rotateTransform.localEulerAngles = new Vector3(0, 0, -resolver.CurrentProgress * 180f);
        }
    }
}
