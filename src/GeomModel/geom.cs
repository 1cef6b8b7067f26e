/*
 * Static 2D helpers for clipping segments and polylines to an axis-aligned rectangle, computing
 * bounding boxes, a strict point-in-rectangle test and squared distances. ClipPolylineOnRectangle
 * builds on ClipSegmentOnRectangle, which wraps Geometry.Clip.SegmentOnRectangle.
 * segmentToPointSqrDist combines sqrDistance and triArea2.
 */
namespace GeomModel
{
	using System;
	using System.Drawing; 
	using System.Drawing.Drawing2D;
	using System.Collections;
	using System.Windows.Forms; 

    public class Geom
    {
        public static ArrayList ClipSegmentOnRectangle(PointF p0, PointF p1, RectangleF r)
        {
            ArrayList result = new ArrayList();
            PointF a = new PointF();
            PointF b = new PointF();
			
            // Any exception from the clipper becomes an empty result, the same as a segment the
            // clipper reports as not clipped.
            try
            {
                bool clipped = Geometry.Clip.SegmentOnRectangle(ref p0, ref p1, ref r, ref a, ref b);

                if (!clipped)
                    return new ArrayList();
				
                result.Add(a);
                result.Add(b);
            }
            catch
            {
                return new ArrayList();
            }
			
			
            return result;
        }
		
		
        /// <summary>
        /// Splits a polyline into the runs that lie in r and returns them as a list of ArrayLists
        /// of PointF. Empty input gives an empty list.
        /// </summary>
        public static ArrayList ClipPolylineOnRectangle(RectangleF r, ArrayList m_points)
        {
			
            if (m_points.Count == 0)
                return new ArrayList();
			
            ArrayList result = new ArrayList();
            // Set true after a point outside r and false after a point inside it. It starts false,
            // before the first point.
            bool prev_inside = false;
            PointF prev_point = (PointF) m_points[0];
            ArrayList arr = new ArrayList();
			
            for (int i = 0; i < m_points.Count; i++)
            {
                PointF new_point = (PointF) m_points[i];
                // The segment from the previous point is clipped whenever either end is outside r.
                // The i > 0 test keeps the first point from being paired with itself.
                if (prev_inside || (!r.Contains(new_point) && i > 0))
                {
                    ArrayList drawn_points = ClipSegmentOnRectangle(prev_point, new_point, r);
					
                    if (drawn_points.Count > 0)
                    {
                        arr.AddRange(drawn_points);
                    }
                }
                if (r.Contains(new_point))
                {
                    if (!prev_inside)
                    {
                        // The point is added directly only when the previous point was inside too,
                        // or when it is the first point. After an outside point, the run continues
                        // from the clipped segment instead.
                        arr.Add(new_point);
                    }
                    prev_inside = false;
                }
                else
                {
                    // An outside point closes the current run. RectangleF.Contains treats the
                    // right and bottom edges as outside, so (10,5) ends a run in a 10x10 rectangle
                    // at (0,0).
                    if (arr.Count > 0)
                    {
                        result.Add(arr);
                        arr = new ArrayList();
                    }
                    prev_inside = true;
                }
				
                prev_point = new_point;
            }
			
            if (arr.Count > 0)
            {
                result.Add(arr);
            }
			
            return result;
        }
		
        public static RectangleF BoundingBox(ArrayList points)
        {
            // An empty list gives a zero-sized rectangle at the origin.
            RectangleF result = new RectangleF(0, 0, 0, 0);
            if (points.Count == 0)
                return result;
            float minx, miny, maxx, maxy;
            minx = ((PointF) points[0]).X;
            miny = ((PointF) points[0]).Y;
            maxx = minx;
            maxy = miny;
            foreach (PointF p in points)
            {
                // An else-if is enough here: min and max both start at the first point, so a value
                // below the minimum can never also exceed the maximum.
                if (p.X < minx)
                    minx = p.X;
                else if (p.X > maxx)
                    maxx = p.X;
                if (p.Y < miny)
                    miny = p.Y;
                else if (p.Y > maxy)
                    maxy = p.Y;
            }
            result.X = minx;
            result.Y = miny;
            result.Width = maxx - minx;
            result.Height = maxy - miny;
            return result;
        }

        public static RectangleF BoundingBox(PointF[] points)
        {
            RectangleF result = new RectangleF(0, 0, 0, 0);
            if (points.Length == 0)
                return result;
            float minx, miny, maxx, maxy;
            minx = points[0].X;
            miny = points[0].Y;
            maxx = minx;
            maxy = miny;
            foreach (PointF p in points)
            {
                if (p.X < minx)
                    minx = p.X;
                else if (p.X > maxx)
                    maxx = p.X;
                if (p.Y < miny)
                    miny = p.Y;
                else if (p.Y > maxy)
                    maxy = p.Y;
            }
            result.X = minx;
            result.Y = miny;
            result.Width = maxx - minx;
            result.Height = maxy - miny;
            return result;
        }
		
        public static bool pointInRect(PointF p, RectangleF rect)
        {
            // The comparisons are strict, so points on any edge count as outside.
            // RectangleF.Contains differs: it counts the left and top edges as inside.
            return (p.X > rect.X && p.X < rect.X + rect.Width &&
                p.Y > rect.Y && p.Y < rect.Y + rect.Height);
        }
		
        public static double triArea2(PointF p0, PointF p1, PointF p2)
        {
            // The magnitude is twice the triangle's area, and the sign follows the orientation of
            // the three points; for example, (0,0), (2,0), (0,2) gives -4.
            return (p0.Y - p2.Y) * (p1.X - p2.X) - (p1.Y - p2.Y) * (p0.X - p2.X);
        }
		
		
        public static double sqrDistance(PointF p1, PointF p2)
        {
            double dx = p1.X - p2.X;
            double dy = p1.Y - p2.Y;
			
            return dx * dx + dy * dy;
        }
		
        public static double segmentToPointSqrDist(PointF s0, PointF s1, PointF p)
        {
            double s1p2 = sqrDistance(s1, p);
            double ps0 = sqrDistance(p, s0);
            double s0s1_2 = sqrDistance(s0, s1);
            double result;
			
            // By the law of cosines, an endpoint whose angle is 90 degrees or more is the nearest
            // point. Each branch tests only the case its ordering of squared lengths allows.
            // Example: s0=(0,0), s1=(4,0), p=(6,0) gives 4, 36 and 16, and 16+4 <= 36 returns 4.
            if (s1p2 < s0s1_2)
            {
                if (s0s1_2 < ps0 && s0s1_2 + s1p2 <= ps0)
                    return s1p2;
            }
            else if (s1p2 < ps0)
            {
                if (s1p2 + s0s1_2 <= ps0)
                    return s1p2;
            }
            else
            {
                // A zero-length segment lands here with s1p2 equal to ps0 and returns ps0, so the
                // division below never sees s0s1_2 = 0.
                if (s0s1_2 + ps0 <= s1p2)
                    return ps0;
            }
			
            result = triArea2(s0, s1, p);
			
            // Squared perpendicular distance is (twice the area) squared over the squared base.
            // For s0=(0,0), s1=(4,0), p=(2,3), this is 144/16 = 9.
            return result * result / s0s1_2;
			
        }
    }
}
