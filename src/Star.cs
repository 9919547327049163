/*
 * Keeps a fixed pool of 32 particle sprites that CreateNew hands out round-robin. Each launches
 * upward with a random sideways speed, then falls under constant gravity while spinning, and
 * disables itself when its lifetime runs out. Init must run before CreateNew, which indexes the
 * static list.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace Timeslip
{
    class Star : GameObject
    {
        /// <summary>
        /// A shared ring of stars; nextstar is the next slot to reuse, oldest first.
        /// </summary>
        private static Star[] list;
        private static int nextstar;

        private int lifetime;

        public static Star[] Init()
        {
            list = new Star[32];
            for (int i = 0; i < list.Length; ++i)
                list[i] = new Star();

            return list;
        }        
        public static void CreateNew(Vector pos, int count)
        {
            while (count-- > 0)
            {
                // Slots are reused even while still live, so asking for more than 32 in one call
                // restarts some stars twice.
                Star s = list[nextstar++];
                if (nextstar == list.Length) nextstar = 0;
                s.Start(pos);
            }
        }

        public Star() : base()
        {
            this.tex = ContentStore.gfx.star[0];
            this.size = new Vector(tex.Value.Width << Global.pixel, tex.Value.Height << Global.pixel);
            // Pool entries stay disabled until Start.
            flags |= Flags.Disabled;
        }
        public void Start(Vector pos)
        {
            this.pos = pos;
            flags &= ~Flags.Disabled;

            tex = ContentStore.gfx.star[0];
            // Shifts pos back by half the texture so the star is centred on the requested point.
            this.pos.x -= (tex.Value.Width / 2) << Global.pixel;
            this.pos.y -= (tex.Value.Height / 2) << Global.pixel;
            // x speed falls in -131072..131064 and y speed in -524280..-262144, so the launch is
            // always upward.
            this.vector.x = (Global.rnd.Next(32768) - 16384) << 3;
            this.vector.y = -(32768 + Global.rnd.Next(32768)) << 3;
            this.angle = Global.RndFloat() * MathHelper.TwoPi;

            lifetime = 96;
        }
        public override void Update(LevelInfo info)
        {
            if ((flags & Flags.Disabled) != 0) return;

            // Constant gravity: a launch speed between -262144 and -524280 keeps the star rising
            // for 10 to 21 ticks.
            this.vector.y += 24576;
            this.pos += vector;
            angle += 0.2f;

            // The post-decrement tests 96 down to 0, so a star lives for 97 updates.
            if (lifetime-- == 0)
                flags |= Flags.Disabled;
        }
        public override bool TimeSlip()
        {
            // Hides every star.
            flags |= Flags.Disabled;
            return base.TimeSlip();
        }
    }
}
