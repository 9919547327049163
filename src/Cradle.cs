/*
 * Moves a hazard around a fixed circle and now and then spawns a BouncyBall at its centre. While
 * it overlaps the linked Plasma, it heals it by one point per tick. It flickers between four
 * random frames. id sets its starting angle, and TimeSlip restores that angle and hp.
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
    class Cradle : Nasty
    {
        // input
        private Plasma plasma;

        // private
        int id;
        /// <summary>
        /// rotate is the angle, counted in units that wrap at 4096; frame and changeframe drive the
        /// random flicker.
        /// </summary>
        int rotate;
        int frame;
        int changeframe;
        
        public Cradle(Vector pos, int id, Plasma plasma)
        {
            this.pos = pos;
            this.startpos = pos;
            this.id = id;
            this.plasma = plasma;
            this.tex = ContentStore.gfx.cradle[0];
            this.size = new Vector(tex.Value.Width << Global.pixel, tex.Value.Height << Global.pixel);
            TimeSlip();
        }
        public override void Update(LevelInfo info)
        {
            // test - dead?
            if (this.dead) return;

            // Steps of 8 wrap at 4096, so one full circuit takes 512 ticks.
            if ((rotate += 8) == 4096) rotate = 0;
            // The circle is centred on pixel (1290, 1800) with a radius of 480 pixels.
            int x = 1290 + (int)(480 * Global.DJsin(rotate));
            int y = 1800 + (int)(480 * Global.DJcos(rotate));
            this.pos = new Vector(x << Global.pixel, y << Global.pixel);

            // The seed mixes the tick with id, so cradles in the same tick draw different values.
            // A roll below 48 out of 32768 gives about a 0.15% spawn chance per tick.
            Random rnd = new Random(Global.gametime * (id + 3));
            if (rnd.Next(32768) < 48)
            {
                info.objects.Add(new BouncyBall(this.Centre));
            }

            // test - hit plasma
            if (Hit(plasma))
            {
                plasma.Heal();
                Star.CreateNew(Centre, 1);
                // The zap sound plays only when the low three bits of ticker are zero, one tick in
                // eight.
                if ((Global.ticker & 7) == 0)
                    Sound.PlaySound("zap", Centre);
            }

            // animate
            if (--changeframe < 0)
            {
                frame = Global.rnd.Next(4);
                // A new frame is held for 3 to 6 ticks: a changeframe of 2 reaches -1 on the third
                // decrement.
                changeframe = 2 + Global.rnd.Next(4);
            }
            this.tex = ContentStore.gfx.cradle[frame];

            base.Update(info);
        }
        public override void Draw(Map map, SpriteBatch batch)
        {
            // The sprite flips vertically over the middle half of the cycle (1024 to 3072) and
            // horizontally for the rest.
            if (rotate > 1024 && rotate < 3072)
                effects = SpriteEffects.FlipVertically;
            else
                effects = SpriteEffects.FlipHorizontally;
            base.Draw(map, batch);
        }
        public override bool TimeSlip()
        {
            // id * 1024 puts cradles a quarter of the 4096 cycle apart.
            rotate = id * 1024;
            hp = 100;
            return base.TimeSlip();
        }
    }
}
