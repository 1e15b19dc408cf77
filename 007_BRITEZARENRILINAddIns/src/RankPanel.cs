/*
 * Builds the panel's controls by calling InitializeComponent and exposes a ControlView property
 * that always returns null.
 */
using BRITEZA.RENRILIN.Entity;
using BRITEZA.RENRILIN.MVC.AddIn;

using BRITEZA.RENRILIN.Client.Common;
namespace BRITEZA.RENRILIN.AddIns
{
    partial class RankPanel
    {
        public RankPanel()
        {
            InitializeComponent();
        }
        #region 构造器
        public ControlView ControlView
        {
            get
            {
                return null;
            }
        }
        #endregion
    }
}
