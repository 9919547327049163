/*
 * Base for enemies, adding a start position, hit points and a dead flag to GameObject. Being shot
 * spawns blood and kills the enemy at zero hp; Kill parks it at the origin. TimeSlip returns it,
 * alive, to its start for the next run. Late in a run it also flashes a clock marker at its start
 * position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Timeslip
{
    class Nasty : GameObject
    {
        protected Vector startpos;
        protected int hp;
        protected bool dead;
        protected int deadtime = (Global.MAX_GAMETIME + 1);

        public Nasty()
        {
        }
        public bool Dead
        {
            get { return this.dead; }
        }

        public override void Draw(Map map, SpriteBatch batch)
        {
            if (Global.gametime > 1472)
            {
                // Bit 16 of gametime alternates every 16 ticks, giving the blink; the clock
                // texture is scaled to this enemy's size.
                if ((Global.gametime & 16) == 0)
                {
                    GameTex t = ContentStore.gfx.clock[0];
                    Vector2 scale = new Vector2((float)size.MainX / t.Width, (float)size.MainY / t.Height);
                    map.DrawOnMap(batch, ContentStore.gfx.clock[0], this.startpos, 0, new Vector2(0, 0), scale, false);
                }
            }
            if (this.dead)
                return;
            base.Draw(map, batch);
        }
        public virtual void BeenShot(bool fromleft)
        {
            Blood.CreateNew(this.Centre, 1);
            // Death happens only on the shot that takes hp from 1 to 0.
            if (--this.hp == 0)
            {
                Blood.CreateNew(this.Centre, 4);
                this.Kill();
            }
        }

        public override bool TimeSlip()
        {
            this.pos = this.startpos;
            this.vector = Vector.Zero;
            this.dead = false;
            return base.TimeSlip();
        }

        protected void Kill()
        {
            this.pos = Vector.Zero;
            this.dead = true;
        }
    }
}
