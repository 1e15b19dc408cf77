using System;
using System.Linq;
using System.Xml;
using System.IO;
using System.Net;
using System.Windows.Forms;
namespace BRITEZA.RENRILIN.AddIns
{
    /// <summary>
    /// Download analysis line
    /// </summary>
    public class AnalysisLineDownload
    {
        /// <summary>
        /// Download completed event
        /// </summary>
        public event NotifyEvent DownloadChanged
        {
            // Subscribers are wrapped in a new delegate, so a handler is invoked with the sender
            // this class passes in DoDownloadChanged.
            add { bt += new NotifyEvent(value); }
            remove { bt -= new NotifyEvent(value); }
        }
        /// <summary>
        /// Url of file for downloading (setting AnalysisLineUrl)
        /// </summary>
        private string url = BRITEZA.RENRILIN.Entity.VersionUtility.GetObject<string>("AnalysisLineUrl");
        /// <summary>
        /// Web client
        /// </summary>
        private WebClient webClient = null;
        /// <summary>
        /// Timer
        /// </summary>
        private Timer timer = null;
        /// <summary>
        /// The child element whose "cdt" attribute marks a change of the shared file.
        /// </summary>
        private string ChangeNodeName = "CHANGED";
        /// <summary>
        /// The completed handler is attached once, on the first download, so repeated timer ticks
        /// do not stack handlers.
        /// </summary>
        private bool completedHandlerAdded = false;

        private NotifyEvent bt;
        public AnalysisLineDownload()
        {
            webClient = new WebClient();
            timer = new Timer();
            // 300000 ms is five minutes between downloads.
            timer.Interval = 300000;
            timer.Tick += (sender, e) => DownloadAnalysisLineFile();
            timer.Start();
            // Downloads once right away, so the first check does not wait a full interval.
            DownloadAnalysisLineFile();
        }
        /// <summary>
        /// Analysis line changed, done event
        /// </summary>
        private void DoDownloadChanged()
        {
            if (bt!=null)
            {
                bt(this); //done event
            }
        }

        /// <summary>
        /// Download the analysis line file
        /// </summary>
        private void DownloadAnalysisLineFile()
        {
            try
            {
                // Downloads into a .tmp file next to the executable, so the current SysDrawObj.xml
                // stays as it is until the two have been compared.
                webClient.DownloadFileAsync(new Uri(url), AppDomain.CurrentDomain.BaseDirectory + "SysDrawObj.xml.tmp");
                if (!completedHandlerAdded)
                {
                    completedHandlerAdded = true;
                    webClient.DownloadFileCompleted += (sender, e) =>
                        {
                            // The handler runs only when the download succeeded and the "cdt"
                            // values of the current and downloaded files differ; otherwise the .tmp
                            // file is deleted below.
                            if (e.Error == null && !e.Cancelled && CompareXMlFile(AppDomain.CurrentDomain.BaseDirectory + "SysDrawObj.xml", AppDomain.CurrentDomain.BaseDirectory + "SysDrawObj.xml.tmp"))
                            {
                                //need to modify the author
                                XmlDocument xml = new XmlDocument();
                                // A null resolver stops the loader from fetching external entities
                                // or DTDs that the downloaded file refers to.
                                xml.XmlResolver = null;
                                xml.Load(AppDomain.CurrentDomain.BaseDirectory + "SysDrawObj.xml.tmp"); 
                                for (int i = 0; i < xml.DocumentElement.ChildNodes.Count; i++)
                                    ModifyAnalysisAuthor(xml.DocumentElement.ChildNodes[i]);
                                // The rewritten file is saved back over the .tmp path, so
                                // SysDrawObj.xml itself is not replaced here.
                                xml.Save(AppDomain.CurrentDomain.BaseDirectory + "SysDrawObj.xml.tmp");
                                DoDownloadChanged(); //change done event
                            }
                            else
                            {
                                //otherwise delete the tmp file (a failed download may leave part of one)
                                if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "SysDrawObj.xml.tmp"))
                                    File.Delete(AppDomain.CurrentDomain.BaseDirectory + "SysDrawObj.xml.tmp"); 
                            }
                        };
                }
            }
            catch (WebException ex)
            {
                // A 404 is matched by message text and ignored; any other WebException is thrown
                // again.
                if (!ex.Message.Contains("404"))
                    throw ex;
            }
        }
        /// <summary>
        /// Modify the author name
        /// </summary>
        private void ModifyAnalysisAuthor(XmlNode node)
        {
            // Recurses into the first child and the next sibling, so one call on a node also walks
            // the siblings that follow it; a leaf not named with "D" goes on to its next sibling.
            if (node == null)
                return;
            if (node.ChildNodes.Count > 0)
            {
                ModifyAnalysisAuthor(node.FirstChild);
                ModifyAnalysisAuthor(node.NextSibling);
            }
            else
            {
                // At a leaf whose name starts with "D", every sibling element that has an "auth"
                // attribute gets the value "sys".
                if (node.Name.Substring(0, 1) == "D" && node.ParentNode != null)
                {
                    for (int i = 0; i < node.ParentNode.ChildNodes.Count; i++)
                    {
                        XmlElement element = node.ParentNode.ChildNodes[i] as XmlElement;
                        if (element != null && element.HasAttribute("auth"))
                            element.SetAttribute("auth", "sys");
                    }
                }
                else
                    ModifyAnalysisAuthor(node.NextSibling);
            }
        }
        /// <summary>
        /// Compare the change dates of two XML documents, true if they differ
        /// </summary>
        private bool CompareXMlFile(string fxml1, string fxml2)
        {
            // A missing file, or one without a CHANGED element, counts as an empty date, so a
            // missing local file always differs from a downloaded one that has a date.
            string s1 = string.Empty;
            if (File.Exists(fxml1))
            {
                XmlDocument xml = new XmlDocument();
                xml.XmlResolver = null;
                xml.Load(fxml1);
                XmlElement node = xml.DocumentElement.SelectSingleNode(ChangeNodeName) as XmlElement;
                if (node != null)
                    s1 = node.GetAttribute("cdt");
            }
            string s2 = string.Empty;
            if (File.Exists(fxml2))
            {
                XmlDocument xml = new XmlDocument();
                xml.XmlResolver = null;
                xml.Load(fxml2);
                XmlElement node = xml.DocumentElement.SelectSingleNode(ChangeNodeName) as XmlElement;
                if (node != null)
                    s2 = node.GetAttribute("cdt");
            }
            // An ordinal-insensitive culture compare; any difference, including empty against
            // non-empty, reports a change.
            return !(string.Compare(s1, s2) == 0);
        }
    }
}
