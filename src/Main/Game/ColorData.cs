/*
 * Works out stage colours from a world and an area. Reset copies the current numbers from
 * SceneData, and the point and drawing-line getters use those copies, so Reset must run before
 * them.
 */
using System;
using UnityEngine;

namespace Main.Game
{
    [Serializable]
    public class ColorData
    {
        // One plain colour per area
        private static readonly Color[] AreaColors =
        {
            new Color(0.95f, 0.45f, 0.45f), new Color(0.95f, 0.65f, 0.35f), new Color(0.9f, 0.8f, 0.3f),
            new Color(0.55f, 0.8f, 0.4f), new Color(0.35f, 0.75f, 0.65f), new Color(0.4f, 0.65f, 0.9f),
            new Color(0.5f, 0.5f, 0.9f), new Color(0.7f, 0.5f, 0.85f), new Color(0.9f, 0.5f, 0.7f),
            new Color(0.6f, 0.6f, 0.6f),
        };

        private int worldNumber;
        private int areaNumber;

        public void Reset()
        {
            worldNumber = SceneData.Instance.WorldNumber;
            areaNumber = SceneData.AreaNumber;
        }

        /// <summary>
        /// The luminous world (1 and later) uses the darker shade of the area's colour.
        /// </summary>
        public Color GetAreaColor(int world, int area)
        {
            // Areas wrap around the ten colours, so area 12 takes index 2.
            var color = AreaColors[area % AreaColors.Length];
            // World 0 keeps the colour, and any other world halves each channel: (0.95, 0.45,
            // 0.45) becomes (0.475, 0.225, 0.225).
            var shade = world == 0 ? 1f : 0.5f;
            return new Color(color.r * shade, color.g * shade, color.b * shade);
        }

        public Color GetDrawLineColor()
        {
            var color = GetAreaColor(worldNumber, areaNumber);
            // The three-argument Color has alpha 1, which is lowered here to 0.6.
            color.a = 0.6f;
            return color;
        }

        public Color GetPointColor()
        {
            return GetAreaColor(worldNumber, areaNumber);
        }
    }
}
