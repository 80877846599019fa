/*
 * Holds the letter cube SVGs, loaded lazily from "Managers/LetterBoxManager" on first use of
 * Instance; a null result is retried on the next access.
 */
using DRATEREX.Town.Core;
using SVGImporter;
using UnityEngine;

namespace DRATEREX.Town.Mall
{

    [CreateAssetMenu]
    public class LetterBoxManager : ScriptableObject
    {
        private static LetterBoxManager instance;

        public static LetterBoxManager Instance
        {
            get
            {
                if (instance == null)
                    instance = ResourceManager.GetObject<LetterBoxManager>("Managers/LetterBoxManager");
                return instance;
            }
        }

        /// <summary>
        /// ToyStoreLetterCube passes its LetterID as the index, so boxSVGs must list the letters in
        /// enum order; an index outside the array throws.
        /// </summary>
        public static SVGAsset GetVisual(int id)
        {
            return Instance.boxSVGs[id];
        }

        [SerializeField]
        private SVGAsset[] boxSVGs;
    }
}
