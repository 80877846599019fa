// Stand-in for SVGImporter: the SVG renderer component and the vector graphics asset it draws.
using UnityEngine;

namespace SVGImporter
{
    /// <summary>
    /// A vector graphics asset (the art itself is not shipped: only its identity matters here).
    /// </summary>
    public class SVGAsset : ScriptableObject
    {
    }

    /// <summary>
    /// Draws an SVGAsset in a colour, sorted by layer and order like a Renderer.
    /// </summary>
    public class SVGRenderer : MonoBehaviour
    {
        public SVGAsset vectorGraphics { get; set; }
        public Color color { get; set; } = Color.white;
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
    }
}
