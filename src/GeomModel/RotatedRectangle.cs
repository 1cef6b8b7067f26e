/*
 * Represents a rectangle given in its own local coordinates, plus a Matrix that places it in world
 * space, and tests two such rectangles for overlap. The other rectangle's corner outline is mapped
 * into this one's local frame, where rect is axis-aligned, and clipped there with
 * Geom.ClipPolylineOnRectangle. Intersection then maps the pieces back to world space.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GeomModel
{
	public class RotatedRectangle
	{
		public Matrix trans;
		public RectangleF rect;

		public ArrayList ConvertToPoly()
		{
			// The corners run in order around the edge. The first corner is appended again after
			// transforming, so the five returned points form a closed outline.
			PointF [] arr = {rect.Location, new PointF(rect.Right, rect.Top),
							   new PointF(rect.Right, rect.Bottom),
							   new PointF(rect.Left, rect.Bottom)};

	        trans.TransformPoints(arr);		

			ArrayList list = new ArrayList(arr);
			PointF f = (PointF) list[0];
			list.Add(new PointF(f.X, f.Y));
			return list;
		}

		public RotatedRectangle(RectangleF r, Matrix t)
		{
			rect = r;
			// The matrix is cloned so that later changes to the caller's matrix do not move this
			// rectangle.
			trans = t.Clone();
		}

		public RotatedRectangle(RectangleF r, float sx, float sy, float angle)
		{
			rect = r;
			trans = new Matrix();
			// Example: with sx=10, sy=5 and angle=90, local (0,0) goes to (10,5) and local (1,0)
			// goes to (11,5). Rotating 90 degrees about (10,5) then gives (10,6).
			trans.Translate(sx, sy);
			trans.RotateAt(angle, new PointF(sx, sy), System.Drawing.Drawing2D.MatrixOrder.Append);
		}

		public ArrayList IntersectionLocal(RectangleF r1, Matrix t1)
		{
			Matrix tmatrix = t1.Clone();
			Matrix imatrix = trans.Clone();
			imatrix.Invert();
			// The result applies t1 and then the inverse of trans, taking the other rectangle's
			// local space to world space and then to this rectangle's local space.
			tmatrix.Multiply(imatrix, MatrixOrder.Append);
			// The first corner closes the outline, so all four edges are clipped.
			PointF [] arr1 = {r1.Location, new PointF(r1.Right, r1.Top),
							  new PointF(r1.Right, r1.Bottom),
							  new PointF(r1.Left, r1.Bottom), r1.Location};
			tmatrix.TransformPoints(arr1);
			tmatrix.Dispose();
			imatrix.Dispose();
			ArrayList plist1 = new ArrayList(arr1);
			ArrayList l = Geom.ClipPolylineOnRectangle(rect, plist1);
			return l;
		}

		public ArrayList Intersection(RotatedRectangle r1)
		{
			return Intersection(r1.rect, r1.trans);
		}

		public bool IsIntersected(RotatedRectangle r1)
		{
			ArrayList l = Intersection(r1);
			if (l.Count == 0) return false;
			return true;
		}

		public ArrayList Intersection(RectangleF r1, Matrix t1)
		{
			ArrayList l = IntersectionLocal(r1, t1);
			ArrayList l1 = new ArrayList();
			foreach(ArrayList l2 in l)
			{
				PointF [] arr = new PointF[l2.Count];
				l2.CopyTo(arr);
				trans.TransformPoints(arr);
				l1.Add(new ArrayList(arr));
			}
			return l1;
		}

		public bool IsIntersected(RectangleF r1, Matrix t1)
		{
			// Only the piece count matters here, so the world-space mapping done by Intersection
			// is skipped.
			ArrayList l = IntersectionLocal(r1, t1);
			if (l.Count == 0) return false;
			return true;
		}
	}
}
