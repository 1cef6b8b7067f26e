using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Diagnostics;

namespace GeomModel
{
	/// <summary>
	/// class GeomModel
	/// </summary>
	public class CanvasGeomModel
	{
		/// <summary>
		/// Keys are ids handed out by Add, so the list stays sorted by id; position (GetByIndex)
		/// and id (GetKey, GetByKey) are different numbers once anything has been deleted.
		/// </summary>
		private SortedList m_canvas_objects = new SortedList();
		/// <summary>
		/// Grows only; ids are not reused after deletion.
		/// </summary>
		private int m_curr_item_id = 0;
		private Image picture = null;
		private ArrayList m_layers;

		private bool m_show_grid = false;

		/// <summary>
		/// Initializes a new instance of the <see cref="GeomModel.CanvasGeomModel"/> class.
		/// </summary>
		public CanvasGeomModel() {
			m_layers = new ArrayList();
		}

		/// <summary>
		/// Список ключей объектов, добавленных в модель
		/// </summary>
		public ArrayList Objects
		{
			// A new list each call, so callers may change it without touching the model; the keys
			// are a snapshot and go stale after Add or delete.
			get
			{
				// копия, защищает от изменения фактических данных
				return new ArrayList(m_canvas_objects.Keys);
			}
		}

		/// <summary>
		/// событие вызываемое при добавлении/удалении объекта (для индикации)
		/// </summary>
		public delegate void ItemChangedEventHandler(object sender, ItemEventArgs e);
		/// <summary>
		/// событие вызываемое при добавлении/удалении объекта (для индикации)
		/// </summary>
		public event ItemChangedEventHandler ItemChangedEvent;

		/// <summary>
		/// Событие вызываемое при любом изменении данных модели (результат ItemChangedEvent)
		/// </summary>
		public delegate void ModelChangedEventHandler(object sender, ModelChangedEventArgs e);
		/// <summary>
		/// Событие вызываемое при любом изменении данных модели (результат ItemChangedEvent)
		/// </summary>
		public event ModelChangedEventHandler ModelChangedEvent;

		/// <summary>
		/// Событие вызываемое при любом изменении данных вида (для перерисовки)
		/// </summary>
		public delegate void ViewChangeEventHandler(object sender, ViewEventArgs e);
		/// <summary>
		/// Событие вызываемое при любом изменении данных вида (для перерисовки)
		/// </summary>
		public event ViewChangeEventHandler ViewChangeEvent;
		/// <summary>
		/// Событие вызываемое при любом изменении слоя (для перерисовки)
		/// </summary>
		public delegate void LayerChangedEventHandler(object sender, LayerEventArgs e);
		/// <summary>
		/// Событие вызываемое при любом изменении слоя (для перерисовки)
		/// </summary>
		public event LayerChangedEventHandler LayerChangedEvent;

		/// <summary>
		/// для отладки
		/// </summary>
		public bool Debug {
			get { return m_debug; }
			set { m_debug = value; }
		}
		private bool m_debug = false;

		/// <summary>
		/// цвет фона
		/// </summary>
		public Color BgColor {
			get { return m_bgColor; }
			set { m_bgColor = value; }
		}
		private Color m_bgColor = Color.Gray;
		/// <summary>
		/// вызывается в контроле при перемещении вида
		/// </summary>
		/// <param name="view">вид</param>
		/// <param name="rect">видимая и нетекущего вида часть</param>
		public void viewChanged(object view, RectangleF rect) {
			if ( ViewChangeEvent != null ) {
				ViewChangeEvent(this, new ViewEventArgs(view, rect));
			}
		}

		/// <summary>
		/// Поиск слоя по имени
		/// </summary>
		/// <param name="name">Имя слоя</param>
		/// <returns>найденный слой или <b>null</b></returns>
		public CanvasLayer layerByName(string name) {
			foreach ( CanvasLayer lay in m_layers ) {
				if ( lay.Name == name ) {
					return lay;
				}
			}
			return null;
		}
		/// <summary>
		/// Переместить слой вверх по списку
		/// </summary>
		/// <param name="lname">имя слоя</param>
		/// <returns>false - если слой не найден</returns>
		public bool moveLayerUp(string lname) {
			// Layers are keyed by Order here, so two layers with the same Order make Add throw
			// ArgumentException.
			SortedList tmp = new SortedList();
			int indx = -1;
			foreach ( CanvasLayer lay in m_layers ) {
				tmp.Add(lay.Order, lay);
				if ( lname == lay.Name ) {
					indx = lay.Order ;
				}
			}
			//сортирую список
			if ( indx == -1 ) { // не нашел
				return false;
			}

			// Position in Order-sorted sequence, not the Order value; the swap is with the next
			// position even if Order values have gaps, e.g. orders 0,2,7: moving 2 up gives 0,7,2.
			int indx_of = tmp.IndexOfKey( indx );
			if ( indx_of < tmp.Count - 1 ) { //на последний не перемещаем
				CanvasLayer down = (CanvasLayer)tmp.GetByIndex( indx_of );
				CanvasLayer up = (CanvasLayer)tmp.GetByIndex( indx_of + 1 );
				// Swap the two Order values; the ArrayList itself is never reordered, only draw
				// sorts by Order.
				down.Order = up.Order;
				up.Order = indx;

				if ( LayerChangedEvent != null ) {
					LayerChangedEvent(this, new LayerEventArgs( up ));
				}
			}
			// True also when the layer is already last and nothing moved.
			return true;
		}
		/// <summary>
		/// Переместить слой вниз по списку
		/// </summary>
		/// <param name="lname">имя слоя</param>
		/// <returns>false - если слой не найден</returns>
		public bool moveLayerDown(string lname) {
			SortedList tmp = new SortedList();
			int indx = -1;
			foreach ( CanvasLayer lay in m_layers ) {
				tmp.Add(lay.Order, lay);
				if ( lname == lay.Name ) {
					indx = lay.Order ;
				}
			}
			//сортирую список
			if ( indx == -1 ) { // не нашел
				return false;
			}

			// Position of the layer in the Order-sorted sequence; the neighbour below is the
			// previous position.
			int indx_of = tmp.IndexOfKey( indx );
			if ( indx_of > 0 ) { //на первый не перемещаем
				CanvasLayer down = (CanvasLayer)tmp.GetByIndex( indx_of - 1 );
				CanvasLayer up = (CanvasLayer)tmp.GetByIndex( indx_of );
				up.Order = down.Order;
				down.Order = indx;

				if ( LayerChangedEvent != null ) {
					LayerChangedEvent(this, new LayerEventArgs( down ));
				}
			}
			// True also when the layer is already first and nothing moved.
			return true;
		}
		/// <summary>
		/// создание нового слоя
		/// </summary>
		/// <param name="name">имя слоя</param>
		/// <param name="color">цвет рисования</param>
		/// <param name="zoom">зуммирование</param>
		/// <param name="vis">виден ли слой</param>
		/// <returns><b>null</b> - если слой с таким именем уже существует</returns>
		public CanvasLayer createLayer(string name, Color color, int zoom, bool vis) {
			if ( null != layerByName( name ) ) {
				return null;
			}
			CanvasLayer layer = new CanvasLayer( name, color, zoom, vis );
			// Order equals the count, which stays unique only while Orders are 0..Count-1; swaps
			// keep that set, so it holds as long as no caller sets Order by hand.
			layer.Order = m_layers.Count;
			m_layers.Add( layer );
			if ( LayerChangedEvent != null ) {
				LayerChangedEvent(this, new LayerEventArgs( layer ));
			}
			return layer;
		}

		/// <summary>
		/// изменение отображения сетки
		/// </summary>
		/// <param name="m">да - не\нет</param>
		public void showGrid(bool m) {
			m_show_grid = m;
		}
		/// <summary>
		/// список слоев в модели
		/// </summary>
		/// <returns>ArrayList</returns>
		public ArrayList getLayers() {
			// The live list, not a copy: changes made by the caller affect the model directly.
			return m_layers;
		}
		#region GeomModel methods
		/// <summary>
		/// Add the geometry object to the model
		/// </summary>
		/// <param name="item">CanvasItem</param>
		/// <returns>the number of ID assigned to added object</returns>
		public int Add( CanvasItem item ) {
			// Throws if the id is already present, before any other state changes, so a failed Add
			// leaves the layer list untouched.
			m_canvas_objects.Add( m_curr_item_id, item );

			// A layer is matched by name; an item whose layer object is new but shares a name with
			// a known layer is not added to the list, and the known layer's index is not the one
			// cleared below.
			CanvasLayer lay = layerByName( item.layer.Name );
			if ( lay == null ) {
				item.layer.Order = m_layers.Count;
				m_layers.Add( item.layer );
				if ( LayerChangedEvent != null ) {
					LayerChangedEvent(this, new LayerEventArgs( item.layer ));
				}
			}

			// Empty grid means "rebuild on next use"; draw and BoundingBox(layer) call create when
			// Count is 0.
			item.layer.Grid.Clear(); // вызываем перестроение индекса внутренней структуры

			if ( ItemChangedEvent != null ) {
				ItemChangedEvent(this, new ItemEventArgs( m_curr_item_id ));
			}

			// Returns the id just used, then advances it.
			return m_curr_item_id++;
		}

		/// <summary>
		/// Изменить список выделенных объектов в соответствии с выделенной рамкой
		/// </summary>
		/// <param name="list">список выделенных объектов (параметр не используется!)</param>
		/// <returns>всегда true</returns>
		public bool getIntersected( ArrayList list ) {
			return true;
		}

		/// <summary>
		/// Bounding box for all geometry objects
		/// </summary>
		/// <returns>RectangleF</returns>
		public RectangleF BoundingBox() {
			ArrayList points = new ArrayList();
			foreach ( CanvasLayer lay in m_layers ) {
				RectangleF layBox = BoundingBox( lay );
				points.Add( new PointF( layBox.Left, layBox.Top ) );
				points.Add( new PointF( layBox.Right, layBox.Bottom ) );
			}
			// Two corners per layer, so the result spans every layer box, including empty layers
			// that report a zero rectangle at 0,0.
			return Geom.BoundingBox( points );
		}
		/// <summary>
		/// Bounding box for all geometry objects
		/// </summary>
		/// <returns>RectangleF</returns>
		public RectangleF BoundingBox( CanvasLayer lay ) {
			// A layer not registered in this model gives an empty rectangle at the origin.
			if ( !m_layers.Contains( lay ) ) {
				return new RectangleF( 0, 0, 0, 0 );
			}
			// Rebuild the layer index lazily; with no objects at all the grid is left empty and
			// its stored extent is returned as is.
			if ( lay.Grid.Count == 0 && m_canvas_objects.Count != 0 ) {
				lay.Grid.create( m_canvas_objects, lay );
			}
			return new RectangleF( lay.Grid.m_grid_x, lay.Grid.m_grid_y,
										lay.Grid.m_grid_w, lay.Grid.m_grid_h );
		}

		/// <summary>
		/// Get reference to object by id
		/// </summary>
		/// <param name="shape_id">object id</param>
		/// <returns>CanvasItem reference or null if error</returns>
		public CanvasItem GetItem( int shape_id ) {
			// Indexer by key, not position; the SortedList indexer returns null for a missing key,
			// so this returns null too.
			return (CanvasItem)m_canvas_objects[ shape_id ];
		}
		/// <summary>
		/// Get indexes of selected objects
		/// </summary>
		/// <returns>array of integer</returns>
		public int[] GetSelected() {
			ArrayList tmp = new ArrayList();

			for ( int i = 0; i < m_canvas_objects.Count; i ++ ) {
				CanvasItem item = (CanvasItem)m_canvas_objects.GetByIndex( i );
				if ( item.isSelected() ) {
					// Stores the position in the sorted list, not the id; turn it into an id with
					// GetKey before deleting or moving by id.
					tmp.Add( i );
				}
			}

			int[] ret = new int[tmp.Count];
			tmp.CopyTo( 0, ret, 0, ret.Length );
			return ret;
		}

		/// <summary>
		/// moving object to new position
		/// </summary>
		/// <param name="shape_id">object id</param>
		/// <param name="p">new coordinates</param>
		public void MoveItem( int shape_id, PointF p ) {
			// An unknown id is ignored silently.
			if ( !m_canvas_objects.ContainsKey( shape_id ) ) {
				return;
			}
			CanvasItem ci = (CanvasItem)m_canvas_objects[ shape_id ];
			// The old and new corners together give the region to repaint, covering both where the
			// item was and where it goes.
			ArrayList points = new ArrayList();
			RectangleF bb = ci.boundingBox();
			points.Add( new PointF( bb.Left, bb.Top ) );
			points.Add( new PointF( bb.Right, bb.Bottom ) );
			points.Add( new PointF( p.X, p.Y ) );
			points.Add( new PointF( p.X + bb.Width, p.Y + bb.Height) );

			// The index is updated before the item moves, because moveObject needs the old box to
			// find the entry.
			RectangleF newBB = new RectangleF( p, bb.Size );
			ci.layer.Grid.moveObject( bb, newBB, shape_id ); // переоформляем индекс

			ci.move( p );

			RectangleF rect = Geom.BoundingBox( points );
			if ( ModelChangedEvent != null ) {
				ModelChangedEvent(this, new ModelChangedEventArgs( rect ));
			}
		}
		/// <summary>
		/// Delete object by id
		/// </summary>
		/// <param name="shape_id">object id</param>
		public void DeleteItem( int shape_id ) {
			if ( !m_canvas_objects.ContainsKey( shape_id ) ) {
				return;
			}
			CanvasItem ci = (CanvasItem)m_canvas_objects[ shape_id ];
			if ( ci == null ) {
				return;
			}
			// Clearing forces a full index rebuild on next draw instead of removing one entry.
			ci.layer.Grid.Clear();
			RectangleF bb = ci.boundingBox();
			CanvasLayer lay = ci.layer;
			if ( lay.getItems().Contains( ci ) ) {
				lay.getItems().Remove( ci );
			}
			// RemoveAt by position, since the key is already known to exist.
			m_canvas_objects.RemoveAt( m_canvas_objects.IndexOfKey( shape_id ) );
			if ( ModelChangedEvent != null ) {
				ModelChangedEvent(this, new ModelChangedEventArgs( bb ));
			}
		}
		/// <summary>
		/// Delete selected objects
		/// </summary>
		public void DeleteSelected() {
			bool started = true;
			ArrayList list_of_points = new ArrayList();
			// Removing shifts later positions, so the scan restarts from the start after every
			// removal; cost is quadratic in the number of selected items.
			while ( started ) {
				started = false;
				for ( int i = 0; i < m_canvas_objects.Count; i ++ ) {
					CanvasItem item = (CanvasItem)m_canvas_objects.GetByIndex( i );
					if ( item.isSelected() ) {
						RectangleF bb = item.boundingBox();
						list_of_points.Add( new PointF( bb.Left, bb.Top ) );
						list_of_points.Add( new PointF( bb.Right, bb.Bottom ) );
						// As in DeleteItem, the item leaves its layer's own item list too.
						m_canvas_objects.RemoveAt( i );
						item.layer.getItems().Remove( item );
						item.layer.Grid.Clear();
						started = true;
						break;
					}
				}
			}

			// With nothing selected the point list is empty; the event still fires with whatever
			// Geom.BoundingBox returns for no points.
			RectangleF rect = Geom.BoundingBox( list_of_points );
			if ( ModelChangedEvent != null ) {
				ModelChangedEvent(this, new ModelChangedEventArgs( rect ));
			}
		}
		/// <summary>
		/// move all selected objects
		/// </summary>
		/// <param name="dx">величина перемещения по оси x</param>
		/// <param name="dy">величина перемещения по оси y</param>
		public void moveBySelected( float dx, float dy ) {
			ArrayList list_of_points = new ArrayList();
			for ( int i = 0; i < m_canvas_objects.Count; i ++ ) {
				CanvasItem item = (CanvasItem)m_canvas_objects.GetByIndex( i );
				if ( item.isSelected() ) {
					RectangleF oldBB = item.boundingBox();

					list_of_points.Add( new PointF( oldBB.Left, oldBB.Top ) );
					list_of_points.Add( new PointF( oldBB.Right, oldBB.Bottom ) );
					list_of_points.Add( new PointF( oldBB.Left + dx, oldBB.Top + dy ) );
					list_of_points.Add( new PointF( oldBB.Right + dx, oldBB.Bottom + dy ) );

					RectangleF newBB = new RectangleF( oldBB.Left + dx, oldBB.Top + dy, oldBB.Width, oldBB.Height );
					// The index is keyed by id, not by the position i.
					item.layer.Grid.moveObject( oldBB, newBB, (int)m_canvas_objects.GetKey( i ) );

					item.moveBy( dx, dy );
					// Fires once per moved item and then once more for the union of all old and
					// new boxes.
					if ( ModelChangedEvent != null ) {
						ModelChangedEvent(this, new ModelChangedEventArgs( item.boundingBox() ));
					}
				}
			}
			RectangleF rect = Geom.BoundingBox( list_of_points );
			if ( ModelChangedEvent != null ) {
				ModelChangedEvent(this, new ModelChangedEventArgs( rect ));
			}
		}

		/// <summary>
		/// Get reference to object by index in list
		/// </summary>
		/// <param name="indx">object index in list</param>
		/// <returns>CanvasItem reference or null</returns>
		public CanvasItem GetByIndex( int indx ) {
			// By position 0..Count-1; out of range throws ArgumentOutOfRangeException.
			return (CanvasItem) m_canvas_objects.GetByIndex( indx );
		}
		/// <summary>
		/// Number of geometry objects
		/// </summary>
		public int Count {
			get { return m_canvas_objects.Count; }
		}
		/// <summary>
		/// Get key by index
		/// </summary>
		/// <param name="indx">index</param>
		/// <returns>key</returns>
		public int GetKey( int indx ) {
			return (int)m_canvas_objects.GetKey( indx );
		}
		/// <summary>
		/// Get by key
		/// </summary>
		/// <param name="key">object key</param>
		/// <returns>acanvas item</returns>
		public CanvasItem GetByKey( int key ) {
			return (CanvasItem)m_canvas_objects[ key ];
		}

		/// <summary>
		/// Draw the model objects
		/// </summary>
		/// <param name="graphics">Graphics</param>
		/// <param name="trans">Matrix</param>
		/// <param name="draw_labels">draw labels or not</param>
		public void draw( Graphics graphics, Matrix trans, bool draw_labels ) {
			// Widened by 5 px on each side, e.g. a 100x80 clip becomes 110x90 starting at -5,-5.
			RectangleF clip = graphics.ClipBounds;

			// раздуваем видимую область чтобы не было артефактов
			clip.X -= 5.0f;
			clip.Y -= 5.0f;
			clip.Width += 10.0f;
			clip.Height += 10.0f;

			// Checked after widening, so this only triggers for a clip of exactly -10 in a
			// dimension.
			if ( clip.Width == 0 || clip.Height == 0 ) {
				return;
			}

			string mess = "draw rect " + clip.Size.ToString();
			Trace.WriteLine( mess );
			DateTime timestart = DateTime.Now;
			long startstamp = timestart.Ticks;

			// создание отдельного буфера для того чтобы не было мерцания при отрисовке
			Bitmap buffer = new Bitmap( (int)clip.Width, (int)clip.Height );
			Graphics bufGrfx = System.Drawing.Graphics.FromImage( buffer );

			// заполняем всю область фоновым-цветом
			SolidBrush bg_BrushBg = new SolidBrush(m_bgColor);
			bufGrfx.FillRectangle( bg_BrushBg, 0.0f, 0.0f, clip.Width, clip.Height );

			// координаты видимой части окна
			Matrix inv_mtr = trans.Clone();
			// Inverse of the world-to-screen matrix maps the clip corners back to model
			// coordinates; a singular matrix makes Invert throw.
			inv_mtr.Invert();

			PointF[] paint_rect = new PointF[ 2 ];
				paint_rect[0] = new PointF( clip.X, clip.Y );
				paint_rect[1] = new PointF( clip.X + clip.Width, clip.Y + clip.Height );

			inv_mtr.TransformPoints( paint_rect );

			RectangleF prcBuf = new RectangleF( 0, 0, clip.Width, clip.Height );
			// Visible area in model units; also used as the source rectangle of the picture in
			// pixels, so the picture sits with pixel 0,0 at model 0,0 and one pixel per model
			// unit.
			RectangleF prcImg = Geom.BoundingBox( paint_rect );

			// display backgourd image
			if ( picture != null ) {
				bufGrfx.DrawImage( picture, prcBuf, prcImg, GraphicsUnit.Pixel );
			}

			// path 1: write from bufer to screen
			graphics.DrawImage( buffer, clip );

			// release recources
			buffer.Dispose();
			bufGrfx.Dispose();
			bg_BrushBg.Dispose();

			SortedList order = new SortedList();
			// part 2: get order
			foreach ( CanvasLayer lay in m_layers ) {
				// Order values must be unique across layers, or Add throws here during painting.
				order.Add( lay.Order, lay );
			}

			// part 3: draw all objects
			foreach ( int ord_key in order.Keys ) {
				SortedList labels = new SortedList();
				CanvasLayer lay = (CanvasLayer)order[ord_key];
				if ( !lay.Visiable ) {
					continue;
				}
				// Only the X scale element is used for the visibility limits, so a rotated or
				// skewed transform gives a different value than the visible zoom.
				float scale = System.Math.Abs( trans.Elements[0] );
				if ( scale < lay.MinScale ) {  // к меньшему увеличению объекты не прорисовываем
					continue;
				}
				// A MaxScale of zero or less means no upper limit.
				if ( lay.MaxScale > 0.0d && scale > lay.MaxScale ) {// к большему увеличению объекты не прорисовываем
					continue;
				}
				if ( lay.Grid.Count == 0 )
					lay.Grid.create( m_canvas_objects, lay );

				// Drawn before the objects of the same layer, so objects cover the index grid.
				if ( m_show_grid )
					lay.Grid.draw( graphics, trans );

				// Only objects whose boxes the index places in the visible model area.
				SortedList objs = lay.Grid.getObjects( prcImg );
				string message = "display " + objs.Count.ToString() + " objects";
				Trace.Indent();
				Trace.WriteLine( message );
				timestart = DateTime.Now;
				long stamp = timestart.Ticks;

				int objn = 0;
				foreach ( int key in objs.Keys ) {
					// The index may still hold keys of deleted objects; they are skipped.
					if ( ! m_canvas_objects.ContainsKey( key ) )
						continue;

					CanvasItem item = (CanvasItem)m_canvas_objects[key];
					if ( item != null ) {
						if ( draw_labels && lay.ShapeHasLabel(key) ) {// только если есть необходимость рисовать
							ArrayList pf = item.getBoundedPoints( Geom.BoundingBox( paint_rect ) );
							if ( pf.Count > 0 ) {
								labels.Add( key, pf );
							}
						}
						item.draw( graphics, trans );
						// The check uses post-increment, so up to 5002 objects are drawn per layer
						// before stopping.
						if ( objn++ > 5000 ) { // maximal number of objects to display
							break;
						}
					}
				}

				timestart = DateTime.Now;
				long finishstamp = timestart.Ticks;
				// Ticks are 100 ns, so dividing by 10,000,000 gives seconds, e.g. 2,500,000 ticks
				// = 0.25 s.
				double time_dif = ((finishstamp - stamp)/10000000.0);
				Trace.Indent();
				message = "time=" + time_dif.ToString() + " sec";
				Trace.WriteLine( message );
				Trace.Unindent();
				Trace.Unindent();

				time_dif = ((finishstamp - startstamp)/10000000.0);
				message = "total time = " + time_dif.ToString() + " sec";
				Trace.WriteLine( message );

				// Labels go after all objects of the layer, so they sit on top; overlap is only
				// checked within one layer.
				DrawLabels( labels, lay, graphics, trans );

			}
		}
		private bool DrawLabels( SortedList labels_list, CanvasLayer lay,
											Graphics graphics, Matrix trans ) {
			DateTime timestart = DateTime.Now;
			long startstamp = timestart.Ticks;
			Font		fnt = new Font( "Arial", 6 ); //8.25pt
			SolidBrush  brs = new SolidBrush( lay.LabelColor );
			SolidBrush  lbg = new SolidBrush( lay.LabelColorBg );
			StringFormat sf = new StringFormat();
			Pen dbg_pen = new Pen( System.Drawing.Color.Blue );
			ArrayList placed_rects = new ArrayList();

			foreach ( int key in labels_list.Keys ) {
				CanvasItem ci = (CanvasItem)m_canvas_objects[key];
				string label_text = ci.layer.ShapeGetLabel( key );
				PointF[] transposit = new PointF[1] { new PointF( ci.X(), ci.Y() ) };
				trans.TransformPoints( transposit );
				float posX = transposit[0].X;
				float posY = transposit[0].Y;
				float rotate = 0;
				// Width is a rough guess of font size times character count, e.g. 6 x 5 chars = 30
				// px; it is not measured.
				RectangleF rect = new RectangleF( 0, 0, fnt.Size * label_text.Length, fnt.Height );

				// determine the best segment for label strring
				ArrayList pts = (ArrayList)labels_list[key];
				// Without points the label stays at the item's own position, unrotated.
				if ( pts.Count > 0 ) { // not empty list of point for label drawing
					// find the 'biggest' segment
					ArrayList pl = (ArrayList)pts[0];
					if ( pl.Count > 1) {
						PointF start_pnt = (PointF)pl[0];
						PointF end_pnt = (PointF)pl[1];
						double difX = start_pnt.X - end_pnt.X;
						double difY = start_pnt.Y - end_pnt.Y;
						double bigSize = difX*difX + difY*difY;
						// Picks the longest segment of the first point list only; later lists are
						// ignored.
						for ( int i = 1; i < pl.Count; i ++ ) {
							PointF stPnt = (PointF)pl[i-1];
							PointF enPnt = (PointF)pl[i];
							difX = stPnt.X - enPnt.X;
							difY = stPnt.Y - enPnt.Y;
							double size = difX*difX + difY*difY;
							if ( size > bigSize ) {
								bigSize = size;
								start_pnt = stPnt;
								end_pnt = enPnt;
							}
						}
						// labeling
						if ( bigSize == 0) {
							continue;
						}
						PointF[] paint_rect = new PointF[ 2 ];
							paint_rect[0] = start_pnt;
							paint_rect[1] = end_pnt;

						trans.TransformPoints( paint_rect );

						posX = (paint_rect[0].X + paint_rect[1].X) / 2.0f;
						posY = (paint_rect[0].Y + paint_rect[1].Y) / 2.0f;
						// Angle in degrees using 3.14 for pi; a vertical segment divides by zero
						// and Atan gives ±90 from the infinite result.
						rotate = (float)((System.Math.Atan((paint_rect[0].Y - paint_rect[1].Y)/(paint_rect[0].X - paint_rect[1].X)) * 180) / 3.14);

						if ( m_debug ) {
							graphics.DrawLine( dbg_pen, new Point((int)paint_rect[0].X, (int)paint_rect[0].Y ),
														new Point((int)paint_rect[1].X, (int)paint_rect[1].Y) );
						}
					}
				}

				// skip intersected
				RotatedRectangle rr = new RotatedRectangle(rect,posX,posY,rotate);
				bool blayout_intersect = false;
				// Every placed rectangle is tested even after a hit; a label is drawn only if it
				// touches none of the earlier ones in this layer.
				foreach (RotatedRectangle check in placed_rects) {
					if ( check.IsIntersected( rr ) ) {
						blayout_intersect = true;
					}
				}

				if ( ! blayout_intersect ) {
					placed_rects.Add( rr );

					bool rotated = true;
					float posrectX = 0, posrectY = 0;
					// label transformation
					if ( System.Math.Abs(rotate) < 5 ) {
						rotated = false;
						posrectX = posX;
						posrectY = posY;
					}

					if ( rotated ) {
						// Translation first, then rotation, so the text turns around its anchor;
						// the inverse below must run in reverse order.
						graphics.TranslateTransform( posX, posY );
						graphics.RotateTransform( rotate );
					}
					if ( lay.FillLabelBg ) {
						graphics.FillRectangle( lbg, rect.Left+posrectX, rect.Top+posrectY, rect.Width, rect.Height );
					}
					graphics.DrawString( label_text, fnt, brs, posrectX, posrectY, sf );
					if ( m_debug ) {
						graphics.DrawRectangle( dbg_pen, rect.Left+posrectX, rect.Top+posrectY, rect.Width, rect.Height );
					}

					if ( rotated ) {
						graphics.RotateTransform( -rotate );
						graphics.TranslateTransform( -posX, -posY );
					}
				}
			}

			timestart = DateTime.Now;
			long finishstamp = timestart.Ticks;
			double time_dif = (finishstamp - startstamp)/10000000.0d;
			Trace.Indent();
			String outstr = "label time[" + placed_rects.Count.ToString() + "]=" + time_dif.ToString() + " sec";
			Trace.WriteLine(outstr);
			Trace.Unindent();
			fnt.Dispose();
			brs.Dispose();
			sf.Dispose();
			dbg_pen.Dispose();
			lbg.Dispose();
			return true;
		}

		#endregion
		/// <summary>
		/// загрузка и отображение растра на координате 0,0
		/// </summary>
		/// <param name="img">растр</param>
		public void LoadImage( Image img ) {
			// The old picture is disposed, so a caller must not keep using an image passed in
			// earlier.
			if ( picture != null ) {
				picture.Dispose();
			}
			picture = img;
			if ( ModelChangedEvent != null ) {
				ModelChangedEvent(this, new ModelChangedEventArgs(BoundingBox()));
			}
		}
		/// <summary>
		/// загрузка и отображение растра на координате 0,0
		/// по потоку
		/// </summary>
		/// <param name="stream">Stream</param>
		public void LoadImage( System.IO.Stream stream ) {
			if ( picture != null ) {
				picture.Dispose();
			}
			// GDI+ needs the stream to stay open for the life of the image.
			picture = Image.FromStream( stream );
			if ( ModelChangedEvent != null ) {
				ModelChangedEvent(this, new ModelChangedEventArgs(BoundingBox()));
			}
		}
		/// <summary>
		/// загрузка и отображение растра на координате 0,0
		/// с файла
		/// </summary>
		/// <param name="fname">имя файла растра</param>
		public void LoadImage( string fname ) {
			if ( picture != null ) {
				picture.Dispose();
			}
			// Image.FromFile keeps the file locked while the image lives.
			picture = Image.FromFile( fname );
			if ( ModelChangedEvent != null ) {
				ModelChangedEvent(this, new ModelChangedEventArgs(BoundingBox()));
			}
		}
	}
}
