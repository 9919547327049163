using System;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Timeslip.Tests
{
    [Collection("Game")]
    public class MenuTests
    {
        readonly GameFixture game;

        public MenuTests(GameFixture game)
        {
            this.game = game;
            // as on a new start: the first select signs in and opens storage
            game.Run(() =>
            {
                Gamer.SignedInGamers.Clear();
                Global.storagestate = StorageState.Unknown;
            });
        }

        /// <summary>
        /// Location of the save file inside the fixture's save folder, where the game writes once
        /// storage is open.
        /// </summary>
        string SaveFile { get { return Path.Combine(game.SaveFolder, "SavedGames", "Timeslip", "savegame.dat"); } }

        /// <summary>
        /// Writes a 28-byte save and then sets the in-memory flags to the opposite of the file's
        /// values. Each assert can only pass if the first select really loaded that file. Because
        /// byte 27 is 0, NewGfx must come out false.
        /// </summary>
        [Fact]
        public void FirstSelectSignsInOpensStorageLoadsTheSaveAndOpensTheItem()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SaveFile));
            byte[] save = new byte[28];
            save[1] = 1;            // level 1 complete
            save[24 + 0] = 1;       // secret 0 found
            File.WriteAllBytes(SaveFile, save);     // last byte: original graphics
            game.Run(() =>
            {
                Gamer.SignedInGamers.Clear();
                Global.storagestate = StorageState.Unknown;
                SaveGame.Complete[1] = false;
                SaveGame.Secrets[0] = false;
                ContentStore.NewGfx = true;
            });

            game.ChooseMenu(1);

            Assert.True(Input.PlayerSignedIn(Input.player));
            Assert.Equal(StorageState.Storing, Global.storagestate);
            Assert.True(SaveGame.Complete[1]);
            Assert.True(SaveGame.Secrets[0]);
            Assert.False(ContentStore.NewGfx);
            Assert.IsType<Options>(game.SubMenu);
            // Puts NewGfx back to true for later tests sharing the fixture.
            game.Run(() => ContentStore.NewGfx = true);
        }

        /// <summary>
        /// Up from the first item wraps to the last, index 4. After trial simulation is switched
        /// off and one frame has run, two Up taps must end on index 2.
        /// </summary>
        [Fact]
        public void UpAndDownWrapAndSkipDisabledItems()
        {
            game.NewTitle();
            game.Tap(Keys.Up);
            Assert.Equal(4, GameFixture.Get<int>(game.Title, "selected"));
            game.Run(() => Guide.SimulateTrialMode = false);
            try
            {
                game.Frames(1);
                game.Tap(Keys.Up);
                game.Tap(Keys.Up);
                Assert.Equal(2, GameFixture.Get<int>(game.Title, "selected"));
            }
            finally
            {
                game.Run(() => Guide.SimulateTrialMode = true);
            }
        }

        /// <summary>
        /// Walks the Options rows top to bottom. Right on the first row flips NewGfx and swaps the
        /// text of message 5. Holding Right or Left for ten frames moves sound or music volume by
        /// 0.1 in total, checked to three decimal places because of float sums. Enter on the fourth
        /// row toggles full screen. Leaving writes the save, where byte 27 is 1 when NewGfx is
        /// true: with newgfx true, NewGfx is now false, so the byte is 0.
        /// </summary>
        [Fact]
        public void OptionsChangeGraphicsVolumesAndSaveOnLeaving()
        {
            game.ChooseMenu(1);
            bool newgfx = ContentStore.NewGfx;
            game.Tap(Keys.Right);
            Assert.Equal(!newgfx, ContentStore.NewGfx);
            Assert.Equal(newgfx ? "      a goblin      " : "      a gnome       ", GameFixture.Get<string[][]>(typeof(Message), "messages")[5][1]);

            game.Tap(Keys.Down);
            float volume = Sound.SoundVolume;
            game.Press(Keys.Right);
            game.Frames(10);
            game.ReleaseAll();
            Assert.Equal(volume + 0.1f, Sound.SoundVolume, 3);
            game.Tap(Keys.Down);
            volume = Sound.MusicVolume;
            game.Press(Keys.Left);
            game.Frames(10);
            game.ReleaseAll();
            Assert.Equal(volume - 0.1f, Sound.MusicVolume, 3);
            game.Tap(Keys.Down);
            game.Tap(Keys.Enter);
            Assert.True(Global.graphics.IsFullScreen);
            game.Tap(Keys.Enter);
            Assert.False(Global.graphics.IsFullScreen);

            // Escape is tapped with 12 as its second argument. Afterwards no submenu may be open
            // and the save must already be on disk.
            game.Tap(Keys.Escape, 12);
            Assert.Null(game.SubMenu);
            Assert.Equal(newgfx ? 0 : 1, File.ReadAllBytes(SaveFile)[27]);

            // Reopening Options and pressing Enter on the first row flips the graphics back to the
            // starting value.
            game.ChooseMenu(1);
            game.Tap(Keys.Enter);
            Assert.Equal(newgfx, ContentStore.NewGfx);
        }

        [Fact]
        public void MoreGamesOpensTheMakersPageInTheBrowser()
        {
            string bin = Path.Combine(game.SaveFolder, "bin");
            string opened = Path.Combine(game.SaveFolder, "opened");
            Directory.CreateDirectory(bin);
            File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" > " + opened + "\n");
            // Octal 755 gives the owner read, write and execute and everyone else read and
            // execute, so the script can run.
            File.SetUnixFileMode(Path.Combine(bin, "xdg-open"), (UnixFileMode)Convert.ToInt32("755", 8));
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
            try
            {
                game.ChooseMenu(2);
                // Polls for up to five seconds (50 × 100 ms), as the file may appear only after
                // ChooseMenu returns.
                for (int i = 0; i < 50 && !File.Exists(opened); i++) System.Threading.Thread.Sleep(100);
                Assert.Equal("http://www.evlatec.example", File.ReadAllText(opened).Trim());
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        /// <summary>
        /// The constructor left no gamer signed in, so item 3 must set the two error lines and
        /// leave the game in trial.
        /// </summary>
        [Fact]
        public void UnlockWithoutAPurchasingProfileShowsTheErrorAndStaysTrial()
        {
            game.ChooseMenu(3);
            Assert.Equal("A valid profile must be", GameFixture.Get<string>(game.Title, "errstr0"));
            Assert.Equal("used to purchase the game", GameFixture.Get<string>(game.Title, "errstr1"));
            Assert.True(Global.Trial);
        }

        /// <summary>
        /// Item 4 opens SureQuit, and an Escape tap with 12 as its second argument closes it. The
        /// second time, Enter is held and the title's Update is called once by hand after
        /// Input.Update, so its return value can be caught before the fixture's loop acts on it.
        /// </summary>
        [Fact]
        public void QuitAsksAndConfirmingQuits()
        {
            game.ChooseMenu(4);
            Assert.IsType<SureQuit>(game.SubMenu);
            game.Tap(Keys.Escape, 12);
            Assert.Null(game.SubMenu);

            game.ChooseMenu(4);
            TitleScreen title = game.Title;
            int result = -1;
            game.Press(Keys.Enter);
            // the title screen's answer is what ends the program: 0 quits
            game.Run(() => { Input.Update(); result = title.Update(); });
            // Releases Enter so later tests do not start with a key held.
            game.ReleaseAll();
            Assert.Equal(0, result);
        }
    }
}
