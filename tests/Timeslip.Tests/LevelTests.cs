/*
 * Plays level 1, and once level 7, through the shared fixture by holding keys and running ticks.
 * The tests then check position, coins, message numbers, the game clock, echoes, paradoxes, doors,
 * pausing and saving. Every test in the Game collection shares one game and its static state, such
 * as Global and SaveGame, and xUnit runs them one after another.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Timeslip.Tests
{
    /// <summary>
    /// Level 1: start tile (6,57) on the floor of row 58, hint at (8,57), a coin at (10,57),
    /// switch a on the block at (18,54), door 0 at (28,56) and (28,57), the exit at (38,57).
    /// </summary>
    [Collection("Game")]
    public class LevelTests
    {
        readonly GameFixture game;

        public LevelTests(GameFixture game)
        {
            this.game = game;
            // Runs before every test, giving each one a new level 1 with no keys held and one tick
            // already run.
            game.StartLevel(1);
        }

        [Fact]
        public void WalkingJumpingCoinsAndLandingDust()
        {
            game.Frames(10);
            Vector start = game.Player.Pos;
            // Row 58's floor is 58 * 40 = 2320, and 36 less (2284) is where the player stands on
            // it.
            Assert.Equal(58 * 40 - 36, start.MainY);
            Assert.Equal(0, GameFixture.MessageShown);

            game.Press(Keys.Right);
            game.Frames(45);
            game.ReleaseAll();
            Assert.True(game.Player.Pos.MainX > start.MainX + 100);
            Assert.True(game.Info.coins.Exists(c => c.Collected));
            Assert.Equal(17, GameFixture.MessageShown);

            game.Frames(30);
            game.Tap(Keys.Z, 5);
            Assert.True(game.Player.Pos.MainY < start.MainY - 40);
            // Polls for up to 80 ticks until an enabled Dust object appears on landing; only then
            // is the landing height checked.
            for (int i = 0; i < 80 && !game.Info.objects.Exists(o => o is Dust && GameFixture.Enabled(o)); i++) game.Frames(1);
            Assert.Equal(start.MainY, game.Player.Pos.MainY);
            Assert.Contains(game.Info.objects, o => o is Dust && GameFixture.Enabled(o));
        }

        [Fact]
        public void TheExitWantsEveryCoinThenTheWinIsSavedAndTheMapMovesOn()
        {
            game.Run(() =>
            {
                Global.storagestate = StorageState.Storing;
                Global.device = Microsoft.Xna.Framework.Storage.StorageDevice.EndShowSelector(
                    Microsoft.Xna.Framework.Storage.StorageDevice.BeginShowSelector(Input.player, null, null));
                Array.Clear(SaveGame.Complete);
                GameFixture.Set(typeof(PlayGame), "markerselect", GameFixture.Get<Array>(typeof(PlayGame), "markers").GetValue(0));
            });
            game.Place(game.Player, 38 * 40, 58 * 40 - 36);
            game.Frames(2);
            // With coins still uncollected, the exit shows message 1 and no win starts.
            Assert.Equal(1, GameFixture.MessageShown);
            Assert.Equal(0, Global.wonlevel);

            game.Run(() => game.Info.coins.ForEach(c => c.Collected = true));
            game.Frames(2);
            Assert.True(Global.wonlevel > 0);
            // After MAX_WON_LEVEL ticks the level closes, the map page shows and the selected
            // marker's level is 2.
            game.Frames(Global.MAX_WON_LEVEL);
            Assert.Null(game.Level);
            Assert.IsType<PlayGame>(game.SubMenu);
            Assert.Equal(2, GameFixture.SelectedMarker);
            Assert.True(SaveGame.Complete[1]);
            // Each flag takes one byte, so byte 1 is Complete[1], which shows that the win reached
            // the file.
            Assert.Equal(1, File.ReadAllBytes(Path.Combine(game.SaveFolder, "SavedGames", "Timeslip", "savegame.dat"))[1]);
        }

        [Fact]
        public void ASecretExitFindsItsSecretAndTheMapMovesToTheSecretLevel()
        {
            // level 7: secret exit 0 at (46,2), on the floor of row 3
            game.Run(() =>
            {
                Array.Clear(SaveGame.Secrets);
                GameFixture.Set(typeof(PlayGame), "markerselect", GameFixture.Get<Array>(typeof(PlayGame), "markers").GetValue(6));
                // Level 7 is outside the trial, so trial mode is switched off; the finally block
                // switches it back on for later tests.
                Microsoft.Xna.Framework.GamerServices.Guide.SimulateTrialMode = false;
            });
            try
            {
                game.StartLevel(7);
                game.Run(() => game.Info.coins.ForEach(c => c.Collected = true));
                game.Place(game.Player, 46 * 40, 3 * 40 - 36);
                game.Frames(Global.MAX_WON_LEVEL + 2);
                Assert.True(SaveGame.Secrets[0]);
                Assert.Equal(10, GameFixture.SelectedMarker);
            }
            finally
            {
                game.Run(() => Microsoft.Xna.Framework.GamerServices.Guide.SimulateTrialMode = true);
            }
        }

        [Fact]
        public void AtTheLoopsEndTimeSlipsAndTheEarlierRunReplaysAsAnEcho()
        {
            game.Press(Keys.Right);
            game.Frames(30, false);
            game.ReleaseAll();
            game.Frames(9, false);
            Assert.Equal(40, Global.gametime);
            Vector walked = game.Player.Centre;
            // StartLevel's tick plus 30 and 9 gives 40, and MAX_GAMETIME - 41 more leaves
            // MAX_GAMETIME - 1. The player is moved to column 30 first, and the next tick wraps
            // the clock to 0.
            game.Frames(Global.MAX_GAMETIME - 41, false);
            game.Place(game.Player, 30 * 40, 58 * 40 - 36);
            game.Frames(1);
            Assert.Equal(0, Global.gametime);
            Assert.NotNull(GameFixture.Get<object>(game.Level, "swirl"));
            Assert.Equal(18, GameFixture.MessageShown);
            Assert.True(game.Info.coins.Exists(c => c.Collected));

            // Forty more ticks bring the clock back to 40, where the first echo's centre should
            // match the player's earlier x.
            game.Frames(40);
            Assert.Equal(0, Global.paradox);
            object echoes = GameFixture.Get<object>(game.Player, "echoes");
            object first = ((System.Collections.IList)echoes)[0];
            Vector echo = (Vector)first.GetType().GetMethod("GetCentre").Invoke(first, null);
            Assert.Equal(40, Global.gametime);
            Assert.Equal(walked.x, echo.x);
        }

        [Fact]
        public void TouchingAnEchoIsAParadoxThatRestartsTheLevel()
        {
            // One tick from StartLevel plus MAX_GAMETIME - 1 reaches MAX_GAMETIME and wraps to 0.
            // The idle player meets its own echo, the clock holds at 0, and the Player is replaced
            // only on the MAX_PARADOX-th tick.
            game.Frames(Global.MAX_GAMETIME - 1, false);
            Assert.Equal(0, Global.gametime);
            Assert.Equal(Global.MAX_PARADOX, Global.paradox);
            Assert.Equal(2, GameFixture.MessageShown);
            Player before = game.Player;
            game.Frames(Global.MAX_PARADOX - 1);
            Assert.Same(before, game.Player);
            Assert.Equal(0, Global.gametime);
            game.Frames(1);
            Assert.NotSame(before, game.Player);
            Assert.Equal(0, Global.paradox);
            Assert.Equal(0, Global.gametime);
        }

        [Fact]
        public void AnEchoOnTheSwitchHoldsItsDoorOpen()
        {
            // Standing on switch a opens door 0, shown as a blank cell; stepping off closes it
            // again.
            game.Place(game.Player, 18 * 40, 55 * 40 - 36);
            game.Frames(100, false);
            Assert.Equal(' ', game.Info.map[28, 57]);
            game.Place(game.Player, 10 * 40, 58 * 40 - 36);
            game.Frames(2);
            Assert.Equal('0', game.Info.map[28, 57]);

            // 1 + 100 + 2 = 103 ticks so far, so this lands on MAX_GAMETIME, which wraps the clock
            // to 0.
            game.Frames(Global.MAX_GAMETIME - 103, false);
            Assert.Equal(0, Global.gametime);
            game.Place(game.Player, 24 * 40, 58 * 40 - 36);
            game.Frames(3);
            // The echo replays standing on the switch, so the door stays open without the player.
            // Once the replay leaves the switch the door shuts again, and there is no paradox.
            Assert.True(game.Info.doors.TrueForAll(d => d.Active));
            Assert.Equal(' ', game.Info.map[28, 57]);
            Assert.Equal(19, GameFixture.MessageShown);
            game.Frames(100);
            Assert.Equal('0', game.Info.map[28, 57]);
            Assert.Equal(0, Global.paradox);
        }

        [Fact]
        public void PauseMenuReturnsExitsToTheMapOrQuits()
        {
            game.Tap(Keys.Escape);
            int time = Global.gametime;
            game.Frames(5);
            Assert.Equal(time, Global.gametime);
            game.Tap(Keys.Enter);
            game.Frames(1);
            // The tick that reads Enter only resumes the game; Tap's trailing tick and one more
            // each advance the clock, giving +2.
            Assert.Equal(time + 2, Global.gametime);

            Level level = game.Level;
            Level.UpdateAction action = Level.UpdateAction.None;
            game.Tap(Keys.Escape);
            game.Tap(Keys.Down);
            game.Tap(Keys.Down);
            game.Press(Keys.Enter);
            // The level is updated directly because the game's Update would call Exit on Quit;
            // Input.Update comes first so the held Enter is seen.
            game.Run(() => { Input.Update(); action = level.Update(); });
            Assert.Equal(Level.UpdateAction.Quit, action);

            game.StartLevel(1);
            game.Tap(Keys.Escape);
            game.Tap(Keys.Down);
            game.Tap(Keys.Enter);
            Assert.Null(game.Level);
            Assert.IsType<PlayGame>(game.SubMenu);
        }

        [Fact]
        public void HoldingFastForwardRunsTimeFaster()
        {
            int time = Global.gametime;
            game.Press(Keys.F);
            game.Frames(10);
            game.ReleaseAll();
            // Holding F runs the clock four steps a frame, so 10 frames add 40.
            Assert.Equal(time + 40, Global.gametime);
        }
    }
}
