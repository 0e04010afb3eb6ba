/*
 * Reads and updates appSettings add entries in the running executable's .config file, loading the
 * XML afresh on every call. Both methods are synchronized on the type, so in this process a read
 * never overlaps a write. Keys match by exact, case-sensitive comparison, and the first match
 * wins. Any failure is traced under the "error" category and reported as null or false.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Com.Common
{
    /// <summary>
    /// 应用配置处理
    /// </summary>
    public class AppConfigHelper
    {
        #region 读取Key节点的值===+ GetValueByKey(string key)
        /// <summary>
        /// 读取Key节点的值
        /// </summary>
        /// <param name="key">节点Key</param>
        /// <returns>返回Key节点的值</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static string GetValueByKey(string key)
        {
            string rtnValue = null;
            try
            {
                // Only the file name is kept, so the path is relative and resolves against the
                // process's current directory, not the executable's folder.
                string fileName = Path.GetFileName(Application.ExecutablePath) + ".config";

                XmlDocument doc = new XmlDocument();
                doc.Load(fileName);
                //找出名称为“add”的所有元素 
                XmlNodeList nodes = doc.SelectNodes("/configuration/appSettings/add");
                foreach (XmlNode node in nodes)
                {
                    // An add element without a key attribute makes this throw. That ends the
                    // search and lands in the catch, so the method returns null.
                    if (node.Attributes["key"].Value.Equals(key))
                    {
                        // The value is trimmed, so "  abc " comes back as "abc".
                        rtnValue = node.Attributes.GetNamedItem("value").Value.Trim();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.Write(ex.Message, "error");
            }
            return rtnValue;
        }
        #endregion

        #region 设置Key节点的值===+ SetValueByKey(string key, string strValue)
        /// <summary>
        /// 设置Key节点的值
        /// </summary>
        /// <param name="key">Key</param>
        /// <param name="strValue">要设置的值</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static bool SetValueByKey(string key, string strValue)
        {
            bool result = false;
            try
            {

                string fileName = Path.GetFileName(Application.ExecutablePath) + ".config";
                XmlDocument doc = new XmlDocument();
                doc.Load(fileName);

                //查找<Add>元素
                XmlNodeList nodes = doc.SelectNodes("/configuration/appSettings/add"); //找出名称为“add”的所有元素 
                foreach (XmlNode node in nodes)
                {
                    if (node.Attributes["key"].Value.Equals(key))
                    {
                        node.Attributes["value"].Value = strValue;
                        result = true;
                        break;
                    }
                }

                // The document is saved back whether or not a key matched, indented and as UTF-8.
                // A missing key is not added and leaves result false.
                using (XmlTextWriter xtw = new XmlTextWriter(fileName, Encoding.UTF8))
                {
                    xtw.Formatting = Formatting.Indented;
                    doc.WriteTo(xtw);
                    xtw.Flush();
                    xtw.Close();
                }
            }
            catch (Exception ex) 
            {
                Trace.Write(ex.Message, "error");
                result = false;
            }

            return result;
        }

        #endregion
    }
}
