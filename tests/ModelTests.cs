/*
 * xUnit tests of CanvasGeomModel, its layers and its item kinds. They cover layer creation and
 * ordering, the ids given to added items, selection, moving and deletion, bounding boxes, drawing
 * checked pixel by pixel, hit testing, polyline simplification, background images, per-shape
 * labels and the ObjectsGrid index. Drawing goes through Render, which paints the model into a new
 * 200 by 200 bitmap under a given transform and clip. Colours are compared by ARGB value, and
 * WhiteModel gives a white background so that empty areas read as white.
 */
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using GeomModel;
using Xunit;

public class ModelTests
{
    static ArrayList Points(params float[] xy)
    {
        // Shares the flat x, y pair builder from ControlsTests.
        return ControlsTests.Points(xy);
    }

    /// <summary>
    /// Draws the model into a 200 by 200 bitmap as a repaint of the clip area does.
    /// </summary>
    static Bitmap Render(CanvasGeomModel model, Matrix trans, Rectangle clip)
    {
        Bitmap bitmap = new Bitmap(200, 200);
        using (Graphics graphics = Graphics.FromImage(bitmap))
        {
            // The clip limits painting to one area, as a repaint of part of a control would. draw
            // gets true here, as Canvas.OnPaint also passes. Pixels outside the clip stay as the
            // new bitmap left them.
            graphics.SetClip(clip);
            model.draw(graphics, trans, true);
        }
        return bitmap;
    }

    static Bitmap Render(CanvasGeomModel model)
    {
        return Render(model, new Matrix(), new Rectangle(0, 0, 200, 200));
    }

    static void AssertPixel(Color expected, Bitmap bitmap, int x, int y)
    {
        // ToArgb values are compared because Color equality also compares names, so a pixel read
        // back as red would not equal Color.Red.
        Assert.Equal(expected.ToArgb(), bitmap.GetPixel(x, y).ToArgb());
    }

    static int Count(Bitmap bitmap, Rectangle area, Color color)
    {
        int count = 0;
        // Counts the pixels of one exact colour in the area, with Right and Bottom excluded.
        for (int x = area.Left; x < area.Right; x++)
            for (int y = area.Top; y < area.Bottom; y++)
                if (bitmap.GetPixel(x, y).ToArgb() == color.ToArgb())
                    count++;
        return count;
    }

    static CanvasGeomModel WhiteModel()
    {
        CanvasGeomModel model = new CanvasGeomModel();
        model.BgColor = Color.White;
        return model;
    }

    /// <summary>
    /// A square bitmap of one colour. It serves as an image item, as a background image, or as a
    /// canvas for checking that nothing was drawn.
    /// </summary>
    static Bitmap Filled(Color color, int size)
    {
        Bitmap bitmap = new Bitmap(size, size);
        using (Graphics graphics = Graphics.FromImage(bitmap))
            graphics.Clear(color);
        return bitmap;
    }

    /// <summary>
    /// One item of each kind, each in its own part of a 200 by 200 area.
    /// </summary>
    static CanvasItem[] EachKind(CanvasLayer layer, CanvasLayer filled)
    {
        // Each item sits in its own region, so a pixel or hit check on one kind is not disturbed
        // by another. The polygon goes on filled and every other item on layer.
        return new CanvasItem[] {
            new RectCanvasItem(10, 10, 30, 20, layer),
            new EllipseCanvasItem(50, 10, 30, 20, layer),
            new TextCanvasItem(90, 30, "T", layer),
            new LineCanvasItem(130, 10, 190, 10, layer),
            new BitmapCanvasItem(Filled(Color.Green, 10), 10, 50, layer),
            new PolyCanvasItem(Points(50, 60, 90, 60, 90, 80), layer),
            new PolygonCanvasItem(Points(110, 50, 150, 50, 150, 90), filled),
            new PointCanvasItem(30, 120, 10, layer)
        };
    }

    [Fact]
    public void LayersAreCreatedFoundAndMoved()
    {
        CanvasGeomModel model = new CanvasGeomModel();
        int changes = 0;
        model.LayerChangedEvent += delegate { changes++; };
        // Each new layer raises LayerChangedEvent once. Creating a second "a" returns null and
        // raises nothing, so the count is 3.
        CanvasLayer a = model.createLayer("a", Color.Red, 0, true);
        CanvasLayer b = model.createLayer("b", Color.Red, 0, true);
        CanvasLayer c = model.createLayer("c", Color.Red, 0, true);
        Assert.Null(model.createLayer("a", Color.Blue, 0, true));
        Assert.Same(b, model.layerByName("b"));
        Assert.Null(model.layerByName("d"));
        Assert.Equal(3, changes);

        // Up raises a layer's Order by one and down lowers it. a moves from 0 to 1 and swaps with
        // b. c is already highest and b lowest, so those two calls return true but raise no
        // change, and only one change is counted.
        Assert.True(model.moveLayerUp("a"));
        Assert.True(model.moveLayerUp("c"));
        Assert.True(model.moveLayerDown("b"));
        Assert.Equal(new int[] { 1, 0, 2 }, new int[] { a.Order, b.Order, c.Order });
        Assert.Equal(4, changes);
        // c moves from 2 to 1 and swaps with a, which goes to 2.
        Assert.True(model.moveLayerDown("c"));
        Assert.Equal(new int[] { 2, 0, 1 }, new int[] { a.Order, b.Order, c.Order });
        Assert.Equal(5, changes);
        // An unknown name returns false.
        Assert.False(model.moveLayerUp("d"));
    }

    [Fact]
    public void ItemsAreAddedFoundAndDeletedById()
    {
        CanvasGeomModel model = new CanvasGeomModel();
        ArrayList added = new ArrayList();
        model.ItemChangedEvent += delegate(object sender, ItemEventArgs e) { added.Add(e.indx); };
        CanvasLayer layer = new CanvasLayer("new", Color.Red, 0, true);
        CanvasItem first = new RectCanvasItem(0, 0, 10, 10, layer);
        CanvasItem second = new LineCanvasItem(0, 0, 10, 10, layer);
        CanvasItem third = new PointCanvasItem(5, 5, 1, layer);
        // Ids count up from 0 in the order items are added, and each Add raises ItemChangedEvent
        // with the new id.
        Assert.Equal(0, model.Add(first));
        Assert.Equal(1, model.Add(second));
        Assert.Equal(2, model.Add(third));
        Assert.Equal(new object[] { 0, 1, 2 }, added.ToArray());
        // Adding an item whose layer the model lacks registers that layer, and registers it only
        // once.
        Assert.Same(layer, model.layerByName("new"));
        Assert.Single(model.getLayers());

        model.DeleteItem(0);
        Assert.Null(model.GetItem(0));
        Assert.False(layer.getItems().Contains(first));
        Assert.Same(second, model.GetItem(1));
        Assert.Same(third, model.GetByKey(2));
        // After id 0 is deleted, GetByIndex counts positions among the remaining items, so index 0
        // is id 1 and GetKey(1) is 2.
        Assert.Same(second, model.GetByIndex(0));
        Assert.Equal(2, model.GetKey(1));
        // Ids are not reused: the next Add gives 3, not the freed 0.
        Assert.Equal(3, model.Add(new PointCanvasItem(1, 1, 1, layer)));
        Assert.Equal(new object[] { 1, 2, 3 }, model.Objects.ToArray());
    }

    [Fact]
    public void ItemsAreSelectedMovedAndDeleted()
    {
        CanvasGeomModel model = WhiteModel();
        CanvasLayer layer = model.createLayer("l", Color.Red, 0, true);
        model.Add(new PointCanvasItem(1, 1, 1, layer));
        model.Add(new RectCanvasItem(0, 0, 100, 100, layer));
        CanvasItem small = new RectCanvasItem(10, 10, 10, 10, layer);
        model.Add(small);
        // With id 0 deleted, the big rectangle is id 1 and small is id 2.
        model.DeleteItem(0);
        ArrayList changed = new ArrayList();
        model.ModelChangedEvent += delegate(object sender, ModelChangedEventArgs e) { changed.Add(e.rect); };

        // MoveItem puts the item's corner at the given point. The model reports the union of the
        // old and new boxes, (0,0) to (105,105), as the changed area.
        model.MoveItem(1, new PointF(5, 5));
        Assert.Equal(new RectangleF(5, 5, 100, 100), model.GetItem(1).boundingBox());
        Assert.Equal(new RectangleF(0, 0, 105, 105), Assert.Single(changed));
        model.MoveItem(1, new PointF(0, 0));

        Render(model);
        small.select(true);
        // GetSelected gives 1 for small, whose id is 2; that value matches its position among the
        // two remaining items.
        Assert.Equal(new int[] { 1 }, model.GetSelected());
        // moveBySelected shifts by an offset: 10 + 60 = 70 on each axis.
        model.moveBySelected(60, 60);
        Assert.Equal(new RectangleF(70, 70, 10, 10), small.boundingBox());
        // A repaint of where it went draws it.
        Bitmap bitmap = Render(model, new Matrix(), new Rectangle(60, 60, 30, 30));
        // The pixel lies on the moved rectangle's left edge, where the test expects a selected
        // item to be drawn in cyan rather than the layer's red.
        AssertPixel(Color.Cyan, bitmap, 70, 75);

        // DeleteSelected removes small from both the model and its layer and clears the selection,
        // leaving only the big rectangle.
        model.DeleteSelected();
        Assert.Null(model.GetItem(2));
        Assert.False(layer.getItems().Contains(small));
        Assert.Equal(1, model.Count);
        Assert.Empty(model.GetSelected());
    }

    [Fact]
    public void BoundingBoxesSpanTheLayersItems()
    {
        CanvasGeomModel model = new CanvasGeomModel();
        CanvasLayer a = model.createLayer("a", Color.Red, 0, true);
        CanvasLayer b = model.createLayer("b", Color.Red, 0, true);
        model.Add(new RectCanvasItem(150, 150, 10, 10, a));
        // Reaches past the first box on both sides.
        model.Add(new RectCanvasItem(0, 0, 190, 190, a));
        model.Add(new LineCanvasItem(-20, 50, -10, 300, b));
        // Layer a's box is the union of its items, which here is just the larger rectangle. The
        // whole model adds b's line, giving x -20 to 190 and y 0 to 300. A layer with no items
        // gives RectangleF.Empty.
        Assert.Equal(new RectangleF(0, 0, 190, 190), model.BoundingBox(a));
        Assert.Equal(new RectangleF(-20, 0, 210, 300), model.BoundingBox());
        Assert.Equal(RectangleF.Empty, model.BoundingBox(new CanvasLayer("c", Color.Red, 0, true)));
    }

    [Fact]
    public void DrawPaintsVisibleLayersWithinTheirScalesAndLabels()
    {
        CanvasGeomModel model = WhiteModel();
        CanvasLayer shown = model.createLayer("shown", Color.Red, 0, true);
        CanvasLayer hidden = model.createLayer("hidden", Color.Green, 0, false);
        CanvasLayer near = model.createLayer("near", Color.Blue, 2, true);
        CanvasLayer far = model.createLayer("far", Color.Blue, 0, true);
        far.MaxScale = 1.5;
        model.Add(new LineCanvasItem(10, 10, 90, 10, shown));
        model.Add(new LineCanvasItem(10, 20, 90, 20, hidden));
        // near is created with zoom 2 and far with a MaxScale of 1.5. The renders below show far
        // at scale 1 and only near at scale 2.
        model.Add(new LineCanvasItem(10, 30, 90, 30, near));
        model.Add(new LineCanvasItem(10, 40, 90, 40, far));
        int labelled = model.Add(new PointCanvasItem(100, 150, 0, shown));
        // The label is attached to the point's id within its layer and drawn on the layer's label
        // background colour.
        shown.ShapeAddLabel(labelled, "label");
        shown.LabelColorBg = Color.Yellow;

        Bitmap bitmap = Render(model);
        AssertPixel(Color.White, bitmap, 50, 50);
        AssertPixel(Color.Red, bitmap, 50, 10);
        AssertPixel(Color.White, bitmap, 50, 20);
        AssertPixel(Color.White, bitmap, 50, 30);
        AssertPixel(Color.Blue, bitmap, 50, 40);
        // The label's box, with its text over part of it.
        Assert.InRange(Count(bitmap, new Rectangle(100, 150, 30, 8), Color.Yellow), 120, 239);

        bitmap = Render(model, new Matrix(2, 0, 0, 2, 0, 0), new Rectangle(0, 0, 200, 200));
        // Scale 2 moves the rows to y 60 (near, now shown) and y 80 (far, now hidden).
        AssertPixel(Color.Blue, bitmap, 100, 60);
        AssertPixel(Color.White, bitmap, 100, 80);
    }

    [Fact]
    public void EachItemKindLeavesItsPixels()
    {
        CanvasGeomModel model = WhiteModel();
        CanvasLayer layer = new CanvasLayer("items", Color.Red, 0, true);
        CanvasLayer filled = new CanvasLayer("filled", Color.Red, 0, true);
        filled.Fill = true;
        filled.FillColor = Color.Yellow;
        CanvasItem[] items = EachKind(layer, filled);
        foreach (CanvasItem item in items)
            model.Add(item);

        Bitmap bitmap = Render(model);
        // Each check hits one item: the rectangle's left edge, the ellipse's leftmost point, some
        // black text pixel, the line, the inside of the bitmap, the middle of the polyline's first
        // segment, the polygon's yellow fill and red top edge, and the point's mark. (100,150)
        // stays white because no item covers it.
        AssertPixel(Color.Red, bitmap, 10, 20);
        AssertPixel(Color.Red, bitmap, 50, 20);
        Assert.NotEqual(0, Count(bitmap, new Rectangle(90, 10, 20, 20), Color.Black));
        AssertPixel(Color.Red, bitmap, 160, 10);
        AssertPixel(Color.Green, bitmap, 15, 55);
        AssertPixel(Color.Red, bitmap, 70, 60);
        AssertPixel(Color.Yellow, bitmap, 140, 60);
        AssertPixel(Color.Red, bitmap, 130, 50);
        AssertPixel(Color.Red, bitmap, 25, 120);
        AssertPixel(Color.White, bitmap, 100, 150);

        // A view that flips X keeps each shape on its own box.
        bitmap = Render(model, new Matrix(-1, 0, 0, 1, 200, 0), new Rectangle(0, 0, 200, 200));
        // x maps to 200 - x. The rectangle's right edge at x 40 lands at 160, and the top of the
        // ellipse, centred at x 65, lands at 135.
        AssertPixel(Color.Red, bitmap, 160, 20);
        AssertPixel(Color.Red, bitmap, 135, 10);

        // Nothing is drawn on a hidden layer.
        layer.Visiable = filled.Visiable = false;
        bitmap = Filled(Color.White, 200);
        using (Graphics graphics = Graphics.FromImage(bitmap))
            foreach (CanvasItem item in items)
                item.draw(graphics, new Matrix());
        Assert.Equal(200 * 200, Count(bitmap, new Rectangle(0, 0, 200, 200), Color.White));

        CanvasGeomModel grids = WhiteModel();
        grids.Add(new GridCanvasItem(0, 0, 1, 1, 50, 50, 200, 200, new CanvasLayer("grid", Color.Red, 0, true)));
        bitmap = Render(grids);
        // Grid lines are red at x 100 and y 100 but the space between them is white. The test also
        // expects some black pixels in the strip x 100 to 120 at the top.
        AssertPixel(Color.Red, bitmap, 100, 125);
        AssertPixel(Color.Red, bitmap, 125, 100);
        AssertPixel(Color.White, bitmap, 125, 125);
        Assert.NotEqual(0, Count(bitmap, new Rectangle(100, 0, 20, 15), Color.Black));
    }

    [Fact]
    public void EachItemKindHitTestsAndMoves()
    {
        CanvasLayer layer = new CanvasLayer("items", Color.Red, 0, true);
        CanvasItem[] items = EachKind(layer, layer);
        // The expected boxes, in EachKind order. The text's box is 60 by 10, the line's box has
        // height 0, and the point's box has a tiny size rather than zero.
        RectangleF[] boxes = {
            new RectangleF(10, 10, 30, 20), new RectangleF(50, 10, 30, 20), new RectangleF(90, 30, 60, 10),
            new RectangleF(130, 10, 60, 0), new RectangleF(10, 50, 10, 10), new RectangleF(50, 60, 40, 20),
            new RectangleF(110, 50, 40, 40), new RectangleF(30, 120, 0.0001f, 0.0001f)
        };
        PointF[] near = {
            new PointF(10.5f, 20), new PointF(50.5f, 20), new PointF(90.5f, 35), new PointF(160, 11),
            new PointF(15, 55), new PointF(70, 61), new PointF(130, 70), new PointF(31, 120)
        };
        // Inside a rectangle, ellipse or text is not near its outline.
        PointF[] far = {
            new PointF(25, 20), new PointF(65, 20), new PointF(120, 35), new PointF(160, 14),
            new PointF(25, 55), new PointF(70, 65), new PointF(140, 60), new PointF(33, 120)
        };
        for (int i = 0; i < items.Length; i++)
        {
            CanvasItem item = items[i];
            Assert.Equal(boxes[i], item.boundingBox());
            // With a tolerance of 2, each near point lies within it of the outline and each far
            // point lies outside it.
            Assert.True(item.isCloseToPoint(near[i], 2), "near " + item);
            Assert.False(item.isCloseToPoint(far[i], 2), "far " + item);

            // dx and dy are how far X() and Y() must travel to end at (105,95). move puts the
            // reference point at (100,100), moveBy then adds (5,-5), and the box must shift by the
            // same amounts while keeping its size.
            float dx = 105 - item.X(), dy = 95 - item.Y();
            item.move(new PointF(100, 100));
            item.moveBy(5, -5);
            Assert.Equal(new PointF(105, 95), new PointF(item.X(), item.Y()));
            Assert.Equal(new RectangleF(boxes[i].X + dx, boxes[i].Y + dy, boxes[i].Width, boxes[i].Height), item.boundingBox());
        }

        // A grid is neither hit nor moved.
        GridCanvasItem grid = new GridCanvasItem(1, 2, 10, 10, 1, 1, 5, 5, layer);
        Assert.Equal(new RectangleF(10, 20, 50, 50), grid.boundingBox());
        // Neither the hit test nor either move affects the grid, so its box stays (10,20,50,50).
        Assert.False(grid.isCloseToPoint(new PointF(10, 20), 2));
        grid.move(new PointF(100, 100));
        grid.moveBy(5, 5);
        Assert.Equal(new RectangleF(10, 20, 50, 50), grid.boundingBox());
    }

    [Fact]
    public void SimplifyKeepsBothEndsAndDropsPointsWithinTheTolerance()
    {
        CanvasLayer layer = new CanvasLayer("l", Color.Red, 0, true);
        // With tolerance 1, (5, 0.5) lies 0.5 off the chord from (0,0) to (10,0) and is dropped,
        // while (15,5) lies 5 off its chord and is kept. Indices 0 and 4, the ends, are kept. A
        // polygon gives the same result.
        PointF[] points = { new PointF(0, 0), new PointF(5, 0.5f), new PointF(10, 0), new PointF(15, 5), new PointF(20, 0) };
        ArrayList kept = new ArrayList();
        Assert.True(new PolyCanvasItem(layer).simplify(points, kept, 1));
        Assert.Equal(new object[] { 0, 2, 3, 4 }, kept.ToArray());
        kept.Clear();
        Assert.True(new PolygonCanvasItem(layer).simplify(points, kept, 1));
        Assert.Equal(new object[] { 0, 2, 3, 4 }, kept.ToArray());
        // An empty array gives false.
        Assert.False(new PolyCanvasItem(layer).simplify(new PointF[0], kept, 1));
    }

    [Fact]
    public void PolylineDrawsItsNewPointsOnceReplaced()
    {
        CanvasGeomModel model = WhiteModel();
        CanvasLayer layer = model.createLayer("l", Color.Red, 0, true);
        PolyCanvasItem line = new PolyCanvasItem(Points(10, 10, 100, 10, 100, 100, 190, 100), layer);
        model.Add(line);
        // Rendered once, then its points are replaced. The second render must show the new line at
        // y 50 and none of the old path through (100,80).
        Render(model);
        line.Points = Points(10, 50, 190, 50);
        Bitmap bitmap = Render(model);
        AssertPixel(Color.Red, bitmap, 150, 50);
        AssertPixel(Color.White, bitmap, 100, 80);
    }

    [Fact]
    public void LoadImageShowsThePictureUnderTheItems()
    {
        CanvasGeomModel model = WhiteModel();
        model.Add(new LineCanvasItem(10, 100, 190, 100, new CanvasLayer("l", Color.Red, 0, true)));
        int changes = 0;
        model.ModelChangedEvent += delegate { changes++; };

        // Each of the three LoadImage forms (bitmap, stream and file path) replaces the
        // background, which is drawn beneath the red line, and each raises one ModelChangedEvent.
        model.LoadImage(Filled(Color.Blue, 200));
        Bitmap bitmap = Render(model);
        AssertPixel(Color.Blue, bitmap, 50, 50);
        AssertPixel(Color.Red, bitmap, 50, 100);

        MemoryStream stream = new MemoryStream();
        Filled(Color.Green, 200).Save(stream, ImageFormat.Png);
        model.LoadImage(stream);
        AssertPixel(Color.Green, Render(model), 50, 50);

        string file = Path.GetTempFileName();
        Filled(Color.Yellow, 200).Save(file, ImageFormat.Png);
        model.LoadImage(file);
        AssertPixel(Color.Yellow, Render(model), 50, 50);
        Assert.Equal(3, changes);
        File.Delete(file);
    }

    [Fact]
    public void LayerLabelsAreSharedAndDeletedPerShape()
    {
        CanvasLayer layer = new CanvasLayer("l", Color.Red, 0, true);
        // Labels are keyed by shape id. Two ids may share a text, a second label for id 3 replaces
        // the first, and an id without one reads as "none".
        layer.ShapeAddLabel(1, "x");
        layer.ShapeAddLabel(2, "x");
        layer.ShapeAddLabel(3, "y");
        layer.ShapeAddLabel(3, "z");
        Assert.Equal("x", layer.ShapeGetLabel(2));
        Assert.Equal("z", layer.ShapeGetLabel(3));
        Assert.Equal("none", layer.ShapeGetLabel(4));

        // Deleting id 1's label leaves id 2's identical text in place, and deleting id 1 again
        // returns false.
        Assert.True(layer.ShapeDeleteLabel(1));
        Assert.False(layer.ShapeHasLabel(1));
        Assert.Equal("none", layer.ShapeGetLabel(1));
        Assert.Equal("x", layer.ShapeGetLabel(2));
        Assert.False(layer.ShapeDeleteLabel(1));
        Assert.True(layer.ShapeDeleteLabel(2));
        Assert.Equal("z", layer.ShapeGetLabel(3));
    }

    [Fact]
    public void ObjectsGridIndexesItemsByArea()
    {
        CanvasLayer layer = new CanvasLayer("l", Color.Red, 0, true);
        SortedList objects = new SortedList();
        objects.Add(3, new RectCanvasItem(0, 0, 10, 10, layer));
        objects.Add(5, new RectCanvasItem(90, 90, 10, 10, layer));
        objects.Add(7, new RectCanvasItem(40, 40, 10, 10, new CanvasLayer("other", Color.Red, 0, true)));
        ObjectsGrid grid = layer.Grid;
        // create returns true, and the grid's box spans the indexed rectangles from 0 to 100.
        Assert.True(grid.create(objects, layer));
        Assert.Equal(new RectangleF(0, 0, 100, 100), grid.BoundingBox());
        // getObjects returns, as a SortedList keyed by id, the items whose area meets the query
        // rectangle.
        Assert.Equal(new object[] { 3 }, Ids(grid.getObjects(new RectangleF(0, 0, 20, 20))));
        Assert.Equal(new object[] { 5 }, Ids(grid.getObjects(new RectangleF(80, 80, 15, 15))));

        // moveObject takes the old box, the new box and the id, and re-files the item so that only
        // its new area finds it.
        Assert.True(grid.moveObject(new RectangleF(0, 0, 10, 10), new RectangleF(80, 0, 10, 10), 3));
        Assert.Empty(grid.getObjects(new RectangleF(0, 0, 20, 20)));
        Assert.Equal(new object[] { 3 }, Ids(grid.getObjects(new RectangleF(80, 0, 15, 15))));
        // Out of the bounds the index is emptied, to be made again.
        Assert.True(grid.moveObject(new RectangleF(80, 0, 10, 10), new RectangleF(150, 0, 10, 10), 3));
        Assert.Equal(0, grid.Count);
        // create on an empty list returns false.
        Assert.False(grid.create(new SortedList(), layer));
    }

    static object[] Ids(SortedList list)
    {
        // The keys come out in sorted id order.
        return new ArrayList(list.Keys).ToArray();
    }
}
