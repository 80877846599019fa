using UnityEngine;

namespace DRATEREX.Town.Core
{
    /// <summary>
    /// Loads assets from Resources by path.
    /// </summary>
    public static class ResourceManager
    {
        public static T GetObject<T>(string path) where T : UnityEngine.Object
        {
            return Resources.Load<T>(path);
        }
    }
}
