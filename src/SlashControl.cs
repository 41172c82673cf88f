/*
 * Defines per-frame input hooks whose Update and Draw do nothing by default, and a drift variant
 * that sways the shared slash endpoints sideways at slightly different rates.
 */
using System;

using Microsoft.Xna.Framework;

namespace ShapeSlasher
{
    public class SlashControl
    {
        public virtual void Update(GameTime time)
        {
        }

        public virtual void Draw()
        {
        }
    }

    public class SlashCtrlDrift : SlashControl
    {
        public override void Update(GameTime time)
        {
            SSGame.slash.start.X += (float)Math.Sin(time.TotalGameTime.TotalSeconds * 0.9) * 0.002f;
            SSGame.slash.end.X += (float)Math.Sin(time.TotalGameTime.TotalSeconds) * 0.002f;
        }
    }
}
