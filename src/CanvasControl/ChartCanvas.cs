/*
 * Hosts a toolbar above a Canvas and keeps a table of named data series. Each name maps to a
 * CurveInfo that holds the canvas ids of the series' polyline and grid, plus its points. AddData
 * is the entry point: it removes earlier shapes for the name, finds or creates a layer of that
 * name, adds a polyline and a grid, and records them. GetLayer, IndexOf, Recenter and DeleteData
 * look a series up by name; for an unknown name they return null or -1, or do nothing. The index
 * that IndexOf returns can be passed to Recenter. Toolbar clicks zoom the canvas or open a layer
 * editor window.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using GeomModel;

namespace CanvasControl
{
    public partial class ChartCanvas : UserControl
    {
        /// <summary>
        /// Keyed by series name, with CurveInfo values. AddData writes entries, and removes one
        /// only for empty input; DeleteData leaves the entry in place.
        /// </summary>
        private Hashtable m_curves = new Hashtable();
        /// <summary>
        /// Returns the table itself, not a copy, so changes made through it reach every lookup
        /// here.
        /// </summary>
        public Hashtable Curves
        {
            get { return m_curves; }
        }

        public ChartCanvas()
        {
            // This call is required by the Windows.Forms Form Designer.
            InitializeComponent();
            // Replaces the Gray background that InitializeComponent sets.
            canvas1.BgColor = Color.White;
        }
        public Canvas Canv
        {
            get { return canvas1; }
        }
        /// <summary>
        /// Resolves the name to a CurveInfo, then to the polyline item, then to its layer. Returns
        /// null for an unknown name or when the canvas no longer has that shape, as after
        /// DeleteData.
        /// </summary>
        public GeomModel.CanvasLayer GetLayer(string name)
        {
            if (!m_curves.Contains(name))
                return null;
            CurveInfo ci = (CurveInfo)m_curves[name];
            GeomModel.CanvasItem item = canvas1.GetItem(ci.shape_id);
            if (item == null)
                return null;
            return item.layer;
        }
        public void Select(string selected_name)
        {
            canvas1.Invalidate();
        }
        /// <summary>
        /// Linear scan for the point whose X is nearest to x. Because the comparison is strict, a
        /// tie keeps the earlier index. For example, X values 0, 2, 4 with x = 3 give distances 3,
        /// 1, 1, so the result is 1.
        /// </summary>
        public int IndexOf(string name, double x)
        {
            if (!m_curves.Contains(name))
                return -1;
            CurveInfo ci = (CurveInfo)m_curves[name];
            ArrayList points = ci.data;
            if (points.Count == 0)
                return -1;
            double m_d = Math.Abs(x - ((PointF)points[0]).X);
            int rindx = 0;
            for (int i = 0; i < points.Count; i++)
            {
                double d = Math.Abs(x - ((PointF)points[i]).X);
                if (d < m_d)
                {
                    m_d = d;
                    rindx = i;
                }
            }
            return rindx;
        }
        /// <summary>
        /// A point outside the view is brought in by recentring; a visible point only moves the
        /// marker to it.
        /// </summary>
        public void Recenter(string name, int min_dist_indx)
        {
            if (!m_curves.Contains(name))
                return;
            CurveInfo ci = (CurveInfo)m_curves[name];
            ArrayList points = ci.data;
            // An out-of-range index, such as IndexOf's -1, is ignored.
            if (min_dist_indx < 0 || points.Count <= min_dist_indx)
                return;
            PointF p = (PointF)points[min_dist_indx];
            if (!canvas1.IsVisible(p.X, p.Y))
                canvas1.recenter(p);
            else
                canvas1.moveMarkerReal(p.X, p.Y);
        }
        /// <summary>
        /// Removes both shapes but keeps the table entry, so IndexOf and Recenter still see the old
        /// points until AddData replaces or removes them.
        /// </summary>
        public void DeleteData(string name)
        {
            if (!m_curves.Contains(name))
                return;
            CurveInfo ci = (CurveInfo)m_curves[name];
            canvas1.DeleteItem(ci.shape_id);
            canvas1.DeleteItem(ci.grid_id);
        }
         /// <summary>
         /// Every element of points must be a PointF, because the loop below casts each one.
         /// Returns the polyline's canvas id.
         /// </summary>
         public int AddData(ArrayList points, string data_name, string x_units, string y_units, double x_size, double y_size)
        {
           // A series of the same name is replaced: its polyline and grid go first.
           DeleteData(data_name);
           if (points.Count == 0)
           {
               // Nothing to plot; the name is then unknown, as IndexOf and Recenter expect.
               m_curves.Remove(data_name);
               return -1;
           }

           // Reuses an existing layer of the same name, so repeated calls for one name draw on one
           // layer. Only a new layer gets the colour blue.
           CanvasLayer l=canvas1.getGeomModel().layerByName(data_name);
           
           if(l==null)
               l = canvas1.createLayer(data_name, Color.Blue, 0, true);
           // The same box also gives the grid its origin and extent below.
           RectangleF r = Geom.BoundingBox(points);
           // Scales the y range to 100 units, e.g. height 20 gives 5. A flat series (height 0)
           // gives an infinite ratio; so do X steps that are all zero, as for a single point.
           float xratio=1,yratio = 100 / r.Height;

           ArrayList points_float=new ArrayList();

           // avx becomes the mean absolute X step. The first iteration adds 0, and the sum is
           // divided by the point count, not the step count. For example, X = 0, 1, 2, 3 gives
           // 0+1+1+1 = 3, then avx = 0.75 and xratio = 4.
           float x0=((PointF)points[0]).X;
           float avx = 0;
           foreach (PointF p in points)
           {
               avx += Math.Abs(x0 - p.X);

               x0 = p.X;
               // The polyline gets this separate list, while CurveInfo below stores the caller's
               // list itself.
               points_float.Add(new PointF(p.X, p.Y));
           }

           avx = avx / points.Count;

           // Scales an average X step to 3 units. With xratio 4 and a height of 20 (yratio 5),
           // AspectRatio becomes 0.8.
           xratio = 3f / avx;
           
           // Only finite ratios set the aspect ratio; otherwise the canvas keeps its own.
           if (r.Height > 0 && avx > 0)
               canvas1.AspectRatio = xratio/yratio;
           PolyCanvasItem polyline = new PolyCanvasItem(points_float, l);
           int shape_id = canvas1.AddShape(polyline);
           GridCanvasItem grid = new GridCanvasItem(r.X, r.Y, 1, 1, x_size, y_size, r.Width, r.Height, l);

           CurveInfo ci = new CurveInfo(xratio, yratio,shape_id,points);
           // The grid is added after the polyline and shares its layer.
           ci.grid_id = canvas1.AddShape(grid);
           
           // Overwrites any entry for this name, including the one that DeleteData kept.
           m_curves[data_name] = ci;
           return shape_id;
        }

        private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {
            // Dispatches on the button's position: 0 zooms out, 1 zooms in, 2 is the separator, 3
            // (find) does nothing, and 4 (series) opens the layer editor. Adding or reordering
            // buttons in InitializeComponent shifts these cases.
            switch (toolBar1.Buttons.IndexOf(e.Button))
            {
                case 0:
                    {
                        canvas1.ZoomOut();
                        break;
                    }
                case 1:
                    {
                        canvas1.ZoomIn();
                        break;
                    }
                case 2: break;
                case 3: break;
                case 4: // Layers
                    {
                        // Each click opens a new, non-modal window. setCanvas fills the list and
                        // subscribes to the model's events; closing the window disposes the
                        // control, and its Dispose removes that subscription.
                        LayersControl lc = new LayersControl();
                        Form f = new Form();
                        lc.Dock = DockStyle.Fill;
                        f.Controls.Add(lc);
                        f.Show();
                        lc.setCanvas(canvas1);
                        break;
                    }
                default:
                    {
                        break;
                    }
            }


        }

    }
}
