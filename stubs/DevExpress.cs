// Stand-in for DevExpress WinForms: the vertical scroll bar (on the Windows Forms one) and the default look and feel (the skin by name).
using System;
using System.ComponentModel;

namespace DevExpress.LookAndFeel
{
    /// <summary>The look and feel of DevExpress controls: the skin they draw with, by name.</summary>
    public class UserLookAndFeel
    {
        public string SkinName { get; set; }
    }

    /// <summary>The application's default look and feel, one for all DevExpress controls.</summary>
    public class DefaultLookAndFeel : Component
    {
        static readonly UserLookAndFeel lookAndFeel = new UserLookAndFeel { SkinName = "DevExpress Style" };

        public DefaultLookAndFeel(IContainer container)
        {
            container.Add(this);
        }

        public UserLookAndFeel LookAndFeel
        {
            get { return lookAndFeel; }
        }
    }
}

namespace DevExpress.XtraEditors
{
    /// <summary>A vertical scroll bar whose Value, set out of range, stops at the nearer end instead of throwing.</summary>
    public class VScrollBar : System.Windows.Forms.VScrollBar
    {
        /// <summary>Runs the method on the bar's thread, at once when called there (also before the bar has a window).</summary>
        public new object Invoke(Delegate method)
        {
            return InvokeRequired ? base.Invoke(method) : method.DynamicInvoke();
        }

        public new int Value
        {
            get { return base.Value; }
            set { base.Value = Math.Max(Minimum, Math.Min(value, Maximum - LargeChange + 1)); }
        }
    }
}
