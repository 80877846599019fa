/*
 * Inspector pair mapping an egg pattern to its SVG, searched by HatchableEgg for the first
 * matching pattern.
 */
using DRATEREX.Town.Core;
using DRATEREX.Town.Mall;
using SVGImporter;
using System;

namespace DRATEREX.Town.Pets
{
    [Serializable]
    public class HatchableEggPatternAsset
    {
        public PetPattern Pattern;
        public SVGAsset Asset;
    }
}
