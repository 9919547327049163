/*
 * Runs the boss: an animated target whose hp Cradle restores through Heal. Once dead, it plays a
 * 200-tick burst of blood, stars and sound, then scrolls the credits. deadcount links the two
 * phases: Update counts it down to zero, and only then does Update advance creditpos and DrawHUD
 * draw the text. DrawHUD is separate from Draw and paints a vertical health bar, plus the credits
 * once deadcount is zero, through the object's own SpriteBatch. TimeSlip refills hp and restarts
 * the animation.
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
    class Plasma : Nasty
    {
        // internal
        private const int MAX_HP = 128;
        /// <summary>
        /// An owned SpriteBatch used only by DrawHUD for the credits text, separate from the batch
        /// passed to Draw.
        /// </summary>
        private SpriteBatch batch;
        /// <summary>
        /// Runs 0..47, giving eight ticks per plasma texture.
        /// </summary>
        private int frame;

        // credits
        private string[] credits = new string[]
        {
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "congratulations you ",
            " have restored the  ",
            " time line back to  ",
            " normal and can now ",
            " return to a normal ",
            "   peaceful life    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            " or at least until  ",
            " the next universe  ",
            " threatening hazard ",
            "   comes your way   ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            " this game was made ",
            "         by         ",
            "                    ",
            "                    ",
            "    alex carter     ",
            "    programming     ",
            "    game concept    ",
            "    level design    ",
            "                    ",
            "                    ",
            "    sam fletcher    ",
            "  updated graphics  ",
            "                    ",
            "                    ",
            "    jo whitfield    ",
            " original graphics  ",
            "                    ",
            "                    ",
            "   chris dunmore    ",
            "       music        ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "     thanks to      ",
            "                    ",
            "                    ",
            "   my mum and dad   ",
            "                    ",
            "                    ",
            "   terry bolton     ",
            " for converting the ",
            "       sound        ",
            "                    ",
            "                    ",
            "   chris dunmore    ",
            "for playtesting the ",
            "        game        ",
            "                    ",
            "                    ",
            "    pat ellison     ",
            "for playtesting the ",
            "        game        ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "  general mentions  ",
            "                    ",
            "                    ",
            " group for my team  ",
            "   project at uni   ",
            "                    ",
            "    lee hartley     ",
            "   dana kirkwood    ",
            "    max pemberton   ",
            "   nico andreadis   ",
            "                    ",
            "                    ",
            "   for giving me    ",
            " discounts on games ",
            "   rob castleton    ",
            "                    ",
            "                    ",
            "  everyone who did  ",
            " level 3 computing  ",
            " science at glasgow ",
            "    uni in 98/99    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "      the end       ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
            "                    ",
        };
        /// <summary>
        /// The number of pixels scrolled, at 40 per credits line; the cap of 4680 stops the scroll
        /// with entry 117 in the top row.
        /// </summary>
        private int creditpos;
        /// <summary>
        /// Ticks of death burst left; reaching 0 switches Update to credits scrolling and makes
        /// DrawHUD draw the credits.
        /// </summary>
        private int deadcount = 200;

        public Plasma(Vector pos)
        {
            this.pos = pos;
            this.startpos = pos;
            this.tex = ContentStore.gfx.plasma[0];
            this.size = new Vector(tex.Value.Width << Global.pixel, tex.Value.Height << Global.pixel);
            this.batch = new SpriteBatch(Global.graphics.GraphicsDevice);
            TimeSlip();
        }
        public override void Update(LevelInfo info)
        {            
            if (dead)
            {
                // when reach end of level, "die" out of screen
                if (deadcount > 0)
                {
                    // On the last burst tick the boss is moved to Vector.Zero, and the 16 extra
                    // blood bursts are placed around that new Centre.
                    if (--deadcount == 0)
                    {
                        pos = Vector.Zero;
                        for (int i = 0; i < 16; ++i)                        
                            Blood.CreateNew(GetRndPos(), 1);
                    }
                    // The ouch sound plays one tick in eight, while a blood burst and a star burst
                    // spawn every tick of the 200.
                    if ((Global.ticker & 7) == 0)
                        Sound.PlaySound("ouch", Centre);
                    Blood.CreateNew(GetRndPos(), 1);
                    Star.CreateNew(GetRndPos(), 1);
                    // Returning here skips the animation and base.Update for the whole burst.
                    return;
                }
                else
                {
                    // credits
                    if (creditpos < 4680)
                        creditpos++;
                    return;
                }
            }

            // 48 ticks per loop spread over six textures.
            if (++frame == 48) frame = 0;
            tex = ContentStore.gfx.plasma[frame / 8];

            base.Update(info);
        }
        private Vector GetRndPos()
        {
            // Returns a random point near Centre, offset -32..31 pixels in x and -80..79 pixels in
            // y, each scaled by Global.pixel.
            Vector v = Centre;
            v.x += (Global.rnd.Next(64) - 32) << Global.pixel;
            v.y += (Global.rnd.Next(160) - 80) << Global.pixel;
            return v;
        }
        public void DrawHUD()
        {
            // The bar spans x 128..160, from the screen's vertical middle down to 64 pixels above
            // the bottom.
            Vector2 top = new Vector2(128, Global.screenHeight / 2);
            Vector2 bottom = new Vector2(128 + 32, Global.screenHeight - 64);

            // The filled height is proportional to hp and computed in float, so it is not
            // truncated. For example, a screenHeight of 720 gives a span of 296, so hp 64 fills
            // 148 pixels and the green starts at y 508.
            float hpsize = (bottom.Y - top.Y) * hp / MAX_HP;
            Vector2 hptop = new Vector2(128, bottom.Y - hpsize);

            Geometry.DrawColorRect(hptop, bottom, Color.Green);                        
            // Four LightGreen lines outline the full bar whatever the current hp.
            Geometry.DrawColorLine(new Vector2(top.X, top.Y), new Vector2(bottom.X, top.Y),
               Color.LightGreen, Color.LightGreen);
            Geometry.DrawColorLine(new Vector2(bottom.X, top.Y), new Vector2(bottom.X, bottom.Y),
                Color.LightGreen, Color.LightGreen);
            Geometry.DrawColorLine(new Vector2(bottom.X, bottom.Y), new Vector2(top.X, bottom.Y),
               Color.LightGreen, Color.LightGreen);
            Geometry.DrawColorLine(new Vector2(top.X, bottom.Y), new Vector2(top.X, top.Y),
               Color.LightGreen, Color.LightGreen);
            if (deadcount == 0)
            {
                // The offset -(creditpos % 40) moves the text smoothly between row steps. For
                // example, creditpos 85 gives ci 2 and y -5, so entry 2 is drawn at -5 and entry 3
                // at 35.
                Vector2 pos = new Vector2(Global.screenWidth / 2, -(creditpos % 40));
                int ci = creditpos / 40;

                batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                // 19 rows at 40 pixels cover 760 pixels. Indexes outside credits are skipped but
                // still advance y, so the rows stay aligned.
                for (int i = ci; i < ci + 19; ++i)
                {                   
                    if (i >= 0 && i < credits.Length)
                        Global.DrawString(batch, pos, credits[i], Color.White, true);                    
                    pos.Y += 40;
                }
                   
                batch.End();
            }
        }
        public void Heal()
        {
            // Adds one hp per call, clamped at MAX_HP.
            if (++hp > MAX_HP) hp = MAX_HP;
        }
        public override void Draw(Map map, SpriteBatch batch)
        {            
            // Draws at Centre with the texture's centre as origin, with no rotation or flip and
            // without base.Draw.
            map.DrawOnMap(batch, tex.Value,
                    Centre, 0.0f, tex.Value.Centre, Vector2.One, false);                    
        }
        public override void BeenShot(bool fromleft)
        {
            base.BeenShot(fromleft);

            // A killing shot moves the boss back to startpos, where the death burst then plays.
            if (dead)
                pos = startpos;
        }
        public override bool TimeSlip()
        {   
            // Resets the animation and refills hp before the base reset runs.
            frame = 0;
            hp = MAX_HP;
            return base.TimeSlip();
        }
    }
}
