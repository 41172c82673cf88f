/*
 * Draws the slash as one colored line segment from start to end while bDraw is set, using a
 * BasicEffect built from the game's shared device and camera matrices at construction. Other code
 * sets start, end and bDraw; Update does nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ShapeSlasher
{
    public class SlashVisual
    {
        public enum States
        {
            Off,
            Forming,
            Complete,
        }

        /* Public */
        public bool bDraw;
        public SlashVisual.States state;

        /* Private */
        private VertexDeclaration ms_kVertexDeclaration;
        private BasicEffect effect;
        public Vector2 start;
        public Vector2 end;

        /// <summary>
        /// Must be created after SSGame.graphics and the camera matrices are set, since it reads
        /// them here and keeps its own copies.
        /// </summary>
        public SlashVisual()
        {
            this.ms_kVertexDeclaration = new VertexDeclaration(SSGame.graphics.GraphicsDevice, VertexPositionColor.VertexElements);
            this.effect = new BasicEffect(SSGame.graphics.GraphicsDevice, null);
            this.effect.LightingEnabled = false;
            this.effect.VertexColorEnabled = true;
            this.effect.EmissiveColor = Vector3.One;
            this.effect.View = SSGame.viewMatrix;
            this.effect.Projection = SSGame.projMatrix;
        }

        public void Update(GameTime kTime)
        {
        }

        public void Draw()
        {
            if (bDraw)
            {
                // Set up the vertices for the line 
                VertexPositionColor[] line = new VertexPositionColor[2];
                // Both ends share SSGame.SlashColor and sit at z = 1; a two-vertex line strip with
                // a primitive count of 1 draws exactly one segment.
                line[0].Color = line[1].Color = SSGame.SlashColor;
                line[0].Position = new Vector3(this.start, 1.0f);
                line[1].Position = new Vector3(this.end, 1.0f);

                // The vertex declaration must be set on the device before DrawUserPrimitives is
                // called.
                SSGame.graphics.GraphicsDevice.VertexDeclaration = this.ms_kVertexDeclaration;
                effect.Begin();
                foreach (EffectPass effectPass in effect.CurrentTechnique.Passes)
                {
                    effectPass.Begin();

                    /* Actually draw the line */
                    SSGame.graphics.GraphicsDevice.DrawUserPrimitives(PrimitiveType.LineStrip,
                        line, 0, 1);

                    effectPass.End();
                }
                effect.End();
            }
        }
    }
}
