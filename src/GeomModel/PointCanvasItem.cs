using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GeomModel
{
	/// <summary>
	/// точка на канве
	/// </summary>
	public class PointCanvasItem : CanvasItem
	{
		/// <summary>
		/// координаты левого верхнего угла и ширина\высота или радиус
		/// </summary>
		private float x, y, size;
		/// <summary>
		/// выделен ли объект мышкой
		/// </summary>
		private bool is_selected = false;
		/// <summary>
		/// координата x
		/// </summary>
		public float Left {
			get { return x; }
			set { x = value; }
		}
		/// <summary>
		/// координата y
		/// </summary>
		public float Top {
			get { return y; }
			set { y = value; }
		}
		/// <summary>
		/// размер
		/// </summary>
		public float Size {
			get { return size; }
			set { size = value; }
		}
		/// <summary>
		/// пустой конструктор
		/// </summary>
		/// <param name="l">рабочий слой</param>
		public PointCanvasItem( CanvasLayer l ) {
			size = 0;
			layer = l;
		}

		/// <summary>
		/// создает точку
		/// </summary>
		/// <param name="px">x координата</param>
		/// <param name="py">y координата</param>
		/// <param name="s">размер</param>
		/// <param name="l">рабочий слой</param>
		public PointCanvasItem( float px, float py, float s, CanvasLayer l ) {
			layer = l;
			layer.add( this );
			x = px;
			y = py;
			size = s;
		}
		/// <summary>
		/// статус выделенности объекта
		/// </summary>
		public override bool isSelected() {
			return is_selected;
		}
		/// <summary>
		/// выделение объекта
		/// </summary>
		/// <param name="m">выделение - да\нет</param>
		public override void select( bool m ) {
			is_selected = m;
		}
		/// <summary>
		/// проверки попадания точки в непосредственной близости от объекта
		/// </summary>
		/// <param name="pnt">координатs точки</param>
		/// <param name="dist">расстояние для проверки</param>
		/// <returns>true - попадает</returns>
		public override bool isCloseToPoint(PointF pnt, float dist) {
			float difx = x - pnt.X;
			float dify = y - pnt.Y;
			if ( ( difx * difx + dify * dify ) < ( dist * dist )) {
				return true;
			}
			return false;
		}
		/// <summary>
		/// размер данного элемента на экране
		/// </summary>
		public override System.Drawing.RectangleF boundingBox()
		{
			// A tiny nonzero size, so the item still occupies one cell in the index and
			// intersection tests find it.
			return new System.Drawing.RectangleF(x, y, 0.0001f, 0.0001f);
		}
		/// <summary>
		/// x-координата
		/// </summary>
		public override float X() {
			return x;
		}
		/// <summary>
		/// y-координата
		/// </summary>
		public override float Y() {
			return y;
		}
		/// <summary>
		/// перемещение в PointF
		/// </summary>
		public override void move(System.Drawing.PointF p) {
			x = p.X;
			y = p.Y;
		}
		/// <summary>
		/// смещает объект по всем осям на xs,ys (a' = a + as)
		/// </summary>
		/// <param name="xs">смещение по x</param>
		/// <param name="ys">смещение по Y</param>
		public override void moveBy( float xs, float ys ) {
			x += xs;
			y += ys;
		}
		/// <summary>
		/// рисоваение
		/// </summary>
		public override void draw(System.Drawing.Graphics graph, System.Drawing.Drawing2D.Matrix trans)
		{
			// Size zero is never drawn, which is what the one-argument constructor gives.
			if ( size == 0 ) {
				return;
			}
			if ( ! layer.Visiable ) {
				return;
			}
			float scale = System.Math.Abs( trans.Elements[0] );
			if ( scale < layer.MinScale ) {
				return;
			}
			PointF[] ps = { new PointF(x,y) };
			trans.TransformPoints( ps );
			if ( is_selected ) {
				using ( Pen pen = new System.Drawing.Pen(Color.Cyan) )
					graph.DrawEllipse( pen,
										(int)ps[0].X - size/2,
										(int)ps[0].Y - size/2,
										size, size );
			} else {
				using ( Pen pen = new System.Drawing.Pen(layer.Color, layer.LineWidth) )
					graph.DrawEllipse( pen,
										(int)ps[0].X - size/2,
										(int)ps[0].Y - size/2,
										size, size );
			}
		}
	}
}
