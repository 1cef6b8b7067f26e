using System.Collections;
namespace CanvasControl
    {
    /// <summary>
    /// Per-series scaling and canvas ids. data is the list passed to AddData, not the copy drawn.
    /// </summary>
    public class CurveInfo
        {
        public double y_ratio;
        public double x_ratio;
        public int shape_id; // id of the polyline in canvas
        /// <summary>
        /// Not set by the constructor; AddData sets it.
        /// </summary>
        public int grid_id; // id of the grid in canvas
        public ArrayList data;
        public CurveInfo(double x_r, double y_r, int shape, ArrayList d)
            {
            x_ratio = x_r;
            y_ratio = y_r;
            shape_id = shape;
            data = d;
            }
        }
    }
