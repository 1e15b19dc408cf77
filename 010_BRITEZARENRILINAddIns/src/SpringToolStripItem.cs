using System;
using System.Windows.Forms;
using System.Drawing.Design;
using BRITEZA.RENRILIN.IoC;
using BRITEZA.RENRILIN.AddIn;
using System.Drawing;
namespace BRITEZA.RENRILIN.AddIns
{
    /// <summary>
    /// Spacer that takes whatever width the other items leave free on its owner.
    /// </summary>
    [AddInToolStripItem("SpringToolStripItem")]
    public class SpringToolStripItem : ToolStripItem
    {
        public SpringToolStripItem()
        {
            this.AutoSize = false;
        }
        public override Size Size
        {
            get
            {
                // The width is recomputed on every read. With an owner width of 500 and other
                // items totalling 300, it is 500 - 13 - 300 = 187. With no owner it keeps its size.
                if (Owner == null)
                    return base.Size;
                int width = 13;
                foreach (ToolStripItem control in Owner.Items)
                {
                    if (!control.Equals(this))
                    {
                        width += control.Width;
                    }
                }
                base.Size = new Size(Owner.Width - width, base.Size.Height);
                return base.Size;
            }
            set
            {
                base.Size = value;
            }
        }
    }
}
