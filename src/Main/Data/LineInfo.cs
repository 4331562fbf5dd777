/*
 * Serializable line data: its kind and its end positions; a OneWay line is drawn from begin to
 * end.
 */
using System;
using UnityEngine;

namespace Main.Data
{
    [Serializable]
    public class LineInfo
    {
        public enum Type
        {
            Normal,
            OneWay,
            Twice,
        }

        public Type type;
        public Vector2 beginPosition;
        public Vector2 endPosition;
    }
}
