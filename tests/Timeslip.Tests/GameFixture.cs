using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Timeslip.Tests
{
    /// <summary>
    /// One game for all tests, started as Program starts it, on a thread of its own: its graphics
    /// context belongs to that thread, so every call into the game goes through Run. Keys are
    /// pressed by changing the key list that MonoGame's keyboard reads.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        internal TimeslipGame Game;
        internal readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "timeslip-tests-" + Guid.NewGuid().ToString("N"));
        readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        readonly Thread thread;
        List<Keys> keys;

        public GameFixture()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", SaveFolder);
            thread = new Thread(() =>
            {
                foreach (Action action in work.GetConsumingEnumerable()) action();
            });
            thread.Start();
            Run(() =>
            {
                Game = new TimeslipGame();
                Game.IsFixedTimeStep = false;
                Game.RunOneFrame();
                keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            });
        }

        public void Run(Action action)
        {
            ExceptionDispatchInfo error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    done.Set();
                });
                done.Wait();
            }
            error?.Throw();
        }

        public void Press(params Keys[] pressed)
        {
            Run(() => keys.AddRange(pressed));
        }

        public void Release(params Keys[] released)
        {
            Run(() => keys.RemoveAll(k => Array.IndexOf(released, k) != -1));
        }

        public void ReleaseAll()
        {
            Run(() => keys.Clear());
        }

        /// <summary>
        /// Runs ticks of the game; draw false skips drawing, for long stretches of play.
        /// </summary>
        public void Frames(int count, bool draw = true)
        {
            Run(() =>
            {
                for (int i = 0; i < count; i++)
                {
                    if (!draw) Game.SuppressDraw();
                    Game.RunOneFrame();
                }
            });
        }

        public void Tap(Keys key, int framesafter = 1)
        {
            Press(key);
            Frames(1);
            Release(key);
            Frames(framesafter);
        }

        public void Dispose()
        {
            Run(() => Game.Dispose());
            work.CompleteAdding();
            thread.Join();
            if (Directory.Exists(SaveFolder)) Directory.Delete(SaveFolder, true);
        }

        internal static T Get<T>(object owner, string field)
        {
            Type type = owner as Type ?? owner.GetType();
            return (T)type.GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).GetValue(owner);
        }

        internal static void Set(object owner, string field, object value)
        {
            Type type = owner as Type ?? owner.GetType();
            type.GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).SetValue(owner, value);
        }

        internal TitleScreen Title { get { return Get<TitleScreen>(Game, "titlescreen"); } }
        internal ISubMenu SubMenu { get { return Get<ISubMenu>(Title, "submenu"); } }

        /// <summary>
        /// Back to a fresh title screen with no keys held.
        /// </summary>
        internal void NewTitle(Level.UpdateAction action = Level.UpdateAction.None)
        {
            ReleaseAll();
            Run(() =>
            {
                Set(Game, "level", null);
                Set(Game, "titlescreen", new TitleScreen(action));
            });
            Frames(1);
        }

        /// <summary>
        /// Chooses a main menu item from a fresh title screen, as a player would.
        /// </summary>
        public void ChooseMenu(int item)
        {
            NewTitle();
            for (int i = 0; i < item; i++) Tap(Keys.Down);
            Tap(Keys.Enter, 5);
        }
        internal Level Level { get { return Get<Level>(Game, "level"); } }
        internal static int MessageShown { get { return Get<int>(typeof(Message), "message"); } }
        internal static int SelectedMarker { get { return Get<int>(Get<object>(typeof(PlayGame), "markerselect"), "level"); } }

        internal LevelInfo Info { get { return Get<LevelInfo>(Level, "info"); } }
        internal Player Player { get { return Info.player; } }

        /// <summary>
        /// Starts a level as the game does when the map hands it one. Levels above 2 are not in
        /// the trial: a test that plays them switches the marketplace stand-in itself.
        /// </summary>
        internal void StartLevel(int level)
        {
            ReleaseAll();
            Run(() =>
            {
                Guide.SimulateTrialMode = level <= 2;
                Global.invulnerable = false;
                Set(Game, "titlescreen", null);
                Set(Game, "level", new Level(level));
            });
            Frames(1);
        }

        /// <summary>
        /// Moves an object to a position in pixels.
        /// </summary>
        internal void Place(GameObject obj, int x, int y)
        {
            Run(() => Set(obj, "pos", new Vector(x << Global.pixel, y << Global.pixel)));
        }

        internal T Find<T>() where T : GameObject
        {
            return (T)Info.objects.Find(o => o is T);
        }

        internal static bool Enabled(GameObject obj)
        {
            return ((int)Get<object>(obj, "flags") & 2) == 0;
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
