/*
 * Spatial index for one layer's items. The bounding box of those items is split into
 * m_grid_cell_div by m_grid_cell_div equal cells, and each cell lists the keys of items whose
 * bounding boxes reach it. create must run first to size and fill the grid. After that, moveObject
 * updates it as an item's box changes, getObjects returns candidate keys for a query rectangle,
 * and draw outlines the cells. The cell at row i, column j sits at index i*m_grid_cell_div + j in
 * m_objects_grid.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GeomModel
{
    public class ObjectsGrid
    {
        public void Clear()
        {
            m_objects_grid.Clear();
        }

        public int Count
        {
            get { return m_objects_grid.Count; }
        }

        public void draw(Graphics graphics, Matrix trans)
        {
            // Empty cells are outlined in yellow-green and occupied cells in green.
            Pen nopen = new Pen(Color.GreenYellow, 1);
            Pen yespen = new Pen(Color.Green, 1);

            for (int i = 0; i < m_grid_cell_div*m_grid_cell_div; i++)
            {
                int count = ((ArrayList) m_objects_grid[i]).Count;
                float y = m_grid_y + (i/m_grid_cell_div)*m_grid_dy;
                float x = m_grid_x + (i%m_grid_cell_div)*m_grid_dx;
                PointF[] arr = {new PointF(x, y),
                                new PointF(x + m_grid_dx, y + m_grid_dy)};
                // Only two opposite corners are transformed, so the drawn cell is always an
                // axis-aligned rectangle on screen.
                trans.TransformPoints(arr);
                Pen pen = nopen;
                if (count > 0)
                    pen = yespen;
                graphics.DrawRectangle(pen, arr[0].X, arr[0].Y, arr[1].X - arr[0].X, arr[1].Y - arr[0].Y);
            }
            nopen.Dispose();
            yespen.Dispose();
        }

        public bool moveObject(RectangleF old_box, RectangleF new_box, int shape_id)
        {
            // A new box that reaches outside the grid's extent empties the whole index instead of
            // growing it. Count then reads 0 until create runs again.
            if (m_grid_x > new_box.X || m_grid_y > new_box.Y ||
                m_grid_x + m_grid_w < new_box.X + new_box.Width ||
                m_grid_y + m_grid_h < new_box.Y + new_box.Height)
            {
                Clear();
                return true;
            }

            // Cell ranges come from truncating casts; right and bottom are then made exclusive by
            // adding one and clamped to the grid. Example: with m_grid_x=0 and m_grid_dx=2, a box
            // at X=3 with Width 2 gives left 1 and right (int)2.5+1 = 3, covering columns 1 and 2.
            int left = (int) ((old_box.X - m_grid_x)/m_grid_dx);
            int top = (int) ((old_box.Y - m_grid_y)/m_grid_dy);
            int right = (int) ((old_box.X + old_box.Width - m_grid_x)/m_grid_dx);
            int bottom = (int) ((old_box.Y + old_box.Height - m_grid_y)/m_grid_dy);
            right++;
            bottom++;
            if (left < 0)
                left = 0;
            if (right > m_grid_cell_div)
                right = m_grid_cell_div;

            if (top < 0)
                top = 0;
            if (bottom > m_grid_cell_div)
                bottom = m_grid_cell_div;

            // The id is first removed from every cell the old box covered, and only then added to
            // the cells of the new box.
            for (int i = top; i < bottom; i++)
                for (int j = left; j < right; j++)
                {
                    int indx = i*m_grid_cell_div + j;
                    if (indx < m_objects_grid.Count)
                    {
                        ArrayList l1 = (ArrayList) m_objects_grid[indx];
                        int p = l1.IndexOf(shape_id);
                        if (p >= 0)
                            l1.RemoveAt(p);
                    }
                }

            left = (int) ((new_box.X - m_grid_x)/m_grid_dx);
            top = (int) ((new_box.Y - m_grid_y)/m_grid_dy);
            right = (int) ((new_box.X + new_box.Width - m_grid_x)/m_grid_dx);
            bottom = (int) ((new_box.Y + new_box.Height - m_grid_y)/m_grid_dy);
            right++;
            bottom++;
            if (left < 0)
                left = 0;
            if (right > m_grid_cell_div)
                right = m_grid_cell_div;

            if (top < 0)
                top = 0;
            if (bottom > m_grid_cell_div)
                bottom = m_grid_cell_div;

            for (int i = top; i < bottom; i++)
                for (int j = left; j < right; j++)
                {
                    int indx = i*m_grid_cell_div + j;
                    if (indx < m_objects_grid.Count)
                    {
                        ArrayList l1 = (ArrayList) m_objects_grid[indx];
                        // The IndexOf check keeps each id at most once per cell.
                        if (l1.IndexOf(shape_id) < 0)
                            l1.Add(shape_id);
                    }
                }
            return true;
        }

        /// <summary>
        /// Returns the keys of items that share at least one cell with brect, each stored as both
        /// key and value. Duplicates across cells collapse and keys come out in ascending order. An
        /// item's own box may still miss brect, so these are candidates only.
        /// </summary>
        public SortedList getObjects(RectangleF brect)
        {
            SortedList list = new SortedList();
            int left = (int) ((brect.X - m_grid_x)/m_grid_dx);
            int top = (int) ((brect.Y - m_grid_y)/m_grid_dy);
            int right = (int) ((brect.Right - m_grid_x)/m_grid_dx);
            int bottom = (int) ((brect.Bottom - m_grid_y)/m_grid_dy);
            right++;
            bottom++;
            if (left < 0)
                left = 0;
            if (right > m_grid_cell_div)
                right = m_grid_cell_div;

            if (top < 0)
                top = 0;
            if (bottom > m_grid_cell_div)
                bottom = m_grid_cell_div;

            for (int i = top; i < bottom; i++)
                for (int j = left; j < right; j++)
                {
                    ArrayList l1 = (ArrayList) m_objects_grid[i*m_grid_cell_div + j];
                    foreach (int sh_id in l1)
                    {
                        if(!list.Contains(sh_id))
                            list.Add(sh_id, sh_id);
                    }
                }

            return list;
        }

        public RectangleF BoundingBox()
        {
            return new RectangleF(m_grid_x, m_grid_y, m_grid_w, m_grid_h);
        }

        public bool create(SortedList canvas_objects, CanvasLayer lay)
        {
            // Rebuilds from scratch. Only items whose layer is lay, compared by reference, are
            // counted and placed.
            m_objects_grid.Clear();
            int count = 0;
            foreach (int key in canvas_objects.Keys)
            {
                CanvasItem item = (CanvasItem) canvas_objects[key];
                if (item.layer == lay)
                    count++;
            }

            // There is one division per counted item, capped at 100, so 4 items give a 4x4 grid
            // and 500 give 100x100.
            if (count > 100)
                m_grid_cell_div = 100;
            else
                m_grid_cell_div = count;

            // An empty collection returns false and leaves the cell list empty.
            if (canvas_objects.Count == 0)
                return false;

            // Allocates div*(div+1)+1 cells, one row and one cell more than div*div. This keeps
            // indices in range for boxes that touch the far right or bottom edge, where the column
            // or row equals div.
            for (int i = 0; i < m_grid_cell_div*(m_grid_cell_div + 1) + 1; i++)
            {
                m_objects_grid.Insert(i, new ArrayList());
            }

            m_grid_x = m_grid_w = 0;
            m_grid_y = m_grid_h = 0;
            float right = m_grid_x;
            float bottom = m_grid_y;
            bool first = true;
            foreach (int key in canvas_objects.Keys)
            {
                CanvasItem item = (CanvasItem) canvas_objects[key];
                if (item.layer != lay)
                    continue;
                RectangleF r = item.boundingBox();
                // The first matching item sets the bounds; later items can only widen them.
                if (first)
                {
                    m_grid_x = r.Left;
                    m_grid_y = r.Top;
                    right = r.Right;
                    bottom = r.Bottom;
                    first = false;
                    continue;
                }

                // A box may reach past the bounds on both sides, so each side is tested.
                if (m_grid_x > r.Left)
                    m_grid_x = r.Left;
                if (right < r.Right)
                    right = r.Right;

                if (m_grid_y > r.Top)
                    m_grid_y = r.Top;
                if (bottom < r.Bottom)
                    bottom = r.Bottom;
            }

            m_grid_w = right - m_grid_x;
            m_grid_h = bottom - m_grid_y;
            // A zero extent, as when every box is the same single point, becomes 1 so that cell
            // sizes are never zero.
            if (m_grid_w == 0)
                m_grid_w = 1;
            if (m_grid_h == 0)
                m_grid_h = 1;
            m_grid_dx = m_grid_w/m_grid_cell_div;
            m_grid_dy = m_grid_h/m_grid_cell_div;

            foreach (int key in canvas_objects.Keys)
            {
                CanvasItem item = (CanvasItem) canvas_objects[key];
                if (item.layer != lay)
                    continue;
                RectangleF r = item.boundingBox();

                int left = (int) ((r.X - m_grid_x)/m_grid_dx);
                int top = (int) ((r.Y - m_grid_y)/m_grid_dy);
                int right1 = (int) ((r.X + r.Width - m_grid_x)/m_grid_dx);
                int bottom1 = (int) ((r.Y + r.Height - m_grid_y)/m_grid_dy);

                // The ranges here are inclusive; moveObject and getObjects instead add one and use
                // exclusive bounds clamped to div.
                for (int i = top; i <= bottom1; i++)
                    for (int j = left; j <= right1; j++)
                    {
                        int indx = i*m_grid_cell_div + j;
                        // Indices outside the cell list are skipped.
                        if (indx >= m_objects_grid.Count || indx < 0)
                            continue;
                        ArrayList l1 = (ArrayList) m_objects_grid[indx];
                        l1.Add(key);
                    }
            }
            return true;
        }

        ArrayList m_objects_grid = new ArrayList();
        /// <summary>
        /// Grid origin and size are in item coordinates, and m_grid_dx and m_grid_dy hold the cell
        /// size; create sets all of them.
        /// </summary>
        public float m_grid_x = 0;
        public float m_grid_y = 0;
        public float m_grid_w = 0;
        public float m_grid_h = 0;
        public float m_grid_dx = 0;
        public float m_grid_dy = 0;
        /// <summary>
        /// Stays at 20 until create sets it from the item count.
        /// </summary>
        public int m_grid_cell_div = 20;
    }
}
