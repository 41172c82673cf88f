/*
 * Builds, advances, draws and edits the list of polygons that make up a level. Createlevel clears
 * the list and fills it with one of three layouts chosen by the bonus type; the random layout
 * draws every choice from one generator seeded with iSeed, so the same arguments rebuild the same
 * level. Each frame, Update advances the shapes and drops those whose death has lasted past
 * DeathSpan, while input-driven Slash and Pick split and score shapes. Neither Update nor Slash
 * edits the list while looping over it.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;


namespace ShapeSlasher
{
    public class ShapeMaster
    {
        public List<PolyShape> m_akShapes = new List<PolyShape>();

        public void Initialize()
        {
            PolyShape.InitStatics();
        }

        /// <summary>
        /// Clears the list, then builds a grid, a random field or a single ball depending on
        /// iSpecial; any other iSpecial value leaves the level empty.
        /// </summary>
        public void Createlevel(int iSeed, float fDifficulty, float fTimeLimit, int iSpecial)
        {
            m_akShapes.Clear();

            if (iSpecial == SSGame.BONUSTYPES.ROTATION_LEVEL)
            {
                // The viewport sizes are divided as floats, so 800x600 gives an aspect ratio of 1.33.
                float myAspectRatio = (float)SSGame.graphics.GraphicsDevice.Viewport.Width / SSGame.graphics.GraphicsDevice.Viewport.Height;
                // At 800x600, aspect 1.33 gives width 2.67 and height 2, so fXOffset is 1.33; with
                // iSeed 3, fYOffset is 0.5 and fSize 0.67, placing columns at x −0.67, 0, 0.67 and
                // rows at y −0.5, 0, 0.5.
                float fMaxWidth = myAspectRatio * 2;
                float fMaxHeight = 2f;
                float fXOffset = fMaxWidth / fMaxHeight;
                float fYOffset = fMaxHeight / (iSeed + 1);
                float fSize = fYOffset * fXOffset;
                // iSeed doubles as the grid side, so iSeed 3 yields nine rectangles; each one gets
                // the same seed, and fDifficulty as its size.
                for (int i = 0; i < iSeed; i++)
                {
                    for (int j = 0; j < iSeed; j++)
                    {
                        Vector2 vPos = new Vector2(fSize * (i + 1) - (fMaxWidth / 2),
                            fYOffset * (j + 1) - (fMaxHeight / 2));
                        SpawnRect(iSeed, vPos, fDifficulty);
                    }
                }
            }
            else if (iSpecial == 0 || iSpecial == SSGame.BONUSTYPES.TRIANGLE_LEVEL)
            {
                // Every NextDouble call below comes from this generator in a fixed order, so
                // reordering, adding or removing a call changes the layout every seed produces.
                Random thisrand = new Random(iSeed);
                // Shapes get geometry seeds iSeed+1, iSeed+2 and so on, because the static counter
                // is bumped before each InitGeometry.
                PolyShape.iShapeSeed = iSeed;

                // find the density for this level
                float fDensity = SSGame.MinDensity + (SSGame.MaxDensity - SSGame.MinDensity) * fDifficulty;
                // Each tuned value is a linear blend from its Min to its Max setting by
                // fDifficulty, so difficulty 0.5 lands halfway; the shape count is that density
                // times the time limit, truncated.
                int iNumShapes = (int)(fDensity * fTimeLimit);

                float fVelocity = SSGame.MinVelocity + (SSGame.MaxVelocity - SSGame.MinVelocity) * fDifficulty;
                float fRotation = SSGame.MinRotation + (SSGame.MaxRotation - SSGame.MinRotation) * fDifficulty;
                float fScale = SSGame.MinScale + (SSGame.MaxScale - SSGame.MinScale) * fDifficulty;
                float fVar = SSGame.MinVariation + (SSGame.MaxVariation - SSGame.MinVariation) * fDifficulty;
                // fConst is 1 minus the variation, so the two always sum to one; it is handed to
                // InitGeometry for every random shape.
                float fConst = 1.0f - fVar;
                if (iSpecial == SSGame.BONUSTYPES.TRIANGLE_LEVEL)
                {
                    iNumShapes = 300;
                }
                for (int i = 0; i < iNumShapes; i++)
                {
                    // things we need to find for this shape
                    float fSizeThis = fScale + (SSGame.VarScale * fVar) * (float)thisrand.NextDouble();
                    float fRotationThis = fRotation + (SSGame.VarRotation * fVar) * (float)thisrand.NextDouble();
                    float fVelocityThis = fVelocity + (SSGame.VarVelocity * fVar) * (float)thisrand.NextDouble();
                    float fRotIniThis = (float)thisrand.NextDouble() * (float)Math.PI * 2;
                    // Because NextDouble is below 1, edge counts run from MinEdgeCount up to
                    // MaxEdgeCount − 1 and never reach the maximum.
                    int iEdgeThis = (int)(thisrand.NextDouble() * (SSGame.MaxEdgeCount - SSGame.MinEdgeCount)) + SSGame.MinEdgeCount;
                    if (iSpecial == SSGame.BONUSTYPES.TRIANGLE_LEVEL)
                    {
                        iEdgeThis = 3;
                        fSizeThis = 0.5f;
                        fRotIniThis = 0;
                        fRotationThis = 10;
                        fVelocityThis *= 10;
                    }

                    Vector2 vPos = Vector2.Zero;
                    vPos.X = ((float)thisrand.NextDouble() * 2 - 1) * SSGame.ValidRange;
                    vPos.Y = ((float)thisrand.NextDouble() * 2 - 1) * SSGame.ValidRange;

                    Vector2 vDir = Vector2.Zero;
                    vDir.X = ((float)thisrand.NextDouble() * 2 - 1);
                    vDir.Y = ((float)thisrand.NextDouble() * 2 - 1);
                    vDir.Normalize();

                    vDir *= fVelocityThis;
                    if (iSpecial == SSGame.BONUSTYPES.TRIANGLE_LEVEL)
                    {
                        vDir = Vector2.UnitX * fVelocityThis;
                    }
                    // Start times fall between twice WarmupTime and fTimeLimit − CooldownTime; the
                    // position is then backed off along the velocity by that time, e.g. velocity
                    // (0.1, 0) and start time 5 turn a sampled x of 0.2 into −0.3.
                    float fStartTime = SSGame.WarmupTime*2 + (float)thisrand.NextDouble() * (fTimeLimit - SSGame.CooldownTime - SSGame.WarmupTime*2);

                    // move it to it's start location
                    vPos -= (vDir * fStartTime);

                    PolyShape poly = new PolyShape();
                    PolyShape.iShapeSeed++;
                    poly.InitGeometry(PolyShape.iShapeSeed, iEdgeThis, fSizeThis, fConst);
                    poly.Position = vPos;
                    poly.Velocity = vDir;
                    poly.Rotation = fRotIniThis;
                    poly.RotationSpeed = fRotationThis;
                    m_akShapes.Add(poly);
                }
            }
            // specific level type: single shape
            else if (iSpecial == SSGame.BONUSTYPES.SLOW_BALL_LEVEL)
            {
                PolyShape poly = new PolyShape();
                // One shape with 360 edges, sized by fDifficulty and given fConst 1, keeps
                // PolyShape's default position and motion.
                poly.InitGeometry(0, 360, fDifficulty, 1);
                m_akShapes.Add(poly);
            }
        }

        public void Update(GameTime gametime)
        {
            // Removal is deferred to a second loop because changing a List during foreach throws;
            // shapes removed this frame still get one last Update.
            List<PolyShape> removeList = new List<PolyShape>();
            foreach (PolyShape poly in m_akShapes)
            {
                if (poly.bIsDying && (SSGame.CurrentTime - poly.fDeathTime) > SSGame.DeathSpan)
                {
                    removeList.Add(poly);
                }
                poly.Update(gametime);
            }
            foreach (PolyShape poly in removeList)
            {
                m_akShapes.Remove(poly);
            }
        }

        public void Draw()
        {
            foreach (PolyShape shape in m_akShapes)
            {
                shape.Draw();
            }
        }

        public void Slash(Vector2 kStart, Vector2 kEnd)
        {
            // play sound
            SSGame.SoundsToPlayThisFrame.Add("Slash");

            // Each original is kept and any piece its Slash returns goes right after it; the list
            // is rebuilt rather than edited mid-loop, and the sound is queued even when nothing is
            // cut.
            List<PolyShape> addList = new List<PolyShape>();

            foreach (PolyShape poly in m_akShapes)
            {
                addList.Add(poly);
                PolyShape test = poly.Slash(kStart, kEnd);
                if (test != null)
                {
                    addList.Add(test);
                }
            }
            m_akShapes = addList;
        }

        public void Pick(Vector2 kPos)
        {
            // Every shape under the point is scored, not just one, so overlapping shapes all die
            // from a single pick.
            foreach (PolyShape poly in m_akShapes)
            {
                if (poly.Pick(kPos))
                {
                    float fAwesomeness = poly.GetAwesomeness();
                    SSGame.LevelAwesomeness += fAwesomeness;
                    poly.bIsDying = true;
                    poly.fDeathTime = SSGame.CurrentTime;
                    poly.Velocity = Vector2.Zero;

                    // play sound
                    string debug = ((int)(100 * fAwesomeness)).ToString();
                    // Awesomeness exactly at either cutoff counts as medium; the logged number is
                    // awesomeness times 100 truncated, so 0.734 prints 73.
                    if (fAwesomeness < SSGame.ScoreLowCutoff)
                    {
                        SSGame.SoundsToPlayThisFrame.Add("ScoredLow");
                        debug += " low";
                    }
                    else if (fAwesomeness > SSGame.ScoreHighCutoff)
                    {
                        SSGame.SoundsToPlayThisFrame.Add("ScoredHigh");
                        debug += " high";
                    }
                    else
                    {
                        SSGame.SoundsToPlayThisFrame.Add("ScoredMedium");
                        debug += " medium";
                    }
                    Console.WriteLine(debug);
                }
            }
        }

        public void SpawnRect(int iSeed, Vector2 kPos, float fSize)
        {
            PolyShape poly = new PolyShape();
            poly.InitGeometry(iSeed, 4, fSize, 1);
            poly.Position = kPos;
            poly.Velocity = Vector2.Zero;
            poly.Rotation = 0;
            poly.RotationSpeed = 0;
            m_akShapes.Add(poly);
        }
    }
}
