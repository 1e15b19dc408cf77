/*
 * Menu entry and shared entry point for the strategy management center. Clicking the item, or
 * publishing an event on the StgyToolStripItem topic, calls StrategyManager.Setup. Setup opens the
 * dialog modally, and each time the form raises ShowInStockBoard it turns the function ID and the
 * form's stock list into a document string for the add-in container. The function ID and container
 * are captured by that handler when Setup runs, so changing them while the dialog is open has no
 * effect on it.
 */
using System;
using System.Windows.Forms;

using BRITEZA.RENRILIN.AddIn;
using BRITEZA.RENRILIN.MVC.ToolBroker;
using BRITEZA.RENRILIN.IoC;

using ToolCenter.StgyManageCenter;

using BRITEZA.IndexCenterCore.Common;
using System.ComponentModel;
using BRITEZA.RENRILIN.MVC.EventBroker;
using BRITEZA.RENRILIN.Entity;
using BRITEZA.RENRILIN.Client.Common;
using StockInfo = BRITEZA.IndexCenterCore.Common.StockInfo;


namespace BRITEZA.RENRILIN.AddIns
{
    /// <summary>
    /// StgyToolStripMenuItem
    /// </summary>
    [BRITEZA.RENRILIN.AddIn.AddInToolStripItem("StgyToolStripMenuItem")]
    public class StgyToolStripMenuItem : ToolStripMenuItem
    {       
        private string functionId = string.Empty;

        [BRITEZA.RENRILIN.IoC.Dependency]
        public IAddInContainer AddInContainer
        {
            set { addInContainer = value; }
        }
        private IAddInContainer addInContainer;


        #region Properties
        //功能ID，由逗号分隔的三段组成
        [BRITEZA.RENRILIN.AddIn.AddInParameter()]
        [Browsable(false)]
        public string FunctionId
        {
            get { return functionId; }
            set { functionId = value; }
        }
        #endregion

        /// <summary>
        /// Lets a topic event run the same path as a click, including raising Click.
        /// </summary>
        [EventSubscription("topic://StgyToolStripItem")]
        public void OnClick(object sender,EventArgs e)
        {
            this.OnClick(e);
        }
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            StrategyManager.Setup(functionId, addInContainer);
        }
    }    
  
    /// <summary>
    /// 策略管理中心入口
    /// </summary>
    class StrategyManager
    {
        /// <summary>
        /// 进入选股
        /// </summary>
        /// <param name="functionId"></param>
        /// <param name="addInContainer"></param>
        public static void Setup(string functionId, IAddInContainer addInContainer)
        {
            Logic.Init();
            StgyToolCenterForm form = new StgyToolCenterForm();
            form.Icon = BRITEZA.RENRILIN.Entity.VersionUtility.GetObject<System.Drawing.Icon>("logo");
            // The handler can fire any number of times while the dialog is open, and each time it
            // calls LoadDocument once, built from the stocks passed in that event.
            form.ShowInStockBoard += delegate(object sender, BoardShowEventArgs eArgs)
            {
                 string[] funIdTokens = functionId.Split(',');

                 // Any other token count, including the empty default, skips loading without any
                 // message.
                 if (funIdTokens.Length == 3)
                 {
                     // For example, "A,B,{0}" gives "A B={0}". The result is then used as a format
                     // string, so {0} marks where the stock list goes, and without it the list is
                     // dropped.
                     string dnaString = string.Format("{0} {1}={2}", funIdTokens[0], funIdTokens[1], funIdTokens[2]);
                     string stockString = string.Empty;
                     // Two stocks, SHSE 600000 and SZSE 000001, give "SHSE,600000,SZSE,000001", so
                     // market and code become separate comma fields; an empty list gives an empty
                     // string.
                     for (int i = 0; i < eArgs.StockList.Count; i++)
                     {
                         if (i > 0)
                         {
                             stockString += ",";
                         }
                         stockString += TransStockCode(eArgs.StockList[i  ]);
                     }
                     // 加载板块文档
                     addInContainer.LoadDocument(string.Format(dnaString, stockString));
                 }
            };
            form.ShowDialog();
            form.Dispose();
        }


        /// <summary>
        /// 将股票信息转换为带市场前缀的代码
        /// </summary>
        /// <param name="si"></param>
        /// <returns></returns>
        static string TransStockCode(StockInfo si)
        {
            switch (si.MarketType)
            {
                case MarketType.SHSE:
                    return "SHSE," + si.StockCode;
                case MarketType.SZSE:
                    return "SZSE," + si.StockCode;
                // Other markets fall back to StockInfo.ToString(), whose text comes from StockInfo
                // itself rather than this prefix scheme.
                default:
                    return si.ToString();
            }
        }
    }
}
