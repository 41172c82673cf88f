// Stand-in for the XNA Framework 1.0 sprites: textures, fonts and a sprite batch that draws them
// flat onto the back buffer with System.Drawing. Blend, sort and state modes are not acted on.
using System;
using System.Drawing;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteBlendMode { Additive }
    public enum SpriteSortMode { Immediate }
    public enum SaveStateMode { SaveState }
    public enum SpriteEffects { None }

    public class Texture2D : IDisposable
    {
        internal readonly Bitmap Bitmap;

        internal Texture2D(Bitmap bitmap) { Bitmap = bitmap; }

        public int Width { get { return Bitmap.Width; } }
        public int Height { get { return Bitmap.Height; } }

        public void Dispose() { Bitmap.Dispose(); }
    }

    public class SpriteFont : IDisposable
    {
        static readonly System.Drawing.Graphics measure = System.Drawing.Graphics.FromImage(new Bitmap(1, 1));
        internal readonly Font Font;

        internal SpriteFont(Font font) { Font = font; }

        public Vector2 MeasureString(string text)
        {
            SizeF size = measure.MeasureString(text, Font, PointF.Empty, StringFormat.GenericTypographic);
            return new Vector2(size.Width, size.Height);
        }

        public void Dispose() { Font.Dispose(); }
    }

    public class SpriteBatch
    {
        readonly GraphicsDevice device;

        public SpriteBatch(GraphicsDevice device) { this.device = device; }

        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode) { }
        public void End() { }

        public void Draw(Texture2D texture, Vector2 position, Color color)
        {
            // The colour tint is ignored; XNA multiplies the texture by it.
            device.Canvas.DrawImage(texture.Bitmap, position.X, position.Y, texture.Width, texture.Height);
        }

        public void DrawString(SpriteFont font, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            using (Brush brush = new SolidBrush(color.ToDrawing()))
            {
                // Rotation, scale, effects and layer depth are ignored, and only the origin offset
                // is applied. XNA honours all of them.
                device.Canvas.DrawString(text, font.Font, brush, position.X - origin.X, position.Y - origin.Y, StringFormat.GenericTypographic);
            }
        }
    }
}
