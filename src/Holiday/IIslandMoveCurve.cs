using UnityEngine;

namespace DRATEREX.Town.Holiday
{
    /// <summary>
    /// The path islands follow on the sea, mapping progress to position and scale.
    /// </summary>
    public interface IIslandMoveCurve
    {
        Vector3 GetPositionByProgress(float progress);
        float GetProgressByPosition(Vector3 position);
        Vector3 GetScaleByProgress(float progress);
    }

    /// <summary>
    /// A point of an island move curve: where an island is, and how big, at a progress. Unlike
    /// IslaneReference (which points at a scene Transform), it holds the values themselves.
    /// </summary>
    public class IslandReferencePoint
    {
        public float Progress { get; set; }
        public Vector3 Position { get; set; }
        public Vector3 Scale { get; set; }
    }
}
