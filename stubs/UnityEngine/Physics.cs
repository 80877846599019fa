// Stand-in for the Unity engine: 2D colliders and point queries.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base of 2D colliders: answers whether a world point lies inside it.</summary>
    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }

        public abstract Bounds bounds { get; }

        public abstract bool OverlapPoint(Vector2 point);
    }

    /// <summary>A box of size around offset, scaled by the lossy scale and turned by the z rotation of its transform.</summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        private void WorldBox(out Vector2 center, out Vector2 half, out float angle)
        {
            var scale = transform.lossyScale;
            center = transform.TransformPoint(offset);
            half = new Vector2(Mathf.Abs(size.x * scale.x) / 2f, Mathf.Abs(size.y * scale.y) / 2f);
            angle = transform.eulerAngles.z * Mathf.Deg2Rad;
        }

        public override bool OverlapPoint(Vector2 point)
        {
            WorldBox(out var center, out var half, out var angle);
            var d = point - center;
            float cos = Mathf.Cos(-angle), sin = Mathf.Sin(-angle);
            float x = d.x * cos - d.y * sin, y = d.x * sin + d.y * cos;
            const float tolerance = 1e-5f;
            return Mathf.Abs(x) <= half.x + tolerance && Mathf.Abs(y) <= half.y + tolerance;
        }

        /// <summary>World-space axis-aligned box around the turned collider.</summary>
        public override Bounds bounds
        {
            get
            {
                WorldBox(out var center, out var half, out var angle);
                float cos = Mathf.Abs(Mathf.Cos(angle)), sin = Mathf.Abs(Mathf.Sin(angle));
                var size = new Vector3(2f * (half.x * cos + half.y * sin), 2f * (half.x * sin + half.y * cos), 0f);
                return new Bounds(new Vector3(center.x, center.y, transform.position.z), size);
            }
        }
    }

    /// <summary>2D physics queries over the enabled colliders of active objects.</summary>
    public static class Physics2D
    {
        /// <summary>Colliders containing the point, front first: smallest world z, then the most recently created object.</summary>
        public static Collider2D[] OverlapPointAll(Vector2 point)
        {
            return OverlapPointAll(point, ~0);
        }

        /// <summary>As OverlapPointAll(point), keeping colliders whose GameObject layer is in layerMask.</summary>
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask)
        {
            var hits = new List<Collider2D>();
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
            {
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.OverlapPoint(point))
                {
                    hits.Add(c);
                }
            }
            hits.Sort((a, b) =>
            {
                int byZ = a.transform.position.z.CompareTo(b.transform.position.z);
                if (byZ != 0)
                {
                    return byZ;
                }
                int byObject = b.gameObject.GetInstanceID().CompareTo(a.gameObject.GetInstanceID());
                return byObject != 0 ? byObject : b.GetInstanceID().CompareTo(a.GetInstanceID());
            });
            return hits.ToArray();
        }
    }
}
