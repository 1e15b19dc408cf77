/*
 * Keeps the list of indicator names for the chart portions in an XML file,
 * Temp\DefaultIndex\CurrentIndex.xml, under the application base directory. Save writes every
 * portion's IdxName, in collection order, as a serialized List<string>. Load reads that list back
 * and rebuilds the collection: the first name goes to the main portion and each further name goes
 * to a newly added portion. Both methods create the directory when it is missing.
 */
using System;
using System.Collections.Generic;
using BRITEZA.RENRILIN.Remoting;
using BRITEZA.CoreManagement;
using BRITEZA.RENRILIN.Entity;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using BRITEZA.RENRILIN.AddIn;
using System.Windows.Forms;
using BRITEZA.IndexCenterCore.Common;

namespace BRITEZA.RENRILIN.AddIns
{
    // 抽取相关工具放到这里
    public static class PortionsUtility
    {
        /// <summary>
        /// 加载当前指标名称
        /// </summary>
        public static void Load(KLinePortionCollection portions)
        {
            // The list starts empty, so a missing file falls through to the defaults.
            List<string> IndexNames = new List<string>();

            string directory = "Temp\\DefaultIndex";
            directory = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, directory);

            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            string fileName = string.Format("{0}\\{1}.xml", directory, "CurrentIndex");
            if (File.Exists(fileName))
            {
                XmlSerializer ser = new XmlSerializer(typeof(List<string>));
                // The reader rejects DTDs and resolves no external resources while the list is
                // deserialized.
                using (StreamReader reader = new StreamReader(fileName))
                using (XmlReader xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    object info = ser.Deserialize(xmlReader);
                    IndexNames = info as List<string>;
                }
            }

            // With no stored names, the defaults give one main indicator followed by three
            // sub-chart indicators.
            if (IndexNames == null || IndexNames.Count == 0)
            {
                IndexNames.Add("MA");
                IndexNames.Add("VOL");
                IndexNames.Add("MACD");

                IndexNames.Add("决策生命线");

            }

            // Load expects portions[0] to exist after Clear, since the first name is written into
            // it rather than into an added portion.
            portions.Clear();
            // 主指标
            portions[0].IdxName = IndexNames[0];

            // 附图指标
            for (int i = 1; i < IndexNames.Count; i++)
            {
                KLinePortion portion = portions.AddNew();
                portion.IdxName = IndexNames[i];
            }
        }

        public static void Save(KLinePortionCollection portions)
        {
            List<string> names = new List<string>();
            // Names are gathered in collection order, which is the order Load uses to assign them
            // back.
            portions.ForEach(p =>
                {
                    names.Add(p.IdxName);
                });

            string directory = "Temp\\DefaultIndex";
            directory = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, directory);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            string fileName = string.Format("{0}\\{1}.xml", directory, "CurrentIndex");
            try
            {
                XmlSerializer ser = new XmlSerializer(typeof(List<string>));

                // The old file is removed first because FileMode.CreateNew throws when the file
                // already exists.
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }

                using (FileStream stream = new FileStream(fileName, FileMode.CreateNew))
                {
                    ser.Serialize(stream, names);
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
