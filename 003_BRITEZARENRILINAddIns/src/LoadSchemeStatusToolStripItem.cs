using System;
using System.Drawing;
using System.Windows.Forms;
using BRITEZA.RENRILIN.AddIn;
using BRITEZA.RENRILIN.Client.Common;
using BRITEZA.RENRILIN.IoC;
using BRITEZA.RENRILIN.MVC.EventBroker;

namespace BRITEZA.RENRILIN.AddIns
{
    [AddInToolStripItem("加载功能方案状态")]
    public class LoadSchemeStatusToolStripItem : ToolStripLabel
    {
        public LoadSchemeStatusToolStripItem()
            : base()
        {
            this.InitializeComponent();
        }
        private void InitializeComponent()
        {
            Font = new Font("宋体", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(134)));
            this.ForeColor = System.Drawing.SystemColors.InactiveCaption;
        }

        /// <summary>
        /// Progress may arrive off the UI thread, so the cursor, text and visibility updates go
        /// through Owner.Invoke when required. The label shows each message while loading and the
        /// last one after. Nothing happens while the label is not on a tool strip.
        /// </summary>
        [EventSubscription("topic://BRITEZA.RENRILIN.Interface/AddIn/OnLoad")]
        public void OnLoadFunctionScheme(Object sender, DataEventArgs<ProgressData> e)
        {
            if ((this.Owner != null))
            {
                // The cursor goes back to default only when Current equals Count (for example 5 of
                // 5). Any other pair shows the wait cursor.
                if (this.Owner.InvokeRequired)
                {
                    this.Owner.Invoke(new Action<ProgressData>((data) =>
                    {
                        this.Owner.FindForm().Cursor = (data.Current == data.Count) ? Cursors.Default : Cursors.WaitCursor;
                        this.Text = data.Message;
                        this.Visible = true;
                        this.Owner.Refresh();
                    }), e.Data);

                }
                else
                {
                    this.Owner.FindForm().Cursor = (e.Data.Current == e.Data.Count) ? Cursors.Default : Cursors.WaitCursor;
                    this.Text = e.Data.Message;
                    this.Visible = true;
                    this.Owner.Refresh();
                }
            }
        }
    }
}
