using System.Drawing;

namespace Geometry
{
    /// <summary>
    /// Clipping of segments on axis-aligned rectangles.
    /// </summary>
    public class Clip
    {
        /// <summary>
        /// Clips segment p0-p1 on r, edges included (Liang-Barsky). Returns false when no part of
        /// the segment lies in r; otherwise a and b are the ends of the part that does, in the
        /// direction from p0 to p1. An end inside r is returned as it is. p0, p1 and r are not
        /// changed.
        /// </summary>
        public static bool SegmentOnRectangle(ref PointF p0, ref PointF p1, ref RectangleF r, ref PointF a, ref PointF b)
        {
            float dx = p1.X - p0.X;
            float dy = p1.Y - p0.Y;
            float t0 = 0, t1 = 1;
            if (!ClipEdge(-dx, p0.X - r.Left, ref t0, ref t1) ||
                !ClipEdge(dx, r.Right - p0.X, ref t0, ref t1) ||
                !ClipEdge(-dy, p0.Y - r.Top, ref t0, ref t1) ||
                !ClipEdge(dy, r.Bottom - p0.Y, ref t0, ref t1))
                return false;
            a = t0 == 0 ? p0 : new PointF(p0.X + t0 * dx, p0.Y + t0 * dy);
            b = t1 == 1 ? p1 : new PointF(p0.X + t1 * dx, p0.Y + t1 * dy);
            return true;
        }

        /// <summary>
        /// Narrows the parameter range t0..t1 by one edge, where p is the segment's run towards
        /// the outside of the edge and q the start's distance inside it. False when nothing is
        /// left.
        /// </summary>
        private static bool ClipEdge(float p, float q, ref float t0, ref float t1)
        {
            if (p == 0)
                return q >= 0;
            float t = q / p;
            if (p < 0)
            {
                if (t > t1)
                    return false;
                if (t > t0)
                    t0 = t;
            }
            else
            {
                if (t < t0)
                    return false;
                if (t < t1)
                    t1 = t;
            }
            return true;
        }
    }
}
