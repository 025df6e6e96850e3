/*
 * Vertex layout that pairs a packed texture coordinate with a position and exposes it to the
 * graphics device through IVertexType.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace Craft_World.Vertex
{
	/// <summary>
	/// Custom vertex structure for drawing textured shapes.
	/// </summary>
	public struct VertexPositionTexture : IVertexType
	{
		public NormalizedShort2 TextureCoordinate;
		public Vector3 Position;

		public override string ToString()
		{
			return "X: " + (float)Math.Round(this.Position.X, 1) + "Y: " + (float)Math.Round(this.Position.Y, 1) + "Z: " + (float)Math.Round(this.Position.Z, 1);
		}

		public VertexPositionTexture(ref Vector3 in_Position, ref Vector2 in_TextureCoordinate)
		{
			this.Position = in_Position;
			// NormalizedShort2 stores each component as a signed 16-bit fraction of 1, so texture
			// coordinates are meant to lie between -1 and 1.
			this.TextureCoordinate = new NormalizedShort2(in_TextureCoordinate);
		}

		/// <summary>
		/// The texture coordinate takes 4 bytes at offset 0, so the position starts at offset 4,
		/// matching the field order above.
		/// </summary>
		public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(new VertexElement(0, VertexElementFormat.NormalizedShort2, VertexElementUsage.TextureCoordinate, 0), new VertexElement(4, VertexElementFormat.Vector3, VertexElementUsage.Position, 0));

		VertexDeclaration IVertexType.VertexDeclaration
		{
			get
			{
				return VertexDeclaration;
			}
		}

	}
}
