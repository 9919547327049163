/*
 * Drives a bouncing hazard that moves diagonally at a fixed speed and cycles three electric-sprite
 * frames. Each tick it negates the velocity component on any axis for which MoveVector reports a
 * direction. Its diagonal is picked once at construction from a Random seeded with the game time.
 * TimeSlip returns true without running the base reset.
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
    class BouncyBall : Nasty
    {
        // private
        private int frame;

        public BouncyBall(Vector pos)
        {
            this.pos = pos;
            // startpos is set to (-100, -100) pixels, scaled by Global.pixel like pos and size,
            // rather than to the spawn point.
            startpos = new Vector(-100 << Global.pixel, -100 << Global.pixel);
            this.tex = ContentStore.gfx.elec[0];
            this.size = new Vector(tex.Value.Width << Global.pixel, tex.Value.Height << Global.pixel);

            // The seed is Global.gametime, so balls created in the same tick all pick the same
            // diagonal.
            Random rnd = new Random(Global.gametime);

            switch (rnd.Next(4))
            {
                case 0: this.vector = new Vector(4 << Global.pixel, -4 << Global.pixel); break;
                case 1: this.vector = new Vector(4 << Global.pixel, 4 << Global.pixel); break;
                case 2: this.vector = new Vector(-4 << Global.pixel, 4 << Global.pixel); break;
                case 3: this.vector = new Vector(-4 << Global.pixel, -4 << Global.pixel); break;
            }
        }
        public override void Update(LevelInfo info)
        {
            // test - dead?
            if (this.dead) return;

            // update x and y
            Direction dir = MoveVector(info);

            // A reported Left or Right bit negates x, and an Up or Down bit negates y on its own,
            // so both axes can flip in one tick.
            if ((dir & (Direction.Left | Direction.Right)) != 0)
                this.vector.x = -this.vector.x;
            if ((dir & (Direction.Up | Direction.Down)) != 0)
                this.vector.y = -this.vector.y;

            // frame runs 0..11, so frame / 4 shows elec[0], elec[1] and elec[2] for four ticks
            // each.
            if (++frame == 12) frame = 0;
            this.tex = ContentStore.gfx.elec[frame / 4];

            base.Update(info);
        }        
        public override void Draw(Map map, SpriteBatch batch)
        {
            // The sprite is mirrored while x velocity is positive.
            if (vector.x > 0)
                effects = SpriteEffects.FlipHorizontally;
            else
                effects = SpriteEffects.None;

            base.Draw(map, batch);
        }
        public override bool TimeSlip()
        {
            // Returns true without calling base.TimeSlip.
            return true;
        }
    }
}
