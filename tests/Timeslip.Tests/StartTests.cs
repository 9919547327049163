/*
 * After ten frames the game must be on the title screen with no level loaded, a 1280x720 viewport,
 * and the title music playing as the media player's active song.
 */
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace Timeslip.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        readonly GameFixture game;

        public StartTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void GameStartsOnTheTitleScreenAndRunsItsFrames()
        {
            game.Frames(10);
            Assert.NotNull(game.Title);
            Assert.Null(game.Level);
            Assert.Equal(1280, Global.graphics.GraphicsDevice.Viewport.Width);
            Assert.Equal(720, Global.graphics.GraphicsDevice.Viewport.Height);
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
            Assert.Same(ContentStore.music, MediaPlayer.Queue.ActiveSong);
        }
    }
}
