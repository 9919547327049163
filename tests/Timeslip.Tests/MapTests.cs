/*
 * Tests the level-select map (PlayGame) through the shared GameFixture. Each test first picks the
 * starting marker by writing PlayGame's static fields through reflection. It then opens the map
 * with the first title-menu item, taps keys, and checks the selected marker or whether a level was
 * loaded. Progress flags are static, so the constructor wipes them before every test, and
 * trial-mode changes are undone in finally blocks. The last test draws into an off-screen target
 * and reads one pixel back.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Timeslip.Tests
{
    /// <summary>
    /// Every test class in the "Game" collection shares one GameFixture, and xUnit does not run
    /// tests of one collection in parallel. All the static game state here is therefore seen by one
    /// test at a time.
    /// </summary>
    [Collection("Game")]
    public class MapTests
    {
        readonly GameFixture game;

        public MapTests(GameFixture game)
        {
            this.game = game;
            // Array.Clear sets every entry of both static progress arrays to false in place. Each
            // test therefore starts with no level complete and no secret found, whatever an
            // earlier test wrote.
            game.Run(() =>
            {
                Array.Clear(SaveGame.Complete);
                Array.Clear(SaveGame.Secrets);
            });
        }

        /// <summary>
        /// Makes marker 'level' current before the map opens. It reads PlayGame's static 'markers'
        /// array and stores its element into 'markerselect'. Numbering is 1-based, so level 1 picks
        /// element 0. A level outside 1 to the array length makes GetValue throw.
        /// </summary>
        void SelectMarker(int level)
        {
            Array markers = GameFixture.Get<Array>(typeof(PlayGame), "markers");
            GameFixture.Set(typeof(PlayGame), "markerselect", markers.GetValue(level - 1));
        }

        /// <summary>
        /// With only level 1 marked complete, marker 3 must not start anything on Enter, while
        /// marker 1 must start a level. The loaded level's private 'level' field must then be 1.
        /// </summary>
        [Fact]
        public void TrialMarkersDoNotStartAndMarkerOneStartsLevelOne()
        {
            SaveGame.Complete[1] = true;
            SelectMarker(1);
            game.ChooseMenu(0);
            Assert.IsType<PlayGame>(game.SubMenu);
            game.Tap(Keys.Right);
            game.Tap(Keys.Right);
            // Two Right taps from marker 1 land on marker 3.
            Assert.Equal(3, GameFixture.SelectedMarker);
            game.Tap(Keys.Enter);
            Assert.Null(game.Level);

            game.Tap(Keys.Left);
            game.Tap(Keys.Left);
            Assert.Equal(1, GameFixture.SelectedMarker);
            game.Tap(Keys.Enter);
            Assert.NotNull(game.Level);
            Assert.Equal(1, GameFixture.Get<int>(game.Level, "level"));
        }

        [Fact]
        public void LockedMarkersDoNotStart()
        {
            // Trial simulation is switched off, so the refusal below has to come from marker 4
            // itself with no level complete, not from trial limits.
            game.Run(() => Microsoft.Xna.Framework.GamerServices.Guide.SimulateTrialMode = false);
            try
            {
                SelectMarker(4);
                game.ChooseMenu(0);
                game.Tap(Keys.Enter);
                Assert.Null(game.Level);
            }
            finally
            {
                // The fixture is shared, so trial simulation is turned back on even when an assert
                // above fails.
                game.Run(() => Microsoft.Xna.Framework.GamerServices.Guide.SimulateTrialMode = true);
            }
        }

        /// <summary>
        /// With secret 0 not found, Down from marker 7 stays on 7. After the flag is set while the
        /// map is already open, the next Down reaches marker 10, so the flag is read when the key
        /// is handled.
        /// </summary>
        [Fact]
        public void SecretMarkersStayHiddenUntilFound()
        {
            SelectMarker(7);
            game.ChooseMenu(0);
            game.Tap(Keys.Down);
            Assert.Equal(7, GameFixture.SelectedMarker);

            SaveGame.Secrets[0] = true;
            game.Tap(Keys.Down);
            Assert.Equal(10, GameFixture.SelectedMarker);
        }

        /// <summary>
        /// NewTitle returns to the map as if a level had just ended with the given action. Won from
        /// marker 1 moves the selection on to 2. WonSecret from 7, with secret 0 found, moves it to
        /// 10. Exit leaves it on 7.
        /// </summary>
        [Fact]
        public void AfterALevelTheMapReturnsOnTheNextOrSecretMarker()
        {
            SelectMarker(1);
            game.NewTitle(Level.UpdateAction.Won);
            Assert.IsType<PlayGame>(game.SubMenu);
            Assert.Equal(2, GameFixture.SelectedMarker);

            SaveGame.Secrets[0] = true;
            SelectMarker(7);
            game.NewTitle(Level.UpdateAction.WonSecret);
            Assert.Equal(10, GameFixture.SelectedMarker);

            SelectMarker(7);
            game.NewTitle(Level.UpdateAction.Exit);
            Assert.Equal(7, GameFixture.SelectedMarker);
        }

        /// <summary>
        /// A map-line draw with a 0 argument is followed by a 10x10 black rectangle at the origin.
        /// The pixel at (5,5) must come back fully black, so whatever state the first draw leaves
        /// must not blend the second with the white background. The four default vertices all sit
        /// at the origin, so the textured rectangle itself covers no pixels.
        /// </summary>
        [Fact]
        public void AFadedMapLineLeavesLaterColourShapesOpaque()
        {
            // Starts white, so if the lambda never ran the assert still fails.
            Color pixel = Color.White;
            game.Run(() =>
            {
                GraphicsDevice device = Global.graphics.GraphicsDevice;
                using (RenderTarget2D target = new RenderTarget2D(device, Global.screenWidth, Global.screenHeight))
                {
                    device.SetRenderTarget(target);
                    device.Clear(Color.White);
                    Geometry.DrawTexRect(new VertexPositionTexture[4], ContentStore.mapline.Tex, 0);
                    Geometry.DrawColorRect(Vector2.Zero, new Vector2(10, 10), Color.Black);
                    device.SetRenderTarget(null);
                    Color[] data = new Color[1];
                    // Reads a single pixel at (5,5), inside the black rectangle, after the target
                    // has been unbound from the device.
                    target.GetData(0, new Rectangle(5, 5, 1, 1), data, 0, 1);
                    pixel = data[0];
                }
            });
            Assert.Equal(Color.Black, pixel);
        }
    }
}
