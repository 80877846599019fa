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
        /// The animal steps out of the door area before the scene goes, so it is not found inside
        /// the door on the way back. False when there is no animal or a scene is already loading.
        /// </summary>
        protected bool SwitchScene(Animal animal, ActionAreaAttach area)
        {
            if (animal == null || TownLoader.IsLoading())
            {
                return false;
            }
            if (area != null && area.PossessedObjects.Contains(animal))
            {
                area.InterruptAction(animal);
            }
            SwitchScene(new ActionAreaDoorPortal.PortalData(), area);
            return true;
        }

        protected void SwitchScene(ActionAreaDoorPortal.PortalData portalData, ActionAreaAttach area)
        {
            if (!TownLoader.IsLoading())
            {
                TownLoader.LoadSceneWithId(targetSceneID);
            }
        }
    }
}
