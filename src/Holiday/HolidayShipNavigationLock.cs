/*
 * Lets one navigation user own the ship's progress at a time. Lock succeeds only while the lock is
 * free, and Unlock clears it only for the current holder, so calls from any other user are refused
 * rather than queued.
 */
namespace DRATEREX.Town.Holiday
{
    public class HolidayShipNavigationLock
    {
        private INavationLockUser currentUser;

        public INavationLockUser CurrentUser { get { return currentUser; } }
        public bool IsLocked { get { return CurrentUser != null; } }

        public bool Lock(INavationLockUser user)
        {
            bool result = false;
            if (currentUser == null)
            {
                currentUser = user;
                result = true;
            }
            return result;
        }

        public void Unlock(INavationLockUser user)
        {
            if (currentUser == user)
            {
                currentUser = null;
            }
        }
    }
}
