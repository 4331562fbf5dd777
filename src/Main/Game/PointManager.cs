/*
 * Builds the point list from the stage's lines and merges the endpoints that share a position into
 * one PointInfo.
 */
using System.Collections.Generic;
using System.Linq;
using Main.Data;
using UnityEngine;

namespace Main.Game
{
    public static class PointManager
    {
        /// <summary>
        /// 線の端点からポイントを作る（出てきた順）
        /// A OneWay line is known to its begin point only, so it is drawn from begin to end.
        /// </summary>
        public static List<PointInfo> CreatePointsFromLines(List<LineInfo> lines)
        {
            var points = new List<PointInfo>();
            foreach (var line in lines)
            {
                // The end point is created even for a OneWay line. A single OneWay line from (0,0)
                // to (1,0) gives two points, and the second one lists no lines.
                FindOrAdd(points, line.beginPosition).lines.Add(line);
                var endPoint = FindOrAdd(points, line.endPosition);
                if (line.type != LineInfo.Type.OneWay)
                {
                    endPoint.lines.Add(line);
                }
            }
            return points;
        }

        static PointInfo FindOrAdd(List<PointInfo> points, Vector2 position)
        {
            // Unity's Vector2 == treats nearly equal positions as equal, so endpoints that differ
            // only slightly merge into one point.
            var point = points.FirstOrDefault(p => p.position == position);
            if (point == null)
            {
                point = new PointInfo { position = position };
                points.Add(point);
            }
            return point;
        }
    }
}
