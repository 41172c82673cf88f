/*
 * Models a 2D polygon that drifts and spins, can be cut in two by a line, scores its own shape,
 * and draws itself as a filled fan with glowing vertex dots. Vertices are stored in local space
 * and placed in the world by Position and Rotation through MakeWorldMatrix. Slash, Pick and Draw
 * all use that same transform. InitGeometry or Slash builds the points, Recenter moves their
 * vertex average back to the origin, and RefreshDisplayGeometry rebuilds the GPU buffers and a
 * colour taken from GetAwesomeness. The effect, vertex declaration and dot texture are shared
 * statics, so InitStatics and LoadGraphicsContent must run before any Draw.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace ShapeSlasher
{
    public class PolyShape
    {
        /// <summary>
        /// Local-space vertices in winding order, where edge i runs from points[i] to points[(i +
        /// 1) % Count]. InitGeometry lays them clockwise in y-up axes, so the interior lies to the
        /// right of every edge. Pick relies on this, and Slash keeps the order when it splices.
        /// </summary>
        public List<Vector2> points = new List<Vector2>();
        VertexPositionColor[] m_akDisplayPoints;
        VertexBuffer m_kVB;
        short[] m_akIndexList;
        IndexBuffer m_kIB;

        /// <summary>
        /// Shared by every shape and created once in InitStatics.
        /// </summary>
        static VertexDeclaration ms_kVertexDeclaration;
        static BasicEffect ms_kEffect;

        static Texture2D PointRender;

        public Vector2 Position = Vector2.Zero;
        public Vector2 Velocity = Vector2.Zero;
        public float Rotation = 0.0f;
        public float RotationSpeed = 0.0f;

        public static void LoadGraphicsContent()
        {
            PointRender = SSGame.content.Load<Texture2D>("Textures\\dot8");
        }

        public float MaxStretch = 2.0f;
        public static int iShapeSeed = 0;
        /// <summary>
        /// Places iSides vertices on an ellipse, each at an angle proportional to the running total
        /// of random side weights. The same seed always gives the same shape. The new points are
        /// appended to the list, and the display buffers are then rebuilt.
        /// </summary>
        public void InitGeometry(int iSeed, int iSides, float fSize, float fRegularity)
        {
            Random kRand = new Random(iSeed);
            float[] afSides = new float[iSides];
            float fTotalLength = 0;

            for (int i = 0; i < iSides; i++)
            {
                // With fRegularity 1 every weight is exactly 1, giving evenly spaced angles. With
                // 0 each weight falls in [0.5, 2.5), so spacing varies up to fivefold.
                afSides[i] = ((1.0f - fRegularity) * 2.0f) * (float)(kRand.NextDouble()) + fRegularity / 2.0f + 0.5f;
                fTotalLength += afSides[i];
            }

            float fLength = 0;
            // Horizontal stretch in [1, MaxStretch), reaching MaxStretch only as fRegularity drops
            // to 0. With regularity 1 it is always exactly 1, giving a circle.
            float fRectx = 1 + (MaxStretch - 1) * (float)kRand.NextDouble()*(1 - fRegularity);
            // Dividing by sqrt(fRectx) keeps the ellipse area at π·fSize²/4 whatever the stretch.
            // For example, with fRectx 2 the radii are fSize·0.707 and fSize·0.354.
            float fScale = 1 / (float)Math.Sqrt(fRectx) * fSize * 0.5f;
            for (int i = 0; i < iSides; i++)
            {
                // Fraction of the total weight used so far, mapped to a full turn. The first
                // vertex sits at angle 0, which is (-fRectx·fScale, 0).
                float fAngle = (fLength / fTotalLength) * 2.0f * (float)Math.PI;

                Vector2 kPos = Vector2.Zero;
                kPos.X = -(float)Math.Cos(fAngle) * fRectx * fScale;
                kPos.Y = (float)Math.Sin(fAngle) * fScale;

                points.Add(kPos);

                fLength += afSides[i];
            }

            RefreshDisplayGeometry();
        }

        public static void InitStatics()
        {
            ms_kVertexDeclaration = new VertexDeclaration(SSGame.graphics.GraphicsDevice,
                VertexPositionColor.VertexElements);
            ms_kEffect = new BasicEffect(SSGame.graphics.GraphicsDevice, null);
            ms_kEffect.LightingEnabled = false;
            ms_kEffect.VertexColorEnabled = true;
            ms_kEffect.EmissiveColor = Vector3.One;
            ms_kEffect.View = SSGame.viewMatrix;
            ms_kEffect.Projection = SSGame.projMatrix;
        }

        /// <summary>
        /// Integrates spin and drift by elapsed seconds and counts the snip glow down, clamped at
        /// zero.
        /// </summary>
        public void Update(GameTime kTime)
        {
            float fDelta = (float)kTime.ElapsedGameTime.TotalSeconds;
            Rotation += fDelta * RotationSpeed;
            Position += fDelta * Velocity;

            fJustSnipped = Math.Max(0.0f, fJustSnipped - fDelta);
        }

        /// <summary>
        /// Cuts the shape along a world-space segment and returns the new piece, or null if the
        /// shape is dying or the segment crosses the outline other than exactly twice. On success
        /// this shape keeps one side, and both pieces are recentred, pushed apart and set glowing.
        /// </summary>
        public PolyShape Slash(
            Vector2 kStartWorld,
            Vector2 kEndWorld)
        {
            if (bIsDying) return null;
            // Clip the slash line to the polygon.
            Matrix worldToLocal = Matrix.Invert(MakeWorldMatrix(Position, Rotation, 1));
            // Endpoints are brought into local space so edges can be tested against the stored
            // points directly.
            Vector2 kStart = Vector2.Transform(kStartWorld, worldToLocal);
            Vector2 kEnd = Vector2.Transform(kEndWorld, worldToLocal);
            int iIntersections = 0;
            int[] akIndices = new int[2];
            List<Vector2> kIntersectionPoints = new List<Vector2>();
            for (int i = 0; i < points.Count; i++)
            {
                Vector2 A = points[i];
                Vector2 B = points[(i + 1) % points.Count];
                Vector2 intersection = new Vector2();
                if (GetIntersection(A, B, kStart, kEnd, ref intersection))
                {
                    // A third hit pushes the count to 3 and stops the scan, so the check below
                    // rejects it.
                    if (iIntersections == 2)
                    {
                        iIntersections++;
                        break;
                    }
                    kIntersectionPoints.Add(intersection);
                    akIndices[iIntersections] = i;
                    iIntersections++;
                }
            }
            // Zero or one hit means the segment ends inside or misses the shape; more than two
            // means it is not a clean cut.
            if (iIntersections != 2)
            {
                return null;
            }
            // Edges are scanned in order, so akIndices[0] < akIndices[1]. For a square 0,1,2,3 cut
            // across edges 0 and 2, this shape becomes 0,I0,I1,3 and the new piece becomes
            // I0,1,2,I1, both in the original winding.
            List<Vector2> kOldPoints = points;
            points = new List<Vector2>();
            PolyShape kSlashResult = new PolyShape();
            // Add in all points, including first intersection
            for (int i = 0; i <= akIndices[0]; i++)
            {
                points.Add(kOldPoints[i]);
            }
            points.Add(kIntersectionPoints[0]);
            kSlashResult.points.Add(kIntersectionPoints[0]);
            // Add all the remaining, including second intersection
            for (int i = akIndices[0] + 1; i <= akIndices[1]; i++)
            {
                kSlashResult.points.Add(kOldPoints[i]);
            }
            points.Add(kIntersectionPoints[1]);
            kSlashResult.points.Add(kIntersectionPoints[1]);
            for (int i = akIndices[1] + 1; i < kOldPoints.Count; i++)
            {
                points.Add(kOldPoints[i]);
            }

            RefreshDisplayGeometry();
            kSlashResult.RefreshDisplayGeometry();

            // The piece inherits motion, so it starts exactly where it was cut.
            kSlashResult.Position = Position;
            kSlashResult.Rotation = Rotation;
            kSlashResult.RotationSpeed = RotationSpeed;
            kSlashResult.Velocity = Velocity;

            // Add a thrust in the direction of the slash reflected over the
            // axis of the split.
            Vector2 kSlashThrust = kStartWorld - kEndWorld;
            kSlashThrust.Normalize();
            kSlashThrust *= SSGame.fSlashPower[SSGame.iLevel];
            // kSlashThrust points from end to start, so this perpendicular lies to the right of
            // the start-to-end direction. That side relation holds in local space too, because
            // rotation and translation preserve it.
            Vector2 kNormal = new Vector2(-kSlashThrust.Y, kSlashThrust.X);
            // points[0] is always an original vertex kept by this shape. Flipping makes kNormal
            // point toward this shape's side, so the two pieces get equal and opposite kicks that
            // push them apart.
            if (PolyShape.GetOnLeftSide(points[0], kStart, kEnd))
            {
                kNormal *= -1.0f;
            }
            this.Velocity += kNormal;
            kSlashResult.Velocity -= kNormal;

            // Recenter shifts Position to compensate, so the world placement is unchanged while
            // the local origin moves to each piece's vertex average.
            PolyShape.Recenter(this);
            PolyShape.Recenter(kSlashResult);

            RefreshDisplayGeometry();
            kSlashResult.RefreshDisplayGeometry();

            // Any exception from playing the cue is swallowed, so the split still completes.
            try
            {
                SSGame.soundBank.PlayCue("PolySplit");
            }
            catch{ }

            // Starts the countdown that Update decays and Draw turns into vertex glow.
            this.fJustSnipped = this.fJustSnippedMax;
            kSlashResult.fJustSnipped = this.fJustSnippedMax;

            return kSlashResult;
        }

        public bool bIsDying = false;
        public float fJustSnipped = 0;
        public float fJustSnippedMax = 0.5f;
        public float fDeathTime = 0;
        /// <summary>
        /// Scores how close the outline is to a large equilateral triangle. It first finds the
        /// three longest edges by insertion into a descending top-three list; a tie does not
        /// displace an earlier edge.
        /// </summary>
        public float GetAwesomeness()
        {
            int[] axIndices = { 0, 0, 0 };
            float[] afLongestLen = { 0, 0, 0 };
            // Find the 3 longest edges. Store awesomeness measurement
            for (int i = 0; i < points.Count; i++)
            {
                Vector2 A = points[i];
                Vector2 B = points[(i + 1) % points.Count];
                Vector2 kDelta = B - A;
                // The first slot this edge beats takes it, and shorter entries shift down one
                // place.
                for (int slot = 0; slot < 3; slot++)
                {
                    if (kDelta.Length() > afLongestLen[slot])
                    {
                        // shift
                        for (int j = 2; j > slot; j--)
                        {
                            afLongestLen[j] = afLongestLen[j - 1];
                            axIndices[j] = axIndices[j - 1];
                        }
                        afLongestLen[slot] = kDelta.Length();
                        axIndices[slot] = i;
                        break;
                    }
                }
            }

            // Compare average to every displacement.
            float fAverageLength = 0;
            for (int i = 0; i < 3; i++)
            {
                fAverageLength += afLongestLen[i];
            }
            fAverageLength /= 3.0f;
            float fNormalizedDisplacement = 0;
            for (int i = 0; i < 3; i++)
            {
                fNormalizedDisplacement += Math.Abs(afLongestLen[i] - fAverageLength);
            }
            // Edges outside the top three add their full length as a penalty. For an equilateral
            // triangle with side 1 the average is 1, the penalty is 0 and regularity is 1. For a
            // unit square the fourth edge adds 1, so regularity is 0.
            for (int i = 0; i < points.Count; i++)
            {
                bool bUsedAlready = false;
                for (int j = 0; j < 3; j++)
                {
                    if (axIndices[j] == i)
                    {
                        bUsedAlready = true;
                    }
                }
                if (bUsedAlready == false)
                {
                    Vector2 kDelta = points[(i + 1) % points.Count] - points[i];
                    fNormalizedDisplacement += (kDelta.Length());
                }
            }
            // The ratio is clamped below at zero. This matters because Math.Pow of a negative base
            // with a fractional exponent gives NaN.
            float fRegularity = (1 - (fNormalizedDisplacement / fAverageLength));
            if (fRegularity < 0) fRegularity = 0;

            // Now find the area.
            float fBaseLength = afLongestLen[0];
            // Triangle area estimate: the base is the longest edge, and the height is the larger
            // perpendicular distance from the base line to either end of the second-longest edge.
            Vector2 kDir = points[(axIndices[0] + 1) % points.Count]-points[axIndices[0]];
            Vector2 kLeftUnit = Vector2.Zero;
            kLeftUnit.X = -kDir.Y;
            kLeftUnit.Y = kDir.X;
            kLeftUnit.Normalize();
            Vector2 otherA = points[axIndices[1]] - points[axIndices[0]];
            Vector2 otherB = points[(axIndices[1]+1)%points.Count] - points[axIndices[0]];
            float fOtherALen = Math.Abs(Vector2.Dot(kLeftUnit, otherA));
            float fOtherBLen = Math.Abs(Vector2.Dot(kLeftUnit, otherB));
            float fHeight = Math.Max(fOtherALen, fOtherBLen);
            float fArea = fBaseLength * fHeight*0.5f;

            // Size and triangularity are combined as a product of powers. Either factor at 0 makes
            // the score 0, given positive exponents.
            float fAwesomeness = 
                ((float)Math.Pow(fArea/SSGame.AwesomestArea,SSGame.SizeImportance))
                *((float)Math.Pow(fRegularity,SSGame.EquilateralImportance));
            return fAwesomeness;
        }

        /// <summary>
        /// Hit test in local space. The point is inside when it is not strictly left of any edge,
        /// so boundary points count as hits. This holds only for convex outlines wound as
        /// InitGeometry lays them.
        /// </summary>
        public bool Pick(Vector2 kPickSource)
        {
            if (bIsDying) return false;
            Matrix worldToLocal = Matrix.Invert(MakeWorldMatrix(Position, Rotation, 1));
            kPickSource = Vector2.Transform(kPickSource, worldToLocal);
            for (int i = 0; i < points.Count; i++)
            {
                Vector2 innerStart = points[i];
                Vector2 innerEnd = points[(i + 1) % points.Count];
                if (PolyShape.GetOnLeftSide(kPickSource, innerStart, innerEnd))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// XNA multiplies row vectors, so vertices are scaled first, then rotated about Z, then
        /// translated.
        /// </summary>
        public static Matrix MakeWorldMatrix(
            Vector2 kPosition,
            float fRotation,
            float fScale)
        {
            Matrix kOutput = Matrix.CreateRotationZ(fRotation);
            kOutput.Translation = new Vector3(kPosition, 0);
            Matrix kScale = Matrix.CreateScale(fScale);
            kOutput = kScale * kOutput;
            return kOutput;
        }

        /// <summary>
        /// Rebuilds the index and vertex buffers from the current points and must be called after
        /// any change to them. The index list is simply 0..n-1 for the fan in Draw. The colour is
        /// computed once per refresh, not per frame.
        /// </summary>
        public void RefreshDisplayGeometry()
        {
            int iNumPoints = points.Count;
            float fAwesomeness = GetAwesomeness();
            m_akIndexList = new short[iNumPoints];
            for (short i = 0; i < iNumPoints; i++)
            {
                m_akIndexList[i] = i;
            }
            // Two bytes per index, matching SixteenBits. The buffers of the last refresh are
            // released first.
            if (m_kIB != null) m_kIB.Dispose();
            m_kIB = new IndexBuffer(SSGame.graphics.GraphicsDevice, 2 * m_akIndexList.Length, ResourceUsage.None,
                ResourceManagementMode.Automatic, IndexElementSize.SixteenBits);
            m_kIB.SetData(m_akIndexList);
            m_akDisplayPoints = new VertexPositionColor[iNumPoints];
            // Red falls and green rises with awesomeness, then everything is lifted by 0.1 and
            // quartered. For example, awesomeness 1 gives (0.025, 0.275, 0.025) and 0 gives
            // (0.275, 0.025, 0.025).
            Vector3 color = Vector3.Zero;
            color.X = 1 - fAwesomeness;
            color.Y = fAwesomeness;
            color.Z = 0;

            color.X += 0.1f;
            color.Y += 0.1f;
            color.Z += 0.1f;

            color *= 1.0f/4.0f;
            Color kColor = new Color(color);
            for (int i = 0; i < iNumPoints; i++)
            {
                m_akDisplayPoints[i] = new VertexPositionColor(new Vector3(this.points[i], 0.0f), kColor);
            }

            if (m_kVB != null) m_kVB.Dispose();
            m_kVB = new VertexBuffer(SSGame.graphics.GraphicsDevice,
                VertexPositionColor.SizeInBytes * m_akDisplayPoints.Length,
                ResourceUsage.None, ResourceManagementMode.Automatic);
            m_kVB.SetData(m_akDisplayPoints);
        }

        /// <summary>
        /// Draws the optional vertex glow with the sprite batch, then the filled polygon with the
        /// shared effect.
        /// </summary>
        public void Draw()
        {
            SSGame.graphics.GraphicsDevice.VertexDeclaration = ms_kVertexDeclaration;
            SSGame.graphics.GraphicsDevice.Vertices[0].SetSource(m_kVB, 0,
                VertexPositionColor.SizeInBytes);
            SSGame.graphics.GraphicsDevice.Indices = m_kIB;
            // The effect is shared, so the emissive colour is reset here; otherwise a dying
            // shape's fade would carry over to the next shape drawn.
            ms_kEffect.EmissiveColor = Vector3.One;
            float fScale = 1.0f;
            if (this.bIsDying)
            {
                // Over DeathSpan the scale grows linearly from 1 to DeathScale and the tint fades
                // from 1 to 0. Halfway through, the scale is 1 + 0.5·(DeathScale−1) and the tint
                // is 0.5.
                fScale = 1.0f + (SSGame.CurrentTime-fDeathTime)/SSGame.DeathSpan * (SSGame.DeathScale-1);
                Vector3 kFadeColor = Vector3.One;
                kFadeColor *= 1-(SSGame.CurrentTime-fDeathTime)/SSGame.DeathSpan;
                ms_kEffect.EmissiveColor = kFadeColor;
            }
            Matrix worldMatrix = MakeWorldMatrix(Position, Rotation, fScale);
            if ((fJustSnipped > 0.0f) || (bIsDying))
            {
                SSGame.Sprites.Begin(SpriteBlendMode.Additive, SpriteSortMode.Immediate, SaveStateMode.SaveState);
                for (int i = 0; i < this.points.Count; i++)
                {
                    Vector3 kPos = new Vector3(points[i], 0);
                    kPos = Vector3.Transform(kPos, worldMatrix);
                    kPos = Vector3.Transform(kPos, ms_kEffect.View);
                    kPos = Vector3.Transform(kPos, ms_kEffect.Projection);
                    Vector2 kScreenPos = new Vector2(kPos.X,kPos.Y);
                    // Clip-space x and y in [-1, 1] map to pixels, with y flipped because screen y
                    // grows downward. Half the texture width is then subtracted on both axes to
                    // centre the dot.
                    kScreenPos.X = (kScreenPos.X + 1) * SSGame.graphics.GraphicsDevice.Viewport.Width * 0.5f 
                        - PointRender.Width * 0.5f;
                    kScreenPos.Y = -(kScreenPos.Y - 1) * SSGame.graphics.GraphicsDevice.Viewport.Height * 0.5f 
                        - PointRender.Width * 0.5f;
                    // The snip fraction plus the remaining death fraction. For example,
                    // fJustSnipped 0.25 of 0.5 gives 0.5 for a live shape.
                    float fBrightness = fJustSnipped / fJustSnippedMax + (bIsDying ? (1-(SSGame.CurrentTime-fDeathTime)/SSGame.DeathSpan) : 0);
                    SSGame.Sprites.Draw(PointRender, kScreenPos, new Color(new Vector3(fBrightness, fBrightness, fBrightness)));
                }
                SSGame.Sprites.End();
            }

            ms_kEffect.World = worldMatrix;
            ms_kEffect.Begin();
            foreach (EffectPass pass in ms_kEffect.CurrentTechnique.Passes)
            {
                pass.Begin();
                // One/One with Add makes overlapping shapes sum their colours, and depth testing
                // is off, so draw order does not hide anything.
                SSGame.graphics.GraphicsDevice.RenderState.AlphaSourceBlend = Blend.One;
                SSGame.graphics.GraphicsDevice.RenderState.AlphaDestinationBlend = Blend.One;
                SSGame.graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
                SSGame.graphics.GraphicsDevice.RenderState.AlphaBlendOperation = BlendFunction.Add;
                SSGame.graphics.GraphicsDevice.RenderState.BlendFunction = BlendFunction.Add;
                SSGame.graphics.GraphicsDevice.RenderState.DepthBufferFunction = CompareFunction.Always;
                SSGame.graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
                SSGame.graphics.GraphicsDevice.RenderState.DepthBufferEnable = false;
                SSGame.graphics.GraphicsDevice.RenderState.DestinationBlend = Blend.One;
                // A fan from vertex 0 draws n−2 triangles. It fills the outline correctly only
                // when the polygon is convex, which ellipse vertices and straight cuts of them
                // keep.
                SSGame.graphics.GraphicsDevice.DrawIndexedPrimitives(
                    PrimitiveType.TriangleFan, 0,  // base vertex
                    0, //min vertex
                    m_akDisplayPoints.Length,//number of vertices in vertex buffer
                    0,//start index
                    m_akDisplayPoints.Length - 2);//number of primitives to draw

                pass.End();
            }
            ms_kEffect.End();
        }

        /// <summary>
        /// The sign of the 2D cross product of the segment and the offset to the point. A positive
        /// result means the point is counterclockwise, that is, left in y-up axes. Points on the
        /// line return false.
        /// </summary>
        public static bool GetOnLeftSide(Vector2 point, Vector2 start, Vector2 end)
        {
            // dot(point-start, normal-to-(end-start)) > 0
            Vector2 segment = end - start;
            Vector2 perpendicular = point - start;
            float dot = segment.X * perpendicular.Y - segment.Y * perpendicular.X;
            return (dot > 0);
        }

        /// <summary>
        /// Solves A0 + fA·Ad = B0 + fB·Bd for both parameters and reports a hit only when both lie
        /// in [0, 1]. Endpoints count, so a cut through a vertex registers on both edges that share
        /// it. On a miss, intersection is left untouched.
        /// </summary>
        public static bool GetIntersection(Vector2 A0, Vector2 A1, Vector2 B0, Vector2 B1, ref Vector2 intersection)
        {
            Vector2 Ad = A1 - A0;
            Vector2 Bd = B1 - B0;
            Vector2 AO = A0 - B0;

            float divisor = Cross(Ad, Bd);
            // Parallel or nearly parallel segments, including collinear overlaps, are treated as
            // no hit.
            if (Math.Abs(divisor) < 0.000001f)
            {
                return false;
            }

            // Crossing both sides of the equation with Bd removes fB, leaving fA; crossing with Ad
            // gives fB the same way.
            float fA = (Cross(Bd, AO)) / divisor;
            if (fA < 0 || fA > 1)
            {
                return false;
            }
            float fB = Cross(Ad, AO) / divisor;
            if (fB < 0 || fB > 1)
            {
                return false;
            }
            intersection = A0 + fA * Ad;
            return true;
        }

        /// <summary>
        /// Z component of the 3D cross product; positive when B turns counterclockwise from A.
        /// </summary>
        public static float Cross(Vector2 A, Vector2 B)
        {
            return A.X * B.Y - A.Y * B.X;
        }

        /// <summary>
        /// Moves the vertex average (not the area centroid) to the local origin. The offset is
        /// rotated into world axes before it is added to Position, so the shape does not visibly
        /// jump.
        /// </summary>
        public static void Recenter(PolyShape kShape)
        {
            Vector2 kCenter = Vector2.Zero;
            for (int i = 0; i < kShape.points.Count; i++)
            {
                kCenter += kShape.points[i];
            }
            kCenter /= kShape.points.Count;
            for (int i = 0; i < kShape.points.Count; i++)
            {
                kShape.points[i] -= kCenter;
            }
            Matrix kRotation = Matrix.CreateRotationZ(kShape.Rotation);
            kCenter = Vector2.Transform(kCenter, kRotation);
            kShape.Position += kCenter;
        }
    }
}
