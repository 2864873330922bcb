/*
 * A serializable integer 2D coordinate with length and distance helpers and component arithmetic.
 * Multiplying by a float yields a Vector2, which is how GridBase halves Size * Scale for its mid
 * point. Equality by == compares both components.
 */
using UnityEngine;

namespace WelbeVel
{
    /// <summary>
    /// A 2D coordinate data type. (Needed for the 2D grids)
    /// </summary>
    [System.Serializable]
    public struct IntVector2
    {
        public int x;
        public int y;

        #region Constructor

        public IntVector2(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        #endregion

        #region Properties

        /// <summary>
        /// This uses x*x+y*y, so for (3,4) it gives 5.
        /// </summary>
        public float Magnitude { get { return Mathf.Sqrt(x * x + y * y); } }

        /// <summary>
        /// Squared length without the root: (3,4) gives 25. It is computed in int, so it overflows
        /// once x*x+y*y passes int.MaxValue.
        /// </summary>
        public float SqrDistance { get { return x * x + y * y; } }

        #endregion

        #region Static

        /// <summary>
        /// This uses the component differences (a.x-b.x, a.y-b.y).
        /// </summary>
        public static float Distance(IntVector2 a, IntVector2 b)
        {
            // For (1,2) and (4,6) the differences are 3 and 4, so the result is 5.
            return Mathf.Sqrt(((a.x - b.x) * (a.x - b.x)) + ((a.y - b.y) * (a.y - b.y)));
        }

        /// <summary>
        /// Returns the squared distance between the two points: (1,2) and (4,6) give 25.
        /// </summary>
        public static float SqrMagnitude(IntVector2 a, IntVector2 b)
        {
            return (((a.x - b.x) * (a.x - b.x)) + ((a.y - b.y) * (a.y - b.y)));
        }

        #endregion

        #region Operator

        /// <summary>
        /// Scaling returns a Vector2 so fractions survive: (3,4) times 0.5 gives (1.5, 2).
        /// </summary>
        public static Vector2 operator *(float a, IntVector2 b)
        {
            return new Vector2(a * b.x, a * b.y);
        }

        public static Vector2 operator *(IntVector2 a, float b)
        {
            return new Vector2(a.x * b, a.y * b);
        }

        public static IntVector2 operator +(IntVector2 a, IntVector2 b)
        {
            return new IntVector2(a.x + b.x, a.y + b.y);
        }

        public static IntVector2 operator -(IntVector2 a)
        {
            return new IntVector2(-a.x, -a.y);
        }

        public static IntVector2 operator -(IntVector2 a, IntVector2 b)
        {
            return new IntVector2(a.x - b.x, a.y - b.y);
        }

        public static bool operator ==(IntVector2 a, IntVector2 b)
        {
            return (a.x == b.x && a.y == b.y);
        }

        public static bool operator !=(IntVector2 a, IntVector2 b)
        {
            return (a.x != b.x || a.y != b.y);
        }

        /// <summary>
        /// Uses ValueType's field-by-field comparison, which agrees with == for boxed IntVector2
        /// values.
        /// </summary>
        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion
    }
}
