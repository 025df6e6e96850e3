/*
 * Collects box outlines into a static vertex list under a lock, so AddBox can be called without an
 * instance. Render copies the list into a reusable buffer, clears it and draws it as a line list,
 * then draws the debug balls with the same matrices. A box therefore shows for exactly one Render
 * after it was added.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NORTALOR.RENDERING_2D;

namespace NORTALOR.RENDERING_3D
{
    /// <summary>
    /// Collects line boxes during the frame (AddBox) and draws them once with a BasicEffect (Render),
    /// followed by the debug balls.
    /// </summary>
    public class g_LineManager
    {
        /// <summary>
        /// The instance whose Render draws the queued lines and then the balls.
        /// </summary>
        public static g_LineManager GET = new g_LineManager();

        private static readonly List<VertexPositionColor> LineVertices = new List<VertexPositionColor>();
        private static readonly object LineLock = new object();

        private BasicEffect LineEffect;
        /// <summary>
        /// Grows to the largest frame seen and never shrinks.
        /// </summary>
        private VertexPositionColor[] DrawBuffer = new VertexPositionColor[0];

        /// <summary>Adds the twelve edges of a box of in_Size centred on in_Center, drawn on the next Render.</summary>
        public static void AddBox(Vector3 in_Center, Vector3 in_Size, Color in_Color)
        {
            Vector3 h = in_Size / 2f;
            Vector3[] c = new Vector3[8];
            for (int i = 0; i < 8; i++)
            {
                // Bits 0, 1 and 2 of i choose the X, Y and Z side; i = 5 (binary 101) is the
                // corner at +X, -Y, +Z.
                c[i] = in_Center + new Vector3((i & 1) == 0 ? -h.X : h.X, (i & 2) == 0 ? -h.Y : h.Y, (i & 4) == 0 ? -h.Z : h.Z);
            }

            lock (LineLock)
            {
                for (int i = 0; i < 8; i++)
                {
                    // each corner joins the corners that differ from it in one axis
                    for (int bit = 1; bit < 8; bit <<= 1)
                    {
                        // Each edge is added once, from the corner with that bit clear: 8 corners
                        // × 3 bits / 2 = 12 edges, or 24 vertices.
                        if ((i & bit) == 0)
                        {
                            LineVertices.Add(new VertexPositionColor(c[i], in_Color));
                            LineVertices.Add(new VertexPositionColor(c[i | bit], in_Color));
                        }
                    }
                }
            }
        }

        public void Render(Matrix in_View, Matrix in_Projection)
        {
            GraphicsDevice device = g_Camera2D.Device;
            // Returning before the lock leaves the queued lines for a later Render, and no balls
            // are drawn on this call.
            if (device == null)
                return;

            if (LineEffect == null)
            {
                LineEffect = new BasicEffect(device);
                LineEffect.VertexColorEnabled = true;
                LineEffect.LightingEnabled = false;
            }

            int count;
            lock (LineLock)
            {
                count = LineVertices.Count;
                // Entries past count may be left over from an earlier, larger frame; the draw
                // reads only the first count.
                if (DrawBuffer.Length < count)
                    DrawBuffer = new VertexPositionColor[count];
                LineVertices.CopyTo(DrawBuffer);
                // Clearing inside the lock means a box added during the copy lands in the next
                // frame, not in neither.
                LineVertices.Clear();
            }

            if (count > 0)
            {
                LineEffect.World = Matrix.Identity;
                LineEffect.View = in_View;
                LineEffect.Projection = in_Projection;

                foreach (EffectPass pass in LineEffect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    // Two vertices per line, so count / 2 lines.
                    device.DrawUserPrimitives(PrimitiveType.LineList, DrawBuffer, 0, count / 2);
                }
            }

            BallManager.GET.Render(device, in_View, in_Projection);
        }
    }
}
