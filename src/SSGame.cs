/*
 * Runs the game loop for a shape-slicing game. It sets up the camera, audio, shape manager and
 * slash controls, then each frame reads the time, checks whether the current level has ended,
 * updates the GUI, shapes, slash controls and queued sounds, and draws them in layers. Shared
 * state lives in public static fields that other classes read and write, including per-level
 * tables indexed by iLevel. ChangeState is a small state machine over title, instructions,
 * playing, pass, fail and game over, and it rebuilds the level through the shape manager whenever
 * play begins. Initialize must run InitGraphics before InitSlash, because the slash visual copies
 * the camera matrices when it is constructed.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ShapeSlasher
{
    public class SSGame : Game
    {
        /* Public */
        public static GraphicsDeviceManager graphics; 
        public static ContentManager content;
        public static AudioEngine audioEngine;
        public static WaveBank waveBank;
        public static SoundBank soundBank;
        public static Texture2D Cursor;
        public static SpriteBatch Sprites;
        public static SlashVisual slash;

        /// <summary>
        /// Cue names queued during a frame; UpdateSound plays each distinct name once and then
        /// empties the list.
        /// </summary>
        public static List<string> SoundsToPlayThisFrame = new List<string>();
        public static ShapeMaster m_kMaster = new ShapeMaster();
        /// <summary>
        /// Set by InitGraphics; an object that copies these matrices when it is built, such as
        /// SlashVisual, does not see later changes, because Matrix is a value type.
        /// </summary>
        public static Matrix viewMatrix = Matrix.Identity;
        public static Matrix projMatrix = Matrix.Identity;
        public static Color SlashColor = new Color(new Vector4(1, 1, 1, 1));

        /// <summary>
        /// Seconds since the current state began: Update sets CurrentTime from total game time and
        /// LevelTime as CurrentTime minus LevelStartTime, and ChangeState resets LevelStartTime on
        /// every transition.
        /// </summary>
        public static float LevelTime;
        public static float LevelStartTime;
        public static float CurrentTime;
        public static GraphicalInterface GUI = new GraphicalInterface();

        public static int MinEdgeCount = 4;
        public static int MaxEdgeCount = 8;
        public static float WarmupTime = 3.0f;
        public static float CooldownTime = 3.0f;
        public static float ValidRange = 0.8f;
        public static float AwesomestArea = 0.01f;
        public static float fInputDeadTime = 3.0f;
        public static float SizeImportance = 0.0f;
        public static float EquilateralImportance = 1.0f;

        /// <summary>
        /// Holds one of the STATES constants; in this file only ChangeState changes it.
        /// </summary>
        public static int iState = 0;
        public static int iStartingLevel = 0;
        public static int iLevel = 0;
        /// <summary>
        /// Per-level tables, all indexed by iLevel and each holding LevelCount (11) entries; level
        /// 0, for instance, uses seed 1, needs more than 2.0 awesomeness, caps the score at 2.5 and
        /// lasts 60 seconds.
        /// </summary>
        public static int[] iSeeds = { 1, 4, 100, 1, 200, 5, 300, 1, 300, 400, 600 };
        public static float[] fRequiredAwesomeness = { 2.0f, 0.0f, 3.0f, 3.0f, 4.0f, 0.0f, 4.0f, 5.0f, 4.0f, 0.0f, 5.0f };
        public static float[] fMaxAwesomeness = { 2.5f, 10.0f, 8.0f, 10.0f, 10.0f, 10.0f, 10.0f, 10.0f, 10.0f, 50.0f, 10.0f };
        public static float[] fDifficulties = { 0.0f, 0.35f, 0.25f, 1.0f, 0.4f, 0.5f, 0.55f, 1.0f, 0.75f, 1.5f, 1.0f };
        public static float[] fTimeLimits = { 60.0f, 20.0f, 30.0f, 30.0f, 20.0f, 15.0f, 20.0f, 30.0f, 20.0f, 20.0f, 20.0f };
        public static int[] iBonus = { 0, 1, 0, 1, 0, 1, 0, 2, 0, 3, 0 };
        public static float[] fSlashPower = { 0.01f, 0.1f, 0.05f, 0.01f, 0.07f, 0.4f, 0.1f, 0.005f, 0.1f, 0.0f, 0.15f };
        /// <summary>
        /// Must match the length of the level tables; ChangeState ends the game when a level is
        /// passed with iLevel at LevelCount - 1.
        /// </summary>
        public static int LevelCount = 11;

        public static float MinDensity = 0.2f;
        public static float MaxDensity = 1.0f;

        public static float MinVariation = 0.2f;
        public static float MaxVariation = 1.0f;

        public static float MinVelocity = 0.05f;
        public static float MaxVelocity = 0.3f;
        public static float VarVelocity = 0.2f;

        public static float MinScale = 0.5f;
        public static float MaxScale = 0.2f;
        public static float VarScale = 0.1f;

        public static float MinRotation = 0.0f;
        public static float MaxRotation = 0.2f;
        public static float VarRotation = 0.2f;

        /// <summary>
        /// LevelAwesomeness is the score of the level in progress and is reset to 0 whenever a
        /// level is built; TotalAwesomeness adds only the clamped scores of passed levels.
        /// </summary>
        public static float LevelAwesomeness = 0.0f;
        public static float TotalAwesomeness = 0.0f;

        public static float ScoreLowCutoff = 0.3f;
        public static float ScoreHighCutoff = 0.7f;

        public static float SplittingVelocity = 0.1f;
        public static float DeathScale = 0.5f;
        public static float DeathSpan = 0.2f;

        /// <summary>
        /// The values of iState.
        /// </summary>
        public static class STATES
        {
            public const int STATE_TITLESCREEN = 0;
            public const int STATE_PLAYING = 1;
            public const int STATE_GAMEPASSLEVEL = 2;
            public const int STATE_GAMEFAILLEVEL = 3;
            public const int STATE_GAMEOVER = 4;
            public const int STATE_INSTRUCTIONS = 5;
        }

        /// <summary>
        /// The level types of iBonus; 0 is an ordinary level.
        /// </summary>
        public static class BONUSTYPES
        {
            public const int ROTATION_LEVEL = 1;
            public const int SLOW_BALL_LEVEL = 2;
            public const int TRIANGLE_LEVEL = 3;
        }

        /* Private */
        private List<SlashControl> slashControls = new List<SlashControl>();

        /// <summary>
        /// Requests an 800 by 600 full-screen back buffer and turns off the fixed time step, so
        /// Update runs once per frame with a variable elapsed time.
        /// </summary>
        public SSGame()
        {
            graphics = new GraphicsDeviceManager(this);
            content = new ContentManager(base.Services);
            base.IsFixedTimeStep = false;
            graphics.PreferredBackBufferWidth = 800;
            graphics.PreferredBackBufferHeight = 600;
            graphics.IsFullScreen = true;
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // Order matters: the camera matrices and the graphics device must exist before
            // InitSlash builds the SlashVisual, which reads both.
            InitGraphics();
            InitAudio();
            InitGameplay();
            InitShapeMaster();
            InitSlash();

            base.Initialize();
        }

        /// <summary>
        /// Initialize the game camera (views and projections and whatnot)
        /// </summary>
        private void InitGraphics()
        {
            viewMatrix = Matrix.CreateLookAt(new Vector3(0, 0, 5), Vector3.Zero, Vector3.UnitY);
            // Orthographic view two units tall and as wide as the aspect ratio of the viewport at
            // this moment. At 800 by 600 it spans x from about -1.33 to 1.33 and y from -1 to 1,
            // with the camera at z = 5 looking at the origin.
            projMatrix = Matrix.CreateOrthographic(2.0f * graphics.GraphicsDevice.Viewport.Width / graphics.GraphicsDevice.Viewport.Height, 2.0f, 1, 100);
        }

        /// <summary>
        /// Initialize the sound engine and interaction
        /// </summary>
        private void InitAudio()
        {
            SSGame.audioEngine = new AudioEngine("AudioProject.xgs");
            SSGame.waveBank = new WaveBank(SSGame.audioEngine, "Wave Bank.xwb");
            SSGame.soundBank = new SoundBank(SSGame.audioEngine, "Sound Bank.xsb");

            // The category is fetched but not used.
            SSGame.audioEngine.GetCategory("Default");

            // Starts the looping background cue once at startup; nothing here stops it.
            soundBank.PlayCue("TickingLoop");
        }

        private void InitGameplay()
        {
            SSGame.LevelStartTime = 0.0f; 
        }

        private void InitShapeMaster()
        {
            m_kMaster.Initialize();
        }

        private void InitSlash()
        {
            slash = new SlashVisual();
            // Each control is updated and drawn every frame, in the order added.
            slashControls.Add(new SlashCtrlMouse());
            slashControls.Add(new SlashCtrlDrift());
        }

        protected override void LoadGraphicsContent(bool loadAllContent)
        {
            // Graphics resources are created only on a full load; UnloadGraphicsContent unloads
            // the content manager only on a full unload.
            if (loadAllContent)
            {
                SSGame.Sprites = new SpriteBatch(graphics.GraphicsDevice);
                SSGame.Cursor = content.Load<Texture2D>("Textures\\radialGradient32");
                GUI.LoadGraphicsContent();
                PolyShape.LoadGraphicsContent();
            }
        }

        protected override void UnloadGraphicsContent(bool unloadAllContent)
        {
            if (unloadAllContent == true)
            {
                content.Unload();
            }
        }

        protected override void Update(GameTime time)
        {
            // Either the pad's Back button or Escape quits at once.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {
                this.Exit();
            }

            if (Keyboard.GetState().IsKeyDown(Keys.Escape))
            {
                this.Exit();
            }

            SSGame.CurrentTime = (float)time.TotalGameTime.TotalSeconds;
            SSGame.LevelTime = (SSGame.CurrentTime - SSGame.LevelStartTime);


            // Only the playing state ends itself: the level stops when its time limit passes, its
            // score exceeds the cap, or no shapes remain. The score is clamped to the cap before
            // ChangeState judges it; on level 0 a score of 3.1 is cut to 2.5, which beats the
            // required 2.0, so the level passes.
            if (SSGame.iState == STATES.STATE_PLAYING)
            {
                if (LevelTime > fTimeLimits[iLevel] || LevelAwesomeness > fMaxAwesomeness[iLevel] || m_kMaster.m_akShapes.Count == 0)
                {
                    LevelAwesomeness = Math.Min(LevelAwesomeness, fMaxAwesomeness[iLevel]);

                    ChangeState();
                    
                    // Returning skips the GUI, shape, slash and sound updates for this frame, so
                    // sounds queued so far wait until the next frame.
                    return;
                }
            }
            GUI.Update(time);
            m_kMaster.Update(time);
            UpdateSlash(time);
            UpdateSound(time);

            base.Update(time);
        }

        private void UpdateSlash(GameTime time)
        {
            foreach (SlashControl ctrl in slashControls)
            {
                ctrl.Update(time);
            }
        }

        /// <summary>
        /// Advances the state machine one step from iState, restarting the state timer first so
        /// LevelTime counts from zero in the new state. Title goes to instructions; instructions
        /// start the starting level with both scores cleared; playing goes to pass or fail; pass
        /// builds the next level, or ends the game after the last one; fail rebuilds the same
        /// level; game over builds the idle level and returns to the title.
        /// </summary>
        public static void ChangeState()
        {
            SSGame.LevelStartTime = SSGame.CurrentTime;
            SSGame.LevelTime = 0;
            if (iState == STATES.STATE_TITLESCREEN)
            {
                iState = STATES.STATE_INSTRUCTIONS;
                return;

            }
            else if (iState == STATES.STATE_PLAYING)
            {
                // Strictly greater: a score exactly equal to the requirement fails, so on level 1,
                // whose requirement is 0.0, only a positive score passes.
                if (LevelAwesomeness > fRequiredAwesomeness[iLevel])
                {
                    TotalAwesomeness += LevelAwesomeness;
                    iState = STATES.STATE_GAMEPASSLEVEL;

                    return;
                }
                else
                {
                    iState = STATES.STATE_GAMEFAILLEVEL;
                    return;
                }
            }
            else if (iState == STATES.STATE_GAMEPASSLEVEL)
            {
                // After level 10, the last index, is passed, the game ends instead of indexing
                // past the tables.
                if (iLevel >= LevelCount - 1)
                {
                    iState = STATES.STATE_GAMEOVER;
                    return;
                }
                iLevel += 1;
                m_kMaster.Createlevel(iSeeds[iLevel], fDifficulties[iLevel], fTimeLimits[iLevel], iBonus[iLevel]);
                LevelAwesomeness = 0;
                iState = STATES.STATE_PLAYING;
                return;
            }
            else if (iState == STATES.STATE_GAMEFAILLEVEL)
            {
                m_kMaster.Createlevel(iSeeds[iLevel], fDifficulties[iLevel], fTimeLimits[iLevel], iBonus[iLevel]);
                LevelAwesomeness = 0;
                iState = STATES.STATE_PLAYING;
                return;
            }
            else if (iState == STATES.STATE_GAMEOVER)
            {
                // Zero seed, difficulty and time with ROTATION_LEVEL build the level shown while idle.
                m_kMaster.Createlevel(0, 0, 0, BONUSTYPES.ROTATION_LEVEL);
                LevelAwesomeness = 0;
                iState = STATES.STATE_TITLESCREEN;
                return;
            }
            else if (iState == STATES.STATE_INSTRUCTIONS)
            {
                // Play always restarts from iStartingLevel with both scores cleared.
                iLevel = iStartingLevel;
                LevelAwesomeness = 0;
                TotalAwesomeness = 0;
                m_kMaster.Createlevel(iSeeds[iLevel], fDifficulties[iLevel], fTimeLimits[iLevel], iBonus[iLevel]);
                LevelAwesomeness = 0;
                iState = STATES.STATE_PLAYING;
                return;
            }
        }

        private void UpdateSound(GameTime time)
        {
            // Remove dupes
            Dictionary<string, string> soundsDeDuped = new Dictionary<string, string>();
            // Writing each name as a dictionary key collapses duplicates, so a cue queued several
            // times in one frame plays once.
            foreach (string thisSound in SoundsToPlayThisFrame)
            {
                soundsDeDuped[thisSound] = thisSound;
            }

            // An exception from PlayCue stops the remaining cues for this frame but is swallowed,
            // so the engine update and the queue clear below still run.
            try
            {
                foreach (KeyValuePair<string, string> p in soundsDeDuped)
                {
                    soundBank.PlayCue(p.Value);
                }
            }
            catch (System.Exception)
            {
            }

            // The audio engine is updated every frame, and the queue is cleared even when nothing
            // was played.
            audioEngine.Update();
            SoundsToPlayThisFrame.Clear();
        }

        protected override void Draw(GameTime gameTime)
        {
            // The background is drawn opaque with depth testing. Everything after it is blended
            // additively with depth ignored, so draw order alone decides the layering and the UI,
            // drawn last, sits on top.
            graphics.GraphicsDevice.Clear(Color.Black);
            SetBlending(false);
            GUI.DrawBackground();

            SetBlending(true);
            m_kMaster.Draw();
            slash.Draw();
            foreach (SlashControl control in this.slashControls)
            {
                control.Draw();
            }

            GUI.DrawUI();
            base.Draw(gameTime);
        }

        /// <summary>
        /// When on is true, blending adds the source onto the destination (destination factor One),
        /// and depth tests always pass without writing. When it is false, destination factor Zero
        /// makes draws opaque, and the depth buffer is tested with LessEqual and written.
        /// </summary>
        private void SetBlending(bool on)
        {
            if (on)
            {
                SSGame.graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
                SSGame.graphics.GraphicsDevice.RenderState.DestinationBlend = Blend.One;
                SSGame.graphics.GraphicsDevice.RenderState.DepthBufferFunction = CompareFunction.Always;
                SSGame.graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
                SSGame.graphics.GraphicsDevice.RenderState.DepthBufferEnable = false;
            }
            else
            {
                SSGame.graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
                SSGame.graphics.GraphicsDevice.RenderState.DestinationBlend = Blend.Zero;
                SSGame.graphics.GraphicsDevice.RenderState.DepthBufferFunction = CompareFunction.LessEqual;
                SSGame.graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
                SSGame.graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;
            }
        }
    }
}
