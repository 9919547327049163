/*
 * Draws untextured lines and rectangles, and textured quads, straight through the graphics device
 * rather than a SpriteBatch, in the space set by Global.screenMatrix. All calls share one
 * BasicEffect and two vertex arrays and refill them each time. Each method therefore sets every
 * piece of effect state it relies on before drawing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Timeslip
{
    static class Geometry
    {
        static BasicEffect effect;
        static VertexPositionColor[] linepts;
        static VertexPositionColor[] rectpts;

        /// <summary>
        /// Runs on first use, so Global.graphics must already have a device.
        /// </summary>
        static Geometry()
        {
            Geometry.effect = new BasicEffect(Global.graphics.GraphicsDevice);
            Geometry.linepts = new VertexPositionColor[2];
            Geometry.rectpts = new VertexPositionColor[4];
        }

        /// <summary>
        /// Draws one line whose colour blends from color0 at p0 to color1 at p1; texturing is
        /// switched off because DrawTexRect leaves it on.
        /// </summary>
        public static void DrawColorLine(Vector2 p0, Vector2 p1, Color color0, Color color1)
        {
            GraphicsDevice device = Global.graphics.GraphicsDevice;
            device.BlendState = BlendState.NonPremultiplied;
            Geometry.effect.VertexColorEnabled = true;
            Geometry.effect.TextureEnabled = false;
            // View is read from Global.screenMatrix on every call, so changes to that matrix apply
            // from the next draw.
            Geometry.effect.View = Global.screenMatrix;
            Geometry.linepts[0].Position = new Vector3(p0, 0);
            Geometry.linepts[0].Color = color0;
            Geometry.linepts[1].Position = new Vector3(p1, 0);
            Geometry.linepts[1].Color = color1;
            foreach (EffectPass pass in Geometry.effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                device.DrawUserPrimitives<VertexPositionColor>(PrimitiveType.LineList, Geometry.linepts, 0, 1);
            }
        }
        public static void DrawColorRect(Vector2 p0, Vector2 p1, Color color)
        {
            GraphicsDevice device = Global.graphics.GraphicsDevice;
            device.BlendState = BlendState.NonPremultiplied;
            Geometry.effect.VertexColorEnabled = true;
            Geometry.effect.TextureEnabled = false;
            Geometry.effect.View = Global.screenMatrix;
            // With p0 and p1 as opposite corners, this vertex order makes the two strip triangles
            // cover the rectangle.
            Geometry.rectpts[0].Position = new Vector3(p0.X, p0.Y, 0);
            Geometry.rectpts[0].Color = color;
            Geometry.rectpts[1].Position = new Vector3(p1.X, p0.Y, 0);
            Geometry.rectpts[1].Color = color;
            Geometry.rectpts[2].Position = new Vector3(p0.X, p1.Y, 0);
            Geometry.rectpts[2].Color = color;
            Geometry.rectpts[3].Position = new Vector3(p1.X, p1.Y, 0);
            Geometry.rectpts[3].Color = color;
            foreach (EffectPass pass in Geometry.effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                device.DrawUserPrimitives<VertexPositionColor>(PrimitiveType.TriangleStrip, Geometry.rectpts, 0, 2);
            }
        }
        /// <summary>
        /// pts must hold four vertices in triangle-strip order, like DrawColorRect's. Wrap sampling
        /// makes texture coordinates beyond 0..1 repeat the texture, and alpha fades the whole
        /// quad.
        /// </summary>
        public static void DrawTexRect(VertexPositionTexture[] pts, Texture2D tex, float alpha)
        {
            GraphicsDevice device = Global.graphics.GraphicsDevice;
            device.BlendState = BlendState.NonPremultiplied;
            device.SamplerStates[0] = SamplerState.LinearWrap;
            Geometry.effect.VertexColorEnabled = false;
            Geometry.effect.TextureEnabled = true;
            Geometry.effect.View = Global.screenMatrix;
            Geometry.effect.Texture = tex;
            Geometry.effect.Alpha = alpha;
            foreach (EffectPass pass in Geometry.effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                device.DrawUserPrimitives<VertexPositionTexture>(PrimitiveType.TriangleStrip, pts, 0, 2);
            }
            // The effect is shared, so the colour draws after this one must not keep the lowered alpha.
            Geometry.effect.Alpha = 1;
        }
    }
}
