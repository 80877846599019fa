using System;
using UnityEngine;

namespace DRATEREX.Town.Core
{
    /// <summary>
    /// Loads assets from Resources. Assets that are not shipped come back as a blank placeholder of
    /// the asked type, named after the path.
    /// </summary>
    public static class ResourceManager
    {
        public static T GetObject<T>(string path) where T : UnityEngine.Object
        {
            T asset = Resources.Load<T>(path);
            if (asset == null)
            {
                asset = (T)Activator.CreateInstance(typeof(T), true);
                asset.name = path.Substring(path.LastIndexOf('/') + 1);
            }
            return asset;
        }
    }
}
