// The start: a short client window that loads the add-ins through the stand-in host (stubs/Host.cs).
// Each argument is a document to open, e.g. "K线图 StockCode=SH:600000" "筹码分布"; with none, the saved documents open.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using BRITEZA.RENRILIN.AddIns;
using BRITEZA.RENRILIN.Entity.Interface;
using BRITEZA.RENRILIN.MVC.AddIn;

static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        Application.EnableVisualStyles();
        AddInHost host = new AddInHost(typeof(FnToolStripItem).Assembly);
        Form form = host.CreateWindow();
        // A Dot at the right of the menu bar.
        Dot dot = new Dot { Size = new Size(14, 14), FillColor = Color.LimeGreen, Anchor = AnchorStyles.Top | AnchorStyles.Right };
        dot.Location = new Point(form.ClientSize.Width - 24, 5);
        form.Controls.Add(dot);
        dot.BringToFront();
        string[] documents = args.Length > 0 ? args : File.Exists(AddInHost.DocumentsFile) ? File.ReadAllLines(AddInHost.DocumentsFile) : new string[0];
        form.Shown += (s, e) =>
        {
            ((IBusiness)host.Services[typeof(IBusiness)]).Login();
            host.LoadDocuments(documents);
        };
        Application.Run(form);
    }
}
