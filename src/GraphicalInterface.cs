/*
 * Loads and animates the 3D background models and draws the 2D text overlays for each game state,
 * reading level, state, timing and score values from static members of SSGame. LoadGraphicsContent
 * has to run first, because it loads the textures and fonts and builds the two cylinder backdrops
 * and the 20-piece tunnel. Each frame, Update and DrawBackground look up the current level's bonus
 * type with the same switch, so only the background that gets drawn is animated. DrawUI picks an
 * overlay by game state, and each overlay slides its titles across the screen using
 * GetTitleLocation, drawing three time-offset copies under additive blending.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using System;
using System.Collections.Generic;

namespace ShapeSlasher
{
    public class GraphicalInterface
    {
        /// <summary>
        /// One background model instance: a shared Model plus its own motion parameters, camera and
        /// projection. Update turns total game time into WorldAnimated, and DrawBGModel reads that
        /// matrix along with View and Projection.
        /// </summary>
        public class BGModel
        {
            public Model model;

            /// <summary>
            /// Recomputed from scratch on every Update, so a value assigned here from outside is
            /// overwritten on the next frame.
            /// </summary>
            public Vector3 Position = Vector3.Zero;
            public Vector3 Velocity = Vector3.Zero;
            /// <summary>
            /// Each axis gets A*sin(f*t + p) from these three vectors, plus A*cos(f*t + p) from the
            /// Cos set below. A zero amplitude switches that term off.
            /// </summary>
            public Vector3 PosSinFreq = Vector3.Zero;
            public Vector3 PosSinPhase = Vector3.Zero;
            public Vector3 PosSinAmplitude = Vector3.Zero;
            public Vector3 PosCosFreq = Vector3.Zero;
            public Vector3 PosCosPhase = Vector3.Zero;
            public Vector3 PosCosAmplitude = Vector3.Zero;

            public float Zoom = 2500;

            /// <summary>
            /// Like Position, this is rebuilt from elapsed time on each Update rather than
            /// accumulated.
            /// </summary>
            public Vector3 Rotation = Vector3.Zero;
            public Vector3 RotationVelocity = Vector3.Zero;
            public Vector3 RotationAccel = Vector3.Zero;


            /// <summary>
            /// Stays Identity until the first Update, so a model drawn before then appears
            /// untransformed apart from its bone transforms.
            /// </summary>
            public Matrix WorldAnimated = Matrix.Identity;
            /// <summary>
            /// Placed between the spin and the translation in the product, so the spin happens in
            /// model space before this fixed placement is applied.
            /// </summary>
            public Matrix WorldBase = Matrix.Identity;
            public Matrix View = Matrix.Identity;
            public Matrix Projection = Matrix.Identity;


            public void Update( GameTime time )
            {
                // Everything below is a pure function of total game time, so pausing or skipping
                // frames cannot cause drift. For example, with Velocity.X = 2 at t = 3 s, the
                // linear part contributes 6 units.
                float TimeSinceStart = (float)time.TotalGameTime.TotalSeconds;
                
                Position.X = (float)Math.Sin(PosSinFreq.X * TimeSinceStart + PosSinPhase.X) * PosSinAmplitude.X;
                Position.Y = (float)Math.Sin(PosSinFreq.Y * TimeSinceStart + PosSinPhase.Y) * PosSinAmplitude.Y;
                Position.Z = (float)Math.Sin(PosSinFreq.Z * TimeSinceStart + PosSinPhase.Z) * PosSinAmplitude.Z;

                Position.X += (float)Math.Cos(PosCosFreq.X * TimeSinceStart + PosCosPhase.X) * PosCosAmplitude.X;
                Position.Y += (float)Math.Cos(PosCosFreq.Y * TimeSinceStart + PosCosPhase.Y) * PosCosAmplitude.Y;
                Position.Z += (float)Math.Cos(PosCosFreq.Z * TimeSinceStart + PosCosPhase.Z) * PosCosAmplitude.Z;

                // Velocity is multiplied by total time, not frame time, so this adds a
                // straight-line offset of Velocity*t on top of the oscillation.
                Position += Velocity * TimeSinceStart;

                // Rotation is rebuilt from total elapsed game time each frame rather than stepped,
                // so angle = v*t + a*t^2 with no drift.
                Rotation = RotationVelocity * TimeSinceStart + RotationAccel * TimeSinceStart * TimeSinceStart;

                // XNA uses row vectors, so the rotations apply first, then WorldBase, then the
                // translation by Position. Rotation.Z feeds the Y-axis rotation factor here.
                WorldAnimated = Matrix.CreateRotationX( Rotation.X )
                    * Matrix.CreateRotationX( Rotation.Y )
                    * Matrix.CreateRotationY( Rotation.Z ) 
                    * WorldBase 
                    * Matrix.CreateTranslation( Position );
            }
        }

        /// <summary>
        /// Full-screen overlays drawn at the origin: GameplayGUI while playing, ScoreGUI on the
        /// title and result screens.
        /// </summary>
        Texture2D GameplayGUI, ScoreGUI;
        /// <summary>
        /// LargeFont is used for titles (style 0) and ScoreFont for scores and instructions (style
        /// 1).
        /// </summary>
        SpriteFont LargeFont, ScoreFont;

        /// <summary>
        /// Keyed by "cylinder" and "cylinderSB". Update and DrawBackground index these keys
        /// directly, so both entries must exist before either is called.
        /// </summary>
        Dictionary<string, BGModel> bgCylModels = new Dictionary<string, BGModel>();
        /// <summary>
        /// Pool of loaded tunnel meshes. Each bgTunnel entry references one of them, so several
        /// entries can share the same Model.
        /// </summary>
        List<Model> bgTunnelModels = new List<Model>();
        List<BGModel> bgTunnel = new List<BGModel>();

        /// <summary>
        /// Indexed by SSGame.iLevel, so iLevel must stay within 0..10 for these eleven names.
        /// </summary>
        string[] LevelNames = {
                              "Level One",
                              "Bonus Uno",
                              "Level Two",
                              "Challenge One",
                              "Level Three",
                              "Bonus Dos",
                              "Level Four",
                              "Challenge Two",
                              "Level Five",
                              "Super Bonus",
                              "Final Level"
                          };
        /// <summary>
        /// Time offset in seconds between the three copies of an animated string. The copies drawn
        /// at t-0.04, t and t+0.04 form a short trail while the text slides.
        /// </summary>
        float AnimationSpacing = 0.04f;

        /// <summary>
        /// Must run after the graphics device and content manager exist. It reads the viewport for
        /// the aspect ratio and creates every background model and font used by the draw methods.
        /// </summary>
        public void LoadGraphicsContent()
        {
            Viewport viewport = SSGame.graphics.GraphicsDevice.Viewport;
            float AspectRatio = (float)viewport.Width / viewport.Height;
            
            // Content paths are relative to the content root and use backslashes, as the content
            // manager expects on this platform.
            GameplayGUI = SSGame.content.Load<Texture2D>( "Textures\\SlasherGUI" );
            ScoreGUI = SSGame.content.Load<Texture2D>( "Textures\\SlasherScoreScreen" );
            LargeFont = SSGame.content.Load<SpriteFont>( "Textures\\SlasherFont" );
            ScoreFont = SSGame.content.Load<SpriteFont>( "Textures\\ScoreFont" );

            // Set defaults for init...
            BGModel m = bgCylModels["cylinder"] = new BGModel();
            // The camera sits at z = 25000 looking at the origin, with near and far planes at
            // 10000 and 100000, so geometry around the origin falls well inside the depth range.
            // The narrow 15-degree field of view flattens the perspective.
            m.model = SSGame.content.Load<Model>( "Backgrounds\\background_cylinder" );
            m.RotationVelocity.Z = -0.1f;
            // The model is shifted 1000 units along X and then rotated 0.5 rad about Z. Because
            // the spin is applied before this, the cylinder turns about its own axis while sitting
            // off-centre.
            m.WorldBase = Matrix.CreateTranslation( -1000.0f, 0, 0 ) * Matrix.CreateRotationZ( 0.5f );
            m.Projection =
                Matrix.CreatePerspectiveFieldOfView(
                MathHelper.ToRadians( 15.0f ),
                AspectRatio,
                10000,
                100000 );
            m.View = Matrix.CreateLookAt( new Vector3( 0.0f, 0.0f, 25000.0f ),
                                              Vector3.Zero,
                                              Vector3.Up );

            // The indexer assignment replaces any earlier entry, so calling this method again
            // rebuilds both cylinders instead of failing on a duplicate key.
            m = bgCylModels["cylinderSB"] = new BGModel();
            // Reuses the Model loaded for "cylinder" rather than loading it again, so that entry
            // has to be created first. This variant spins three times as fast and sits 5000 units
            // off-centre.
            m.model = bgCylModels["cylinder"].model;
            m.RotationVelocity.Z = -0.3f;
            m.WorldBase = Matrix.CreateTranslation( -5000.0f, 0, 0 ) * Matrix.CreateRotationZ( 0.0f );
            m.Projection =
                Matrix.CreatePerspectiveFieldOfView(
                MathHelper.ToRadians( 15.0f ),
                AspectRatio,
                10000,
                100000 );
            m.View = Matrix.CreateLookAt( new Vector3( 0.0f, 0.0f, 25000.0f ),
                                              Vector3.Zero,
                                              Vector3.Up );

            // Main tunnel
            bgTunnelModels.Clear();
            // Tunnel segments are chosen at random from these four meshes.
            bgTunnelModels.Add( SSGame.content.Load<Model>( "Backgrounds\\Pixcut_9_side" ) );
            bgTunnelModels.Add( SSGame.content.Load<Model>( "Backgrounds\\Pixcut_7_side" ) );
            bgTunnelModels.Add( SSGame.content.Load<Model>( "Backgrounds\\Pixcut_5_side" ) );
            bgTunnelModels.Add( SSGame.content.Load<Model>( "Backgrounds\\Pixcut_3_side" ) );
            // Both tunnel lists are cleared before refilling, so repeated loads do not pile up
            // duplicate segments.
            bgTunnel.Clear();
            int NumBGModels = 20;
            float StartLoc = 100.0f;
            float EndLoc = 1000.0f;
            // A fixed seed gives the same tunnel layout on every run and every reload. Adding,
            // removing or reordering a rand call below changes all the values drawn after it.
            Random rand = new Random( 2 );
            for( int i = 0; i < NumBGModels; ++i )
            {
                // fFrac runs from 0 to 0.95 in steps of 0.05. It never reaches 1, so the last
                // segment's camera is at 955 rather than EndLoc.
                float fFrac = (float)i / NumBGModels;

                m = new BGModel();
                // Random.Next(n) excludes n, so any of the loaded models can be chosen.
                m.model = bgTunnelModels[ rand.Next( bgTunnelModels.Count ) ];
                float fScale = 1.5f;
                // Picks a spin rate between -1.5 and 1.5 rad/s; a draw of 0.75 gives 0.75 rad/s.
                m.RotationVelocity.Z = MathHelper.Lerp( -fScale, fScale, (float)rand.NextDouble() );
                float fMinBounce = 0.50f;
                float fMaxBounce = 0.50f;
                // Both bounds are 0.50, so the frequency is 0.5 whatever the draw returns. The
                // draw still advances the generator and so affects every later random value.
                m.PosSinFreq.X = m.PosCosFreq.Y = MathHelper.Lerp( fMinBounce, fMaxBounce, (float)rand.NextDouble() );
                // The same frequency, phase and amplitude drive sin on X and cos on Y, so each
                // segment traces a circle of this radius in the XY plane. For example, i = 10
                // gives fFrac 0.5 and a radius of 0.7.
                m.PosSinAmplitude.X = m.PosCosAmplitude.Y = MathHelper.Lerp( 0.5f, 0.9f, fFrac );
                m.PosSinPhase.X = m.PosCosPhase.Y = (float)( rand.NextDouble() * 2.0 * Math.PI );
                // Tips the mesh -90 degrees about X before it is translated into place.
                m.WorldBase = Matrix.CreateRotationX( MathHelper.ToRadians( -90.0f ) );
                // A 1-degree field of view with near and far planes at 1 and 5000 acts as a strong
                // zoom, so the small circular offsets above show up clearly on screen.
                m.Projection =
                    Matrix.CreatePerspectiveFieldOfView(
                    MathHelper.ToRadians( 1.0f ),
                    AspectRatio,
                    1.0f,
                    5000 );

                // Each segment gets its own camera on the Z axis at a different distance. For
                // example, i = 10 puts the eye at 100 + 900*0.5 = 550, so later segments appear
                // smaller.
                float fLoc = MathHelper.Lerp( StartLoc, EndLoc, fFrac );
                m.View = Matrix.CreateLookAt( new Vector3( 0.0f, 0.0f, fLoc ),
                                              Vector3.Zero,
                                              Vector3.Up );

                bgTunnel.Add( m );


            }
        }

        /// <summary>
        /// Must be called each frame before DrawBackground, because the draw reads the
        /// WorldAnimated matrices this computes.
        /// </summary>
        public void Update( GameTime time )
        {
            // Any bonus type not listed below uses the tunnel. iLevel must be a valid index into
            // SSGame.iBonus.
            int bonusType = SSGame.iBonus[SSGame.iLevel];

            // This case list must stay in step with the one in DrawBackground, otherwise a drawn
            // background would not be animated.
            switch (bonusType)
            {
                default:
                    foreach (BGModel bgmModel in bgTunnel )
                    {
                        bgmModel.Update( time );
                    }
                    break;

                case SSGame.BONUSTYPES.ROTATION_LEVEL:
                case SSGame.BONUSTYPES.TRIANGLE_LEVEL:
                    bgCylModels["cylinder"].Update( time );
                    break;

                case SSGame.BONUSTYPES.SLOW_BALL_LEVEL:
                    bgCylModels["cylinderSB"].Update( time );
                    break;
            }
            
        }
  
        /// <summary>
        /// Draws with the 3D state left on the device. Call it before DrawUI so the sprite overlay
        /// ends up on top.
        /// </summary>
        public void DrawBackground()
        {
            int bonusType = SSGame.iBonus[SSGame.iLevel];

            switch (bonusType)
            {
                default:


                    foreach (BGModel bgmModel in bgTunnel)
                    {
                        DrawBGModel( bgmModel );
                    }
                    break;

                case SSGame.BONUSTYPES.ROTATION_LEVEL:
                case SSGame.BONUSTYPES.TRIANGLE_LEVEL:
                    DrawBGModel( bgCylModels["cylinder"] );
                    break;

                case SSGame.BONUSTYPES.SLOW_BALL_LEVEL:
                    DrawBGModel(bgCylModels["cylinderSB"]);
                    break;
            }
            
        }

        /// <summary>
        /// Bone transforms are copied in absolute form so that nested meshes are placed correctly.
        /// The World matrix for each mesh is its bone transform followed by the model's animated
        /// transform.
        /// </summary>
        private void DrawBGModel(BGModel bgm)
        {
            Model m = bgm.model;

            Matrix[] transforms = new Matrix[m.Bones.Count];
            m.CopyAbsoluteBoneTransformsTo( transforms );
            foreach (ModelMesh mesh in m.Meshes)
            {
                // The foreach casts each effect to BasicEffect, so a model whose meshes use any
                // other effect type throws an InvalidCastException here.
                foreach (BasicEffect effect in mesh.Effects)
                {
                    // All effect parameters are set on every draw, because segments that share a
                    // Model share its effect objects and each needs its own camera.
                    effect.EnableDefaultLighting();
                    effect.View = bgm.View;
                    effect.Projection = bgm.Projection;
                    effect.World = transforms[mesh.ParentBone.Index] * bgm.WorldAnimated;
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// STATE_PLAYING and STATE_INSTRUCTIONS get dedicated overlays. Every other state, such as
        /// the title and result screens, goes to DrawOtherGUI.
        /// </summary>
        public void DrawUI()
        {
            if( SSGame.iState == SSGame.STATES.STATE_PLAYING )
            {
                DrawGameplayGUI();
            }
            else if( SSGame.iState == SSGame.STATES.STATE_INSTRUCTIONS )
            {
                DrawInstructionsGUI();
            }
            else
            {
                DrawOtherGUI();
            }
        }

        /// <summary>
        /// Opens and closes its own sprite batch, so it must not be called while another Begin on
        /// SSGame.Sprites is still open. The text is centred on Pos in the large font.
        /// </summary>
        public void DrawString( string strText, Vector2 Pos )
        {
            // SaveState restores the device render states after End, so 3D drawing after the
            // overlay is not affected. Immediate sorting draws the sprites in call order.
            SSGame.Sprites.Begin( SpriteBlendMode.Additive, SpriteSortMode.Immediate, SaveStateMode.SaveState );
            DrawStringInternal( strText, Pos );
            SSGame.Sprites.End(); 
        }

        protected void DrawGameplayGUI()
        {
            SSGame.Sprites.Begin( SpriteBlendMode.Additive, SpriteSortMode.Immediate, SaveStateMode.SaveState );
            SSGame.Sprites.Draw( GameplayGUI, Vector2.Zero, Color.White );

          

            string sText;
            Vector2 Pos;

            // Scores are stored as fractions and shown multiplied by 200 and truncated. For
            // example, 0.4237 is shown as 84.
            sText = "Score: " + ((int)( SSGame.LevelAwesomeness * 200.0f )).ToString() + " / " + ((int)( SSGame.fRequiredAwesomeness[ SSGame.iLevel ] * 200.0f )).ToString();
            DrawStringInternal( sText, new Vector2( 400, 100.0f ), 1 );

            // Shows the remaining seconds, truncated toward zero; 12.7 s left is shown as 12.
            sText = "Time: " + ((int)( SSGame.fTimeLimits[ SSGame.iLevel ] - SSGame.LevelTime )).ToString();
            DrawStringInternal( sText, new Vector2( 400, 520.0f ), 1 );

            // The level name only slides across during warm-up. After that, just the score and
            // time remain.
            if( SSGame.LevelTime < SSGame.WarmupTime )
            {
                sText = LevelNames[SSGame.iLevel];
                Pos = GetTitleLocation( sText, SSGame.LevelTime - AnimationSpacing );
                DrawStringInternal( sText, Pos );
                Pos = GetTitleLocation( sText, SSGame.LevelTime );
                DrawStringInternal( sText, Pos );
                Pos = GetTitleLocation( sText, SSGame.LevelTime + AnimationSpacing );
                DrawStringInternal( sText, Pos );
            }
            SSGame.Sprites.End(); 
        }


        /// <summary>
        /// Same sliding-title pattern as the other overlays, but once the midpoint of warm-up is
        /// reached each line is held at the screen centre instead of leaving.
        /// </summary>
        protected void DrawInstructionsGUI()
        {         
            SSGame.Sprites.Begin( SpriteBlendMode.Additive, SpriteSortMode.Immediate, SaveStateMode.SaveState );
            string sText;
            Vector2 Pos;

            sText = "How to Play";
            // GetTitleLocation puts the string at screen centre exactly at WarmupTime/2, so from
            // then on the title is drawn frozen there.
            if( SSGame.LevelTime < SSGame.WarmupTime / 2.0f )
            {
                Pos = GetTitleLocation( sText, SSGame.LevelTime - AnimationSpacing );
                Pos.Y = 100;
                DrawStringInternal( sText, Pos );
                Pos = GetTitleLocation( sText, SSGame.LevelTime );
                Pos.Y = 100;
                DrawStringInternal( sText, Pos );
                Pos = GetTitleLocation( sText, SSGame.LevelTime + AnimationSpacing );
                Pos.Y = 100;
                DrawStringInternal( sText, Pos );
            }
            else
            {
                // The still text is drawn three times at the same spot so that, under additive
                // blending, it stays as bright as the three-copy trail did.
                Pos = GetTitleLocation( sText, SSGame.WarmupTime / 2.0f );
                Pos.Y = 100;
                DrawStringInternal( sText, Pos );
                DrawStringInternal( sText, Pos );
                DrawStringInternal( sText, Pos );
            }

            int NumInstructions = 3;
            string[] Instructions = {
                                        "Slash into triangles",
                                        "Left drag to slash",
                                        "Right drag to score"
                                    };
            float[] InstructionHeight = { 200, 300, 400 };
            float AppearanceSpacing = 0.6f;

            for( int i = 0; i < NumInstructions; ++i )
            {
                // Once the delayed clock passes the midpoint, the else branch pins the line at the
                // centre.
                if( SSGame.LevelTime < SSGame.WarmupTime / 2.0f + AppearanceSpacing * ( i + 1 ) )
                {
                    Pos = GetTitleLocation( Instructions[i], SSGame.LevelTime - AnimationSpacing - AppearanceSpacing * ( i + 1 ) );
                    Pos.Y = InstructionHeight[i];
                    DrawStringInternal( Instructions[i], Pos, 1 );
                    Pos = GetTitleLocation( Instructions[i], SSGame.LevelTime - AppearanceSpacing * ( i + 1 ) );
                    Pos.Y = InstructionHeight[i];
                    DrawStringInternal( Instructions[i], Pos, 1 );
                    Pos = GetTitleLocation( Instructions[i], SSGame.LevelTime + AnimationSpacing - AppearanceSpacing * ( i + 1 ) );
                    Pos.Y = InstructionHeight[i];
                    DrawStringInternal( Instructions[i], Pos, 1 );
                }
                else
                {
                    Pos = GetTitleLocation( Instructions[i], SSGame.WarmupTime / 2.0f );
                    Pos.Y = InstructionHeight[i];
                    DrawStringInternal( Instructions[i], Pos, 1 );
                    DrawStringInternal( Instructions[i], Pos, 1 );
                    DrawStringInternal( Instructions[i], Pos, 1 );
                }
            }



            SSGame.Sprites.End();
        }

        /// <summary>
        /// The header depends on the state; any state not matched below shows "?". The score lines
        /// appear only on the pass, fail and game-over screens.
        /// </summary>
        protected void DrawOtherGUI()
        {
            SSGame.Sprites.Begin( SpriteBlendMode.Additive, SpriteSortMode.Immediate, SaveStateMode.SaveState );
            SSGame.Sprites.Draw( ScoreGUI, Vector2.Zero, Color.White );

            string sText = "?";
            Vector2 Pos;

            if( SSGame.iState == SSGame.STATES.STATE_TITLESCREEN )
            {
                sText = "Shape Slasher";
            }
            else if( SSGame.iState == SSGame.STATES.STATE_GAMEPASSLEVEL )
            {
                sText = LevelNames[SSGame.iLevel] + " Passed";
            }
            else if( SSGame.iState == SSGame.STATES.STATE_GAMEFAILLEVEL )
            {
                sText = LevelNames[SSGame.iLevel] + " Failed";
            }
            else if( SSGame.iState == SSGame.STATES.STATE_GAMEOVER )
            {
                sText = "Game completed";
            }

            // The header slides in until the midpoint of warm-up and then stays centred, without
            // sliding out.
            if( SSGame.LevelTime < SSGame.WarmupTime/2.0f )
            {
                Pos = GetTitleLocation( sText, SSGame.LevelTime - AnimationSpacing );
                DrawStringInternal( sText, Pos );
                Pos = GetTitleLocation( sText, SSGame.LevelTime );
                DrawStringInternal( sText, Pos );
                Pos = GetTitleLocation( sText, SSGame.LevelTime + AnimationSpacing );
                DrawStringInternal( sText, Pos );
            }
            else
            {
                Pos = GetTitleLocation( sText, SSGame.WarmupTime / 2.0f );
                DrawStringInternal( sText, Pos );
                DrawStringInternal( sText, Pos );
                DrawStringInternal( sText, Pos );
            }

            if (SSGame.iState == SSGame.STATES.STATE_GAMEOVER ||
                SSGame.iState == SSGame.STATES.STATE_GAMEPASSLEVEL ||
                SSGame.iState==SSGame.STATES.STATE_GAMEFAILLEVEL)
            {
                // Uses the same scale factor of 200 as the gameplay score display.
                sText = "Total Score: " + ((int)(SSGame.TotalAwesomeness * 200.0f)).ToString();
                if( SSGame.LevelTime < SSGame.WarmupTime / 2.0f )
                {
                    Pos = GetTitleLocation( sText, SSGame.LevelTime - AnimationSpacing );
                    // The Y position is overwritten after GetTitleLocation because that method
                    // always returns the vertical centre.
                    Pos.Y = 450;
                    DrawStringInternal( sText, Pos, 1 );
                    Pos = GetTitleLocation( sText, SSGame.LevelTime );
                    Pos.Y = 450;
                    DrawStringInternal( sText, Pos, 1 );
                    Pos = GetTitleLocation( sText, SSGame.LevelTime + AnimationSpacing );
                    Pos.Y = 450;
                    DrawStringInternal( sText, Pos, 1 );
                }
                else
                {
                    Pos = GetTitleLocation( sText, SSGame.WarmupTime / 2.0f );
                    Pos.Y = 450;
                    DrawStringInternal( sText, Pos, 1 );
                    DrawStringInternal( sText, Pos, 1 );
                    DrawStringInternal( sText, Pos, 1 );
                }

                sText = "Level Score: " + ((int)(SSGame.LevelAwesomeness * 200.0f)).ToString() + " / " + ((int)(SSGame.fRequiredAwesomeness[SSGame.iLevel] * 200.0f)).ToString();
                if( SSGame.LevelTime < SSGame.WarmupTime / 2.0f )
                {
                    Pos = GetTitleLocation( sText, SSGame.LevelTime - AnimationSpacing );
                    Pos.Y = 400;
                    DrawStringInternal( sText, Pos, 1 );
                    Pos = GetTitleLocation( sText, SSGame.LevelTime );
                    Pos.Y = 400;
                    DrawStringInternal( sText, Pos, 1 );
                    Pos = GetTitleLocation( sText, SSGame.LevelTime + AnimationSpacing );
                    Pos.Y = 400;
                    DrawStringInternal( sText, Pos, 1 );
                }
                else
                {
                    Pos = GetTitleLocation( sText, SSGame.WarmupTime / 2.0f );
                    Pos.Y = 400;
                    DrawStringInternal( sText, Pos, 1 );
                    DrawStringInternal( sText, Pos, 1 );
                    DrawStringInternal( sText, Pos, 1 );
                }
            }
            SSGame.Sprites.End();
        }

        /// <summary>
        /// Style 0 selects LargeFont and style 1 selects ScoreFont; any other value falls back to
        /// LargeFont.
        /// </summary>
        protected void DrawStringInternal( string strText, Vector2 Pos, int iStyle=0 )
        {
            SpriteFont font = LargeFont;

            if (iStyle == 0)
            {
                font = LargeFont;
            }
            else if (iStyle == 1)
            {
                font = ScoreFont;
            }

            // Using half the measured size as the origin makes Pos the centre of the string. Layer
            // depth does not change draw order under Immediate sorting.
            Vector2 Offset = font.MeasureString(strText) / 2;
            SSGame.Sprites.DrawString( font, strText, Pos, Color.Gray, 0, Offset, 1.0f, SpriteEffects.None, 0.5f );
        }

        /// <summary>
        /// Maps a time to an X position that sweeps the string across the screen along a cubic
        /// curve, returning the vertical centre for Y. The width is always measured with LargeFont,
        /// even for strings drawn with ScoreFont.
        /// </summary>
        protected Vector2 GetTitleLocation(string Message, float fTime)
        {
            Viewport viewport = SSGame.graphics.GraphicsDevice.Viewport;
            
            float fResW = viewport.Width;
            float fResH = viewport.Height;

            float StringWidth = LargeFont.MeasureString(Message).X;

            Vector2 Pos = Vector2.Zero;
            // With u = 2*(t/WarmupTime - 0.5), u is -1 at t = 0, 0 at the midpoint and +1 at
            // WarmupTime. Math.Pow keeps the sign for the odd power 3. For an 800-pixel-wide
            // screen and a 200-pixel string, X goes from -100 (fully off the left edge) through
            // 400 to 900 (off the right edge), moving slowest around the centre.
            Pos.X = (fResW + StringWidth) / 2.0f * ( (float)Math.Pow( 2.0f * ( fTime / SSGame.WarmupTime - 0.5f ), 3 ) ) + fResW / 2.0f;
            Pos.Y = fResH/2.0f;

            return Pos;
        }
    }
}
