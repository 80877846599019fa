using UnityEngine;

namespace DRATEREX.Town.Core
{
    /// <summary>
    /// The holiday scenes; the scene id is 30000 + value and the scene name is the enum name.
    /// </summary>
    public enum HolidayScenes
    {
        Ship = 100,
        Forest = 400,
        Beach = 500,
        Mountain = 700
    }

    /// <summary>
    /// A door to another scene: an animal brought to it, or a portal call, loads TargetSceneID.
    /// </summary>
    public class ScenePortal : SaveableObjectStatic
    {
        [SerializeField]
        private int targetSceneID;

        public int TargetSceneID { get { return targetSceneID; } }

        /// <summary>
        /// False when there is no animal, it is not in the door area, or a scene is already
        /// loading (as while a returning scene puts the animal back in the door).
        /// </summary>
        protected bool SwitchScene(Animal animal, ActionAreaAttach area)
        {
            if (animal == null || (area != null && !area.PossessedObjects.Contains(animal)) || TownLoader.IsLoading())
            {
                return false;
            }
            SwitchScene(new ActionAreaDoorPortal.PortalData(), area);
            return true;
        }

        /// <summary>
        /// Loads the target scene unless one is already loading; the load needs nothing from the
        /// portal data or the door area.
        /// </summary>
        protected void SwitchScene(ActionAreaDoorPortal.PortalData portalData, ActionAreaAttach area)
        {
            if (!TownLoader.IsLoading())
            {
                TownLoader.LoadSceneWithId(targetSceneID);
            }
        }
    }
}
