/*
 * Keeps a list of debug markers and draws each as a cube scaled from a shared unit mesh and tinted
 * per ball. AddDebugBall appends and MoveDebugBall repositions by ID. Render creates the
 * BasicEffect and the cube vertices on its first call that has balls, then issues one draw per
 * ball with its own world matrix and tint. g_LineManager.Render calls it through GET right after
 * drawing its lines.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace NORTALOR.RENDERING_3D
{
    /// <summary>
    /// Keeps the debug balls and draws each as a small tinted cube.
    /// </summary>
    public class BallManager
    {
        /// <summary>
        /// The single shared instance that AddDebugBall, MoveDebugBall and g_LineManager.Render go
        /// through.
        /// </summary>
        public static BallManager GET = new BallManager();

        /// <summary>Edge length of a ball of scale one, in blocks.</summary>
        public const float BallSize = 0.1f;

        /// <summary>
        /// IDs are not checked for uniqueness, so several balls may share one ID and MoveDebugBall
        /// moves them together.
        /// </summary>
        public List<DebugBall> Balls = new List<DebugBall>();

        /// <summary>
        /// Built on the first Render that has balls, because a BasicEffect needs the GraphicsDevice
        /// that only Render receives.
        /// </summary>
        private BasicEffect BallEffect;
        private VertexPositionColor[] CubeVertices;

        public void AddDebugBall(Vector3 in_Position, Vector3 in_Tint, Vector3 in_Scale, int in_ID)
        {
            Balls.Add(new DebugBall(in_Position, in_Tint, in_Scale, in_ID));
        }

        /// <summary>Moves every ball with that ID; false when there is none.</summary>
        public bool MoveDebugBall(int in_ID, Vector3 in_Position)
        {
            // The loop does not stop at the first match, so every ball with the ID moves; the
            // result is false only when none matched.
            bool found = false;
            for (int i = 0; i < Balls.Count; i++)
            {
                if (Balls[i].ID == in_ID)
                {
                    Balls[i].Position = in_Position;
                    found = true;
                }
            }
            return found;
        }

        public void Render(GraphicsDevice in_Device, Matrix in_View, Matrix in_Projection)
        {
            // Returning here also delays creating the effect and the mesh until a ball exists.
            if (Balls.Count == 0)
                return;

            // The effect stays bound to the device passed on this first call.
            if (BallEffect == null)
            {
                BallEffect = new BasicEffect(in_Device);
                BallEffect.VertexColorEnabled = true;
                BallEffect.LightingEnabled = false;
                CubeVertices = BuildCube();
            }

            BallEffect.View = in_View;
            BallEffect.Projection = in_Projection;

            for (int i = 0; i < Balls.Count; i++)
            {
                DebugBall ball = Balls[i];
                // Scale is applied before translation so the cube stays centred on the ball; a
                // scale of (1,1,1) gives an edge of 0.1 blocks, and (2,1,1) stretches it to 0.2
                // along X.
                BallEffect.World = Matrix.CreateScale(ball.Scale * BallSize) * Matrix.CreateTranslation(ball.Position);
                // With lighting off, BasicEffect multiplies each vertex colour by DiffuseColor, so
                // a tint of (1,0,0) on a face shaded 0.7 draws as (0.7,0,0).
                BallEffect.DiffuseColor = ball.Tint;

                foreach (EffectPass pass in BallEffect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    // 6 faces of 6 vertices give 36 vertices, drawn as 36 / 3 = 12 triangles.
                    in_Device.DrawUserPrimitives(PrimitiveType.TriangleList, CubeVertices, 0, CubeVertices.Length / 3);
                }
            }
        }

        /// <summary>A unit cube centred on the origin, each face a shade of white so its shape reads without lighting.</summary>
        private static VertexPositionColor[] BuildCube()
        {
            Vector3[] normals = { Vector3.Up, Vector3.Down, Vector3.Left, Vector3.Right, Vector3.Forward, Vector3.Backward };
            float[] shades = { 1f, 0.45f, 0.7f, 0.8f, 0.6f, 0.9f };
            List<VertexPositionColor> vertices = new List<VertexPositionColor>(36);

            for (int f = 0; f < normals.Length; f++)
            {
                Vector3 n = normals[f];
                // Rotating the components of an axis vector gives a vector perpendicular to it: Up
                // (0,1,0) gives (1,0,0), and the cross product then gives (0,0,-1).
                Vector3 side1 = new Vector3(n.Y, n.Z, n.X);
                Vector3 side2 = Vector3.Cross(n, side1);
                Color shade = new Color(new Vector3(shades[f]));

                // Half of n reaches the face's plane and half of each side vector reaches its
                // edges, so the corners sit at ±0.5 and the cube has edge 1; for Up, a is
                // (-0.5,0.5,0.5).
                Vector3 a = (n - side1 - side2) / 2f;
                Vector3 b = (n - side1 + side2) / 2f;
                Vector3 c = (n + side1 + side2) / 2f;
                Vector3 d = (n + side1 - side2) / 2f;

                // The quad a-b-c-d is split into two triangles along the diagonal a–c.
                vertices.Add(new VertexPositionColor(a, shade));
                vertices.Add(new VertexPositionColor(b, shade));
                vertices.Add(new VertexPositionColor(c, shade));
                vertices.Add(new VertexPositionColor(a, shade));
                vertices.Add(new VertexPositionColor(c, shade));
                vertices.Add(new VertexPositionColor(d, shade));
            }

            return vertices.ToArray();
        }
    }
}
