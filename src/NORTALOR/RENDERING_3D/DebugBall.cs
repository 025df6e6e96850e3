using Microsoft.Xna.Framework;

namespace NORTALOR.RENDERING_3D
{
    /// <summary>
    /// A marker placed in the world for debugging (console: addball, moveball, removeball).
    /// </summary>
    public class DebugBall
    {
        /// <summary>
        /// IDs need not be unique. MoveDebugBall moves every ball that has the ID.
        /// </summary>
        public int ID;
        public Vector3 Position;
        public Vector3 Tint;
        public Vector3 Scale;

        public DebugBall(Vector3 in_Position, Vector3 in_Tint, Vector3 in_Scale, int in_ID)
        {
            Position = in_Position;
            Tint = in_Tint;
            Scale = in_Scale;
            ID = in_ID;
        }
    }
}
