// Stand-in for the XNA Framework 1.0 graphics device: a flat System.Drawing renderer on a back
// buffer bitmap. A draw takes each vertex through World * View * Projection of the BasicEffect whose
// pass was begun, and fills or strokes it in its vertex colour times EmissiveColor. Blend and depth
// settings are kept and not acted on. Only the members ShapeSlasher calls.
using System.Collections.Generic;
using System.Drawing;
using Num = System.Numerics;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum Blend { Zero, One }
    public enum BlendFunction { Add }
    public enum CompareFunction { Always, LessEqual }
    public enum PrimitiveType { LineStrip, TriangleFan }
    public enum ResourceUsage { None }
    public enum ResourceManagementMode { Automatic }
    public enum IndexElementSize { SixteenBits }

    public struct Viewport
    {
        public int Width;
        public int Height;
    }

    public class RenderState
    {
        public bool AlphaBlendEnable { get; set; }
        public Blend AlphaSourceBlend { get; set; }
        public Blend AlphaDestinationBlend { get; set; }
        public BlendFunction AlphaBlendOperation { get; set; }
        public BlendFunction BlendFunction { get; set; }
        public Blend DestinationBlend { get; set; }
        public CompareFunction DepthBufferFunction { get; set; }
        public bool DepthBufferWriteEnable { get; set; }
        public bool DepthBufferEnable { get; set; }
    }

    public class GraphicsDevice
    {
        internal readonly Bitmap BackBuffer;
        internal readonly System.Drawing.Graphics Canvas;
        internal BasicEffect Effect;
        Viewport viewport;

        internal GraphicsDevice(int width, int height)
        {
            viewport.Width = width;
            viewport.Height = height;
            BackBuffer = new Bitmap(width, height);
            Canvas = System.Drawing.Graphics.FromImage(BackBuffer);
            RenderState = new RenderState();
            Vertices = new VertexStream[] { new VertexStream() };
        }

        public Viewport Viewport { get { return viewport; } }
        public RenderState RenderState { get; private set; }
        public VertexDeclaration VertexDeclaration { get; set; }
        public VertexStream[] Vertices { get; private set; }
        public IndexBuffer Indices { get; set; }

        public void Clear(Color color)
        {
            Canvas.Clear(color.ToDrawing());
        }

        public void DrawIndexedPrimitives(PrimitiveType type, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primitiveCount)
        {
            // Only stream 0 is read, and it must hold VertexPositionColor with 16-bit indices.
            // minVertexIndex, numVertices and the vertex declaration are ignored, while XNA draws
            // any declared vertex format.
            VertexPositionColor[] source = (VertexPositionColor[])Vertices[0].Source.Data;
            short[] indices = (short[])Indices.Data;
            List<VertexPositionColor> used = new List<VertexPositionColor>();
            for (int i = startIndex; i < startIndex + VertexCount(type, primitiveCount); i++)
            {
                used.Add(source[baseVertex + indices[i]]);
            }
            Draw(type, used);
        }

        public void DrawUserPrimitives<T>(PrimitiveType type, T[] vertexData, int vertexOffset, int primitiveCount) where T : struct
        {
            // Any vertex type other than VertexPositionColor fails this cast with
            // InvalidCastException. XNA accepts any vertex struct.
            VertexPositionColor[] source = (VertexPositionColor[])(object)vertexData;
            Draw(type, new List<VertexPositionColor>(source).GetRange(vertexOffset, VertexCount(type, primitiveCount)));
        }

        static int VertexCount(PrimitiveType type, int primitiveCount)
        {
            return primitiveCount + (type == PrimitiveType.TriangleFan ? 2 : 1);
        }

        void Draw(PrimitiveType type, List<VertexPositionColor> vertices)
        {
            Num.Matrix4x4 transform = (Effect.World * Effect.View * Effect.Projection).M;
            PointF[] pixels = new PointF[vertices.Count];
            for (int i = 0; i < pixels.Length; i++)
            {
                Num.Vector4 p = Num.Vector4.Transform(vertices[i].Position.N, transform);
                pixels[i] = new PointF((p.X / p.W + 1) * viewport.Width / 2, (1 - p.Y / p.W) * viewport.Height / 2);
            }
            // The whole primitive takes the colour of its first vertex. XNA blends the vertex
            // colours across the shape, and applies lighting and depth testing, which this stub
            // does not.
            Color c = vertices[0].Color;
            Vector3 e = Effect.EmissiveColor;
            Color lit = new Color(new Vector4(c.R / 255f * e.X, c.G / 255f * e.Y, c.B / 255f * e.Z, c.A / 255f));
            if (type == PrimitiveType.TriangleFan)
            {
                using (Brush brush = new SolidBrush(lit.ToDrawing())) Canvas.FillPolygon(brush, pixels);
            }
            else
            {
                using (Pen pen = new Pen(lit.ToDrawing())) Canvas.DrawLines(pen, pixels);
            }
        }
    }

    public class VertexStream
    {
        internal VertexBuffer Source;

        /// <summary>
        /// The offset and stride are ignored, so drawing always starts at element 0 of the buffer's
        /// array.
        /// </summary>
        public void SetSource(VertexBuffer vertexBuffer, int offsetInBytes, int vertexStride)
        {
            Source = vertexBuffer;
        }
    }

    public struct VertexElement
    {
    }

    public class VertexDeclaration
    {
        public VertexDeclaration(GraphicsDevice device, VertexElement[] elements) { }
    }

    public struct VertexPositionColor
    {
        public Vector3 Position;
        public Color Color;

        public VertexPositionColor(Vector3 position, Color color)
        {
            Position = position;
            Color = color;
        }

        public static readonly VertexElement[] VertexElements = new VertexElement[2];
        public const int SizeInBytes = 16;
    }

    public class VertexBuffer
    {
        internal object Data;

        public VertexBuffer(GraphicsDevice device, int sizeInBytes, ResourceUsage usage, ResourceManagementMode mode) { }

        /// <summary>
        /// The caller's array is kept rather than copied as XNA does, so changing it later changes
        /// what is drawn.
        /// </summary>
        public void SetData<T>(T[] data) where T : struct { Data = data; }

        public void Dispose() { Data = null; }
    }

    public class IndexBuffer
    {
        internal object Data;

        public IndexBuffer(GraphicsDevice device, int sizeInBytes, ResourceUsage usage, ResourceManagementMode mode, IndexElementSize elementSize) { }

        public void SetData<T>(T[] data) where T : struct { Data = data; }

        public void Dispose() { Data = null; }
    }

    public class EffectPass
    {
        readonly BasicEffect effect;

        internal EffectPass(BasicEffect effect) { this.effect = effect; }

        /// <summary>
        /// Begin only makes this effect the device's current one; no pass state is applied as in
        /// XNA.
        /// </summary>
        public void Begin() { effect.Device.Effect = effect; }
        public void End() { }
    }

    public class EffectTechnique
    {
        public readonly List<EffectPass> Passes = new List<EffectPass>();
    }

    public class BasicEffect
    {
        internal readonly GraphicsDevice Device;

        public BasicEffect(GraphicsDevice device, object effectPool)
        {
            Device = device;
            CurrentTechnique = new EffectTechnique();
            CurrentTechnique.Passes.Add(new EffectPass(this));
            World = View = Projection = Matrix.Identity;
            EmissiveColor = Vector3.One;
        }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        public Vector3 EmissiveColor { get; set; }
        public bool LightingEnabled { get; set; }
        public bool VertexColorEnabled { get; set; }
        public EffectTechnique CurrentTechnique { get; private set; }

        /// <summary>
        /// The flag is set, but no light ever reaches the drawing.
        /// </summary>
        public void EnableDefaultLighting() { LightingEnabled = true; }
        public void Begin() { }
        public void End() { }
    }
}
