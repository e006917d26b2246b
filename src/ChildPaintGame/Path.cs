using System.Collections.Generic;
using UnityEngine;

namespace ChildPaintGame
{
    /// <summary>
    /// One stroke. The callers keep a point only once it lies minPointDistance past the last one;
    /// between kept points the line is smoothed by a Catmull-Rom curve through them, in
    /// Config.sharedConfig.InterpolationRatio steps per gap. n points give (n - 1) * ratio + 1
    /// positions; one point gives 1.
    /// </summary>
    public class Path
    {
        private readonly List<Vector3> points = new List<Vector3>();
        private Vector3[] positions;

        public void AddPoint(Vector3 point)
        {
            points.Add(point);
            positions = null;
        }

        public int GetPointsCount()
        {
            return GetPositions().Length;
        }

        public Vector3[] GetPositions()
        {
            if (positions != null)
            {
                return positions;
            }
            int n = points.Count;
            int ratio = Mathf.Max(1, Config.sharedConfig.InterpolationRatio);
            if (n < 2)
            {
                positions = points.ToArray();
                return positions;
            }
            positions = new Vector3[(n - 1) * ratio + 1];
            for (int i = 0; i < n - 1; i++)
            {
                Vector3 p0 = points[Mathf.Max(i - 1, 0)];
                Vector3 p1 = points[i];
                Vector3 p2 = points[i + 1];
                Vector3 p3 = points[Mathf.Min(i + 2, n - 1)];
                for (int s = 0; s < ratio; s++)
                {
                    float t = s / (float)ratio;
                    float t2 = t * t;
                    float t3 = t2 * t;
                    positions[i * ratio + s] = 0.5f * (2f * p1 + (p2 - p0) * t
                        + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
                }
            }
            positions[positions.Length - 1] = points[n - 1];
            return positions;
        }
    }
}
