/*
 * Saves a list of floats under a name as an XML file in the application's Temp\IndexConfig folder,
 * creating Temp and IndexConfig when they are missing. GetParms reads the list back and SetParms
 * replaces it. Both build the same path, so a list written under a name is read back under that
 * name.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BRITEZA.RENRILIN.AddIns
{
   public static class IDXUtility
    {
       public static IList<float> GetParms(string idxName)
        {
            // Stays null when no file exists for the name, so callers get null rather than an
            // empty list for settings never saved.
            IList<float> parms = null;
            if (!Directory.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp")))
            {
                Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp"));
            }
            string iniPath = "Temp\\IndexConfig";
            iniPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, iniPath);
            if (!Directory.Exists(iniPath))
            {
                Directory.CreateDirectory(iniPath);
            }
            // The name is the file stem, so "MA" maps to Temp\IndexConfig\MA.xml.
            string path = string.Format("{0}\\{1}.xml", iniPath, idxName);
            if (File.Exists(path))
            {
                XmlSerializer xs = new XmlSerializer(typeof(List<float>));
                using (StreamReader reader = new StreamReader(path))
                {
                    object tempObj = xs.Deserialize(reader);
                    parms = tempObj as IList<float>;
                }
            }
            return parms;
        }
       
       public static void SetParms(string idxName, IList<float> parms)
        {
            string iniPath = "Temp\\IndexConfig";
            if (!Directory.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp")))
            {
                Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp"));
            }
            iniPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, iniPath);
            if (!Directory.Exists(iniPath))
            {
                Directory.CreateDirectory(iniPath);
            }
            string path = string.Format("{0}\\{1}.xml", iniPath, idxName);
            try
            {
                XmlSerializer xs = new XmlSerializer(typeof(List<float>));
                // The old file is deleted first because FileMode.CreateNew fails when the file
                // already exists.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                using (FileStream fs = new FileStream(path, FileMode.CreateNew))
                {
                    // The list is copied into a List<float> because the serializer was built for
                    // that type; a null parms makes this constructor throw, and the catch passes
                    // the exception on.
                    xs.Serialize(fs, new List<float>(parms));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
   }
}
