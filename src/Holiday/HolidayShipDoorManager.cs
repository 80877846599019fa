/*
 * Shows the entrance only for the island the ship is near. Within the first quarter of a leg that
 * is the departure scene, within the last quarter it is the arrival scene, and in between it is
 * the ship itself. The chosen scene becomes a scene ID, and each portal is switched on exactly
 * when its target ID matches that ID.
 */
using UnityEngine;
using DRATEREX.Town.Core;

namespace DRATEREX.Town.Holiday
{
    public class HolidayShipDoorManager : MonoBehaviour, IShipNavigationDisplayer
    {
        private const float OPEN_DOOR_RANGE = 0.25f;

        [SerializeField]
        private HolidayScenePortal[] islands;
        void IShipNavigationDisplayer.Setup(HolidayShipDestinationResolver resolver)
        {
        }

        void IShipNavigationDisplayer.SetDestination(HolidayScenes from, HolidayScenes to, float lerp)
        {
            HolidayScenes scene = HolidayScenes.Ship;
            // For example, lerp 0.1 picks from, lerp 0.8 picks to, and lerp 0.5 keeps Ship.
            if (lerp < OPEN_DOOR_RANGE)
            {
                scene = from;
            }
            else if (lerp > 3f / 4f)
            {
                scene = to;
            }

            // Ship and any scene without its own branch keep this ID.
            int sceneID = 30100;
            if (scene == HolidayScenes.Beach)
            {
                sceneID = 30500;
            }
            else if (scene == HolidayScenes.Forest)
            {
                sceneID = 30400;
            }
            else if (scene == HolidayScenes.Mountain)
            {
                sceneID = 30700;
            }

            for (int i = 0; i < islands.Length; i++)
            {
                islands[i].ToggleIsland(islands[i].TargetSceneID == sceneID);
            }
        }
    }
}
