/*
 * Draws a closed polygon on a canvas layer, from a list of PointF vertices, and supports hit
 * tests, bounds and moving. Before drawing, it simplifies the vertex list for the current zoom by
 * repeatedly splitting spans at their farthest vertex. It caches the kept vertex indices per scale
 * in simple_models, so each zoom level is simplified once. Every method that replaces the vertex
 * list clears this cache. move and moveBy shift the vertices without clearing it; the vertex count
 * stays the same, so the cached indices still point at valid vertices. Each constructor registers
 * the item with its layer.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;


namespace GeomModel
    {
    public class PolygonCanvasItem:CanvasItem
	    {
        #region parent properties and methods
             /// <summary>
             /// The closing edge is implied; the first vertex is not repeated at the end.
             /// </summary>
             private ArrayList m_points=new ArrayList(); // list of vertices as PointF
            /// <summary>
            /// The setter stores the given list itself and clears the cache, because the old
            /// indices may not fit the new list.
            /// </summary>
            public ArrayList Points
            {
                get { return m_points; }
                set { m_points = value; simple_models.Clear(); }
            }
        /// <summary>
        /// Copies the vertices, so later changes to the caller's list do not reach the polygon.
        /// Every element must be a PointF.
        /// </summary>
        public override bool createFromPolyline(ArrayList points)
        {
            m_points.Clear();
            simple_models.Clear();
            foreach (PointF p in points)
                m_points.Add(p);
            return true;
        }
        private bool is_selected=false; 
            #endregion

       
        /// <summary>
        /// Keys are float scales. Each value is a sorted ArrayList of int indices into m_points.
        /// Entries are never removed except by a reset, so each distinct zoom adds one entry.
        /// </summary>
        private SortedList simple_models = new SortedList(); // simplified index lists of m_points, keyed by scale

        // constructors
        public PolygonCanvasItem(CanvasLayer l)
		    {
            m_points.Clear();
            simple_models.Clear();
            layer = l;
			layer.add(this);
		    }
    /// <summary>
    /// l must not be null, because it is used before anything else is set.
    /// </summary>
    public PolygonCanvasItem(ArrayList points, CanvasLayer l)
    {
        layer = l;
        layer.add(this);
        simple_models.Clear();
        m_points.Clear();
        foreach (PointF p in points)
            m_points.Add(p);
    }
  
        // implementations of abstract class
        public override bool isSelected()
        {
            return is_selected;
        }
        public override void select(bool m)
        {
            is_selected = m;
        }
        public override bool isCloseToPoint(PointF pnt, float dist)
        {
            // With no points the loop never runs, and the result compares sqrt(100000)
            // ≈ 316.2 against dist.
            double minimumsqdist = 100000;

            // Every edge, the closing one from the last vertex back to the first included.
            for (int i = 0; i < m_points.Count; i++)
            {
                PointF p0 = (PointF)m_points[i];
                PointF p1 = (PointF)m_points[(i + 1) % m_points.Count];

                double dist_sq = Geom.segmentToPointSqrDist(p0, p1, pnt);
                if (minimumsqdist > dist_sq)
                    minimumsqdist = dist_sq;
            }
            // The true distance is compared, not its square. The comparison is strict, so a point
            // exactly dist away does not count.
            return Math.Sqrt(minimumsqdist) < dist;

        }
        /// <summary>
        /// Returns an empty rectangle at the origin when there are no vertices. For example, (1,5),
        /// (4,2), (3,7) give X 1, Y 2, width 3, height 5.
        /// </summary>
        public override RectangleF boundingBox()
        {
            if (m_points.Count == 0)
                return new RectangleF(0, 0, 0, 0);

            float xmin = ((PointF)m_points[0]).X;
            float ymin = ((PointF)m_points[0]).Y;
            float xmax = xmin, ymax = ymin;
            for (int i = 0; i < m_points.Count; i++)
            {
                if (((PointF)m_points[i]).X < xmin) xmin = ((PointF)m_points[i]).X;
                else if (((PointF)m_points[i]).X > xmax) xmax = ((PointF)m_points[i]).X;

                if (((PointF)m_points[i]).Y < ymin) ymin = ((PointF)m_points[i]).Y;
                else if (((PointF)m_points[i]).Y > ymax) ymax = ((PointF)m_points[i]).Y;
            }
            return new RectangleF(xmin, ymin, xmax - xmin, ymax - ymin);
        }
        /// <summary>
        /// X, Y and move read the first vertex, so they throw ArgumentOutOfRangeException on an
        /// empty polygon.
        /// </summary>
        public override float X()
        {
            return ((PointF)m_points[0]).X;
        }
        public override float Y()
        {
            return ((PointF)m_points[0]).Y;
        }
        /// <summary>
        /// Translates every vertex so the first one lands on p. For example, a first vertex at
        /// (1,1) with p = (4,5) shifts each vertex by (3,4).
        /// </summary>
        public override void move(PointF p)
        {
            float dx = p.X - ((PointF)m_points[0]).X;
            float dy = p.Y - ((PointF)m_points[0]).Y;
            for (int i = 0; i < m_points.Count; i++)
            {
                PointF _p = new PointF(((PointF)m_points[i]).X + dx, ((PointF)m_points[i]).Y + dy);
                m_points[i] = _p;
            }
        }
        public override void moveBy(float dx, float dy)
        {
            for (int i = 0; i < m_points.Count; i++)
            {
                PointF _p = new PointF(((PointF)m_points[i]).X + dx, ((PointF)m_points[i]).Y + dy);
                m_points[i] = _p;
            }
        }

        /// <summary>
        /// Adds to dst_pnts the indices of the vertices kept within max_dist. Index 0 goes in
        /// first. Each span is checked with Geom.segmentToPointSqrDist against max_dist squared. A
        /// span over the limit splits at its farthest vertex; otherwise its end index is kept.
        /// Spans cover the indices without overlap, so each index is added once. The queue visits
        /// spans breadth-first, so the list is sorted at the end. A single vertex gives [0, 0]; an
        /// empty array gives false and adds nothing.
        /// </summary>
        public bool simplify(PointF[] src_pnts, ArrayList dst_pnts, double max_dist)
        {
            if (src_pnts.Length == 0)
                return false;
            dst_pnts.Add(0);

            max_dist *= max_dist;
            Queue queue = new Queue();

            queue.Enqueue(new FSegment(0, src_pnts.Length - 1));

            while (queue.Count > 0)
            {
                FSegment seg = (FSegment)queue.Dequeue();
                double max_d = 0;
                int mi = seg.p0;
                for (int i = seg.p0; i < seg.p1; i++)
                {
                    double d2 = Geom.segmentToPointSqrDist(src_pnts[seg.p0], src_pnts[seg.p1], src_pnts[i]);
                    if (d2 > max_d)
                    {
                        max_d = d2;
                        mi = i;
                    }
                }
                if (max_d > max_dist)
                {
                    queue.Enqueue(new FSegment(seg.p0, mi));
                    queue.Enqueue(new FSegment(mi, seg.p1));
                }
                else
                    dst_pnts.Add(seg.p1);
            }
            dst_pnts.Sort();
            return true;
        }
        // draws the PolygonCanvasItem on the Canvas image
        public override void draw(Graphics graph, Matrix trans)
        {
            if (!layer.Visiable)
                return;
            if (m_points.Count == 0)
                return;
            // Elements[0] is the matrix's first element, taken here as the zoom factor. A
            // tolerance of 1/scale means that at scale 2, vertices within 0.5 model units of a
            // chord are dropped.
            float scale = Math.Abs(trans.Elements[0]); // zoom scaling factor
            if (scale < layer.MinScale)
                return;
            ArrayList indices = null;
            // The lookup needs an exactly equal float, so a zoom that differs only slightly
            // simplifies again.
            if (simple_models.Contains(scale))  // if this simplified curved was computed before
                indices = (ArrayList)simple_models[scale];
            else  // or compute a simplified version
            {
                indices = new ArrayList();
                PointF[] src_pnts = (PointF[])m_points.ToArray(typeof(PointF));
                simplify(src_pnts, indices, 1 / scale);
                simple_models[scale] = indices;
            }

            Pen pen = new Pen(layer.Color);
            pen.Width = layer.LineWidth;
            // Selection overrides the layer's colour and width.
            if (is_selected)
            {
                pen.Color = Color.Cyan;
                pen.Width = 2;
            }
            // copy a simplified list of points
            ArrayList v_pnts = new ArrayList(indices.Count);
            // Maps the cached indices back to vertices. The simplified polygon still closes from
            // the last kept vertex to the first.
            for (int i = 0; i < indices.Count; i++)
                v_pnts.Add(m_points[(int)indices[i]]);

            // draw the polygon
            PointF[] points = (PointF[])v_pnts.ToArray(typeof(PointF));
            // Transforms this copy in place, so m_points keeps model coordinates.
            trans.TransformPoints(points);

            // The fill is painted before the outline, so the outline stays on top.
            if (layer.Fill)  // fill polygon
            {
                SolidBrush brush = new SolidBrush(layer.FillColor);
                graph.FillPolygon(brush, points);
                brush.Dispose();
            }
            graph.DrawPolygon(pen, points);
            pen.Dispose();
          
        }
        /// <summary>
        /// A pair of vertex indices that bounds one span during simplify.
        /// </summary>
        private class FSegment // integer segment, inner class
        {
            public int p0, p1;
            public FSegment(int p_0, int p_1)
            {
                p0 = p_0;
                p1 = p_1;
            }
        }

    }

}
