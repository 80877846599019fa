using UnityEngine;

namespace DRATEREX.Town.Core
{
    /// <summary>
    /// Makes a transform float: SetTransform picks it, Update moves it each frame, Reset puts it
    /// back.
    /// </summary>
    public interface IFloatingBehaviour
    {
        void SetTransform(Transform t);
        void Update();
        void Reset();
    }
}
