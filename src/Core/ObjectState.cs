namespace DRATEREX.Town.Core
{
    /// <summary>
    /// Input and visibility of an object or area. The order is relied on (ToggleShellArea(2) hides).
    /// Enabled and Disabled switch input only and leave visibility as it is.
    /// </summary>
    public enum ObjectState
    {
        Active = 0,
        InActive = 1,
        InActiveAndHiding = 2,
        Enabled = 3,
        Disabled = 4
    }

    /// <summary>
    /// Item sizes from small to huge; hands compare them with &lt;=.
    /// </summary>
    public enum ItemDraggableSize
    {
        ItemSmall,
        ItemBig,
        ItemHuge
    }

    public enum FoodItemTypes
    {
        Cookie,
        Cupcake,
        Cake
    }

    /// <summary>
    /// Something drawn in a sorting layer at an order, which areas sort their items through.
    /// </summary>
    public interface ISortingProxy
    {
        int GetOrderInLayer();
        int GetSortingLayerValue();
        void SetSortingLayerValueAndOrder(int sortingLayerValue, int sortingOrder);
    }

    /// <summary>
    /// An item that can switch the colliders of its own areas on or off by force.
    /// </summary>
    public interface IAreaColliderBlocker
    {
        void ForceToSetAreaColliderState(bool state);
    }

    /// <summary>
    /// Marks an object whose drag must not move the camera.
    /// </summary>
    public interface ICameraBlocker
    {
    }

    /// <summary>
    /// Initialized once by the scene manager when the scene starts.
    /// </summary>
    public interface IInitializeable
    {
        void Initialize();
    }
}
