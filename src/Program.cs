/*
 * Runs the game as a fixed 50-tick-a-second loop in which each tick moves exactly one screen: the
 * level when one exists, otherwise the title screen. A level's returned action can quit, return to
 * a plain title screen, or pass the action on to a new title screen, while a positive title result
 * starts that level. Draw makes the same choice.
 */
using System;
using Microsoft.Xna.Framework;

namespace Timeslip
{
    static class Program
    {
        static void Main()
        {
            using (TimeslipGame game = new TimeslipGame())
                game.Run();
        }
    }

    /// <summary>
    /// Runs the title screen and the levels in turn, 50 ticks a second.
    /// </summary>
    class TimeslipGame : Game
    {
        TitleScreen titlescreen;
        Level level;

        public TimeslipGame()
        {
            Global.graphics = new GraphicsDeviceManager(this);
            Global.graphics.PreferredBackBufferWidth = Global.screenWidth;
            Global.graphics.PreferredBackBufferHeight = Global.screenHeight;
            Content.RootDirectory = "Content";
            // Dividing by 50.0 keeps this in floating point; 1 / 50 would be integer zero and give
            // no tick length.
            TargetElapsedTime = TimeSpan.FromSeconds(1 / 50.0);
            Window.Title = "Timeslip";
        }

        protected override void LoadContent()
        {
            ContentStore.LoadContent(Content);
            Sound.PlayMusic();
            titlescreen = new TitleScreen(Level.UpdateAction.None);
        }

        protected override void Update(GameTime gameTime)
        {
            Global.ticker++;
            Input.Update();
            Sound.Update();

            if (level != null)
            {
                Level.UpdateAction action = level.Update();
                // Finished counts as a plain return, so it goes back as None; any other action
                // except None is handed to the new title screen to act on.
                if (action == Level.UpdateAction.Quit)
                    Exit();
                else if (action == Level.UpdateAction.Finished)
                    StartTitle(Level.UpdateAction.None);
                else if (action != Level.UpdateAction.None)
                    StartTitle(action);
            }
            else
            {
                int result = titlescreen.Update();
                // A result of 0 exits, a positive result is the level number to start, and a
                // negative one keeps the title screen running.
                if (result == 0)
                    Exit();
                else if (result > 0)
                {
                    // Only one of titlescreen and level is set at a time, and Draw relies on that
                    // to pick a screen by checking level for null.
                    titlescreen = null;
                    level = new Level(result);
                }
            }
            base.Update(gameTime);
        }

        void StartTitle(Level.UpdateAction action)
        {
            level = null;
            titlescreen = new TitleScreen(action);
        }

        protected override void Draw(GameTime gameTime)
        {
            if (level != null) level.Draw();
            else titlescreen.Draw();
            base.Draw(gameTime);
        }
    }
}
