// Stand-in for the XNA Framework 1.0 game loop: a Windows Forms window that shows the back buffer,
// with a variable time step of about 60 frames a second. Only the members ShapeSlasher calls.
using System;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public class GameTime
    {
        public GameTime(TimeSpan totalGameTime, TimeSpan elapsedGameTime)
        {
            TotalGameTime = totalGameTime;
            ElapsedGameTime = elapsedGameTime;
        }

        public TimeSpan TotalGameTime { get; private set; }
        public TimeSpan ElapsedGameTime { get; private set; }
    }

    public class GraphicsDeviceManager
    {
        GraphicsDevice device;

        public GraphicsDeviceManager(Game game) { game.graphics = this; }

        public int PreferredBackBufferWidth { get; set; }
        public int PreferredBackBufferHeight { get; set; }
        public bool IsFullScreen { get; set; }

        public GraphicsDevice GraphicsDevice
        {
            get
            {
                // The device is made on the first read of this property, at the preferred back
                // buffer size, so it exists before Run. In XNA the device is only made once the
                // game starts.
                if (device == null)
                {
                    device = new GraphicsDevice(PreferredBackBufferWidth, PreferredBackBufferHeight);
                }
                return device;
            }
        }
    }

    public class Game : IDisposable
    {
        internal GraphicsDeviceManager graphics;
        Form window;
        Exception failure;

        public Game() { Services = new ServiceContainer(); }

        public IServiceProvider Services { get; private set; }
        /// <summary>
        /// This is kept but never read. The loop below always steps by the real time between ticks,
        /// unlike XNA, which uses a fixed step by default.
        /// </summary>
        public bool IsFixedTimeStep { get; set; }

        protected virtual void Initialize() { LoadGraphicsContent(true); }
        protected virtual void LoadGraphicsContent(bool loadAllContent) { }
        protected virtual void UnloadGraphicsContent(bool unloadAllContent) { }
        protected virtual void Update(GameTime gameTime) { }
        protected virtual void Draw(GameTime gameTime) { }

        public void Run()
        {
            GraphicsDevice device = graphics.GraphicsDevice;
            window = new Form();
            window.Text = GetType().Name;
            window.ClientSize = new System.Drawing.Size(device.Viewport.Width, device.Viewport.Height);
            if (graphics.IsFullScreen)
            {
                window.FormBorderStyle = FormBorderStyle.None;
                window.StartPosition = FormStartPosition.Manual;
                window.Location = System.Drawing.Point.Empty;
            }
            Mouse.Listen(window);
            Keyboard.Listen(window);

            Initialize();

            Stopwatch clock = Stopwatch.StartNew();
            TimeSpan last = TimeSpan.Zero;
            Timer timer = new Timer();
            timer.Interval = 16;
            timer.Tick += delegate
            {
                TimeSpan now = clock.Elapsed;
                GameTime time = new GameTime(now, now - last);
                last = now;
                try
                {
                    Update(time);
                    if (window == null) return;
                    Draw(time);
                    using (System.Drawing.Graphics g = window.CreateGraphics())
                    {
                        g.DrawImageUnscaled(device.BackBuffer, 0, 0);
                    }
                }
                catch (Exception e)
                {
                    failure = e;
                    Exit();
                }
            };
            timer.Start();
            Application.Run(window);
            timer.Dispose();
            window = null;

            UnloadGraphicsContent(true);
            if (failure != null)
            {
                ExceptionDispatchInfo.Capture(failure).Throw();
            }
        }

        public void Exit()
        {
            if (window != null)
            {
                Form closing = window;
                window = null;
                closing.Close();
            }
        }

        public void Dispose()
        {
            Exit();
        }
    }
}
