/*
 * Abstract base for shapes held by a CanvasLayer that can be drawn, selected and moved. Subclasses
 * supply geometry, drawing and hit testing, and the virtual methods give default behaviour for
 * point-like items.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;

namespace GeomModel
{
    public abstract class CanvasItem
    {
        /// <summary>
        /// The owning layer. ObjectsGrid.create compares it by reference to choose which items to
        /// index.
        /// </summary>
        public CanvasLayer layer = null;

        protected CanvasItem()
        {
        }

        public abstract RectangleF boundingBox();

        public abstract float X();

        public abstract float Y();

        public abstract void move(PointF p);

        public abstract void moveBy(float x, float y);

        public abstract void draw(Graphics graph, Matrix trans);

        public abstract bool isCloseToPoint(PointF pnt, float dist);

        public abstract bool isSelected();

        public abstract void select(bool m);

        /// <summary>
        /// Returns a list holding one inner list, the same shape that Geom.ClipPolylineOnRectangle
        /// returns. The inner list holds (X(), Y()) when r contains it and is empty otherwise, so
        /// the outer Count is always 1.
        /// </summary>
        public virtual ArrayList getBoundedPoints(RectangleF r)
        {
            ArrayList arr = new ArrayList();
            ArrayList l = new ArrayList();
            PointF p = new PointF(X(), Y());

            if (r.Contains(p))
                    {
                        l.Add(p);
                    }
            arr.Add(l);
            return arr;
        }

        public virtual void rotate(double angle)
        {
        }

        public virtual void resize(RectangleF r)
        {
        }

        /// <summary>
        /// These defaults change nothing and report success.
        /// </summary>
        public virtual bool createFromLine(PointF p1, PointF p2)
        {
            return true;
        }

        public virtual bool createFromPolyline(ArrayList pl)
        {
            return true;
        }

        public virtual bool createFromRectangle(RectangleF r)
        {
            return true;
        }
   }
}
