/*
 * xUnit tests of the geometry helpers. They cover Clip.SegmentOnRectangle,
 * Geom.ClipPolylineOnRectangle, the clipping of one segment by a PolyCanvasItem, the overlap test
 * of RotatedRectangle, and Geom's bounding boxes, point-in-rectangle test and squared
 * segment-to-point distance. Most cases use a 10 by 10 box at the origin.
 */
using System.Collections;
using System.Drawing;
using GeomModel;
using Xunit;

public class GeometryTests
{
    static readonly RectangleF Box = new RectangleF(0, 0, 10, 10);

    static bool Clip(PointF p0, PointF p1, out PointF a, out PointF b)
    {
        // The rectangle is copied into a local because it is passed by ref. The check after the
        // call shows that clipping leaves it unchanged.
        RectangleF r = Box;
        a = new PointF();
        b = new PointF();
        bool clipped = Geometry.Clip.SegmentOnRectangle(ref p0, ref p1, ref r, ref a, ref b);
        Assert.Equal(Box, r);
        return clipped;
    }

    [Fact]
    public void ClipKeepsThePartOfASegmentInTheRectangle()
    {
        PointF a, b;
        // Crossing, kept in its own direction.
        Assert.True(Clip(new PointF(15, 5), new PointF(-5, 5), out a, out b));
        Assert.Equal(new PointF(10, 5), a);
        Assert.Equal(new PointF(0, 5), b);
        Assert.True(Clip(new PointF(-5, -5), new PointF(5, 5), out a, out b));
        Assert.Equal(new PointF(0, 0), a);
        Assert.Equal(new PointF(5, 5), b);
        // Inside.
        Assert.True(Clip(new PointF(2, 2), new PointF(8, 3), out a, out b));
        Assert.Equal(new PointF(2, 2), a);
        Assert.Equal(new PointF(8, 3), b);
        // Outside, though within the rectangle's X and Y ranges one at a time.
        Assert.False(Clip(new PointF(-5, 2), new PointF(2, -5), out a, out b));
        // The segment has a run of 0 in x, and its distance inside the right edge is -1, so the
        // right edge rejects it at once.
        Assert.False(Clip(new PointF(11, 0), new PointF(11, 10), out a, out b));
        // Touching a corner, and a segment that is one point.
        Assert.True(Clip(new PointF(8, 12), new PointF(12, 8), out a, out b));
        Assert.Equal(new PointF(10, 10), a);
        Assert.Equal(a, b);
        Assert.True(Clip(new PointF(3, 3), new PointF(3, 3), out a, out b));
        Assert.Equal(new PointF(3, 3), b);
    }

    [Fact]
    public void ClipPolylineSplitsAtEachExit()
    {
        ArrayList line = new ArrayList(new PointF[] { new PointF(2, 2), new PointF(15, 2), new PointF(15, 8), new PointF(2, 8) });
        // The route leaves the box at (10,2) and comes back in at (10,8), so it is cut into two
        // pieces there. A route lying entirely right of the box gives no pieces.
        ArrayList pieces = Geom.ClipPolylineOnRectangle(Box, line);
        Assert.Equal(2, pieces.Count);
        ArrayList first = (ArrayList)pieces[0], second = (ArrayList)pieces[1];
        Assert.Equal(new PointF(2, 2), first[0]);
        Assert.Equal(new PointF(10, 2), first[first.Count - 1]);
        Assert.Equal(new object[] { new PointF(10, 8), new PointF(2, 8) }, second.ToArray());
        Assert.Empty(Geom.ClipPolylineOnRectangle(Box, new ArrayList(new PointF[] { new PointF(20, 0), new PointF(20, 9) })));
    }

    [Fact]
    public void PolylineClipSegmentGivesThePointsWhereItMeetsTheRectangle()
    {
        // The item has no points of its own. Each result lists the point where the segment meets
        // an edge, then the inside end.
        PolyCanvasItem line = new PolyCanvasItem(new CanvasLayer("l", Color.Red, 0, true));
        // In through the left edge to an end inside, once each.
        Assert.Equal(new object[] { new PointF(0, 4.5f), new PointF(5, 7) },
            line.ClipSegmentOnRectangle(new PointF(-5, 2), new PointF(5, 7), Box).ToArray());
        // The segment rises 8 in y over 2 in x, so from (4,-4) it reaches y 0 at x 5.
        Assert.Equal(new object[] { new PointF(5, 0), new PointF(6, 4) },
            line.ClipSegmentOnRectangle(new PointF(4, -4), new PointF(6, 4), Box).ToArray());
        // The segment starts inside, yet the edge crossing (10,5) still comes first and the inside
        // end (5,5) second.
        Assert.Equal(new object[] { new PointF(10, 5), new PointF(5, 5) },
            line.ClipSegmentOnRectangle(new PointF(5, 5), new PointF(15, 5), Box).ToArray());
        // Both ends are outside, so the result is the two crossings: the left edge at (0,8), then
        // the bottom edge at (2,10).
        Assert.Equal(new object[] { new PointF(0, 8), new PointF(2, 10) },
            line.ClipSegmentOnRectangle(new PointF(-2, 6), new PointF(6, 14), Box).ToArray());
    }

    [Fact]
    public void RotatedRectanglesIntersectWhenTheirOutlinesCross()
    {
        // A 30 by 10 rectangle anchored at (100,100) with no turn. An equal one at (110,105)
        // overlaps it, and one at (200,200) does not.
        RotatedRectangle label = new RotatedRectangle(new RectangleF(0, 0, 30, 10), 100, 100, 0);
        Assert.True(label.IsIntersected(new RotatedRectangle(new RectangleF(0, 0, 30, 10), 110, 105, 0)));
        Assert.False(label.IsIntersected(new RotatedRectangle(new RectangleF(0, 0, 30, 10), 200, 200, 0)));
        // Turned a quarter about its anchor: x 95 to 105 and y 90 to 120, then x 105 to 115 and y 60 to 90.
        Assert.True(label.IsIntersected(new RotatedRectangle(new RectangleF(0, 0, 30, 10), 105, 90, 90)));
        Assert.False(label.IsIntersected(new RotatedRectangle(new RectangleF(0, 0, 30, 10), 105, 90, -90)));
        // Only the other's last edge, from its bottom left corner back to its first, crosses.
        Assert.True(label.IsIntersected(new RotatedRectangle(new RectangleF(0, 0, 100, 100), 110, 50, 0)));
    }

    [Fact]
    public void GeomMeasuresBoxesAndDistances()
    {
        // The points span x -2 to 4 and y -1 to 5, giving a width and height of 6. The ArrayList
        // and array forms agree, and an empty list gives RectangleF.Empty.
        Assert.Equal(new RectangleF(-2, -1, 6, 6),
            Geom.BoundingBox(new ArrayList(new PointF[] { new PointF(3, 1), new PointF(-2, 5), new PointF(4, -1) })));
        Assert.Equal(new RectangleF(-2, -1, 6, 6),
            Geom.BoundingBox(new PointF[] { new PointF(3, 1), new PointF(-2, 5), new PointF(4, -1) }));
        Assert.Equal(RectangleF.Empty, Geom.BoundingBox(new ArrayList()));

        Assert.True(Geom.pointInRect(new PointF(5, 5), Box));
        // A point on the right edge, x 10, counts as outside.
        Assert.False(Geom.pointInRect(new PointF(10, 5), Box));

        PointF s0 = new PointF(0, 0), s1 = new PointF(4, 0);
        // Points beside the segment are 3 away, giving 9. (7,4) lies past the end (4,0) and (-3,4)
        // lies before the start; each is 3 and 4 off, giving 25. A zero-length segment measures to
        // its single point.
        Assert.Equal(9, Geom.segmentToPointSqrDist(s0, s1, new PointF(2, 3)), 6);
        Assert.Equal(9, Geom.segmentToPointSqrDist(s0, s1, new PointF(3.5f, -3)), 6);
        Assert.Equal(25, Geom.segmentToPointSqrDist(s0, s1, new PointF(7, 4)), 6);
        Assert.Equal(25, Geom.segmentToPointSqrDist(s0, s1, new PointF(-3, 4)), 6);
        Assert.Equal(25, Geom.segmentToPointSqrDist(s0, s0, new PointF(3, 4)), 6);
    }
}
