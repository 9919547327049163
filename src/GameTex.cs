/*
 * Wraps one texture plus an optional source rectangle, so a single frame of a sprite sheet can be
 * measured, read and drawn like a whole texture. With no rectangle every member falls back to the
 * full texture; with one, sizes, texture coordinates, pixel data and drawing use only that region.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Timeslip
{
	struct GameTex
	{
		Texture2D tex;
		Rectangle? srcrect;

		public Texture2D Tex { get { return tex; } }
		public Rectangle? Rect { get { return srcrect; } }

		/// <summary>
		/// Gives the rectangle's top-left as a fraction of the texture size; a rectangle at left 32
		/// on a 128-wide texture yields X 0.25, and no rectangle means the whole texture from 0,0.
		/// </summary>
		public Vector2 TexCoordTL
		{
			get
			{
				if(srcrect.HasValue)
				{
					float x, y;
					x = (float) srcrect.Value.Left / tex.Width;
					y = (float) srcrect.Value.Top / tex.Height;

					return new Vector2(x, y);
				}
				return Vector2.Zero;
			}
		}

		/// <summary>
		/// Bottom-right counterpart; a 16-wide rectangle at left 32 on a 128-wide texture gives X
		/// 48/128 = 0.375, and no rectangle gives 1,1.
		/// </summary>
		public Vector2 TexCoordBR
		{
			get
			{
				if(srcrect.HasValue)
				{
					float x, y;
					x = (float) srcrect.Value.Right / tex.Width;
					y = (float) srcrect.Value.Bottom / tex.Height;

					return new Vector2(x, y);
				}
				return Vector2.One;
			}
		}

		public GameTex(Texture2D texture)
		{
			tex = texture;
			srcrect = null;
		}

		public GameTex(Texture2D texture, Rectangle srcrect)
		{
			tex = texture;
			this.srcrect = srcrect;
		}

		// returns only the subset of data in the srcrect area if present
		public void GetData(ref Color[] data)
		{
			// simple case
			if(!srcrect.HasValue)
			{
				tex.GetData(data);
				return;
			}

			// grab pixels
			Color[] pixels = new Color[tex.Width * tex.Height];
			// The whole texture is read first and the region copied out, so data must hold at
			// least Width times Height entries in either case.
			tex.GetData(pixels);

			// transfer what we need
			for(int y=0; y<srcrect.Value.Height; y++)
			{
				for(int x=0; x<srcrect.Value.Width; x++)
				{
					// Row-major indexing: rectangle pixel x 3, y 2 with left 10, top 20 on a
					// 100-wide texture reads pixels[22*100 + 13].
					Color c = pixels[((srcrect.Value.Top + y) * tex.Width) + (srcrect.Value.Left + x)];
					data[(y * srcrect.Value.Width) + x] = c;
				}
			}
		}

		public int Width
		{
			get
			{
				if(srcrect.HasValue) return srcrect.Value.Width;
				return tex.Width;
			}
		}

		public int Height
		{
			get
			{
				if(srcrect.HasValue) return srcrect.Value.Height;
				return tex.Height;
			}
		}

		public Vector2 Size
		{
			get
			{
				return new Vector2(Width, Height);
			}
		}

		public Vector2 Centre
		{
			get
			{
				// Integer division, so a 15-pixel-wide frame has centre X 7.
				return new Vector2(Width / 2, Height / 2);
			}
		}

		public void Draw(SpriteBatch batch, Vector2 pos, Color color)
		{
			// A null srcrect makes SpriteBatch draw the whole texture.
			batch.Draw(tex, pos, srcrect, color);
		}

		public void Draw(SpriteBatch batch, Vector2 pos, Color color, float angle, Vector2 origin, float scale = 1, SpriteEffects effect = SpriteEffects.None, float depth = 0)
		{
			batch.Draw(tex, pos, srcrect, color, angle, origin, scale, effect, depth);
		}

		public void Draw(SpriteBatch batch, Vector2 pos, Color color, float angle, Vector2 origin, Vector2 scale, SpriteEffects effect = SpriteEffects.None, float depth = 0)
		{
			batch.Draw(tex, pos, srcrect, color, angle, origin, scale, effect, depth);
		}
	}
}
