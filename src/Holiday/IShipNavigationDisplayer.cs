using DRATEREX.Town.Core;

namespace DRATEREX.Town.Holiday
{
    /// <summary>
    /// Anything that may hold the ship's navigation lock.
    /// </summary>
    public interface INavationLockUser
    {
    }

    /// <summary>
    /// Shows the ship's progress between two destinations.
    /// </summary>
    public interface IShipNavigationDisplayer
    {
        void Setup(HolidayShipDestinationResolver resolver);
        void SetDestination(HolidayScenes from, HolidayScenes to, float lerp);
    }

    /// <summary>
    /// Moves the ship's progress through the resolver.
    /// </summary>
    public interface IShipNavigationController
    {
        void Setup(HolidayShipDestinationResolver resolver);
    }

    /// <summary>
    /// Save data of the ship's navigation: its progress round the destinations.
    /// </summary>
    public class ShipNavigationSaveData : SaveData
    {
        public float Progress;

        public ShipNavigationSaveData(SaveData baseData) : base(baseData)
        {
        }
    }
}
