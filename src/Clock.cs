/*
 * Draws the on-screen clock: a face sprite centred near the top of the screen and a hand whose
 * angle is the fraction Global.gametime / Global.MAX_GAMETIME of a full turn. The hand therefore
 * makes one full turn over a whole run. The face goes through a private SpriteBatch, and the hand
 * is drawn after that batch ends, as raw lines through Geometry.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Timeslip
{
    class Clock
    {
        private static SpriteBatch batch;

        private const int HAND_LENGTH = 20;
        /// <summary>
        /// Runs on first use of Clock, so Global.graphics must already hold a graphics device by
        /// then.
        /// </summary>
        static Clock()
        {
            Clock.batch = new SpriteBatch(Global.graphics.GraphicsDevice);
        }

        public static void Draw()
        {
            Vector2 scrpos = new Vector2(Global.screenWidth / 2f, 96);
            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            DrawFace(batch, scrpos, Color.White);
            batch.End();
            DrawHand(scrpos, MathHelper.TwoPi * Global.gametime / Global.MAX_GAMETIME);
        }

        public static void DrawFace(SpriteBatch batch, Vector2 scrpos, Color color)
        {

            GameTex t = ContentStore.gfx.clock[0];
            t.Draw(batch, scrpos, color, 0, t.Centre, 1.0f, SpriteEffects.None, 0.0f);
        }
        public static void DrawHand(Vector2 scrpos, float angle)
        {
            // The hand is three parallel lines for thickness: two offset half a unit to either
            // side, perpendicular to the angle, and one from the centre, each HAND_LENGTH long.
            Vector2 p0 = scrpos - Global.AngleDistToVector(angle + MathHelper.PiOver2, 0.5f);
            Vector2 p1 = scrpos + Global.AngleDistToVector(angle + MathHelper.PiOver2, 0.5f);
            Vector2 p2 = p0 + Global.AngleDistToVector(angle, HAND_LENGTH);
            Vector2 p3 = p1 + Global.AngleDistToVector(angle, HAND_LENGTH);
            Vector2 p4 = scrpos + Global.AngleDistToVector(angle, HAND_LENGTH);
            Geometry.DrawColorLine(p0, p2, Color.Black, Color.Black);
            Geometry.DrawColorLine(p1, p3, Color.Black, Color.Black);
            Geometry.DrawColorLine(scrpos, p4, Color.Black, Color.Black);
        }

    }
}
