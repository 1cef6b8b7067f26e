/*
 * Opens a window filled with a ChartCanvas and adds one series for each file named on the command
 * line. Each line of a file is split on spaces or tabs, and only lines that give exactly two parts
 * become points. After every file is loaded, the view is recentred on index 0 of the first file's
 * series. The form then runs the message loop.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using CanvasControl;

namespace ChartDemo
{
    /// <summary>
    /// Plots each file named on the command line, one "x y" pair a line, as a series named after
    /// the file.
    /// </summary>
    public class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Form form = new Form();
            ChartCanvas chart = new ChartCanvas();
            chart.Dock = DockStyle.Fill;
            form.Controls.Add(chart);
            foreach (string fname in args)
            {
                ArrayList points = new ArrayList();
                foreach (string line in File.ReadAllLines(fname))
                {
                    // Empty entries are dropped, so runs of blanks or tabs before, between or
                    // after the two numbers still give two parts.
                    string[] xy = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    // Both parts are parsed with the invariant culture, so the decimal mark is
                    // always a dot. A two-part line whose parts are not numbers throws.
                    if (xy.Length == 2)
                        points.Add(new PointF(float.Parse(xy[0], CultureInfo.InvariantCulture),
                                              float.Parse(xy[1], CultureInfo.InvariantCulture)));
                }
                // The series is named after the file without its folder, and Recenter below uses
                // that same name.
                chart.AddData(points, Path.GetFileName(fname), "x", "y", 10, 10);
            }
            if (args.Length > 0)
                chart.Recenter(Path.GetFileName(args[0]), 0);
            Application.Run(form);
        }
    }
}
