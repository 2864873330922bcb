using UnityEngine;

namespace WelbeVel.Grid
{
    /// <summary>
    /// Square-cell grid; the origin is at a corner and cell centres sit at (index + 0.5) * Scale in
    /// local x and z.
    /// </summary>
    public abstract class GridBase : MonoBehaviour
    {
        [Tooltip("The size of each grid block")]
        public float Scale = 1;

        [Tooltip("The size of the grid (Grid will always be a square)")]
        public IntVector2 Size = new IntVector2();

        #region Public Methodes

        /// <summary>
        /// Get the index (<see cref="IntVector2"/>) of the selected world coordinate.
        /// </summary>
        /// <param name="worldPosition"></param>
        /// <param name="clamp">Set true if you want to clamp the index between 0 and max size</param>
        /// <returns></returns>
        public IntVector2 GetGridIndex(Vector3 worldPosition, bool clamp = true)
        {
            Vector3 localPosition = transform.InverseTransformPoint(worldPosition);
            // From here on, units are cells.
            localPosition /= Scale;

            //Get x and y between 0.0f and 1.0f
            //Minus 0.5f is needed as a correction  otherwise it will round the wrong way
            float x = (localPosition.x - 0.5f) / (Size.x - 1);
            float y = (localPosition.z - 0.5f) / (Size.y - 1);

            //Clamp betwen 0 and 1
            x = clamp ? Mathf.Clamp01(x) : x;
            y = clamp ? Mathf.Clamp01(y) : y;

            IntVector2 gridPoint = new IntVector2()
            {
                //Round the value according to the grid size.
                x = Mathf.RoundToInt((Size.x - 1) * x),
                y = Mathf.RoundToInt((Size.y - 1) * y)
            };

            return gridPoint;
        }

        /// <summary>
        /// Calculate the local size of the grid and return the mid point as a 2D vector.
        /// </summary>
        /// <returns></returns>
        public Vector2 GetLocalMidPoint()
        {
            // Returns local (x, y) where y is the grid's depth, which maps to local z.
            return Size * Scale / 2;
        }

        /// <summary>
        /// Calculate the world size of the grid and return the mid point as a 2D vector.
        /// </summary>
        /// <returns></returns>
        public Vector2 GetWorldMidPoint()
        {
            // The result is returned as the world (x, z) of the mid point.
            Vector2 localMid = GetLocalMidPoint();
            Vector3 worldMid = transform.TransformPoint(new Vector3(localMid.x, 0, localMid.y));
            return new Vector2(worldMid.x, worldMid.z);
        }

        /// <summary>
        /// Check if the given world position is inside of the grid.
        /// </summary>
        /// <param name="worldPosition"></param>
        /// <returns></returns>
        public bool PointInGrid(Vector3 worldPosition)
        {
            Vector3 localPosition = transform.InverseTransformPoint(worldPosition);
            localPosition /= Scale;

            float x = localPosition.x / Size.x;
            float y = localPosition.z / Size.y;

            // Strict comparisons exclude points that lie exactly on the grid's edge.
            if(x > 0 && x < 1 && y > 0 && y < 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Always returns true.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public bool PointInGrid(IntVector2 index)
        {
            return true;
        }

        /// <summary>
        /// Get the world point according to a given world position. The conversion will include rounding for snapping.
        /// </summary>
        /// <param name="worldPosition"></param>
        /// <returns></returns>
        public Vector3 GetWorldPoint(Vector3 worldPosition)
        {
            // Unclamped, so positions outside the grid snap to cells outside it.
            return GetWorldPoint(GetGridIndex(worldPosition, false));
        }

        /// <summary>
        /// Get the world point according to a given grid index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public Vector3 GetWorldPoint(IntVector2 index)
        {
            Vector2 localPoint = new Vector2();
            localPoint.x = index.x + 0.5f;
            localPoint.y = index.y + 0.5f;
            // Index (2,3) with Scale 2 gives local (5, 7), the centre of that cell.
            localPoint *= Scale;

            return transform.TransformPoint(new Vector3(localPoint.x, 0, localPoint.y));
        }

        #endregion

        #region Monobehaviour methodes

        protected virtual void OnDrawGizmos()
        {
            Vector3 size = new Vector3();
            size.x = Scale;
            size.z = Scale;
            Gizmos.DrawWireCube(transform.position, size);
        }

        #endregion
    }
}
