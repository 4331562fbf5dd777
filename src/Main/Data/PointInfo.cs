using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Main.Data
{
    [Serializable]
    public class PointInfo
    {
        public Vector2 position;

        // The lines that may be drawn from this point (PointManager)
        [NonSerialized] public List<LineInfo> lines = new List<LineInfo>();

        /// <summary>
        /// このポイントから other へ引ける線、なければ null
        /// </summary>
        public LineInfo GetLine(Vector2 other)
        {
            return lines.FirstOrDefault(line => line.beginPosition == other || line.endPosition == other);
        }
    }
}
