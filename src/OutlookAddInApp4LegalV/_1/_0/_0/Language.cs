/*
 * Reads every data element of one language's ResX file into a dictionary once, in the constructor,
 * and answers each later lookup from that dictionary. A load or parse failure is only logged, so
 * the object keeps whatever texts were read before the failure, possibly none.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace OutlookAddInApp4LegalV._1._0._0
{
    /// <summary>
    /// Texts of one language, read from langpath\&lt;name&gt;.resx (ResX data/value pairs). An
    /// empty name means English. A missing key, or a missing file, gives null.
    /// </summary>
    public class Language
    {
        private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        public Language(string languageName)
        {
            if (string.IsNullOrEmpty(languageName))
            {
                languageName = "English";
            }
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(ThisAddIn.langpath + languageName + ".resx");
                foreach (XmlElement data in xmlDoc.GetElementsByTagName("data"))
                {
                    XmlNode value = data["value"];
                    if (value != null)
                    {
                        // A repeated name overwrites the earlier entry, so the last data element
                        // with that name wins; data elements without a value child are skipped.
                        texts[data.GetAttribute("name")] = value.InnerText;
                    }
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Language constructor (Language Class) - Exception:" + ex.Message);
            }
        }

        public string get(string key)
        {
            string text;
            // The null check is needed because Dictionary.TryGetValue throws on a null key.
            return key != null && texts.TryGetValue(key, out text) ? text : null;
        }
    }
}
