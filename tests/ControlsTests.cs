/*
 * xUnit tests that drive ChartCanvas, its Canvas and LayersControl the way a user would. Series
 * are added from flat point lists. Toolbar buttons, list rows and private controls are reached
 * through reflection and through protected On... methods. Results are read back as item ids,
 * visibility checks, listed layer names or rendered pixels. Test parallelization is turned off for
 * the whole assembly.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using CanvasControl;
using GeomModel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ControlsTests
{
    /// <summary>
    /// Reads a private instance field by name. A wrong name makes GetField return null, so the
    /// GetValue call throws.
    /// </summary>
    static object Field(object o, string name)
    {
        return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    /// <summary>
    /// Calls a control's protected On... method, as a user's action reaches it.
    /// </summary>
    static void Raise(object control, string method, object args)
    {
        // The method is looked up by the exact runtime type of args, so args must be the
        // parameter's own type, for example ToolBarButtonClickEventArgs for OnButtonClick.
        control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null,
            new Type[] { args.GetType() }, null).Invoke(control, new object[] { args });
    }

    /// <summary>
    /// Builds PointF values from a flat list of x, y pairs: Points(0, 0, 1, 10) gives (0,0) and
    /// (1,10). An odd count reads past the end of the array and throws.
    /// </summary>
    internal static ArrayList Points(params float[] xy)
    {
        ArrayList points = new ArrayList();
        for (int i = 0; i < xy.Length; i += 2)
            points.Add(new PointF(xy[i], xy[i + 1]));
        return points;
    }

    static ChartCanvas Chart()
    {
        ChartCanvas chart = new ChartCanvas();
        // A fixed size lets every test start from the same view for its visibility and pixel
        // checks.
        chart.Size = new Size(300, 328);
        return chart;
    }

    static string[] Listed(LayersControl lc)
    {
        ListView list = (ListView)Field(lc, "listView1");
        string[] names = new string[list.Items.Count];
        for (int i = 0; i < names.Length; i++)
            names[i] = list.Items[i].Text + (list.Items[i].Checked ? "" : " (hidden)");
        return names;
    }

    [Fact]
    public void AddDataPlotsEachSeriesWithItsGridAndDeleteDataRemovesOnlyItsOwn()
    {
        ChartCanvas chart = Chart();
        // The returned id is the id of the series' polyline, as the shape_id check below confirms.
        int a = chart.AddData(Points(0, 0, 1, 10, 2, 5), "a", "s", "m", 1, 1);
        int b = chart.AddData(Points(0, 3, 2, 4, 4, 9), "b", "s", "m", 1, 1);
        CurveInfo ca = (CurveInfo)chart.Curves["a"];
        CurveInfo cb = (CurveInfo)chart.Curves["b"];
        Assert.Equal(a, ca.shape_id);
        Assert.IsType<GridCanvasItem>(chart.Canv.GetItem(ca.grid_id));
        // Series b spans x 0 to 4 and y 3 to 9, so its grid's box is (0, 3, 4, 6), and the grid
        // sits on b's own layer.
        Assert.Equal(new RectangleF(0, 3, 4, 6), chart.Canv.GetItem(cb.grid_id).boundingBox());
        Assert.Same(chart.GetLayer("b"), chart.Canv.GetItem(cb.grid_id).layer);
        // Xs 0,2,4 give xratio 2.25; height 6 gives yratio 100/6.
        Assert.Equal(2.25f / (100f / 6), chart.Canv.AspectRatio, 4);

        // Deleting by name removes that series' polyline and grid and leaves series a in place.
        chart.DeleteData("b");
        Assert.Null(chart.Canv.GetItem(b));
        Assert.Null(chart.Canv.GetItem(cb.grid_id));
        Assert.NotNull(chart.Canv.GetItem(a));
        Assert.NotNull(chart.Canv.GetItem(ca.grid_id));
    }

    [Fact]
    public void AddDataReusesTheLayerOfItsNameAndGetLayerGivesIt()
    {
        ChartCanvas chart = Chart();
        chart.AddData(Points(0, 0, 1, 1), "a", "s", "m", 1, 1);
        CanvasLayer layer = chart.GetLayer("a");
        Assert.Equal("a", layer.Name);
        // A second series under the same name goes into the same layer object rather than a new
        // one.
        chart.AddData(Points(0, 5, 1, 6), "a", "s", "m", 1, 1);
        Assert.Same(layer, chart.GetLayer("a"));
        Assert.Single(chart.Canv.getGeomModel().getLayers());
        // The series is replaced: its first polyline and grid are gone.
        Assert.Equal(2, layer.getItems().Count);
        Assert.Equal(2, chart.Canv.getGeomModel().Count);
        Assert.Null(chart.GetLayer("none"));
    }

    [Fact]
    public void AddDataTakesAnEmptyAFlatOrAOnePointSeries()
    {
        ChartCanvas chart = Chart();
        chart.AddData(Points(0, 0, 1, 1), "a", "s", "m", 1, 1);
        // An empty list returns -1 and still replaces the earlier series "a", which leaves the
        // model with no items.
        Assert.Equal(-1, chart.AddData(new ArrayList(), "a", "s", "m", 1, 1));
        Assert.Equal(0, chart.Canv.getGeomModel().Count);
        Assert.Equal(-1, chart.IndexOf("a", 0));

        // AspectRatio is reset first, so the check below shows that a flat series of height 0 and
        // a one-point series both leave it at 1.
        chart.Canv.AspectRatio = 1;
        chart.AddData(Points(0, 5, 1, 5, 2, 5), "flat", "s", "m", 1, 1);
        chart.AddData(Points(4, 7), "one", "s", "m", 1, 1);
        Assert.Equal(1, chart.Canv.AspectRatio);
        chart.Recenter("one", 0);
        Canvas canvas = chart.Canv;
        // Canvas.recenter moves the view to the origin and puts the marker there, overriding the
        // Recenter on "one" just before it.
        canvas.recenter(new PointF(0, 0));
        Size size = canvas.ClientSize;
        Bitmap bitmap = new Bitmap(size.Width, size.Height);
        canvas.DrawToBitmap(bitmap, new Rectangle(Point.Empty, size));
        Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(size.Width / 2 + 1, size.Height / 2 - 5).ToArgb());
    }

    [Fact]
    public void IndexOfFindsTheNearestX()
    {
        ChartCanvas chart = Chart();
        chart.AddData(Points(0, 0, 1, 1, 2, 0), "a", "s", "m", 1, 1);
        // The xs are 0, 1 and 2. At 1.4 the nearest is index 1. At 0.5 the point is equally near 0
        // and 1, and index 0 is returned. At 7, past the last x, the last index is returned. An
        // unknown series name gives -1.
        Assert.Equal(1, chart.IndexOf("a", 1.4));
        Assert.Equal(0, chart.IndexOf("a", 0.5));
        Assert.Equal(2, chart.IndexOf("a", 7));
        Assert.Equal(-1, chart.IndexOf("none", 1));
    }

    [Fact]
    public void RecenterPansOnlyToAPointOffScreen()
    {
        ChartCanvas chart = Chart();
        chart.AddData(Points(0, 0, 1, 50, 2, 1000), "a", "s", "m", 1, 1);
        ArrayList views = new ArrayList();
        // Records the visible rectangle of every view change the model raises, so the list counts
        // how many times the canvas panned.
        chart.Canv.getGeomModel().ViewChangeEvent += delegate(object sender, ViewEventArgs e) { views.Add(e.m_rect); };

        // The point (1, 50) is already on screen, so no view change is raised. The point (2, 1000)
        // is still off screen.
        chart.Recenter("a", 1);
        Assert.Empty(views);
        Assert.False(chart.Canv.IsVisible(2, 1000));

        chart.Recenter("a", 2);
        // Recentring on (2, 1000) pans exactly once, and the new view rectangle is centred on that
        // point to two decimals. The origin drops out of view.
        RectangleF view = (RectangleF)Assert.Single(views);
        Assert.Equal(2, view.X + view.Width / 2, 2);
        Assert.Equal(1000, view.Y + view.Height / 2, 2);
        Assert.True(chart.Canv.IsVisible(2, 1000));
        Assert.False(chart.Canv.IsVisible(0, 0));
    }

    [Fact]
    public void ToolbarZoomsAndOpensTheSeriesWindow()
    {
        ChartCanvas chart = Chart();
        chart.AddData(Points(0, 0, 1, 1), "a", "s", "m", 1, 1);
        ToolBar toolbar = (ToolBar)Field(chart, "toolBar1");
        Canvas canvas = chart.Canv;
        // edge is 10 pixels short of half the client height, so at the starting scale the point
        // (0, edge) lies just inside the view.
        float edge = canvas.ClientSize.Height / 2f - 10;
        Assert.True(canvas.IsVisible(0, edge));

        // Button 1 doubles the scale: the point at edge leaves the view, and the point at half
        // that distance stays in it.
        Raise(toolbar, "OnButtonClick", new ToolBarButtonClickEventArgs(toolbar.Buttons[1]));
        Assert.False(canvas.IsVisible(0, edge));
        Assert.True(canvas.IsVisible(0, edge / 2));
        // Two presses of button 0 halve the scale twice, leaving half the starting scale. The view
        // then reaches about twice as far: edge*2 is inside it and edge*2.2 is not.
        Raise(toolbar, "OnButtonClick", new ToolBarButtonClickEventArgs(toolbar.Buttons[0]));
        Raise(toolbar, "OnButtonClick", new ToolBarButtonClickEventArgs(toolbar.Buttons[0]));
        Assert.True(canvas.IsVisible(0, edge * 2));
        Assert.False(canvas.IsVisible(0, edge * 2.2f));

        // Button 4 opens one new form that holds only a LayersControl listing the chart's layers.
        // The form is found by its position in Application.OpenForms and closed at the end.
        int open = Application.OpenForms.Count;
        Raise(toolbar, "OnButtonClick", new ToolBarButtonClickEventArgs(toolbar.Buttons[4]));
        Assert.Equal(open + 1, Application.OpenForms.Count);
        Form window = Application.OpenForms[open];
        LayersControl lc = Assert.IsType<LayersControl>(Assert.Single(window.Controls));
        Assert.Equal(new string[] { "a" }, Listed(lc));
        window.Close();
    }

    [Fact]
    public void CanvasPaintsItsModelWithYUp()
    {
        ChartCanvas chart = Chart();
        Canvas canvas = chart.Canv;
        CanvasLayer layer = canvas.createLayer("shapes", Color.Red, 0, true);
        // A vertical line from the model origin up 40 units. The test expects it above the centre
        // and not below it, because this canvas shows Y upwards.
        canvas.AddShape(new LineCanvasItem(0, 0, 0, 40, layer));
        Size size = canvas.ClientSize;
        Bitmap bitmap = new Bitmap(size.Width, size.Height);
        canvas.DrawToBitmap(bitmap, new Rectangle(Point.Empty, size));
        int cx = size.Width / 2, cy = size.Height / 2;
        Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(cx, cy - 20).ToArgb());
        Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(cx, cy + 20).ToArgb());
    }

    [Fact]
    public void LayersControlEditsTheCanvasLayers()
    {
        ChartCanvas chart = Chart();
        chart.AddData(Points(0, 0, 1, 1), "a", "s", "m", 1, 1);
        chart.AddData(Points(0, 0, 1, 1), "b", "s", "m", 1, 1);
        Canvas canvas = chart.Canv;
        CanvasGeomModel model = canvas.getGeomModel();
        LayersControl lc = new LayersControl();
        Form form = new Form();
        form.Controls.Add(lc);
        form.Show();
        lc.setCanvas(canvas);
        ListView list = (ListView)Field(lc, "listView1");
        // Layers are listed in the order they were created: a, then b.
        Assert.Equal(new string[] { "a", "b" }, Listed(lc));

        // Follows the model's layer changes.
        model.moveLayerUp("a");
        Assert.Equal(new string[] { "b", "a" }, Listed(lc));

        // Selecting shows the layer in the grid; ">>" and "<<" move it.
        list.Items[1].Selected = true;
        // Selecting row 1 (layer a) puts that layer object into the property grid.
        Assert.Same(model.layerByName("a"), ((PropertyGrid)Field(lc, "propertyGridLayers")).SelectedObject);
        ((Button)Field(lc, "buttonDown")).PerformClick();
        // buttonDown with a selected puts a first in the list. buttonUp with a selected in row 0
        // then puts it second again.
        Assert.Equal(new string[] { "a", "b" }, Listed(lc));
        list.Items[0].Selected = true;
        ((Button)Field(lc, "buttonUp")).PerformClick();
        Assert.Equal(new string[] { "b", "a" }, Listed(lc));

        // A click makes the selected layer current.
        list.Items[0].Selected = true;
        // The click is raised on the ListView itself through its protected OnClick, and it makes
        // the selected layer b the canvas's current layer.
        Raise(list, "OnClick", EventArgs.Empty);
        Assert.Same(model.layerByName("b"), canvas.CurrentLayer);

        // The box hides and shows a layer.
        list.Items[0].Checked = false;
        // Unchecking a row sets that layer's Visiable to false, and checking it again sets it back
        // to true.
        Assert.False(model.layerByName("b").Visiable);
        list.Items[0].Checked = true;
        Assert.True(model.layerByName("b").Visiable);

        // "new" creates the layer named in the text box and makes it current.
        ((TextBox)Field(lc, "textBox1")).Text = "c";
        ((Button)Field(lc, "buttonCreate")).PerformClick();
        // The created layer c becomes current and is added at the end of the list.
        Assert.Same(model.layerByName("c"), canvas.CurrentLayer);
        Assert.Equal(new string[] { "b", "a", "c" }, Listed(lc));
        form.Close();
    }
}
