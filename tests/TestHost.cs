using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BRITEZA.RENRILIN.AddIns;
using BRITEZA.RENRILIN.MVC.AddIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>The stand-in host with its window shown, as the example starts it.</summary>
    public sealed class TestHost : IDisposable
    {
        public readonly AddInHost Host = new AddInHost(typeof(FnToolStripItem).Assembly);
        public readonly Form Window;

        public TestHost()
        {
            Window = Host.CreateWindow();
            // Away from the screen, so the pointer of the X server never moves a chart's cursor.
            Window.StartPosition = FormStartPosition.Manual;
            Window.Location = new Point(-3000, -3000);
            Window.Show();
            Application.DoEvents();
        }

        public T Open<T>(string document) where T : Control
        {
            T view = (T)Host.Open(document);
            Application.DoEvents();
            return view;
        }

        public T Item<T>() where T : ToolStripItem
        {
            foreach (Control c in Window.Controls)
            {
                ToolStrip strip = c as ToolStrip;
                if (strip == null)
                    continue;
                foreach (ToolStripItem i in strip.Items)
                {
                    if (i is T)
                        return (T)i;
                    ToolStripMenuItem m = i as ToolStripMenuItem;
                    if (m != null)
                        foreach (ToolStripItem d in m.DropDownItems)
                            if (d is T)
                                return (T)d;
                }
            }
            return null;
        }

        /// <summary>The image that a chart shows, drawn again now.</summary>
        public static Bitmap Image(Control chart)
        {
            chart.GetType().GetMethod("Draw", Type.EmptyTypes).Invoke(chart, null);
            Application.DoEvents();
            for (Type t = chart.GetType(); t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethod("GetImage", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (m != null)
                    return (Bitmap)m.Invoke(chart, null);
            }
            return null;
        }

        /// <summary>The lines of text (bands of pixel rows less than 6 apart) drawn in the colour.</summary>
        public static int CountBands(Bitmap bmp, Color color)
        {
            return CountBands(bmp, new Rectangle(Point.Empty, bmp.Size), c => c.ToArgb() == color.ToArgb());
        }

        /// <summary>The lines drawn (bands of pixel rows less than 6 apart) in area, where a pixel matches.</summary>
        public static int CountBands(Bitmap bmp, Rectangle area, Func<Color, bool> match)
        {
            area.Intersect(new Rectangle(Point.Empty, bmp.Size));
            int bands = 0, last = -100;
            for (int y = area.Top; y < area.Bottom; y++)
            {
                bool found = false;
                for (int x = area.Left; x < area.Right && !found; x++)
                    found = match(bmp.GetPixel(x, y));
                if (!found)
                    continue;
                if (y - last >= 6)
                    bands++;
                last = y;
            }
            return bands;
        }

        /// <summary>Runs the action on another thread, with cross-thread use of controls refused, while this one handles its
        /// window's messages; returns what the action threw.</summary>
        public static Exception OnAnotherThread(System.Action action)
        {
            Exception error = null;
            Control.CheckForIllegalCrossThreadCalls = true;
            try
            {
                Thread other = new Thread(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                });
                other.Start();
                while (other.IsAlive)
                    Application.DoEvents();
            }
            finally
            {
                Control.CheckForIllegalCrossThreadCalls = false;
            }
            return error;
        }

        /// <summary>Closes the window and every form its views left open (floating windows, readers).</summary>
        public void Dispose()
        {
            Window.Dispose();
            foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                f.Dispose();
            Application.DoEvents();
        }
    }
}
