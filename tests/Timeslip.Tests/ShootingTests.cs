/*
 * Tests shooting, echoes of earlier runs and what the time slip resets. The player fires by
 * holding X, or balls are created directly with Ball.CreateNew. Long waits run until the game time
 * reaches Global.MAX_GAMETIME. ReadyToFire zeroes the player's private fire delay so a shot can
 * leave on the first frame. Dispose restores trial simulation and turns invulnerability off, since
 * several tests change them.
 */
using System;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Timeslip.Tests
{
    [Collection("Game")]
    public class ShootingTests : IDisposable
    {
        readonly GameFixture game;

        public ShootingTests(GameFixture game)
        {
            this.game = game;
        }

        public void Dispose()
        {
            game.Run(() =>
            {
                Guide.SimulateTrialMode = true;
                Global.invulnerable = false;
            });
        }

        void ReadyToFire()
        {
            // Clears the player's 'firedelay' through reflection, so holding X fires at once.
            game.Run(() => GameFixture.Set(game.Player, "firedelay", 0));
        }

        /// <summary>
        /// The player stands six tiles left of the goblin and holds X for 80 frames. The goblin
        /// must be dead, an enabled Blood object must exist, and paradox must still be 0.
        /// </summary>
        [Fact]
        public void AShotKillsAGoblinWithBlood()
        {
            // level 3: a goblin at (22,53) walks right along the floor of row 54
            game.StartLevel(3);
            Goblin goblin = (Goblin)game.Info.objects.Find(o => o is Goblin && o.Pos.MainY == 53 * 40);
            game.Place(game.Player, 16 * 40, 54 * 40 - 36);
            ReadyToFire();
            game.Press(Keys.X);
            game.Frames(80);
            game.ReleaseAll();
            Assert.True(goblin.Dead);
            Assert.Contains(game.Info.objects, o => o is Blood && GameFixture.Enabled(o));
            Assert.Equal(0, Global.paradox);
        }

        /// <summary>
        /// The player fires from column 21 and runs to 40 frames before MAX_GAMETIME, then releases
        /// X and runs 37 more frames. Next the player is moved to column 25 and two frames are run,
        /// after which gametime has wrapped to 0 and paradox is still 0. Within the next 20 frames
        /// the first run's shot reaches the player, so paradox rises and message 3 is shown.
        /// </summary>
        [Fact]
        public void AnEchosShotHittingThePlayerIsAParadox()
        {
            // level 1: the floor of row 58 is open from column 21 to the door at column 28
            game.StartLevel(1);
            game.Place(game.Player, 21 * 40, 58 * 40 - 36);
            ReadyToFire();
            game.Press(Keys.X);
            game.Frames(Global.MAX_GAMETIME - 40, false);
            game.ReleaseAll();
            game.Frames(37, false);
            game.Place(game.Player, 25 * 40, 58 * 40 - 36);
            game.Frames(2);
            Assert.Equal(0, Global.gametime);
            Assert.Equal(0, Global.paradox);
            game.Frames(20);
            Assert.True(Global.paradox > 0);
            Assert.Equal(3, GameFixture.MessageShown);
        }

        /// <summary>
        /// Each ball starts one tile left of a target. Two hits leave door 0 shut (tile '0'). The
        /// third changes the target tile to 't', makes door 0 active and clears its tile. Once the
        /// slip comes, with invulnerability on so the run can reach it, the count, the 'T' tile and
        /// the door tile all return.
        /// </summary>
        [Fact]
        public void ShootingTheThreeTargetsOfLevel4OpensDoor0UntilTheTimeSlip()
        {
            // level 4: targets at (33,36), (27,38) and (1,41), door 0 in column 35, rows 39 to 41
            game.StartLevel(4);
            game.Run(() =>
            {
                Ball.CreateNew(new Vector(32 * 40 << Global.pixel, (36 * 40 + 16) << Global.pixel), true);
                Ball.CreateNew(new Vector(26 * 40 << Global.pixel, (38 * 40 + 16) << Global.pixel), true);
            });
            game.Frames(4);
            Assert.Equal(2, Ball.targetshit);
            Assert.Equal('0', game.Info.map[35, 41]);

            game.Run(() => Ball.CreateNew(new Vector(0, (41 * 40 + 16) << Global.pixel), true));
            game.Frames(4);
            Assert.Equal(3, Ball.targetshit);
            Assert.Equal('t', game.Info.map[1, 41]);
            Assert.True(game.Info.doors.TrueForAll(d => d.Id != 0 || d.Active));
            Assert.Equal(' ', game.Info.map[35, 41]);

            game.Run(() => Global.invulnerable = true);
            game.Frames(Global.MAX_GAMETIME - Global.gametime, false);
            Assert.Equal(0, Ball.targetshit);
            Assert.Equal('T', game.Info.map[1, 41]);
            Assert.Equal('0', game.Info.map[35, 41]);
        }

        /// <summary>
        /// Level 23 has four cradles and shows message 21 on start. The relay is shot 20 times,
        /// then frames run in chunks of 50, up to 20 chunks, until a BouncyBall appears. By then
        /// the relay's private hp must have risen, and after the time slip no BouncyBall may
        /// remain.
        /// </summary>
        [Fact]
        public void CradlesHealTheRelayAndThrowElectricBalls()
        {
            game.StartLevel(23);
            Plasma plasma = game.Find<Plasma>();
            Assert.Equal(4, game.Info.objects.FindAll(o => o is Cradle).Count);
            Assert.Equal(21, GameFixture.MessageShown);
            game.Run(() => { for (int i = 0; i < 20; i++) plasma.BeenShot(true); });
            int hp = GameFixture.Get<int>(plasma, "hp");
            game.Run(() => Global.invulnerable = true);
            for (int i = 0; i < 20 && !game.Info.objects.Exists(o => o is BouncyBall); i++) game.Frames(50, false);
            Assert.True(GameFixture.Get<int>(plasma, "hp") > hp);
            Assert.Contains(game.Info.objects, o => o is BouncyBall);

            game.Frames(Global.MAX_GAMETIME - Global.gametime, false);
            Assert.DoesNotContain(game.Info.objects, o => o is BouncyBall);
        }

        /// <summary>
        /// The first run fires from column 5 for a whole run, and the next stands at column 10.
        /// Frames then run in chunks of 40, up to 40 chunks, until EndGame is true, with paradox
        /// still 0. The relay dies only when gametime reaches plasmadeathtime, and gametime then
        /// stays there while the credits scroll. Finally the level closes to the title with no
        /// submenu and level 23 marked complete.
        /// </summary>
        [Fact]
        public void TwoRunsOnTheStepsDestroyTheRelayAndTheEndSequencePlaysThroughTheCredits()
        {
            // level 23: the 64x160 relay stands at column 32, rows 31 to 34; the updraft in columns 0 and 1
            // leads to steps on rows 32 (columns 2 to 6) and 33 (columns 7 to 11)
            game.StartLevel(23);
            Plasma plasma = game.Find<Plasma>();
            game.Place(game.Player, 5 * 40, 32 * 40 - 36);
            ReadyToFire();
            game.Press(Keys.X);
            game.Frames(Global.MAX_GAMETIME - Global.gametime, false);
            Assert.Equal(0, Global.gametime);
            // the next run steps down before the echo of the first climbs back to its place
            game.Place(game.Player, 10 * 40, 33 * 40 - 36);
            for (int i = 0; i < 40 && !Global.EndGame(); i++) game.Frames(40, false);
            game.ReleaseAll();
            Assert.Equal(0, Global.paradox);
            Assert.True(Global.EndGame());
            Assert.True(game.Player.EndSequence);
            int death = Global.plasmadeathtime;
            Assert.False(plasma.Dead);

            // One frame past the death time, gametime must still equal it, so the clock stops
            // there.
            game.Frames(death + 1, false);
            Assert.Equal(death, Global.gametime);
            Assert.True(plasma.Dead);
            game.Frames(300);
            Assert.Equal(death, Global.gametime);
            Assert.True(GameFixture.Get<int>(plasma, "creditpos") > 0);

            // Waits, for up to 100 chunks of 100 frames, for the level to close after the credits.
            for (int i = 0; i < 100 && game.Level != null; i++) game.Frames(100, false);
            Assert.Null(game.Level);
            Assert.Null(game.SubMenu);
            Assert.True(SaveGame.Complete[23]);
        }
    }
}
