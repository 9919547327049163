/*
 * Holds the frames of one sprite and hands them out as GameTex values by frame number. The frames
 * are either cut from a single sheet on a fixed grid or kept as separate textures. Only the grid
 * constructor sets gridx, so the indexer slices imgs[0] when it is set and otherwise returns
 * imgs[frame] whole.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Timeslip
{
	class GameTexStrip
	{
		Texture2D[] imgs;

		int mulx;
		int muly;
		bool gappy;

		public Texture2D Tex { get { return imgs[0]; } }

		public GameTexStrip(Texture2D tex)
		{
			imgs = new Texture2D[1];
			imgs[0] = tex;
		}

		public GameTexStrip(ContentManager content, string file)
		{
			imgs = new Texture2D[1];
			imgs[0] = content.Load<Texture2D>(file);
		}

		// negative grid dimensions = has spaces around
		int gridx = -1, gridy = -1;
		public GameTexStrip(ContentManager content, string file, int gridx, int gridy)
		{
			imgs = new Texture2D[1];
			imgs[0] = content.Load<Texture2D>(file);

			if(gridx > 0)
			{
				this.gridx = gridx;
				this.gridy = gridy;
				gappy = false;
			}
			else
			{
				this.gridx = -gridx;
				this.gridy = -gridy;
				gappy = true;
			}

			// Cell size in pixels comes from integer division, so a 100-wide sheet in 3 columns
			// gives 33-pixel cells and the leftover pixel is never used.
			mulx = imgs[0].Width / this.gridx;
			muly = imgs[0].Height / this.gridy;
		}

		public GameTexStrip(ContentManager content, string file, string framestr, int maxframes)
		{
			imgs = new Texture2D[maxframes];
			for(int i=0; i<maxframes; i++)
			{
				// The frame number is formatted with framestr, so "00" loads file00, file01 and so
				// on up to maxframes - 1.
				string frame = file + i.ToString(framestr);
				imgs[i] = content.Load<Texture2D>(frame);
			}
		}

		public GameTexStrip(ContentManager content, string[] files)
		{
			int count = files.Length;
			imgs = new Texture2D[count];
			for(int i=0; i<count; i++)
			{
				// A null name leaves that slot null, and indexing it returns a GameTex with no
				// texture.
				if(files[i] == null) continue;
				imgs[i] = content.Load<Texture2D>(files[i]);
			}
		}

		public GameTex this[int frame]
		{
			get
			{
				if(gridx != -1)
				{
					// Frames run left to right and then down; with 4 columns, frame 5 is column 1,
					// row 1.
					int x = frame % gridx;
					int y = frame / gridx;

					Rectangle rect = new Rectangle(x * mulx, y * muly, mulx, muly);

					if(gappy)
					{
						// Gappy frames trim 2 pixels from each side, so a 32-pixel cell yields a
						// 28-pixel frame starting 2 pixels in.
						rect.X += 2;
						rect.Y += 2;
						rect.Width -= 4;
						rect.Height -= 4;
					}
					
					return new GameTex(imgs[0], rect);
				}
				return new GameTex(imgs[frame]);
			}
		}
	}
}
