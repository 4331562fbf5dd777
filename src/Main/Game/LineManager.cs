using System;
using UnityEngine;

namespace Main.Game
{
    public static class LineManager
    {
        /// <summary>
        /// Fits the rect to the line from begin to end: centre at the midpoint, width the length, rotated along the line.
        /// A height above 0 sets the thickness; otherwise it stays.
        /// </summary>
        public static void SetLineTransform(RectTransform rect, Vector2 begin, Vector2 end, float height = 0)
        {
            var direction = end - begin;
            rect.localPosition = (begin + end) / 2;
            rect.sizeDelta = new Vector2(direction.magnitude, height > 0 ? height : rect.sizeDelta.y);
            rect.localEulerAngles = new Vector3(0, 0, (float)(Math.Atan2(direction.y, direction.x) * 180 / Math.PI));
        }
    }
}
