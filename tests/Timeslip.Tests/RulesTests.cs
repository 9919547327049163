/*
 * Tests game rules below the menus: when buttons count as hit, map collision, updrafts and
 * trampolines, enemy contact, shot spike balls, and whether a save is written. Positions are in
 * tiles of 40 pixels, and world coordinates are pixels shifted left by Global.pixel. Dispose turns
 * trial simulation back on after each test, since level 12 is started with it off.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Timeslip.Tests
{
    [Collection("Game")]
    public class RulesTests : IDisposable
    {
        readonly GameFixture game;

        public RulesTests(GameFixture game)
        {
            this.game = game;
        }

        public void Dispose()
        {
            game.Run(() => Guide.SimulateTrialMode = true);
        }

        /// <summary>
        /// Down and Left are held across two Input.Update calls, so both the previous and the
        /// current state have them down. Plain MenuDown is then not a hit, but the call with (true,
        /// false, false) is, and the game button Left counts while held. After one update with Down
        /// up, pressing it again makes plain MenuDown a hit. The expected array is {false, true,
        /// true, true, true, false}.
        /// </summary>
        [Fact]
        public void MenuButtonsCountOncePerPressWhileGameButtonsCountWhileHeld()
        {
            bool[] hits = new bool[6];
            game.ReleaseAll();
            game.Press(Keys.Down, Keys.Left);
            game.Run(() =>
            {
                Input.Update();
                Input.Update();
                hits[0] = Input.ButtonHit(Input.GameButton.MenuDown);
                hits[1] = Input.ButtonHit(Input.GameButton.MenuDown, true, false, false);
                hits[2] = Input.ButtonHit(Input.GameButton.Left);
            });
            game.Release(Keys.Down);
            // One update with Down released, so the next press is a new one.
            game.Run(() => Input.Update());
            game.Press(Keys.Down);
            game.Run(() =>
            {
                Input.Update();
                hits[3] = Input.ButtonHit(Input.GameButton.MenuDown);
                hits[4] = Input.ButtonHit(Input.GameButton.MenuDown, true, true, true);
                hits[5] = Input.ButtonHit(Input.GameButton.MenuUp, true, false);
            });
            game.ReleaseAll();
            Assert.Equal(new[] { false, true, true, true, true, false }, hits);
        }

        [Fact]
        public void WallsStopMovementAtTheirEdgeAndOutsideTheMapIsSolid()
        {
            game.StartLevel(1);
            Map map = game.Info.map;
            // One pixel in the internal fixed-point units used by Vector and Collide.
            int px = 1 << Global.pixel;
            int newpos;
            // row 57: the block of the staircase starts at column 11
            Assert.True(map.Collide(new Vector(276 * px, 2284 * px), new Vector(300 * px, 36 * px), Direction.Right, out newpos));
            // The box starts at x 276 and its 300-pixel extent reaches 576, past the block's left
            // edge at 11 × 40 = 440. It collides and newpos is 440.
            Assert.Equal(440 * px, newpos);
            // With an extent of 100 the box ends at 376, short of 440, so there is no hit and
            // newpos is 376.
            Assert.False(map.Collide(new Vector(276 * px, 2284 * px), new Vector(100 * px, 36 * px), Direction.Right, out newpos));
            Assert.Equal(376 * px, newpos);
            // Row 58 starts at 58 × 40 = 2320, so a box reaching down past it is stopped with
            // newpos 2320.
            Assert.True(map.Collide(new Vector(240 * px, 2320 * px), new Vector(36 * px, 8 * px), Direction.Down, out newpos));
            Assert.Equal(2320 * px, newpos);
            // A box above the top of the map at y −8 collides, and newpos is held at 0.
            Assert.True(map.Collide(new Vector(240 * px, -8 * px), new Vector(36 * px, 8 * px), Direction.Up, out newpos));
            Assert.Equal(0, newpos);
            // A box placed at the map's right edge, Width × 40, collides too.
            Assert.True(map.Collide(new Vector(map.Width * 40 * px, 0), new Vector(8 * px, 36 * px), Direction.Right, out newpos));
        }

        /// <summary>
        /// A smaller MainY is higher up. The updraft must lift the player more than 100 pixels
        /// above the floor in 30 frames. On the trampoline, one bounce without jump sets 'low', and
        /// the same start with Z held must end more than 100 pixels higher.
        /// </summary>
        [Fact]
        public void UpdraftsLiftAndTrampolinesBounceHigherWithJumpHeld()
        {
            // level 2: an updraft in columns 22 and 23 rising from the floor of row 20
            game.StartLevel(2);
            game.Place(game.Player, 22 * 40, 20 * 40 - 36);
            game.Frames(30);
            Assert.True(game.Player.Pos.MainY < 20 * 40 - 36 - 100);

            // level 12: a trampoline at (44,20)
            game.Run(() => Guide.SimulateTrialMode = false);
            game.StartLevel(12);
            game.Place(game.Player, 44 * 40, 20 * 40 - 36);
            game.Frames(10);
            int low = game.Player.Pos.MainY;
            Assert.True(low < 20 * 40 - 36);
            game.Place(game.Player, 44 * 40, 20 * 40 - 36);
            game.Press(Keys.Z);
            game.Frames(10);
            game.ReleaseAll();
            Assert.True(game.Player.Pos.MainY < low - 100);
        }

        /// <summary>
        /// For each enemy kind, level 12 is restarted, the player is placed on the first object of
        /// that kind, and one frame is run. Paradox must then be positive and the message shown
        /// must match that kind.
        /// </summary>
        [Fact]
        public void EachEnemyIsAParadoxWithItsOwnMessage()
        {
            // level 12 holds one of each enemy that walks or floats
            Type[] kinds = { typeof(Goblin), typeof(ElectricSphere), typeof(Stinger), typeof(SpikeBall), typeof(Robot), typeof(Bouncer) };
            // Paired by position with 'kinds'.
            int[] messages = { 5, 7, 8, 10, 13, 15 };
            for (int i = 0; i < kinds.Length; i++)
            {
                game.StartLevel(12);
                GameObject enemy = game.Info.objects.Find(o => o.GetType() == kinds[i]);
                game.Place(game.Player, enemy.Pos.MainX, enemy.Pos.MainY);
                game.Frames(1);
                Assert.True(Global.paradox > 0, kinds[i].Name);
                Assert.Equal(messages[i], GameFixture.MessageShown);
            }
        }

        [Fact]
        public void ShootingASpikeBallRollsItAwayFromTheShot()
        {
            // level 12: a spike ball at (7,13) on the floor of row 14
            game.StartLevel(12);
            SpikeBall spike = game.Find<SpikeBall>();
            int x = spike.Pos.MainX;
            // Subtraction binds tighter than <<, so the ball starts 40 pixels left of the spike
            // ball and 8 pixels below its top, both shifted into internal units.
            game.Run(() => Ball.CreateNew(new Vector(x - 40 << Global.pixel, spike.Pos.y + (8 << Global.pixel)), true));
            game.Frames(10);
            // After 10 frames the spike ball must have moved more than 20 pixels right, away from
            // the shot, and still be alive.
            Assert.True(spike.Pos.MainX > x + 20);
            Assert.False(spike.Dead);
        }

        /// <summary>
        /// Deletes any save file, calls Save with storage set to DontStore and expects no file. The
        /// earlier storage state is put back in the same Run call.
        /// </summary>
        [Fact]
        public void NothingIsSavedUnlessStoring()
        {
            string file = Path.Combine(game.SaveFolder, "SavedGames", "Timeslip", "savegame.dat");
            if (File.Exists(file)) File.Delete(file);
            StorageState state = Global.storagestate;
            game.Run(() =>
            {
                Global.storagestate = StorageState.DontStore;
                SaveGame.Save();
                Global.storagestate = state;
            });
            Assert.False(File.Exists(file));
        }
    }
}
