/*
 * Shows the F10 text for one instrument under a title bar made of NavLogo (code and name),
 * TitleLogo (section titles) and ChangeLogo (neighbouring instruments). The .f10 and .txt files
 * for the current code are read from a folder under the application base directory; they are
 * downloaded when missing or when their write day differs from the market date, and read again
 * once both downloads finish. The index records parsed from the .f10 data give each section's file
 * path, offset and length, and a section's text goes into the read-only box when its title is
 * clicked. The shown code changes through StockCode, SetStock, Ctrl+PageUp/PageDown or ChangeLogo
 * clicks; InitF10Data compares it with preStockCode to decide whether to reload. Style must be
 * injected before OnLoad, since InitStyle reads it.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Net;
using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics;
using BRITEZA.RENRILIN.AddIn;
using BRITEZA.RENRILIN.IoC;
using BRITEZA.RENRILIN.Entity;
using BRITEZA.RENRILIN.Client.Common;
using BRITEZA.XTrend.ZLib;
using BRITEZA.XTrend.Core;

namespace BRITEZA.RENRILIN.AddIns
{    
    [AddInPart("F10", "Common", "dev", "1.0", "", "F10")] 
    public partial class F10 : UserControl
    {
        #region Fields --------------------------------------------------------
        /// <summary>
        /// Native user32 call that hides the caret of the given window; it is used to keep the
        /// read-only text box free of a blinking cursor.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern long HideCaret(IntPtr hwnd);
        /// <summary>
        /// Downloads still pending for the current code: ReadF10Datas sets it to 2, each matching
        /// completed download lowers it, and the files are read again when it reaches 0.
        /// </summary>
        private int count = 0;
        /// <summary>
        /// Holds the bytes of the current .f10 and .txt data and parses the header, records and
        /// section text from them.
        /// </summary>
        private F10FileManager f10 = new F10FileManager();        
        /// <summary>
        /// 当前股票代码
        /// </summary>
        private StockCode stockCode = new StockCode(ExchangeType.SSE, "600000");
        
        /// <summary>
        /// 上一股票代码(方便切换股票)。
        /// </summary>
        private StockCode preStockCode;

        /// <summary>
        /// Header and record table of the loaded .f10 data; records[i] is the section that
        /// TitleLogo index i stands for.
        /// </summary>
        private IndexHead head;
        private IndexRecord[] records;
       
        private Style style;
        
        /// <summary>
        /// Key help appended under every displayed section.
        /// </summary>
        private const string HintText = "\n\n提示:空格键/→到下一分类,退格键/←到上一分类,"
+ "Ctrl+PageUp/PageDown到上/下股票";

        #endregion
           
        /// <summary>
        /// F10系统F10大框架已经确定，标题框和内容框,还有证券代码的导航框
        /// 1.F10初始化状态为空，只有当证券代码发生变化时，F10要作出相应的变化．
        /// </summary>
        #region Constructors --------------------------------------------------
        public F10()
        {
            InitializeComponent();
            // A title click shows the section at titleLogo.Index, looked up in records; a negative
            // index leaves the text as it is.
            titleLogo.OnTitleClick += delegate
                {
                    if (titleLogo.Index >= 0)
                    {
                        jTextBoxContent.Text = f10.ReadFileContent(f10.ChangeArrayToString(records[titleLogo.Index].FilePath),
                            records[titleLogo.Index].Offset, records[titleLogo.Index].Length);
                        jTextBoxContent.Text += HintText;
                    }
                };
            // UpSecurityData sets StockCode, which already reloads; the following InitF10Data
            // finds preStockCode equal to the new code, so it only reapplies the style and
            // rebuilds ChangeLogo.
            changeLogo.UpChangedStocks += delegate
            {
                UpSecurityData();
                InitF10Data();
            };
            changeLogo.DownChangedStocks += delegate
            {
                DownSecurityData();
                InitF10Data();
            };
        }
        #endregion

        #region Private Method ------------------------------------------------
        //改写窗口消息处理程序
        protected override void WndProc(ref Message m)
        {
            // The caret is hidden after every message the control handles, as messages can make it
            // visible again.
            base.WndProc(ref m);
            HideCaret(this.Handle);                       
        }
        
        protected override void OnLoad(EventArgs e)
        {            
            base.OnLoad(e);            
            // ChangeLogo is filled before the data, then InitF10Data loads the starting code and
            // fills it again.
            InitChangeLogo();            
            InitF10Data();
        }

        /// <summary>
        /// Write-only, set by the container; nothing guards against it being missing, so InitStyle
        /// needs it set before OnLoad.
        /// </summary>
        [Dependency]
        public Style Style
        {
            set { style = value; }
        }        
        #endregion

        #region Properties ----------------------------------------------------
        [Browsable(false)]
        [AddInParameterAttribute]
        public StockCode StockCode
        {
            get
            {
                return stockCode;
            }
            set
            {
                // Assigning the same code again does nothing: no reload and no StockChanged.
                if (!stockCode.Equals(value))
                {
                    // Codes from the OF exchange are not shown themselves; a fixed SZSE code is
                    // used in their place, and that code is what StockChanged reports.
                    if (value.Exchange == ExchangeType.OF)
                        stockCode = new StockCode(ExchangeType.SZSE, "399300");
                    else
                        stockCode = value;
                    // Reload runs before StockChanged is raised, so subscribers see the control
                    // already showing the new code.
                    InitF10Data();                    
                    if (StockChanged != null)
                    {
                        StockChanged(this, new DataEventArgs<StockCode>(stockCode));
                    }
                }
            }
        }

        [LinkageEventPublicationAttribute("切换证券代码")]
        public event EventHandler<DataEventArgs<StockCode>> StockChanged;        
       
        [LinkageEventSubscriptionAttribute("设置证券代码")]
        public void SetStock(object sender, DataEventArgs<StockCode> e)
        {
            // Unlike the StockCode setter, an OF code is ignored and the current code stays;
            // InitF10Data still runs, but with preStockCode unchanged it only restyles and
            // rebuilds ChangeLogo. StockChanged is not raised here.
            if (!stockCode.Equals(e.Data))
            {
                if (e.Data.Exchange != ExchangeType.OF)
                {
                    stockCode = e.Data;
                }               
                InitF10Data();
            }
        }       
        #endregion 

        #region F10数据初始化
        /// <summary>
        /// F10数据头信息及标题栏信息初始化
        /// </summary>
        private void InitF10Data()
        {

            // Style is reapplied on every call, even when no reload is needed.
            InitStyle();
            // preStockCode starts empty, so the first call always loads.
            if (preStockCode.IsEmpty)
            {
                preStockCode = stockCode;
                StockData stockData = StockDA.Get(stockCode);
                StockInfo stockInfo = stockData.Get<StockInfo>();
                navLogo.Init(stockCode.StockId, stockInfo.Symbol);
                titleLogo.Clear();                
                jTextBoxContent.Clear();
                ReadF10Datas();
            }
            else if (!preStockCode.StockId.Equals(stockCode.StockId) || !preStockCode.Exchange.Equals(stockCode.Exchange))
            {
                // Reloads only when the exchange or the id differs from the code last loaded;
                // clearing the titles and text first keeps sections of the old code from showing
                // while new data is read or downloaded.
                preStockCode = stockCode;
                StockData stockData = StockDA.Get(stockCode);
                StockInfo stockInfo = stockData.Get<StockInfo>();
                navLogo.Init(stockCode.StockId, stockInfo.Symbol);
                titleLogo.Clear();                
                jTextBoxContent.Clear();
                ReadF10Datas();
            }
            // Runs on every call, so the neighbour names follow the current code even when no
            // reload happened.
            InitChangeLogo();
        }

        private void InitStyle()
        {
            BackColor = style.BackColor;
            jTextBoxContent.BackColor = style.BackColor;
            jTextBoxContent.ForeColor = style.TitleColor;
            titleLogo.InitStyle(style);
            changeLogo.InitStyle(style);
            navLogo.InitStyle(style);
        }

        private void ReadF10Datas()
        {
            // Files are named after the id alone; both exchanges share the same folder.
            string physicalPath = GetF10FilePath(string.Format("{0}.{1}", stockCode.StockId, "f10"));
            string physicalPath_Content = GetF10FilePath(string.Format("{0}.{1}", stockCode.StockId, "txt"));

            StockData data = StockDA.Get(stockCode);
            // Index instruments keep their files in the Index subfolder instead.
            if (data != null && data.Get<StockInfo>().InstrumentType == InstrumentType.Index)
            {
                physicalPath = GetF10FilePath(string.Format("{0}.{1}", stockCode.StockId, "f10"), true);
                physicalPath_Content = GetF10FilePath(string.Format("{0}.{1}", stockCode.StockId, "txt"), true);
            }

            // Whatever files exist locally are shown at once; a download started below replaces
            // them later through ReadFile.
            ReadFile();

            MarketInfo mInfo = data.Get<MarketInfo>();
            String date = mInfo.OrigDate.ToString();
            // With no market date, today is built as year plus two-digit month and day, so the
            // string has eight digits like the stored form.
            if (mInfo.OrigDate == 0)
            {
                date = DateTime.Now.Year + string.Format("{0:d2}{1:d2}", DateTime.Now.Month, DateTime.Now.Day);
            }

            // A download starts when either file is missing or when the .f10 file's last write day
            // differs from the date's day; for an eight-digit yyyyMMdd string, Substring(6) is the
            // last two digits, the day of month. Only the day is compared, not month or year.
            if (!File.Exists(physicalPath) || !File.Exists(physicalPath_Content) || (date.Length >= 6 && File.GetLastWriteTime(physicalPath).Day != System.Convert.ToInt32(date.Substring(6))))
            {
                // A configured F10Address wins; otherwise the built-in address is used as the
                // base.
                string directory = VersionUtility.GetObject<string>("F10Address") ?? "http://203.0.113.10/F10Data/JLF10/";

                // The exchange picks the remote subfolder; for any other exchange the base address
                // is used as is.
                if (stockCode.Exchange == ExchangeType.SSE)
                {
                    directory += "sourceSHa/";
                }
                else if (stockCode.Exchange == ExchangeType.SZSE)
                {
                    directory += "sourceSZa/";
                }

                string physicalPath_1 = string.Format("{0}{1}.{2}", directory, stockCode.StockId, "f10");

                string physicalPath_C = string.Format("{0}{1}.{2}", directory, stockCode.StockId, "txt");

                // Set before either download starts so that ReadFile runs only after both files
                // are written.
                count = 2;

                DownLoadFile(physicalPath_1, physicalPath);
                DownLoadFile(physicalPath_C, physicalPath_Content);
            }
        }

        private void ReadFile()
        {
            String physicalPath = GetF10FilePath(string.Format("{0}.{1}", stockCode.StockId, "f10"));
            String physicalPath_Content = GetF10FilePath(string.Format("{0}.{1}", stockCode.StockId, "txt"));
            StockData data = StockDA.Get(stockCode);
            if (data != null && data.Get<StockInfo>().InstrumentType == InstrumentType.Index)
            {
                physicalPath = GetF10FilePath(string.Format("{0}.{1}", stockCode.StockId, "f10"), true);
                physicalPath_Content = GetF10FilePath(string.Format("{0}.{1}", stockCode.StockId, "txt"), true);
            }
            if (File.Exists(physicalPath)
                && File.Exists(physicalPath_Content))
            {
                f10.AllBytes = Output(File.ReadAllBytes(physicalPath));
                f10.Contents = Output(File.ReadAllBytes(physicalPath_Content));
                head = f10.ReadF10FileTitle();
                if (f10.AllBytes.Length > 0 && head.IdxNum > 0)
                {
                    records = new IndexRecord[head.IdxNum];
                    //获取索引记录表 
                    for (int i = 0; i < head.IdxNum; i++)
                    {
                        records[i] = f10.ReadSingleF10FileRecord(i);
                    }
                    
                    titleLogo.Init(head.IdxNum, records);
                    jTextBoxContent.Text = f10.ReadFileContent(f10.ChangeArrayToString(records[0].FilePath), records[0].Offset, records[0].Length);
                }
            }
            jTextBoxContent.Text += HintText;
        }

        private void DownLoadFile(string path, string physicalPath)
        {
            WebClient wc = null;
            Uri uri = null;
            try
            {

                uri = new Uri(path);
                wc = new WebClient();
                wc.Encoding = Encoding.Default;
                // The current code travels as UserState, so handlers can tell whether the download
                // still belongs to the code on screen after the user has switched.
                wc.DownloadDataAsync(uri, stockCode);
                wc.DownloadDataCompleted += delegate(object sender, DownloadDataCompletedEventArgs e)
                {
                    // A failed or cancelled download has no Result: the files read before stay shown.
                    if (e.Error == null && !e.Cancelled && ((StockCode)e.UserState).Equals(stockCode))
                    {
                        // Results for a code that is no longer current are dropped and do not
                        // lower count.
                        count--;
                        if (File.Exists(physicalPath))
                        {
                            File.Delete(physicalPath);
                        }
                        // The old file is deleted first because CreateNew fails when the file
                        // exists.
                        using (FileStream fs = new FileStream(physicalPath, FileMode.CreateNew))
                        {
                            fs.Write(e.Result, 0, e.Result.Length);
                        }
                        // The first finished download only writes its file; the second one
                        // triggers the read of both.
                        if (count == 0)
                        {
                            ReadFile();
                        }
                    }
                };

                wc.DownloadProgressChanged += delegate(object sender, DownloadProgressChangedEventArgs e)
                {
                    // Progress text replaces the content only while the download still matches the
                    // current code.
                    StockCode downloadStockCode = (StockCode)e.UserState;
                    if (downloadStockCode.Equals(stockCode))
                    {
                        jTextBoxContent.Text = string.Format("完成 {0} 下载进度{1}%"
                            , downloadStockCode.StockId, e.ProgressPercentage);
                    }
                };
            }
            catch (WebException ex)
            {
                // Only WebException is caught, and it is only written to debug output; the content
                // keeps what ReadFile put there.
                Debug.WriteLine(ex);
            }
        }

        private string GetF10FilePath(string id)
        {
            String physicalPath = String.Empty;
            // GetDirectoryName drops the trailing separator, giving StockData\F10 under the base
            // directory; the folder is created on demand so later writes do not fail.
            string folder1 = Path.Combine((AppDomain.CurrentDomain.BaseDirectory), Path.GetDirectoryName(@"StockData\F10\"));
            if (!Directory.Exists(folder1))
            {
                Directory.CreateDirectory(folder1);
            }
            physicalPath = Path.Combine(folder1, id);

            return physicalPath;
        }

        private string GetF10FilePath(string id, bool flag)
        {
            String physicalPath = String.Empty;
            // Same as the overload above but under StockData\F10\Index; every call with the extra
            // argument uses this folder, whatever its value.
            string folder1 = Path.Combine((AppDomain.CurrentDomain.BaseDirectory), Path.GetDirectoryName(@"StockData\F10\Index\"));
            if (!Directory.Exists(folder1))
            {
                Directory.CreateDirectory(folder1);
            }
            physicalPath = Path.Combine(folder1, id);

            return physicalPath;
        }

        private void InitChangeLogo()
        {
            // Offset -1 is the previous code and +1 the next one; their symbols label the ▲ and ▼
            // rows.
            StockCode up = StockDA.Next(stockCode, -1);
            StockCode down = StockDA.Next(stockCode, 1);

            StockData upData = StockDA.Get(up);
            StockData downData = StockDA.Get(down);
            
            changeLogo.Init(upData.Get<StockInfo>().Symbol, downData.Get<StockInfo>().Symbol);            
        }

        private void DownSecurityData()
        {
            // Moves one code forward: the new current code is Next(+1), and the following one is
            // looked up for the ▼ row, while the code being left becomes the ▲ row.
            StockCode up = StockDA.Next(stockCode, 1);
            StockCode down = StockDA.Next(up, 1);
            
            StockData upData = StockDA.Get(up);
            StockData downData = StockDA.Get(down);
            StockData stockData = StockDA.Get(stockCode);
            changeLogo.Init(stockData.Get<StockInfo>().Symbol, downData.Get<StockInfo>().Symbol);
            // Going through the property reloads and raises StockChanged; that reload ends in
            // InitChangeLogo, which rebuilds the labels from the new code.
            StockCode = up;
        }

        private void UpSecurityData()
        {
            // Mirror of DownSecurityData: the new current code is Next(-1), the one before it
            // fills the ▲ row and the code being left fills the ▼ row.
            StockCode up = StockDA.Next(stockCode, -1);
            StockCode down = StockDA.Next(up, -1);

            StockData upData = StockDA.Get(up);
            StockData downData = StockDA.Get(down);
            StockData stockData = StockDA.Get(stockCode);
            changeLogo.Init(downData.Get<StockInfo>().Symbol, stockData.Get<StockInfo>().Symbol);
            StockCode = up;
        }
        #endregion

        #region JTextBox事件方法
        /// <summary>
        /// jTextBoxContent jTextBox控件事件方法
        /// 解决jTextBoxContent得到焦点时光标会出现问题
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void jTextBoxContent_Click(object sender, EventArgs e)
        {
            // Clicking gives the box focus, which can show the caret again.
            HideCaret(jTextBoxContent.Handle);
        }

        /// <summary>
        /// 按键盘时引起事件
        /// 交换F10
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void jTextBoxContent_KeyDown(object sender, KeyEventArgs e)
        {
            // Section keys go to TitleLogo, which moves its selection; section text changes only
            // through its title events.
            if (e.KeyCode == Keys.Back || e.KeyCode == Keys.Space || e.KeyCode == Keys.Right || e.KeyCode == Keys.Left)
            {
                titleLogo.OnTitleKeyDown(e);
            }
            else if (e.KeyCode == Keys.Next && Control.ModifierKeys == Keys.Control)
            {
                // Keys.Next is PageDown and must be pressed with Ctrl alone, since ModifierKeys
                // must equal Control exactly; Handled stops the box from scrolling too.
                DownSecurityData();
                InitF10Data();                
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Prior && Control.ModifierKeys == Keys.Control)
            {
                // Keys.Prior is PageUp, handled the same way as the block above but moving back.
                UpSecurityData();
                InitF10Data();
                e.Handled = true;
            }
        }
        #endregion

        #region 解压方法
        private byte[] Output(byte[] source)
        {
            byte[] cnext = null;
            using (MemoryStream msinput = new MemoryStream(source))
            {
                // The whole source is copied into bytebuffer so the first four bytes can be
                // skipped.
                int m_buffer = Convert.ToInt32(msinput.Length);
                byte[] bytebuffer = new byte[m_buffer];
                msinput.Read(bytebuffer, 0, m_buffer);
                // The first four bytes are dropped; a source shorter than four bytes gives a
                // negative size and the allocation throws.
                cnext = new byte[bytebuffer.Length - 4];
                Buffer.BlockCopy(bytebuffer, 4, cnext, 0, cnext.Length);
            }
            using (MemoryStream msinput = new MemoryStream(cnext))
            {
                using (MemoryStream mso = new MemoryStream())
                {
                    // The remaining bytes are written through ZOutputStream into mso, and what mso
                    // collects is returned.
                    using (Stream so = new ZOutputStream(mso))
                    {
                        // Input is fed in chunks of up to 100000 bytes until the source is
                        // exhausted.
                        byte[] buff = new byte[100000];
                        int read_count;
                        while ((read_count = msinput.Read(buff, 0, buff.Length)) > 0)
                        {
                            so.Write(buff, 0, read_count);
                        }
                        // The result is taken from mso while the ZOutputStream is still open.
                        mso.Flush();
                        buff = mso.ToArray();
                        return buff;
                    }
                }
            }
        }
        #endregion
    }
}
