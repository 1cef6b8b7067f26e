using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GeomModel
{
	/// <summary>
	/// Координатная сетка
	/// </summary>
	public class GridCanvasItem : CanvasItem
	{
		/// <summary>
		/// x и y - отступа
		/// x_scale,y_scale длина оства в пикселах
		/// x_space,y_space - расстояние между штрихами
		/// </summary>
		public double x_offset, y_offset, x_scale, y_scale, x_space, y_space;

		/// <summary>
		/// Конструктор сетки
		/// </summary>
		/// <param name="x_off">x координата начала сетки</param>
		/// <param name="y_off">y координата начала сетки</param>
		/// <param name="x_s">x - величина масштаба</param>
		/// <param name="y_s">y - величина масштаба</param>
		/// <param name="x_sp">x - шаг</param>
		/// <param name="y_sp">y - шаг</param>
		/// <param name="w">ширина сетки</param>
		/// <param name="h">высота сетки</param>
		/// <param name="lay">слой</param>
		public GridCanvasItem(double x_off, double y_off, double x_s, double y_s, double x_sp, double y_sp, double w, double h, CanvasLayer lay) {
			x_offset = x_off;
			y_offset = y_off;
			x_scale = x_s;
			y_scale = y_s;
			x_space = x_sp;
			y_space = y_sp;
			// Box is in scaled units: offset and size are multiplied by the scale, e.g. offset 5
			// with scale 2 gives X = 10.
			b_rect.X = (float)(x_off * x_s);
			b_rect.Y = (float)(y_off * y_s);
			layer = lay;
			// Registers with the layer before width and height are set; anything the layer reads
			// from the box at this point sees zero size.
			lay.add(this);
			b_rect.Width = (float)(w * x_s);
			b_rect.Height = (float)(h * y_s);
		}
		/// <summary>
		/// размер данного элемента на экране
		/// </summary>
		/// <returns>прямоугольник ограничивающий сетку (x,y,width,height)</returns>
		public override System.Drawing.RectangleF boundingBox()
		{
			return b_rect;
		}
		/// <summary>
		/// координата x положения
		/// </summary>
		/// <returns>float</returns>
		public override float X() {
			return b_rect.X;
		}
		/// <summary>
		/// координата y положения
		/// </summary>
		/// <returns>float</returns>
		public override float Y() {
			return b_rect.Y;
		}
		/// <summary>
		/// перемещение позиции элемента - игнорируем
		/// </summary>
		/// <param name="p">PointF</param>
		public override void move( PointF p ) {
		}
		/// <summary>
		/// смещение элемента - игнорируем
		/// </summary>
		/// <param name="x">float</param>
		/// <param name="y">float</param>
		public override void moveBy( float x, float y ) {
		}

		public override void draw(System.Drawing.Graphics graph, System.Drawing.Drawing2D.Matrix trans)
		{
			if ( ! layer.Visiable ) {
				return;
			}
			float scale = System.Math.Abs( trans.Elements[0] );
			if ( scale < layer.MinScale ) {
				return;
			}

			RectangleF clip = graph.ClipBounds;

			Matrix inv_mtr = trans.Clone();
			inv_mtr.Invert();
			PointF[] p = new PointF[ 2 ];
					p[0] = new PointF( clip.Left, clip.Top );
					p[1] = new PointF( clip.Right, clip.Bottom );
			inv_mtr.TransformPoints( p );

			// Step between lines in model units, step count times scale, e.g. space 10, scale 2
			// gives 20.
			double st_x = x_space * x_scale;
			double st_y = y_space * y_scale;

			float scale_x = System.Math.Abs( trans.Elements[0] );
			float scale_y = System.Math.Abs( trans.Elements[3] );
			// Keeps lines at least 10 screen pixels apart, e.g. at zoom 0.1 a step of 20 (2 px)
			// becomes 100.
			if ( (scale_x * st_x) < 10 ) {
				st_x = 10 / scale_x;
			}
			if ( (scale_y * st_y) < 10 ) {
				st_y = 10 / scale_y;
			}

			// Line indices come from truncation toward zero, so for a negative coordinate the
			// first index may lie one step inside the visible area.
			int start_x = (int)(p[0].X / st_x);
			int end_x = (int)(p[1].X / st_x);

			int start_y = (int)( p[0].Y / st_y );
			int end_y = (int)(p[1].Y / st_y);

			// Only Y is swapped because the transform may flip the Y axis; X is assumed to grow
			// left to right.
			if ( start_y > end_y ) {
				int tmp = start_y;
				start_y = end_y;
				end_y = tmp;
			}

			Pen grid_pen = new Pen( layer.Color );
			grid_pen.Width = 0.1f;
			Font fnt = new Font( "Arial", 10 );
			SolidBrush sbsh = new SolidBrush( System.Drawing.Color.Black );
			StringFormat sf = new StringFormat();

			float string_w = fnt.Size;
			float string_h = fnt.Height;
			for ( int i = start_x; i <= end_x; i ++ ) { // линии х
				PointF[] pe_pnts = new PointF[ 2 ];
					pe_pnts[0] = new PointF( (float)(i*st_x), p[0].Y );
					pe_pnts[1] = new PointF( (float)(i*st_x), p[1].Y );
				trans.TransformPoints( pe_pnts );

				graph.DrawLine( grid_pen, pe_pnts[0], pe_pnts[1] );
			}
			for ( int j = start_y; j <= end_y; j ++ ) { // линии y
				PointF[] pe_pnts = new PointF[ 2 ];
					pe_pnts[0] = new PointF( p[0].X, (float)(j*st_y) );
					pe_pnts[1] = new PointF( p[1].X, (float)(j*st_y) );
				trans.TransformPoints( pe_pnts );

				graph.DrawLine( grid_pen, pe_pnts[0], pe_pnts[1] );
			}
			float shift = 0;
			// Strict less-than here, so the last vertical line gets no label, unlike the
			// horizontal labels below.
			for ( int i = start_x; i < end_x; i ++ ) { // шкала
				// Label shows model position divided by scale, giving back the original unscaled
				// units.
				float w_l = (float)((i*st_x)/x_scale);

				PointF[] pe_pnts = new PointF[ 2 ];
					pe_pnts[0] = new PointF( (float)(i*st_x), p[0].Y );
					pe_pnts[1] = new PointF( (float)(i*st_x), p[1].Y );
				string str = w_l.ToString();
				trans.TransformPoints( pe_pnts );
				// Skips a label that would be closer than its estimated width to the previous one;
				// starting from 0 also hides labels left of x = width.
				if ( pe_pnts[0].X - shift > string_w*str.Length ) {
					graph.DrawString( str, fnt, sbsh, pe_pnts[0].X, 0, sf );
					shift = pe_pnts[0].X;
				}
			}
			shift = 0;
			for ( int j = start_y; j <= end_y; j ++ ) { // шкала
				PointF[] pe_pnts = new PointF[ 2 ];
					pe_pnts[0] = new PointF( p[0].X, (float)(j*st_y) );
					pe_pnts[1] = new PointF( p[1].X, (float)(j*st_y) );
				float w = (float)((j*st_y)/y_scale);
				trans.TransformPoints( pe_pnts );

				// Absolute difference, so this works whichever way the Y axis runs on screen.
				if ( System.Math.Abs(pe_pnts[0].Y - shift) > string_h ) {
					graph.DrawString( w.ToString(), fnt, sbsh, 0, pe_pnts[0].Y, sf );
					shift = pe_pnts[0].Y;
				}
			}
			grid_pen.Dispose();
			fnt.Dispose();
			sbsh.Dispose();
			sf.Dispose();
		}

		/// <summary>
		/// игнорируем
		/// </summary>
		public override bool isCloseToPoint( PointF pnt, float dist ) {
			return false;
		}
		public override bool isSelected() {
			return false;
		}
		public override void select(bool m) {
		}

		/// <summary>
		/// границы
		/// </summary>
		public RectangleF b_rect  = new RectangleF();
	}

}
