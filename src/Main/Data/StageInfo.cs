using System;
using System.Collections.Generic;

namespace Main.Data
{
    [Serializable]
    public class StageInfo
    {
        public List<LineInfo> lines = new List<LineInfo>();

        // Rebuilt from the lines by GameRootController
        public List<PointInfo> points = new List<PointInfo>();

        // The solution route as points, start first: one entry per point reached
        public List<PointInfo> hint = new List<PointInfo>();
    }
}
