using Microsoft.Xna.Framework;

namespace Timeslip
{
	/// <summary>
	/// Dust particles come from a fixed ring of 32 reused objects, so nothing is allocated while
	/// playing.
	/// </summary>
	class Dust : GameObject
	{
		static Dust[] list;
		static int nextdust;

		int frame;

		/// <summary>
		/// The returned array is added to the level's objects so that they get updated and drawn.
		/// </summary>
		static public Dust[] Init()
		{
			list = new Dust[32];
			for(int i = 0; i < list.Length; i++)
			{
				list[i] = new Dust();
			}

			return list;
		}

		static public void CreateNew(Vector pos, int count)
		{
			// initialise the object
			while(count-- > 0)
			{
				Dust o = list[nextdust++];
				// Wraps around the ring; a burst of more than 32 restarts the oldest particles.
				if(nextdust == list.Length) nextdust = 0;
				o.Start(pos);
			}
		}

		public Dust()
		{
			tex = ContentStore.gfx.dust[0];
			// Positions and sizes are 16.16 fixed point, hence the shift left by Global.pixel.
			size = new Vector(tex.Value.Width << Global.pixel, tex.Value.Height << Global.pixel);
			flags |= Flags.Disabled;
		}

		public void Start(Vector pos)
		{
			// set up
			this.pos = pos;
			flags &= ~Flags.Disabled;
			tex = ContentStore.gfx.dust[0];

			// centre on the position
			this.pos.x -= (tex.Value.Width/2) << Global.pixel;
			this.pos.y -= (tex.Value.Height/2) << Global.pixel;

			// parameters
			vector.x = ((Global.rnd.Next(32768) - 16384) << 3);
			// The particle always starts moving upward, at a speed between 128*1024 and 128*1024 +
			// 131068.
			vector.y = -(((Global.rnd.Next(32768) << 2)) + 128 * 1024);

			// anim
			frame = 16 + Global.rnd.Next(16);
		}

		public override void Update(LevelInfo info)
		{
			if((flags & Flags.Disabled) != 0) return;

			// gravity
			vector.y += 16384;

			// move
			pos += vector;

			// anim
			if(++frame == 32)
			{
				flags |= Flags.Disabled;
			}

			// Runs even on the frame that disables the particle; frame/4 is then 8, so the dust
			// strip needs a frame 8 to index.
			tex = ContentStore.gfx.dust[frame/4];
		}

		public override bool TimeSlip()
		{
			// disable this object permanently
			flags |= Flags.Disabled;
			return base.TimeSlip();
		}
	}
}
