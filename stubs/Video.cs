// Stand-in for XNA's Video and its content reader. MonoGame's DesktopGL build throws on loading
// any video, and the game only loads its two videos; none is played. This stand-in plays nothing.
using Microsoft.Xna.Framework.Content;

namespace Microsoft.Xna.Framework.Media
{
    public class Video
    {
    }

    public class VideoReader : ContentTypeReader<Video>
    {
        protected override Video Read(ContentReader input, Video existingInstance)
        {
            return new Video();
        }
    }
}
