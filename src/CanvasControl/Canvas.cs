using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GeomModel;

namespace CanvasControl
{
    /// <summary>
    /// The view of one CanvasGeomModel. A model point p is shown at
    /// (p - centre) * (zoom * AspectRatio, zoom) + middle of the control, with the Y scale
    /// negated for UpRight.
    /// </summary>
    public class Canvas : UserControl
    {
        public enum CoordSystem
        {
            DownRight,
            UpRight
        }

        private CanvasGeomModel m_model = new CanvasGeomModel();
        private CanvasLayer m_current_layer = null;
        private CoordSystem m_coord_sys = CoordSystem.DownRight;
        private float m_zoom = 1;
        private float m_aspect_ratio = 1;
        /// <summary>
        /// Model point shown at the centre of the control.
        /// </summary>
        private PointF m_center = new PointF(0, 0);
        private PointF m_marker;
        private bool m_has_marker = false;

        public Canvas()
        {
            ResizeRedraw = true;
            m_model.ModelChangedEvent += new CanvasGeomModel.ModelChangedEventHandler(this.onModelChanged);
            m_model.LayerChangedEvent += new CanvasGeomModel.LayerChangedEventHandler(this.onLayerChanged);
        }

        public CanvasGeomModel getGeomModel()
        {
            return m_model;
        }

        public Color BgColor
        {
            get { return m_model.BgColor; }
            set { m_model.BgColor = value; }
        }

        public CoordSystem CoordSys
        {
            get { return m_coord_sys; }
            set { m_coord_sys = value; Invalidate(); }
        }

        /// <summary>
        /// Multiplies the X scale only.
        /// </summary>
        public float AspectRatio
        {
            get { return m_aspect_ratio; }
            set { m_aspect_ratio = value; Invalidate(); }
        }

        /// <summary>
        /// The layer that new items go to.
        /// </summary>
        public CanvasLayer CurrentLayer
        {
            get { return m_current_layer; }
            set { m_current_layer = value; }
        }

        public CanvasLayer createLayer(string name, Color color, int zoom, bool vis)
        {
            return m_model.createLayer(name, color, zoom, vis);
        }

        public CanvasLayer layerByName(string name)
        {
            return m_model.layerByName(name);
        }

        public CanvasItem GetItem(int shape_id)
        {
            return m_model.GetItem(shape_id);
        }

        public void DeleteItem(int shape_id)
        {
            m_model.DeleteItem(shape_id);
        }

        /// <summary>
        /// Adds the item to the model and returns the model's id for it.
        /// </summary>
        public int AddShape(CanvasItem item)
        {
            int shape_id = m_model.Add(item);
            Invalidate();
            return shape_id;
        }

        private Matrix getTransform()
        {
            Matrix trans = new Matrix();
            trans.Translate(ClientSize.Width / 2f, ClientSize.Height / 2f);
            trans.Scale(m_zoom * m_aspect_ratio, m_coord_sys == CoordSystem.UpRight ? -m_zoom : m_zoom);
            trans.Translate(-m_center.X, -m_center.Y);
            return trans;
        }

        /// <summary>
        /// True when the model point falls inside the client area.
        /// </summary>
        public bool IsVisible(float x, float y)
        {
            PointF[] p = { new PointF(x, y) };
            Matrix trans = getTransform();
            trans.TransformPoints(p);
            trans.Dispose();
            return ((RectangleF)ClientRectangle).Contains(p[0]);
        }

        public void ZoomIn()
        {
            m_zoom *= 2;
            onViewChanged();
        }

        public void ZoomOut()
        {
            m_zoom /= 2;
            onViewChanged();
        }

        /// <summary>
        /// Shows p at the centre of the control and puts the marker on it.
        /// </summary>
        public void recenter(PointF p)
        {
            m_center = p;
            m_marker = p;
            m_has_marker = true;
            onViewChanged();
        }

        public void moveMarkerReal(float x, float y)
        {
            m_marker = new PointF(x, y);
            m_has_marker = true;
            Invalidate();
        }

        /// <summary>
        /// Tells the model the visible model rectangle, then repaints.
        /// </summary>
        private void onViewChanged()
        {
            PointF[] corners = { new PointF(0, 0), new PointF(ClientSize.Width, ClientSize.Height) };
            Matrix inv_trans = getTransform();
            inv_trans.Invert();
            inv_trans.TransformPoints(corners);
            inv_trans.Dispose();
            m_model.viewChanged(this, Geom.BoundingBox(corners));
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Matrix trans = getTransform();
            m_model.draw(e.Graphics, trans, true);
            if (m_has_marker)
            {
                PointF[] p = { m_marker };
                trans.TransformPoints(p);
                Pen pen = new Pen(Color.Red);
                e.Graphics.DrawLine(pen, p[0].X - 5, p[0].Y, p[0].X + 5, p[0].Y);
                e.Graphics.DrawLine(pen, p[0].X, p[0].Y - 5, p[0].X, p[0].Y + 5);
                pen.Dispose();
            }
            trans.Dispose();
            base.OnPaint(e);
        }

        private void onModelChanged(object sender, ModelChangedEventArgs e)
        {
            Invalidate();
        }

        private void onLayerChanged(object sender, LayerEventArgs e)
        {
            Invalidate();
        }
    }
}
