// Replacement for the DPCommon input library: Vector3 copy helpers and a moving average.
using System.Collections.Generic;
using UnityEngine;

namespace DPCommon
{
    /// <summary>
    /// Copies of a vector with one component replaced.
    /// </summary>
    public static class Vector3Extensions
    {
        public static Vector3 CopyChangeX(this Vector3 vector, float x)
        {
            return new Vector3(x, vector.y, vector.z);
        }

        public static Vector3 CopyChangeY(this Vector3 vector, float y)
        {
            return new Vector3(vector.x, y, vector.z);
        }

        public static Vector3 CopyChangeZ(this Vector3 vector, float z)
        {
            return new Vector3(vector.x, vector.y, z);
        }
    }

    /// <summary>
    /// Moving average over the last N appended values.
    /// </summary>
    public class DataStatistics
    {
        private readonly int capacity;
        private readonly Queue<float> values = new Queue<float>();

        public DataStatistics(int capacity)
        {
            this.capacity = capacity;
        }

        public void Append(float value)
        {
            values.Enqueue(value);
            while (values.Count > capacity)
            {
                values.Dequeue();
            }
        }

        /// <summary>
        /// The mean of the kept values, 0 when there are none.
        /// </summary>
        public float Average()
        {
            float sum = 0f;
            foreach (float value in values)
            {
                sum += value;
            }
            return values.Count == 0 ? 0f : sum / values.Count;
        }

        public void Clear()
        {
            values.Clear();
        }
    }
}
