/*
 * Toolbar button that opens the strategy management center through StrategyManager.Setup, passing
 * its configured function ID and the add-in container it was given.
 */
using System;
using System.Windows.Forms;

using BRITEZA.RENRILIN.AddIn;
using BRITEZA.RENRILIN.MVC.ToolBroker;
using BRITEZA.RENRILIN.IoC;
using System.ComponentModel;

using ToolCenter.StgyManageCenter;

using BRITEZA.IndexCenterCore.Common;
using BRITEZA.RENRILIN.Client.Common;
using BRITEZA.RENRILIN.Entity;


namespace BRITEZA.RENRILIN.AddIns
{
    /// <summary>
    /// 策略管理中心ToolStrip
    /// </summary>
    [BRITEZA.RENRILIN.AddIn.AddInToolStripItem("StgyToolStripItem")]
    public partial class StgyToolStripItem : ToolStripButton
    {
        public StgyToolStripItem()
        {
            InitializeComponent();
            this.BackColor = System.Drawing.Color.Transparent;
        }

        /// <summary>
        /// Empty by default, which splits into a single token, so Setup never loads a board
        /// document unless FunctionId is set.
        /// </summary>
        private string functionId = string.Empty;

        /// <summary>
        /// Write-only; the stored container is read only by OnClick and stays null until assigned.
        /// </summary>
        [BRITEZA.RENRILIN.IoC.Dependency]
        public IAddInContainer AddInContainer
        {
            set { addInContainer = value; }
        }
        private IAddInContainer addInContainer;


        #region Properties

        [BRITEZA.RENRILIN.AddIn.AddInParameter()]
        [Browsable(false)]
        public new string Text
        {
            get { return base.Text; }
            set { base.Text = value; }
        }

        //功能ID，由逗号分隔的三段组成
        [BRITEZA.RENRILIN.AddIn.AddInParameter()]
        [Browsable(false)]
        public string FunctionId
        {
            get { return functionId; }
            set { functionId = value; }
        }

        #endregion
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // Both values are read at click time, so a FunctionId or container assigned after
            // construction is still used.
            StrategyManager.Setup(functionId, addInContainer);
        }
    }
}
