/*
 * Holds one layer's items, drawing colours, scale range and spatial grid, plus a shared table of
 * shape labels. Each distinct label text is stored once: m_string_list maps a string id to its
 * text, and m_id_to_string_map maps a shape id to a string id. Several shapes can therefore point
 * at one entry.
 */
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GeomModel
{
    public class CanvasLayer
    {
        #region master items methods
        public Color LabelColorBg
        {
            get { return m_label_color_bg; }
            set { m_label_color_bg = value; }
        }

        public Color LabelColor
        {
            get { return m_label_color; }
            set { m_label_color = value; }
        }

        public bool FillLabelBg
        {
            get { return m_fill_label_bg; }
            set { m_fill_label_bg = value; }
        }

        /// <summary>
        /// Returns "none" for an unlabelled shape, which cannot be told apart from a shape labelled
        /// "none". Use ShapeHasLabel to make that distinction.
        /// </summary>
        public string ShapeGetLabel(int shape_id)
        {
            if (!m_id_to_string_map.ContainsKey(shape_id))
                return "none";
            return (string) m_string_list[(int) m_id_to_string_map[shape_id]];
        }

        public bool ShapeHasLabel(int shape_id)
        {
            return m_id_to_string_map.ContainsKey(shape_id);
        }

        /// <summary>
        /// Removes the shape's label; the text goes too once no other shape uses it.
        /// </summary>
        public bool ShapeDeleteLabel(int shape_id)
        {
            if (!m_id_to_string_map.ContainsKey(shape_id))
                return false;
            int x = (int) m_id_to_string_map[shape_id];

            m_id_to_string_map.Remove(shape_id);
            // ContainsValue scans every shape mapping. Example: shapes 3 and 7 both use string id
            // 0; deleting 3 keeps the text, and deleting 7 afterwards removes it.
            if (!m_id_to_string_map.ContainsValue(x))
                m_string_list.RemoveAt(m_string_list.IndexOfKey(x));
            return true;
        }

        public bool ShapeAddLabel(int shape_id, string label)
        {
            // IndexOfValue compares texts with Equals, so an identical text reuses its existing
            // string id instead of adding a second entry.
            int indx = m_string_list.IndexOfValue(label);
            int string_id = curr_string_id;
            if (indx >= 0)
            {
                string_id = (int) m_string_list.GetKey(indx);
            }
            else
            {
                // New ids come from a counter that only grows, so an id removed by
                // ShapeDeleteLabel is never handed out again.
                m_string_list.Add(string_id = curr_string_id++, label);
            }

            // Relabelling only repoints the shape. The text it used before stays in m_string_list
            // even when no shape refers to it any more.
            if (m_id_to_string_map.ContainsKey(shape_id))
            {
                m_id_to_string_map[shape_id] = string_id;
            }
            else
            {
                m_id_to_string_map.Add(shape_id, string_id);
            }
            return true;
        }

        private SortedList m_string_list = new SortedList();
        private SortedList m_id_to_string_map = new SortedList();

        public Color FillColor
        {
            get { return bg_color; }
            set { bg_color = value; }
        }

        public bool Fill
        {
            get { return m_fill; }
            set { m_fill = value; }
        }

        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        public ObjectsGrid Grid
        {
            get { return m_objects_grid; }
        }

        public double MinScale
        {
            get { return visiableOnScale; }
            set { visiableOnScale = value; }
        }

        public double MaxScale
        {
            get { return m_max_scale; }
            set { m_max_scale = value; }
        }

        public float LineWidth
        {
            // The width is stored as a double and narrowed to float on read.
            get { return (float) line_width; }
            set { line_width = value; }
        }

        public bool Visiable
        {
            get { return visiable; }
            set { visiable = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        #endregion

        public CanvasLayer(string n, Color col, int z, bool v)
        {
            name = n;
            color = col;
            // The integer z becomes MinScale, while MaxScale starts at -1.
            visiableOnScale = z;
            visiable = v;
            itemsList = new ArrayList();
            // The grid starts empty; ObjectsGrid.create fills it from a collection of items.
            m_objects_grid = new ObjectsGrid();
        }

        public void add(CanvasItem i)
        {
            itemsList.Add(i);
        }

        public ArrayList getItems()
        {
            // Returns the live list, so a caller that changes it changes the layer's contents.
            return itemsList;
        }

        private int curr_string_id = 0;
        private double m_max_scale = -1;
        private double visiableOnScale = 0;
        public int Order = 0;
        private double line_width = 2;
        private bool visiable = true;
        private bool m_fill = false;
        private Color color = Color.Purple;
        private Color bg_color = Color.GreenYellow;
        private Color m_label_color = Color.Black;
        private Color m_label_color_bg = Color.WhiteSmoke;
        private bool m_fill_label_bg = true;
        private ObjectsGrid m_objects_grid;

        private ArrayList itemsList;
        private string name;
    }
}
