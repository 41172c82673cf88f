/*
 * Tests the shape rules: how regular polygons score, that seeds change generated geometry, when
 * slashes and picks take effect, segment intersection edge cases and the pixel-to-unit mapping.
 * Tests that use TestGame or game-wide settings construct one first and drop it, so they rely on
 * its construction.
 */
using System;
using Microsoft.Xna.Framework;
using ShapeSlasher;
using Xunit;

public class RuleTests
{
    /// <summary>
    /// Subclassed only so the test can reach PixelToUnit through a public wrapper.
    /// </summary>
    class Pixels : SlashCtrlMouse
    {
        public Vector2 ToUnit(float x, float y) { return PixelToUnit(new Vector2(x, y)); }
    }

    [Fact]
    public void AnEquilateralTriangleScoresOneAndExtraSidesLess()
    {
        new TestGame();
        Assert.Equal(1f, TestGame.Regular(3).GetAwesomeness(), 3);
        Assert.Equal(0f, TestGame.Regular(4).GetAwesomeness(), 3);
        Assert.Equal(0f, TestGame.Regular(6).GetAwesomeness());
        // Where size counts, the triangle's area 0.3248 is measured across its longest edge.
        SSGame.SizeImportance = 1;
        // SizeImportance is static, so finally puts it back to 0 even if the assertion fails,
        // keeping it from leaking into other tests.
        try { Assert.Equal(0.3248f / SSGame.AwesomestArea, TestGame.Regular(3).GetAwesomeness(), 1); }
        finally { SSGame.SizeImportance = 0; }
    }

    [Fact]
    public void EachSeedGivesItsOwnIrregularShape()
    {
        new TestGame();
        PolyShape first = new PolyShape();
        first.InitGeometry(1, 5, 1, 0.5f);
        // Same sides, radius and irregularity as the first shape, so only the seed differs.
        PolyShape second = new PolyShape();
        second.InitGeometry(2, 5, 1, 0.5f);
        Assert.NotEqual(first.points, second.points);
    }

    [Fact]
    public void SlashLeavesTheShapeWholeUnlessItCrossesTwoEdgesOfALiveShape()
    {
        new TestGame();
        PolyShape shape = TestGame.Regular(4);
        Assert.Null(shape.Slash(new Vector2(-1, 1), new Vector2(1, 1)));
        // This slash starts at the centre, so it cannot cross two edges and is rejected.
        Assert.Null(shape.Slash(new Vector2(0, 0), new Vector2(1, 0.1f)));
        // A rejected slash leaves all four corners in place.
        Assert.Equal(4, shape.points.Count);
        shape.bIsDying = true;
        // A dying shape refuses even a cut through its middle.
        Assert.Null(shape.Slash(new Vector2(-1, 0.1f), new Vector2(1, 0.1f)));
        Assert.Equal(4, shape.points.Count);
    }

    [Fact]
    public void PickFindsPointsInsideAndOnTheEdgesOfALiveShape()
    {
        PolyShape diamond = new PolyShape();
        diamond.points.AddRange(new[] { new Vector2(-0.5f, 0), new Vector2(0, 0.5f), new Vector2(0.5f, 0), new Vector2(0, -0.5f) });
        Assert.True(diamond.Pick(new Vector2(0.1f, 0.1f)));
        // This point lies exactly on the edge from (-0.5,0) to (0,0.5), and edge points count as
        // inside.
        Assert.True(diamond.Pick(new Vector2(-0.25f, 0.25f)));
        // Here |x|+|y| is 0.8, past the diamond's 0.5.
        Assert.False(diamond.Pick(new Vector2(0.4f, 0.4f)));
        diamond.bIsDying = true;
        Assert.False(diamond.Pick(new Vector2(0.1f, 0.1f)));
    }

    [Fact]
    public void IntersectionCountsEndPointsButNotParallelLines()
    {
        Vector2 hit = new Vector2(5, 5);
        // The segments touch only at their shared end (0,0), which still counts as a hit and is
        // written to hit.
        Assert.True(PolyShape.GetIntersection(new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, -1), new Vector2(0, 0), ref hit));
        Assert.Equal(0f, hit.X);
        Assert.Equal(0f, hit.Y);
        // Collinear overlapping segments are parallel and give no hit.
        Assert.False(PolyShape.GetIntersection(new Vector2(0, 0), new Vector2(1, 0), new Vector2(0.5f, 0), new Vector2(2, 0), ref hit));
        Assert.False(PolyShape.GetIntersection(new Vector2(0, 0), new Vector2(1, 0), new Vector2(2, -1), new Vector2(2, 1), ref hit));
        // The lines would cross at (0.5,0), but the second segment stops at y=1.
        Assert.False(PolyShape.GetIntersection(new Vector2(0, 0), new Vector2(1, 0), new Vector2(0.5f, 2), new Vector2(0.5f, 1), ref hit));
    }

    [Fact]
    public void PixelToUnitMapsTheViewportsCorners()
    {
        new TestGame();
        Vector2 topLeft = new Pixels().ToUnit(0, 0);
        Vector2 bottomRight = new Pixels().ToUnit(800, 600);
        // Height spans 2 units with y pointing up, so width spans 2*800/600, giving ±4/3.
        Assert.Equal(-4f / 3, topLeft.X, 4);
        Assert.Equal(1f, topLeft.Y, 4);
        Assert.Equal(4f / 3, bottomRight.X, 4);
        Assert.Equal(-1f, bottomRight.Y, 4);
    }
}
