/*
 * Runs a pause menu that reads menu input each frame and draws a title with three stacked option
 * images, the selected one wobbling. Update moves the selection and advances the phase that Draw
 * reads, so the wobble only moves while Update is called each frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Timeslip
{
    class PauseMenu
    {
        SpriteBatch batch;
        int selected;
        float cycle;

        public PauseMenu()
        {
            batch = new SpriteBatch(Global.graphics.GraphicsDevice);
        }
        public enum Option
        {
            None,
            Return,
            ExitMenu,
            QuitLibrary
        }
        public Option Update()
        {
            if (Input.ButtonHit(Input.GameButton.MenuSelect))
                return (Option)(selected + 1);
            if (Input.ButtonHit(Input.GameButton.MenuUp) && selected > 0)
                selected--;
            if (Input.ButtonHit(Input.GameButton.MenuDown) && selected < 2)
                selected++;

            // The phase is never wrapped; Sin keeps the scale between 0.8 and 1.2.
            cycle += 0.2f;

            return Option.None;
        }
        public void Draw()
        {
            const float TILT = 0.2f;
            Vector2 pos = new Vector2(Global.screenWidth / 2, 200);
            float sc;
            GameTex tex = ContentStore.pausemenu[0];
            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            tex.Draw(batch, pos, Color.White, 0, tex.Centre);
            pos.Y = 360;

            for (int i = 0; i < 3; i++)
            {
                Vector2 scale = Vector2.One;
                if (i == selected)
                {
                    sc = (float)Math.Sin(cycle) * TILT;
                    // Width and height move in opposite directions: sc = 0.2 gives 1.2 wide and
                    // 0.8 tall.
                    scale.X = 1 + sc;
                    scale.Y = 1 - sc;
                }
                // Textures 1..3 are the options, drawn 80 pixels apart, below the title at index
                // 0.
                tex = ContentStore.pausemenu[1 + i];
                tex.Draw(batch, pos, Color.White, 0, tex.Centre, scale);
                pos.Y += 80;
            }

            batch.End();
        }
    }
}
