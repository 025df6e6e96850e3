using Microsoft.Xna.Framework;

namespace Craft_World.Cameras
{
    /// <summary>
    /// The camera's view frustum with its eight corners kept in cornerArray
    /// (0-3 on the near plane, 4-7 on the far plane, in BoundingFrustum's order).
    /// </summary>
    public class Frustum
    {
        public readonly Vector3[] cornerArray = new Vector3[BoundingFrustum.CornerCount];

        private readonly BoundingFrustum InternalFrustum = new BoundingFrustum(Matrix.Identity);

        /// <summary>
        /// The corners are recomputed into the same array on every call. References to cornerArray
        /// stay valid and always match the last matrix set.
        /// </summary>
        public void SetMatrix(Matrix in_ViewProjection)
        {
            InternalFrustum.Matrix = in_ViewProjection;
            InternalFrustum.GetCorners(cornerArray);
        }

        public ContainmentType Contains(BoundingBox in_Box)
        {
            return InternalFrustum.Contains(in_Box);
        }
    }
}
