/*
 * Loads saved chart drawing objects from SysDrawObj.xml in the startup folder into a DataTable for
 * display in a DataGridView. The table's columns copy the grid's header texts, and each grid
 * column is bound to its own header name. Each object-kind node found under the root is passed to
 * LoadDataTable along with a type label. LoadDataTable walks security, period and date nodes and
 * adds one row per date node. When the file is absent, LoadFromXml returns null.
 */
using System.Xml;
using System.Windows.Forms;
using System.Data;
using System.IO;
namespace BRITEZA.RENRILIN.AddIns
{
    public static class DrawObjsXmlManager
    {
        /// <summary>
        /// Returns an empty string rather than null when the file is missing, and LoadFromXml tests
        /// against that empty string.
        /// </summary>
        public static string FileName
        {
            get
            {
                var fileName = Path.Combine(Application.StartupPath, "SysDrawObj.xml");
                if (File.Exists(fileName))
                    return fileName;
                else
                    return string.Empty;
            }
        }

        public static DataTable LoadFromXml(DataGridView dgv)
        {
            if (FileName == string.Empty) return null;
            XmlDocument xmlDocument = new XmlDocument();
            // With a null resolver, Load does not fetch external DTDs or entities referenced by
            // the file.
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(FileName);

            XmlNode documentElement = xmlDocument.DocumentElement;
            XmlNode LINEOBJ = documentElement.SelectSingleNode("LINEOBJ");
            XmlNode LINESEGMENTOBJ = documentElement.SelectSingleNode("LINESEGMENTOBJ");
            XmlNode GOLDLINEOBJ = documentElement.SelectSingleNode("GOLDLINEOBJ");
            XmlNode PLINEOBJ = documentElement.SelectSingleNode("PLINEOBJ ");
            XmlNode GANLINEOBJ = documentElement.SelectSingleNode("GANLINEOBJ");
            XmlNode TEXTOBJ = documentElement.SelectSingleNode("TEXTOBJ");
            XmlNode TAGOBJ = documentElement.SelectSingleNode("TAGOBJ");

            DataTable dt = new DataTable();


            // The grid must have columns headed 证券, 周期, 类型 and 日期, because LoadDataTable assigns
            // rows by those names and throws if any is missing.
            foreach (DataGridViewColumn item in dgv.Columns)
            {
                dt.Columns.Add(item.HeaderText);
                item.DataPropertyName = item.HeaderText;
            }

            // The order of these blocks sets the row order, with all rows of one object kind
            // followed by the next.
            if (LINEOBJ != null)
            {
                LoadDataTable(dt, LINEOBJ, "直线");
            }

            if (LINESEGMENTOBJ != null)
            {
                LoadDataTable(dt, LINESEGMENTOBJ, "线段");
            }

            if (GOLDLINEOBJ != null)
            {
                LoadDataTable(dt, GOLDLINEOBJ, "黄金分割线");
            }

            if (PLINEOBJ != null)
            {
                LoadDataTable(dt, PLINEOBJ, "平行线");
            }

            if (GANLINEOBJ != null)
            {
                LoadDataTable(dt, GANLINEOBJ, "甘氏线");
            }

            if (TEXTOBJ != null)
            {
                LoadDataTable(dt, TEXTOBJ, "文本");
            }

            if (TAGOBJ != null)
            {
                LoadDataTable(dt, TAGOBJ, "标记");
            }

            return dt;
        }

        /// <summary>
        /// The expected nesting is kind node, then section nodes, then one node per security, then
        /// one per period, then one per saved date. Each date node needs a "dt" attribute.
        /// </summary>
        static void LoadDataTable(DataTable dt, XmlNode node, string type)
        {
            foreach (XmlNode secNode in node.ChildNodes)
            {
                foreach (XmlNode sNode in secNode.ChildNodes)
                {
                    // The security code is the six characters after the element name's first
                    // character, so "_123456" gives "123456". A name shorter than seven characters
                    // throws.
                    string sCode = sNode.Name.Substring(1, 6);
                    foreach (XmlNode cnode in sNode.ChildNodes)
                    {
                        string period;
                        // The period code is the element name without its first character, so "P5"
                        // maps to 5分钟K线. Any code not listed falls back to 日K线.
                        switch (cnode.Name.Substring(1))
                        {
                            case "1":
                                period = "日K线";
                                break;
                            case "2":
                                period = "周K线";
                                break;
                            case "3":
                                period = "月K线";
                                break;
                            case "4":
                                period = "年K线";
                                break;
                            case "5":
                                period = "5分钟K线";
                                break;
                            case "6":
                                period = "10分钟K线";
                                break;
                            case "7":
                                period = "15分钟K";
                                break;
                            case "8":
                                period = "30分钟K";
                                break;
                            case "9":
                                period = "60分钟K";
                                break;
                            // The intraday code 99 uses continue instead of break, so it skips the
                            // date loop and adds no rows for that period node.
                            case "99":
                                period = "分时线";
                                continue;
                            default:
                                period = "日K线";
                                break;
                        }
                        // Each date child becomes one row, even when the same security, period and
                        // date appear more than once.
                        foreach (XmlNode dNode in cnode.ChildNodes)
                        {
                            var row = dt.NewRow();
                            row["证券"] = sCode;
                            row["周期"] = period;
                            row["类型"] = type;
                            // The attribute text is stored unparsed. A child without a "dt"
                            // attribute makes the indexer return null, which throws here.
                            row["日期"] = dNode.Attributes["dt"].InnerText;
                            dt.Rows.Add(row);
                        }

                    }
                }
            }
        }

    }
    
}
