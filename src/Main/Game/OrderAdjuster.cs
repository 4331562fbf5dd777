using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Main.Game
{
    /// <summary>
    /// The lines' drawing order: drawn lines above undrawn ones, else the order they were added.
    /// </summary>
    public class OrderAdjuster : MonoBehaviour
    {
        private readonly List<LineController> lines = new List<LineController>();

        public void Clear()
        {
            lines.Clear();
        }

        public void AddLine(LineController line)
        {
            lines.Add(line);
        }

        public void OrderAll()
        {
            var ordered = lines.OrderBy(line => line.drawLineCount > 0).ToList();
            for (int i = 0; i < ordered.Count; i++)
            {
                ordered[i].transform.SetSiblingIndex(i);
            }
        }
    }
}
