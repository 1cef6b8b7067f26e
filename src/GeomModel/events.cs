/*
 * Defines the EventArgs payloads sent with model, layer, measurement, item, coordinate and view
 * notifications. Each class only stores its constructor arguments in public fields.
 */
using System;
using System.Drawing;

namespace GeomModel
{
    public class ModelChangedEventArgs : EventArgs
    {
        public RectangleF  rect;

        public ModelChangedEventArgs(RectangleF r)
        {
            rect = r;
        }
    }

    public class LayerEventArgs : EventArgs
    {
        public CanvasLayer lay;
        public LayerEventArgs(CanvasLayer l)
        {
            lay = l;
        }
    }

    public class MesureEventArgs : EventArgs
    {
        public PointF p1, p2;
        public MesureEventArgs(PointF p_1, PointF p_2)
        {
            p1 = p_1;
            p2 = p_2;
        }
    }

    public class ItemEventArgs : EventArgs
    {
        public int indx;

        public ItemEventArgs(int i)
        {
            indx = i;
        }
    }

    public class CoordEventArgs : EventArgs
    {
        public float X, Y;
        /// <summary>
        /// Colour channels are plain ints, and nothing here limits them to 0-255.
        /// </summary>
        public int R, G, B;

        public CoordEventArgs(float x, float y, int r, int g, int b)
        {
            X = x;
            Y = y;
            R = r;
            G = g;
            B = b;
        }
    }

    public class ViewEventArgs : EventArgs
    {
        /// <summary>
        /// Typed as Object, so handlers must cast it to the view type they expect.
        /// </summary>
        public Object m_view;
        public RectangleF m_rect;

        public ViewEventArgs(Object v, RectangleF r)
        {
            m_view = v;
            m_rect = r;
        }
    }     
}
