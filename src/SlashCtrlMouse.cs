/*
 * Turns mouse input into slashes, picks and state changes. During play a left press fixes the
 * shared slash start, the end follows the cursor, and release hands both points to the
 * ShapeMaster; holding the right button picks at the cursor. Outside play, a left press after the
 * input dead time advances the game state. PixelToUnit maps pixels into the units those calls
 * receive.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Microsoft.Xna.Framework.Content;

namespace ShapeSlasher
{
    public class SlashCtrlMouse : SlashControl
    {
        Vector2 slashStart = Vector2.Zero;
        /// <summary>
        /// bSlashing tracks a drag in progress between frames; bPicking holds last frame's
        /// right-button state.
        /// </summary>
        bool bSlashing = false;
        bool bPicking = false;

        public override void Update(GameTime time)
        {
            // get pixel location of the mouse in world space
            Vector2 mousepos = Vector2.Zero;
            mousepos.X = Mouse.GetState().X;
            mousepos.Y = Mouse.GetState().Y;
            mousepos = PixelToUnit(mousepos);

            if (SSGame.iState == SSGame.STATES.STATE_PLAYING)
            {
                // get starting position
                if (!bSlashing)
                {
                    if (Mouse.GetState().LeftButton == ButtonState.Pressed)
                    {
                        SSGame.slash.start = mousepos;
                        SSGame.slash.bDraw = true;
                        bSlashing = true;
                    }
                }
                // The end follows the mouse on the press frame too, so a click without moving
                // slashes a zero-length line.
                if (SSGame.slash.bDraw)
                {
                    SSGame.slash.end = mousepos;
                }

                // finish slashing
                if (bSlashing)
                {
                    if (Mouse.GetState().LeftButton == ButtonState.Released)
                    {
                        bSlashing = false;
                        SSGame.slash.bDraw = false;
                        SSGame.m_kMaster.Slash(SSGame.slash.start, SSGame.slash.end);
                    }
                }

                // pick
                if (bPicking)
                {
                    // Picking needs the right button down on this frame and the previous one, so
                    // it starts on the second held frame and repeats each frame after.
                    if (Mouse.GetState().RightButton == ButtonState.Pressed)
                    {
                        SSGame.m_kMaster.Pick(mousepos);
                    }
                }
            }
            else
            {
                SSGame.slash.bDraw = false;
                if (SSGame.LevelTime > SSGame.fInputDeadTime)
                {
                    if (Mouse.GetState().LeftButton == ButtonState.Pressed)
                    {
                        // Both flags are cleared before changing state, and the early return skips
                        // refreshing bPicking.
                        bPicking = false;
                        bSlashing = false;
                        SSGame.ChangeState();
                        return;
                    }
                }
            }

            bPicking = (Mouse.GetState().RightButton == ButtonState.Pressed);
        }

        public override void Draw()
        {
            Vector2 pos = Vector2.Zero;
            // Offsets by half the texture size so the sprite's center sits on the mouse pixel.
            pos.X = Mouse.GetState().X - SSGame.Cursor.Width/2f;
            pos.Y = Mouse.GetState().Y - SSGame.Cursor.Height/2f;
            SSGame.Sprites.Begin(SpriteBlendMode.Additive, SpriteSortMode.Immediate, SaveStateMode.SaveState);
            SSGame.Sprites.Draw(SSGame.Cursor, pos, Color.White);
            SSGame.Sprites.End();
        }

        //************************************************************************
        //  Convert a pixel screenspace position to a 2d cartesian unit value
        //************************************************************************

        #region XNA Code

        protected Vector2 PixelToUnit(Vector2 PixelVector)
        {
            float screenWidth, screenHeight;
            Vector2 unitVector;
            // Dividing both axes by height keeps units square; at 800x600, pixel (400, 300)
            // becomes (0.67, 0.5), then (0.67, −0.5), then (1.33, −1), and after subtracting 1.33
            // and adding 1 lands at (0, 0).
            screenWidth = SSGame.graphics.GraphicsDevice.Viewport.Width;
            screenHeight = SSGame.graphics.GraphicsDevice.Viewport.Height;

            // convert input vector to normalized range: [0, 1]
            unitVector = PixelVector / screenHeight;

            // invert y axis
            unitVector.Y *= -1.0f;

            // convert range to -1,1 for screenvector and -(w/h) through (w/h) for x and
            //   invert y axis so it's in screenspace to match the renderer
            //   stretch  x axis
            //   translate x axis to center
            unitVector *= 2.0f;
            // This subtracts exactly width/height, so x spans −aspect to +aspect and y runs from
            // +1 at the top to −1 at the bottom.
            unitVector.X -= 1.0f * ((screenWidth - screenHeight) / screenHeight + 1.0f);
            unitVector.Y += 1.0f;
            return unitVector;
        }

        #endregion
    }
}
