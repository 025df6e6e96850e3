using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Craft_World.Vertex
{
	/// <summary>
	/// Block vertex: position, a grey light level as vertex colour, and a texture coordinate.
	/// </summary>
	public struct VertexPositionColorTexture : IVertexType
	{
		public Vector3 Position;
		public Color Color;
		public Vector2 TextureCoordinate;

		/// <summary>
		/// Light as a byte (0..255) from the lighting data.
		/// </summary>
		public VertexPositionColorTexture(Vector3 in_Position, ref byte in_Light, ref Vector2 in_TextureCoordinate)
		{
			this.Position = in_Position;
			// The light goes into all three colour channels with full alpha, for example 128 gives
			// mid grey.
			this.Color = new Color(in_Light, in_Light, in_Light, (byte)255);
			this.TextureCoordinate = in_TextureCoordinate;
		}

		/// <summary>
		/// Light as a float (0..1).
		/// </summary>
		public VertexPositionColorTexture(Vector3 in_Position, ref float in_Light, ref Vector2 in_TextureCoordinate)
		{
			this.Position = in_Position;
			// Float light covers the same range, so 0.5 gives roughly mid grey.
			this.Color = new Color(in_Light, in_Light, in_Light, 1f);
			this.TextureCoordinate = in_TextureCoordinate;
		}

		/// <summary>
		/// Offsets follow the field order: Position takes 12 bytes at 0, Color 4 bytes at 12, and
		/// the coordinate starts at 16, making 24 bytes in all.
		/// </summary>
		public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0), new VertexElement(12, VertexElementFormat.Color, VertexElementUsage.Color, 0), new VertexElement(16, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0));

		VertexDeclaration IVertexType.VertexDeclaration
		{
			get
			{
				return VertexDeclaration;
			}
		}

		public override string ToString()
		{
			// Rounded to one decimal with no separators, for example "X: 1.5Y: 2Z: 3".
			return "X: " + (float)Math.Round((double)this.Position.X, 1) + "Y: " + (float)Math.Round((double)this.Position.Y, 1) + "Z: " + (float)Math.Round((double)this.Position.Z, 1);
		}
	}
}
