/*
 * The tests drive SSGame through its static state with xUnit. TestGame opens up the protected
 * Initialize, Update and Draw, resets the shared statics the tests read, and adds helpers that
 * build regular polygons and check where their corners sit in world space. The tests walk the
 * state machine with ChangeState, call Slash and Pick on m_kMaster directly, and feed chosen clock
 * times to Frame to trip the level's end checks. Every test first constructs a TestGame, because
 * that constructor is what clears state left by the previous test.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using ShapeSlasher;
using Xunit;

// SSGame's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// SSGame with its protected loop reachable. Each test starts from a new one on the title screen,
/// with the stand-in's device made on first use and no window.
/// </summary>
public class TestGame : SSGame
{
    /// <summary>
    /// The resets come after Initialize, so these values hold no matter what Initialize or an
    /// earlier test left behind.
    /// </summary>
    public TestGame()
    {
        Initialize();
        iState = STATES.STATE_TITLESCREEN;
        iLevel = 0;
        CurrentTime = LevelStartTime = LevelAwesomeness = TotalAwesomeness = 0;
        SoundsToPlayThisFrame.Clear();
        m_kMaster.m_akShapes.Clear();
    }

    public void Frame(double seconds)
    {
        // TotalGameTime carries the test's clock in seconds, while the step is fixed at one
        // sixtieth. So Frame(61) means 61 seconds on the game clock, which the first test confirms
        // through CurrentTime.
        GameTime time = new GameTime(TimeSpan.FromSeconds(seconds), TimeSpan.FromSeconds(1 / 60.0));
        Update(time);
        Draw(time);
    }

    /// <summary>A regular polygon of radius 0.5, its vertex 0 at (-0.5, 0).</summary>
    public static PolyShape Regular(int sides)
    {
        PolyShape shape = new PolyShape();
        shape.InitGeometry(0, sides, 1, 1);
        return shape;
    }

    public static bool HasWorldPoint(PolyShape shape, float x, float y)
    {
        // Each local point goes through the shape's world matrix at scale 1. It matches only
        // within 1e-4 on both axes, which absorbs float rounding from the rotation.
        Matrix world = PolyShape.MakeWorldMatrix(shape.Position, shape.Rotation, 1);
        return shape.points.Any(p =>
        {
            Vector2 w = Vector2.Transform(p, world);
            return Math.Abs(w.X - x) < 1e-4 && Math.Abs(w.Y - y) < 1e-4;
        });
    }

    /// <summary>Where each shape of the level is, how many sides it has and its first corner.</summary>
    public static string Layout()
    {
        // Shapes are joined in list order, so two layouts compare equal only when the same shapes
        // come in the same order.
        return string.Join(";", m_kMaster.m_akShapes.Select(s => s.Position.X + "," + s.Position.Y + "," + s.points.Count + "," + s.points[0].X));
    }
}

public class GameTests
{
    [Fact]
    public void StartLoadsTheContentAndRunsATitleFrame()
    {
        TestGame game = new TestGame();
        game.Frame(1);
        Assert.Equal(32, SSGame.Cursor.Width);
        Assert.Equal(SSGame.STATES.STATE_TITLESCREEN, SSGame.iState);
        Assert.Equal(1f, SSGame.CurrentTime);
        // The drift control sways the slash line.
        Assert.NotEqual(0f, SSGame.slash.start.X);
    }

    [Fact]
    public void NewGameShowsTheInstructionsThenBuildsLevelOne()
    {
        new TestGame();
        // Non-zero scores are set first, so the checks after the second ChangeState show that
        // starting the level zeroes both.
        SSGame.LevelAwesomeness = SSGame.TotalAwesomeness = 1;
        SSGame.ChangeState();
        Assert.Equal(SSGame.STATES.STATE_INSTRUCTIONS, SSGame.iState);
        SSGame.ChangeState();
        Assert.Equal(SSGame.STATES.STATE_PLAYING, SSGame.iState);
        Assert.Equal(0, SSGame.iLevel);
        Assert.Equal(12, SSGame.m_kMaster.m_akShapes.Count);
        Assert.All(SSGame.m_kMaster.m_akShapes, s => Assert.InRange(s.points.Count, 4, 7));
        Assert.Equal(0f, SSGame.LevelAwesomeness);
        Assert.Equal(0f, SSGame.TotalAwesomeness);
    }

    [Fact]
    public void SlashCutsAShapeIntoTwoPiecesThatMoveApart()
    {
        new TestGame();
        PolyShape diamond = TestGame.Regular(4);
        diamond.Position = new Vector2(0.2f, 0.1f);
        // Regular(4) has corners at (±0.5, 0) and (0, ±0.5), so a quarter turn either way keeps
        // that set. The shift puts them at (-0.3, 0.1), (0.7, 0.1), (0.2, 0.6) and (0.2, -0.4).
        // The line y = 0.2 then meets the upper edges at x = -0.2 and x = 0.6.
        diamond.Rotation = (float)Math.PI / 2;
        SSGame.m_kMaster.m_akShapes.Add(diamond);

        SSGame.m_kMaster.Slash(new Vector2(-1, 0.2f), new Vector2(1, 0.2f));

        Assert.Equal(2, SSGame.m_kMaster.m_akShapes.Count);
        // Both pieces keep the cut's two points where they are on screen.
        Assert.All(SSGame.m_kMaster.m_akShapes, s => Assert.True(TestGame.HasWorldPoint(s, -0.2f, 0.2f) && TestGame.HasWorldPoint(s, 0.6f, 0.2f)));
        // The pieces are told apart by which side of the cut line their position lies on.
        PolyShape upper = SSGame.m_kMaster.m_akShapes.Single(s => s.Position.Y > 0.2f);
        PolyShape lower = SSGame.m_kMaster.m_akShapes.Single(s => s.Position.Y < 0.2f);
        Assert.True(upper.Velocity.Y > 0 && lower.Velocity.Y < 0);
        Assert.Contains("Slash", SSGame.SoundsToPlayThisFrame);
    }

    [Fact]
    public void PickScoresAShapeWhichDiesAfterDeathSpan()
    {
        new TestGame();
        PolyShape triangle = TestGame.Regular(3);
        SSGame.m_kMaster.m_akShapes.Add(triangle);
        // The triangle sits at the origin, so picking (0, 0) hits it at time 5.
        SSGame.CurrentTime = 5;

        SSGame.m_kMaster.Pick(Vector2.Zero);

        Assert.Equal(triangle.GetAwesomeness(), SSGame.LevelAwesomeness);
        Assert.True(triangle.bIsDying);
        Assert.Contains("ScoredHigh", SSGame.SoundsToPlayThisFrame);
        // Both updates get the same 0.1 second frame, and only CurrentTime moves. The shape
        // survives at 5.1 and is gone at 5.3, so removal comes between 0.1 and 0.3 seconds after
        // the pick.
        GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.1));
        SSGame.CurrentTime = 5.1f;
        SSGame.m_kMaster.Update(frame);
        Assert.Single(SSGame.m_kMaster.m_akShapes);
        SSGame.CurrentTime = 5.3f;
        SSGame.m_kMaster.Update(frame);
        Assert.Empty(SSGame.m_kMaster.m_akShapes);
    }

    [Fact]
    public void LevelEndsOnTimeOutOnScorePastTheCapOrWithNoShapesLeft()
    {
        TestGame game = new TestGame();
        SSGame.iState = SSGame.STATES.STATE_INSTRUCTIONS;
        SSGame.ChangeState();
        SSGame.LevelAwesomeness = 2.2f;
        // The level started at time 0, so it is still running at 59 seconds with 2.2 points. At 61
        // seconds it passes on time, and the 2.2 goes into the total.
        game.Frame(59);
        Assert.Equal(SSGame.STATES.STATE_PLAYING, SSGame.iState);
        game.Frame(61);
        Assert.Equal(SSGame.STATES.STATE_GAMEPASSLEVEL, SSGame.iState);
        Assert.Equal(2.2f, SSGame.TotalAwesomeness);

        SSGame.iState = SSGame.STATES.STATE_INSTRUCTIONS;
        SSGame.ChangeState();
        SSGame.LevelAwesomeness = 3;
        // The level began at 61, so one second in, a score of 3 ends it at once. The score is cut
        // to 2.5 before it is added to the total.
        game.Frame(62);
        Assert.Equal(SSGame.STATES.STATE_GAMEPASSLEVEL, SSGame.iState);
        Assert.Equal(2.5f, SSGame.LevelAwesomeness);
        Assert.Equal(2.5f, SSGame.TotalAwesomeness);

        // Exactly the required score is not enough, and a failed level adds nothing to the total.
        SSGame.iState = SSGame.STATES.STATE_INSTRUCTIONS;
        SSGame.ChangeState();
        // With the list empty, the next frame ends the level without waiting for the clock.
        SSGame.m_kMaster.m_akShapes.Clear();
        SSGame.LevelAwesomeness = 2;
        game.Frame(63);
        Assert.Equal(SSGame.STATES.STATE_GAMEFAILLEVEL, SSGame.iState);
        Assert.Equal(0f, SSGame.TotalAwesomeness);
    }

    [Fact]
    public void PassedGoesOnFailedRetriesAndTheLastLevelCompletesTheGame()
    {
        new TestGame();
        SSGame.iState = SSGame.STATES.STATE_GAMEPASSLEVEL;
        SSGame.ChangeState();
        Assert.Equal(1, SSGame.iLevel);
        Assert.Equal(SSGame.STATES.STATE_PLAYING, SSGame.iState);
        // Bonus Uno: a 4x4 grid of squares across the 800x600 screen.
        Assert.Equal(16, SSGame.m_kMaster.m_akShapes.Count);
        Assert.All(SSGame.m_kMaster.m_akShapes, s => Assert.Equal(4, s.points.Count));
        // The last argument compares the positions to 4 decimal places.
        Assert.Equal(-0.8f, SSGame.m_kMaster.m_akShapes.Min(s => s.Position.X), 4);
        Assert.Equal(0.8f, SSGame.m_kMaster.m_akShapes.Max(s => s.Position.X), 4);

        SSGame.iState = SSGame.STATES.STATE_GAMEPASSLEVEL;
        SSGame.ChangeState();
        string first = TestGame.Layout();
        // The slash changes the shapes and a score is set. A matching layout afterwards therefore
        // shows that a failed level is rebuilt from scratch at the same index, with its score
        // zeroed.
        SSGame.m_kMaster.Slash(new Vector2(-2, 0), new Vector2(2, 0));
        SSGame.LevelAwesomeness = 1;
        SSGame.iState = SSGame.STATES.STATE_GAMEFAILLEVEL;
        SSGame.ChangeState();
        Assert.Equal(2, SSGame.iLevel);
        Assert.Equal(SSGame.STATES.STATE_PLAYING, SSGame.iState);
        Assert.Equal(first, TestGame.Layout());
        Assert.Equal(0f, SSGame.LevelAwesomeness);

        // Jumping straight to the last level shows that passing it goes to game over instead of
        // building a further level.
        SSGame.iLevel = SSGame.LevelCount - 1;
        SSGame.iState = SSGame.STATES.STATE_GAMEPASSLEVEL;
        SSGame.ChangeState();
        Assert.Equal(SSGame.STATES.STATE_GAMEOVER, SSGame.iState);
        SSGame.ChangeState();
        Assert.Equal(SSGame.STATES.STATE_TITLESCREEN, SSGame.iState);
    }
}
