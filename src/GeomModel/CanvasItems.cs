/*
 * Defines the canvas shapes (rectangle, ellipse, text, line, bitmap and polyline), each overriding
 * the same CanvasItem operations for selection, hit-testing, bounding box, moving and drawing.
 * Each item keeps its geometry in model coordinates plus a layer reference. Its draw maps model
 * points to device points through the Matrix passed in and skips the item when the layer's
 * Visiable flag is false. Selected items draw in cyan rather than the layer's color and width. All
 * constructors except the one-argument rectangle and ellipse ones register the item through
 * layer.add. The polyline also caches simplified index lists per drawing scale, so redraws at a
 * known zoom skip simplification.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GeomModel
{
	/// <summary>
	/// Axis-aligned rectangle stored as its top-left corner plus width and height in model units.
	/// </summary>
	public class RectCanvasItem : CanvasItem
	{
		private float x = 0f;
		private float y = 0f;
		private float width = 0f;
		private float height = 0f;

		bool is_selected = false;

		public float Left
		{
			get { return x; }
			set { x = value; }
		}

		public float Top
		{
			get { return y; }
			set { y = value; }
		}

		public float Width
		{
			get { return width; }
			set { width = value; }
		}

		public float Height
		{
			get { return height; }
			set { height = value; }
		}

		/// <summary>
		/// Unlike the five-argument constructor, this one does not call layer.add, so the caller
		/// must register the item. Its zero size keeps draw from drawing until createFromRectangle
		/// or the setters give it a size.
		/// </summary>
		public RectCanvasItem(CanvasLayer l)
		{
			layer = l;
			width = 0f;
			height = 0f;
		}

		public RectCanvasItem(float px, float py, float nx, float ny, CanvasLayer l)
		{
			layer = l;
			layer.add(this);
			x = px;
			y = py;
			width = nx;
			height = ny;
		}

		public override bool isSelected()
		{
			return is_selected;
		}

		public override void select(bool m)
		{
			is_selected = m;
		}

		/// <summary>
		/// Hits only near the outline, not inside: it tests four strips, each 2*dist thick, centred
		/// on the top, bottom, left and right edges. For x=10, y=20, width=100, height=50 and
		/// dist=3, the top strip spans x 7..113 and y 17..23, so (60,45) in the middle is not
		/// close. RectangleF.Contains excludes each strip's right and bottom border.
		/// </summary>
		public override bool isCloseToPoint(PointF pnt, float dist)
		{
			RectangleF r1 = new RectangleF(x - dist, y - dist, width + 2 * dist, 2 * dist);
			if (r1.Contains(pnt)) return true;

			RectangleF r2 = new RectangleF(x - dist, y - dist + height, width + 2 * dist, 2 * dist);
			if (r2.Contains(pnt)) return true;

			RectangleF r3 = new RectangleF(x - dist, y - dist, 2 * dist, 2 * dist + height);
			if (r3.Contains(pnt)) return true;

			RectangleF r4 = new RectangleF(x - dist + width, y - dist, 2 * dist, 2 * dist + height);
			if (r4.Contains(pnt)) return true;

			return false;
		}

		public override RectangleF boundingBox()
		{
			return new RectangleF(x, y, width, height);
		}

		public override float X()
		{
			return x;
		}

		public override float Y()
		{
			return y;
		}

		public override void move(PointF p)
		{
			x = p.X;
			y = p.Y;
		}

		public override void moveBy(float xs, float ys)
		{
			x += xs;
			y += ys;
		}

		public override bool createFromRectangle(RectangleF r)
		{
			x = r.X; y = r.Y;
			width = r.Width;
			height = r.Height;
			return true;
		}

		public override void rotate(double angle)
		{
		}

		public override void resize(RectangleF r)
		{
		}

		/// <summary>
		/// Returns true without changing the geometry; only createFromRectangle sets a rectangle's
		/// shape.
		/// </summary>
		public override bool createFromLine(PointF p1, PointF p2)
		{
			return true;
		}

		public override bool createFromPolyline(ArrayList pl)
		{
			return true;
		}

		/// <summary>
		/// Maps two opposite corners through trans and draws the rectangle Geom.BoundingBox builds
		/// from them, truncated to int. A rectangle with both sides zero is skipped, but one with a
		/// single zero side still draws.
		/// </summary>
		public override void draw(Graphics graph, Matrix trans)
		{
			if (width == 0f && height == 0f) return;
			if (!layer.Visiable) return;
			
			PointF[] pts = { new PointF(x, y), new PointF(x + width, y + height) };
			trans.TransformPoints(pts);
			RectangleF r = Geom.BoundingBox(pts);
			System.Diagnostics.Trace.WriteLine("rect" + pts[0].ToString() + ":" + pts[1]);
			// The selection pen is one unit wide and ignores layer.LineWidth.
			if (is_selected)
			{
				using (Pen pen = new Pen(Color.Cyan))
					graph.DrawRectangle(pen, (int)r.X, (int)r.Y, (int)r.Width, (int)r.Height);
				
			}
			else
				using (Pen pen = new Pen(layer.Color, layer.LineWidth))
					graph.DrawRectangle(pen, (int)r.X, (int)r.Y, (int)r.Width, (int)r.Height);
		}
	}

	/// <summary>
	/// Same fields, constructors and hit test as RectCanvasItem; only the shape drawn in draw
	/// differs.
	/// </summary>
	public class EllipseCanvasItem : CanvasItem
	{
		private float x = 0f;
		private float y = 0f;
		private float width = 0f;
		private float height = 0f;

		bool is_selected = false;

		public float Left
		{
			get { return x; }
			set { x = value; }
		}

		public float Top
		{
			get { return y; }
			set { y = value; }
		}

		public float Width
		{
			get { return width; }
			set { width = value; }
		}

		public float Height
		{
			get { return height; }
			set { height = value; }
		}

		public EllipseCanvasItem(CanvasLayer l)
		{
			layer = l;
			width = 0f;
			height = 0f;
		}

		public EllipseCanvasItem(float px, float py, float nx, float ny, CanvasLayer l)
		{
			layer = l;
			layer.add(this);
			x = px;
			y = py;
			width = nx;
			height = ny;
		}

		public override bool isSelected()
		{
			return is_selected;
		}

		public override void select(bool m)
		{
			is_selected = m;
		}

		/// <summary>
		/// Tests closeness to the edges of the bounding rectangle, not to the ellipse curve, so a
		/// point at a corner of the box counts as close although it lies off the ellipse.
		/// </summary>
		public override bool isCloseToPoint(PointF pnt, float dist)
		{
			RectangleF r1 = new RectangleF(x - dist, y - dist, width + 2 * dist, 2 * dist);
			if (r1.Contains(pnt)) return true;

			RectangleF r2 = new RectangleF(x - dist, y - dist + height, width + 2 * dist, 2 * dist);
			if (r2.Contains(pnt)) return true;

			RectangleF r3 = new RectangleF(x - dist, y - dist, 2 * dist, 2 * dist + height);
			if (r3.Contains(pnt)) return true;

			RectangleF r4 = new RectangleF(x - dist + width, y - dist, 2 * dist, 2 * dist + height);
			if (r4.Contains(pnt)) return true;

			return false;
		}

		public override RectangleF boundingBox()
		{
			return new RectangleF(x, y, width, height);
		}

		public override float X()
		{
			return x;
		}

		public override float Y()
		{
			return y;
		}

		public override void move(PointF p)
		{
			x = p.X;
			y = p.Y;
		}

		public override void moveBy(float xs, float ys)
		{
			x += xs;
			y += ys;
		}

		public override bool createFromRectangle(RectangleF r)
		{
			x = r.X; y = r.Y;
			width = r.Width;
			height = r.Height;
			return true;
		}

		/// <summary>
		/// The ellipse is inscribed in the transformed box, with coordinates truncated to int.
		/// </summary>
		public override void draw(Graphics graph, Matrix trans)
		{
			if (width == 0f && height == 0f) return;
			if (!layer.Visiable) return;

			PointF[] pts = { new PointF(x, y), new PointF(x + width, y + height) };
			trans.TransformPoints(pts);
			RectangleF r = Geom.BoundingBox(pts);
			System.Diagnostics.Trace.WriteLine("rect" + pts[0].ToString() + ":" + pts[1]);
			if (is_selected)
			{
				using (Pen pen = new Pen(Color.Cyan))
					graph.DrawEllipse(pen, (int)r.X, (int)r.Y, (int)r.Width, (int)r.Height);
				
			}
			else
				using (Pen pen = new Pen(layer.Color, layer.LineWidth))
					graph.DrawEllipse(pen, (int)r.X, (int)r.Y, (int)r.Width, (int)r.Height);
		}
	}
	/// <summary>
	/// Text label anchored at (x, y); width and height are an estimated extent used for hit-testing
	/// and the bounding box.
	/// </summary>
	public class TextCanvasItem : CanvasItem
	{
		private float x = 0f;
		private float y = 0f;
		private float width = 0f;
		private float height = 0f;

		bool is_selected = false;

		private string text;

		public float Left
		{
			get { return x; }
			set { x = value; }
		}

		public float Top
		{
			get { return y; }
			set { y = value; }
		}

		public float Width
		{
			get { return width; }
			set { width = value; }
		}

		public float Height
		{
			get { return height; }
			set { height = value; }
		}

		public string Text
		{
			get { return text; }
			set { text = value; }
		}

		/// <summary>
		/// Starts at zero size, and draw refreshes the size only after its zero-size check, so the
		/// item stays invisible until the setters or createFromRectangle give it a nonzero size.
		/// </summary>
		public TextCanvasItem(CanvasLayer l)
		{
			layer = l;
			layer.add(this);
			width = 0f;
			height = 0f;
		}

		/// <summary>
		/// 60 by 10 is only a starting extent; the first draw replaces it with one estimated from
		/// the text and font.
		/// </summary>
		public TextCanvasItem(float px, float py, string t, CanvasLayer l)
		{
			layer = l;
			layer.add(this);
			x = px;
			y = py;
			text = t;
			width = 60f;
			height = 10f;
		}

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
			RectangleF r1 = new RectangleF(x - dist, y - dist, width + 2 * dist, 2 * dist);
			if (r1.Contains(pnt)) return true;

			RectangleF r2 = new RectangleF(x - dist, y - dist + height, width + 2 * dist, 2 * dist);
			if (r2.Contains(pnt)) return true;

			RectangleF r3 = new RectangleF(x - dist, y - dist, 2 * dist, 2 * dist + height);
			if (r3.Contains(pnt)) return true;

			RectangleF r4 = new RectangleF(x - dist + width, y - dist, 2 * dist, 2 * dist + height);
			if (r4.Contains(pnt)) return true;

			return false;
		}

		public override RectangleF boundingBox()
		{
			return new RectangleF(x, y, width, height);
		}

		public override float X()
		{
			return x;
		}

		public override float Y()
		{
			return y;
		}

		public override void move(PointF p)
		{
			x = p.X;
			y = p.Y;
		}

		public override void moveBy(float xs, float ys)
		{
			x += xs;
			y += ys;
		}

		public override bool createFromRectangle(RectangleF r)
		{
			x = r.X; y = r.Y;
			width = r.Width;
			height = r.Height;
			return true;
		}

		/// <summary>
		/// The text's top-left is the model point 20 units above (x, y), mapped through trans. The
		/// font is fixed at 10 points and does not scale with the transform.
		/// </summary>
		public override void draw(Graphics graph, Matrix trans)
		{
			if (width == 0f && height == 0f) return;
			if (!layer.Visiable) return;

			PointF[] pts = new PointF[2] { new PointF(x, y - 20), new PointF(x, y) };
			trans.TransformPoints(pts);
			RectangleF r = Geom.BoundingBox(pts);
			Font f = new Font("Arial", 10);
			SolidBrush b = new SolidBrush(Color.Black);
			StringFormat string_format = new StringFormat();
			if (is_selected)
			{
				b.Color = Color.Cyan;
			}

			// The extent is re-estimated on every draw as 10 units per character by the font's
			// height, so hit tests and bounding boxes follow the last drawn text; "abc" gives a
			// width of 30.
			width = text.Length * 10;
			height = f.Height;
			graph.DrawString(text, f, b, pts[0], string_format);
			f.Dispose();
			b.Dispose();
			string_format.Dispose();
		}
	}
	/// <summary>
	/// Straight segment between (x1, y1) and (x2, y2). Left/Top/Right/Bottom name the endpoints,
	/// not a normalized box, so Right can be less than Left.
	/// </summary>
	public class LineCanvasItem : CanvasItem
	{
		private float x1 = 0f;
		private float y1 = 0f;
		private float x2 = 0f;
		private float y2 = 0f;

		bool is_selected = false;

		public float Left
		{
			get { return x1; }
			set { x1 = value; }
		}

		public float Top
		{
			get { return y1; }
			set { y1 = value; }
		}

		public float Right
		{
			get { return x2; }
			set { x2 = value; }
		}

		public float Bottom
		{
			get { return y2; }
			set { y2 = value; }
		}

		public override bool createFromLine(PointF p1, PointF p2)
		{
			x1 = p1.X; y1 = p1.Y; x2 = p2.X; y2 = p2.Y;
			return true;
		}

		public LineCanvasItem(CanvasLayer l)
		{
			layer = l;
			layer.add(this);
			x1 = 0; y1 = 0; x2 = 0; y2 = 0;
		}

		public LineCanvasItem(float x_1, float y_1, float x_2, float y_2, CanvasLayer l)
		{
			layer = l;
			layer.add(this);
			x1 = x_1;
			y1 = y_1;
			x2 = x_2;
			y2 = y_2;
		}

		public override bool isSelected()
		{
			return is_selected;
		}

		public override void select(bool m)
		{
			is_selected = m;
		}

		/// <summary>
		/// Takes the square root of Geom's squared distance and compares it strictly with dist.
		/// </summary>
		public override bool isCloseToPoint(PointF pnt, float dist)
		{
			double a = Geom.segmentToPointSqrDist(new PointF(x1, y1), new PointF(x2, y2), pnt);
			return Math.Sqrt(a) < dist;
		}

		public override RectangleF boundingBox()
		{
			ArrayList pl = new ArrayList();
			pl.Add(new PointF(x1, y1));
			pl.Add(new PointF(x2, y2));
			return Geom.BoundingBox(pl);
		}

		public override float X()
		{
			return x1;
		}

		public override float Y()
		{
			return y1;
		}

		/// <summary>
		/// Translates both endpoints by the offset that puts the first endpoint on p, keeping
		/// length and direction: (0,0)-(10,5) moved to (3,3) becomes (3,3)-(13,8).
		/// </summary>
		public override void move(PointF p)
		{
			float dx = p.X - x1, dy = p.Y - y1;
			x1 += dx; y1 += dy;
			x2 += dx; y2 += dy;
		}

		public override void moveBy(float xs, float ys)
		{
			x1 += xs;
			y1 += ys;
			x2 += xs;
			y2 += ys;
		}

		/// <summary>
		/// A line with all four coordinates zero is treated as not yet created and skipped; a line
		/// that merely starts at the origin still draws.
		/// </summary>
		public override void draw(Graphics graph, Matrix trans)
		{
			if (x1 == 0f && y1 == 0f && x2 == 0f && y2 == 0f) return;
			if (!layer.Visiable) return;
			
			PointF[] pts = { new PointF(x1, y1), new PointF(x2, y2) };
			trans.TransformPoints(pts);
			if (is_selected)
			{
				using (Pen pen = new Pen(Color.Cyan))
					graph.DrawLine(pen, (int)pts[0].X, (int)pts[0].Y, 
						(int)pts[1].X, (int)pts[1].Y);
				
			}
			else
			{				
				using (Pen pen = new Pen(layer.Color, layer.LineWidth))
					graph.DrawLine(pen, 
						(int)pts[0].X, (int)pts[0].Y, (int)pts[1].X, (int)pts[1].Y);
			}
		}
	}

	/// <summary>
	/// Image placed at (x, y). Width and Height start as the bitmap's pixel size and serve both as
	/// the model size and as draw's source rectangle in pixels.
	/// </summary>
	public class BitmapCanvasItem : CanvasItem
	{
		private float x = 0f;
		private float y = 0f;
		private float width = 0f;
		private float height = 0f;
		public Bitmap m_bitmap = null;
		bool is_selected = false;
		/// <summary>
		/// Assigning a bitmap resets Width and Height to its pixel size.
		/// </summary>
		public Bitmap Bmp
		{
			get { return m_bitmap; }
			set
			{
				m_bitmap = value;
				width = m_bitmap.Width;
				height = m_bitmap.Height;
			}
		}
		public float Left
		{
			get { return x; }
			set { x = value; }
		}
		public float Top
		{
			get { return y; }
			set { y = value; }
		}
		public float Width
		{
			get { return width; }
			set { width = value; }
		}
		public float Height
		{
			get { return height; }
			set { height = value; }
		}

		public BitmapCanvasItem(CanvasLayer l)
		{
			layer = l;
			layer.add(this);
			width = 0f;
			height = 0f;
		}

		public BitmapCanvasItem(Bitmap bitmap, float px, float py, CanvasLayer l)
		{
			layer = l;
			layer.add(this);
			m_bitmap = bitmap;
			x = px;
			y = py;
			width = bitmap.Width;
			height = bitmap.Height;
		}

		public override bool isSelected()
		{
			return is_selected;
		}

		public override void select(bool m)
		{
			is_selected = m;
		}

		/// <summary>
		/// Unlike the outline-only shapes, any point inside the image counts, and dist is ignored.
		/// </summary>
		public override bool isCloseToPoint(PointF pnt, float dist)
		{
			RectangleF r = new RectangleF(x, y, width, height);
			if (r.Contains(pnt)) return true;
			return false;
		}

		public override RectangleF boundingBox()
		{
			return new RectangleF(x, y, width, height);
		}

		public override float X()
		{
			return x;
		}

		public override float Y()
		{
			return y;
		}

		public override void move(PointF p)
		{
			x = p.X;
			y = p.Y;
		}

		public override void moveBy(float xs, float ys)
		{
			x += xs;
			y += ys;
		}

		/// <summary>
		/// Moves the image to the rectangle's corner but keeps its size; r's width and height are
		/// ignored.
		/// </summary>
		public override bool createFromRectangle(RectangleF r)
		{
			x = r.X; y = r.Y;
			return true;
		}

		/// <summary>
		/// The source rectangle r2 is in bitmap pixels and the destination r1 is the transformed
		/// model box, so the transform's scale stretches the image. The cyan outline is drawn after
		/// the image, so it sits on top.
		/// </summary>
		public override void draw(Graphics graph, Matrix trans)
		{
			if (width == 0f && height == 0f) return;
			if (!layer.Visiable) return;

			PointF[] pts = { new PointF(x, y), new PointF(x + width, y + height) };
			trans.TransformPoints(pts);
			int iWidth = (int)(pts[1].X - pts[0].X);
			int iHeight = (int)(pts[1].Y - pts[0].Y);

			RectangleF r1 = new RectangleF(pts[0].X, pts[0].Y, pts[1].X - pts[0].X, pts[1].Y - pts[0].Y);
			RectangleF r2 = new RectangleF(0, 0, width, height);

			graph.DrawImage(m_bitmap, r1, r2, GraphicsUnit.Pixel);

			if (is_selected)
			{
				using (Pen pen = new Pen(Color.Cyan))
					graph.DrawRectangle(pen, (int)pts[0].X, (int)pts[0].Y, iWidth, iHeight);
			}
		}
	}	

	/// <summary>
	/// Polyline over an ArrayList of PointF. simple_models maps each drawing scale to the sorted
	/// indices of the points kept after simplification at that scale.
	/// </summary>
	public class PolyCanvasItem : CanvasItem
	{
		private ArrayList m_points = new ArrayList();
		private bool is_selected = false;
		/// <summary>
		/// Pair of indices into the source point array; one pending span in simplify.
		/// </summary>
		private class FSegment
		{
			public int p0;
			public int p1;
			public FSegment(int p_0, int p_1)
			{
				p0 = p_0;
				p1 = p_1;
			}
		}
		private SortedList simple_models = null;

		/// <summary>
		/// The setter keeps the given list itself rather than copying it, and empties the cache
		/// because cached indices refer to the old points.
		/// </summary>
		public ArrayList Points
		{
			get { return m_points; }
			set { m_points = value; simple_models.Clear(); }
		}

		public PolyCanvasItem(CanvasLayer l)
		{
			layer = l;
			layer.add(this);
			simple_models = new SortedList();
			m_points.Clear();
		}

		/// <summary>
		/// Copies the points, so later changes to the caller's list do not affect the item.
		/// </summary>
		public PolyCanvasItem(ArrayList points, CanvasLayer l)
		{
			layer = l;
			layer.add(this);

			simple_models = new SortedList();
			m_points.Clear();
			foreach (PointF p in points)
			{
				m_points.Add(p);
			}
		}

		public override bool isSelected()
		{
			return is_selected;
		}

		public override void select(bool m)
		{
			is_selected = m;
		}

		/// <summary>
		/// Takes the minimum squared distance over consecutive segments. With fewer than two points
		/// no segment is tested and d stays 100000, so only a dist above about 316.2 reports close.
		/// </summary>
		public override bool isCloseToPoint(PointF pnt, float dist)
		{
			double d = 100000;
			for (int i = 0; i < m_points.Count - 1; i++)
			{
				PointF s = (PointF)m_points[i], e = (PointF)m_points[i + 1];
				double td = Geom.segmentToPointSqrDist(s, e, pnt);
				if (d > td) d = td;
			}
			return Math.Sqrt(d) < dist;
		}

		/// <summary>
		/// Needs at least one point, because m_points[0] throws on an empty list. The else-if
		/// branches are enough: xmin and xmax start equal, so a value below xmin can never also
		/// exceed xmax.
		/// </summary>
		public override RectangleF boundingBox()
		{
			float xmin = ((PointF)m_points[0]).X, ymin = ((PointF)m_points[0]).Y;
			float xmax = xmin, ymax = ymin;
			for (int i = 0; i < m_points.Count; i++)
			{
				if (((PointF)m_points[i]).X < xmin)
				{
					xmin = ((PointF)m_points[i]).X;
				}
				else if (((PointF)m_points[i]).X > xmax)
				{
					xmax = ((PointF)m_points[i]).X;
				}
				if (((PointF)m_points[i]).Y < ymin)
				{
					ymin = ((PointF)m_points[i]).Y;
				}
				else if (((PointF)m_points[i]).Y > ymax)
				{
					ymax = ((PointF)m_points[i]).Y;
				}
			}
			return new RectangleF(xmin, ymin, xmax - xmin, ymax - ymin);
		}

		public override float X()
		{
			return ((PointF)m_points[0]).X;
		}

		public override float Y()
		{
			return ((PointF)m_points[0]).Y;
		}

		/// <summary>
		/// Shifts every point by the offset that puts the first point on p.
		/// </summary>
		public override void move(PointF p)
		{
			float delta_x = p.X - ((PointF)m_points[0]).X;
			float delta_y = p.Y - ((PointF)m_points[0]).Y;

			for (int i = 0; i < m_points.Count; i++)
			{
				PointF pp = new PointF(((PointF)m_points[i]).X + delta_x, ((PointF)m_points[i]).Y + delta_y);
				m_points[i] = pp;
			}
		}

		public override void moveBy(float dx, float dy)
		{
			for (int i = 0; i < m_points.Count; i++)
			{
				PointF pp = new PointF(((PointF)m_points[i]).X + dx, ((PointF)m_points[i]).Y + dy);
				m_points[i] = pp;
			}
		}

		/// <summary>
		/// An empty polyline returns an empty list without calling Geom.
		/// </summary>
		public override ArrayList getBoundedPoints(RectangleF r)
		{
			if (m_points.Count == 0) return new ArrayList();
			return Geom.ClipPolylineOnRectangle(r, m_points);
		}


		/// <summary>
		/// Refills the existing list object, so a list handed in earlier through Points is
		/// overwritten in place.
		/// </summary>
		public override bool createFromPolyline(ArrayList points)
		{
			m_points.Clear();
			simple_models.Clear();
			foreach (PointF p in points)
			{
				m_points.Add(p);
			}
			return true;
		}
		/// <summary>
		/// Returns the clipped part of one segment as up to two points. Each test checks a strict
		/// crossing of the line through an edge, so an endpoint lying exactly on an edge line is
		/// not a crossing.
		/// </summary>
		public ArrayList ClipSegmentOnRectangle(PointF p0, PointF p1, RectangleF r)
		{
			ArrayList result = new ArrayList();

			// a and b are the segment's X and Y extents; a crossing of a left or right edge divides
			// by a, of a top or bottom edge by b, and neither is zero for a segment that crosses.
			float a = p0.X - p1.X;
			float b = p0.Y - p1.Y;


			//If clipped
			//*via left
			float x = p0.X < p1.X ? p0.X : p1.X;
			// x, y, xr and yr are read only when their matching clipped flag is set.
			bool clipped_left = false;
			if ((p0.X < r.Left && p1.X > r.Left) || (p0.X > r.Left && p1.X < r.Left))
			{
				clipped_left = true;
				x = r.Left;
			}

			//*via top
			float y = p0.Y < p1.Y ? p0.Y : p1.Y;
			bool clipped_top = false;
			if ((p0.Y < r.Top && p1.Y > r.Top) || (p0.Y > r.Top && p1.Y < r.Top))
			{
				clipped_top = true;
				y = r.Top;
			}

			//*via right
			float xr = p0.X < p1.X ? p0.X : p1.X;
			bool clipped_right = false;
			if ((p0.X < r.Right && p1.X > r.Right) || (p0.X > r.Right && p1.X < r.Right))
			{
				clipped_right = true;
				xr = r.Right;
			}

			//*via bottom
			float yr = p0.Y < p1.Y ? p0.Y : p1.Y;
			bool clipped_bottom = false;
			if ((p0.Y < r.Bottom && p1.Y > r.Bottom) || (p0.Y > r.Bottom && p1.Y < r.Bottom))
			{
				clipped_bottom = true;
				yr = r.Bottom;
			}

			// The crossing with the vertical line x = L is at y = p0.Y - (p0.X - L) * b / a. For
			// p0=(0,0), p1=(10,10) and r=(5,-5,20,20), only the left line is crossed, giving
			// (5,5). Since p1 is inside, the result is [(5,5),(10,10)].
			if (clipped_left)
			{//into point is or at left
				result.Add(new PointF(x, p0.Y - (p0.X - x) * b / a));
				if (clipped_top)
				{
					result.Add(new PointF(p0.X - (p0.Y - y) * a / b, y));
					return result;
				}
				if (clipped_bottom)
				{
					result.Add(new PointF(p0.X - (p0.Y - yr) * a / b, yr));
					return result;
				}
				if (clipped_right)
				{
					result.Add(new PointF(xr, p0.Y - (p0.X - xr) * b / a));
					return result;
				}
				// With a single crossing, the inside endpoint closes the piece; if neither
				// endpoint is inside, the crossing point already added is dropped too.
				if (r.Contains(p0)) result.Add(p0);
				else if (r.Contains(p1)) result.Add(p1);
				else result.Clear();
				return result;
			} // clipped_left

			else
			{//in to point is not
				if (clipped_top)
				{
					result.Add(new PointF(p0.X - (p0.Y - y) * a / b, y));
					if (clipped_bottom)
					{
						result.Add(new PointF(p0.X - (p0.Y - yr) * a / b, yr));
						return result;
					}
					if (clipped_right)
					{
						result.Add(new PointF(xr, p0.Y - (p0.X - xr) * b / a));
						return result;
					}
					if (r.Contains(p0)) result.Add(p0);
					else if (r.Contains(p1)) result.Add(p1);
					else result.Clear();

					return result;
				} // clipped_top
				else
				{
					if (clipped_right)
					{
						result.Add(new PointF(xr, p0.Y - (p0.X - xr) * b / a));
						if (clipped_bottom)
						{
							result.Add(new PointF(p0.X - (p0.Y - yr) * a / b, yr));
							return result;
						}
						if (r.Contains(p0)) result.Add(p0);
						else if (r.Contains(p1)) result.Add(p1);
						else result.Clear();
						return result;
					} // clipped_right
				} // not clipped_top
			} //not clipped_left

			// With no crossing at all, at most one endpoint is returned: p0 if it is inside,
			// otherwise p1, even when both are inside.
			if (r.Contains(p0)) result.Add(p0);
			else if (r.Contains(p1)) result.Add(p1);
			else result.Clear();
			return result;
		}

		/// <summary>
		/// Collects the indices of the points to keep so that every dropped point lies within
		/// max_dist of the segment replacing it. Each span is split at its farthest point until all
		/// its points are within range. dst_pnts receives indices, not points: 0 first, then the
		/// end index of each accepted span.
		/// </summary>
		public bool simplify(PointF[] src_pnts, ArrayList dst_pnts, double max_dist)
		{
			if (src_pnts.Length == 0) return false;

			dst_pnts.Add(0);

			// Max distance in sqr.
			max_dist *= max_dist;

			// Spans are handled breadth-first, so end indices can arrive out of order. If (0,8)
			// splits at 4 and then (0,4) splits at 2, the 8 is added before the 2 and the 4, hence
			// the final Sort.
			Queue q = new Queue();
			q.Enqueue(new FSegment(0, src_pnts.Length - 1));
			while (q.Count > 0)
			{
				FSegment s = (FSegment)q.Dequeue();
				double max_d = 0;
				int max_i = s.p0;
				// The scan starts at p0, whose distance is 0, and stops before p1. A split index
				// therefore lies strictly between them, both halves are shorter, and the queue
				// eventually empties.
				for (int i = s.p0; i < s.p1; i++)
				{
					double d = Geom.segmentToPointSqrDist(src_pnts[s.p0], src_pnts[s.p1], src_pnts[i]);
					if (d > max_d)
					{
						max_d = d;
						max_i = i;
					}
				}  // for i
				if (max_d > max_dist)
				{
					q.Enqueue(new FSegment(s.p0, max_i));
					q.Enqueue(new FSegment(max_i, s.p1));
				}
				else
				{
					dst_pnts.Add(s.p1);
				}
			}
			dst_pnts.Sort();
			return true;
		}
		/// <summary>
		/// Uses the larger absolute diagonal element of trans as the scale m and simplifies with a
		/// tolerance of 1/m model units, so at scale 4 the tolerance is 0.25. Results are cached
		/// under the exact float m, so each new zoom level adds an entry.
		/// </summary>
		public override void draw(Graphics graph, Matrix trans)
		{
			if (m_points.Count == 0) return;
			if (!layer.Visiable) return;
			float mx = Math.Abs(trans.Elements[0]), my = Math.Abs(trans.Elements[3]);
			float m = mx;
			if (mx < my) m = my;

			ArrayList pst = null;
			if (simple_models.Contains(m))
			{
				pst = (ArrayList)simple_models[m];
			}
			else
			{
				pst = new ArrayList();
				PointF[] pts = (PointF[])m_points.ToArray(typeof(PointF));
				simplify(pts, pst, 1d / m);
				simple_models[m] = pst;
			}

			Pen p = new Pen(layer.Color);
			p.Width = layer.LineWidth;
			// Selection overrides both color and width and draws 3 units wide.
			if (is_selected)
			{
				p.Color = Color.Cyan;
				p.Width = 3;
			}
			// pst holds indices into m_points, so the cache stays valid only while the shape is
			// unchanged; createFromPolyline and the Points setter clear it, moves keep it.
			ArrayList ppt = new ArrayList(pst.Count);
			for (int i = 0; i < pst.Count; i++)
			{
				ppt.Add(m_points[(int)pst[i]]);
			}
			PointF[] val = (PointF[])ppt.ToArray(typeof(PointF));
			trans.TransformPoints(val);
			// DrawLines needs at least two points; simplify keeps a single point's index twice.
			graph.DrawLines(p, val);

			p.Dispose();
		}
	}
}
