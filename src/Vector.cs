/*
 * Defines movement directions as bit flags that combine, and an integer fixed-point vector with
 * Global.pixel fraction bits. The vector converts to and from XNA's float Vector2 in pixels, and
 * it supports adding, subtracting and dividing by an integer.
 */
using System;
using Microsoft.Xna.Framework;

namespace Timeslip
{
    /// <summary>
    /// Flags let one value report several sides at once, for example Left | Down = 9.
    /// </summary>
    [Flags]
    enum Direction
    {
        None = 0,
        Left = 1,
        Right = 2,
        Up = 4,
        Down = 8
    }

    /// <summary>
    /// A position or speed in 16.16 fixed point pixels.
    /// </summary>
    struct Vector
    {
        public int x;
        public int y;

        public static readonly Vector Zero = new Vector(0, 0);

        public Vector(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public Vector(Vector2 pixels)
        {
            // The cast truncates toward zero: with 16 fraction bits, 1.5 pixels gives 98304.
            x = (int)(pixels.X * (1 << Global.pixel));
            y = (int)(pixels.Y * (1 << Global.pixel));
        }

        public static Vector operator +(Vector a, Vector b)
        {
            return new Vector(a.x + b.x, a.y + b.y);
        }

        public static Vector operator -(Vector a, Vector b)
        {
            return new Vector(a.x - b.x, a.y - b.y);
        }

        public static Vector operator /(Vector a, int d)
        {
            // Each component is divided separately and truncated toward zero.
            return new Vector(a.x / d, a.y / d);
        }

        public Vector2 Convert
        {
            get { return new Vector2(x / (float)(1 << Global.pixel), y / (float)(1 << Global.pixel)); }
        }

        /// <summary>
        /// Shifting floors rather than truncates, so x = -1 gives MainX -1, where dividing would
        /// give 0.
        /// </summary>
        public int MainX { get { return x >> Global.pixel; } }
        public int MainY { get { return y >> Global.pixel; } }

        public float MainDist()
        {
            return Convert.Length();
        }
    }
}
