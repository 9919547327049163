/*
 * Moves a hazard up and down about its start point along a sine of a turning angle, with an
 * amplitude of maxdist pixels and a speed of rotatespeed per tick. It plays a six-frame animation
 * from one of two sprite sets, chosen by facingright. TimeSlip resets the angle and hp.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace Timeslip
{
    class Stinger : Nasty
    {

        // input
        private int maxdist;
        private int rotate;
        private int rotatespeed;
        private bool facingright;

        // internal
        private int frame;
        public Stinger(Vector pos, int maxdist, int rotatespeed, bool facingright)
        {
            // input
            this.pos = pos;
            this.startpos = pos;
            this.tex = ContentStore.gfx.stinger[0];
            this.size = new Vector(tex.Value.Width << Global.pixel, tex.Value.Height << Global.pixel);
            this.maxdist = maxdist;
            this.rotatespeed = rotatespeed;
            this.facingright = facingright;    
            
            TimeSlip();
        }
        public override void Update(LevelInfo info)
        {
            if (this.dead) return;

            // Position is rebuilt from startpos each tick rather than accumulated. It uses rotate
            // before the angle advances, so the first tick after TimeSlip sits at startpos.
            this.pos = startpos;
            this.pos.y += ((int) (maxdist * Global.DJsin(rotate))) << Global.pixel;
            
            // A single subtraction keeps rotate in 0..4095 while rotatespeed is between 0 and
            // 4095.
            if ((rotate += rotatespeed) >= 4096) rotate -= 4096;

            if (++frame == 18) frame = 0;
            // frame / 3 gives 0..5, and left-facing stingers use textures 6..11.
            int f = frame / 3;
            if (!facingright) f += 6;
            this.tex = ContentStore.gfx.stinger[f];

            base.Update(info);
        }
        public override bool TimeSlip() 
        {
            rotate = 0;
            // Stingers restart with 16 hp.
            hp = 16;
            return base.TimeSlip();
        }
    }
}
