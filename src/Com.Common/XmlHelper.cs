/*
 * Converts between lists of objects and flat XML files using reflection. CreateXml writes one
 * element per object and one child per property, and UpdateXml rewrites the children of the record
 * whose ID child matches. Reading goes from GetXmlInfos to GetXmlInfo to GetXElementData. Those
 * steps use the entity type's name as the element name and fill only properties marked XmlFiled,
 * XmlObjFiled or XmlListFiled. GetObject handles nested objects and list items recursively.
 * GetXmlBusInfos first reads ConfigBusInfo records, then loads and merges the entity file that
 * each record names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Com.Common
{
    public class XmlHelper
    {
        #region 创建存储Xml


        /// <summary>
        /// 生成数据集
        /// </summary>
        /// <param name="fileName">xml文件名称</param>
        /// <param name="rootName">根节点名称</param>
        /// <param name="tableName">数据表名称</param>
        /// <param name="list">数据集合</param>
        /// <param name="proNames">属性数组</param>
        public static void CreateXml<T>(string fileName, string rootName, string tableName,
                                        List<T> list, params string[] proNames) where T : class,new()
        {
            //删除文件
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }

            var document = new XDocument();
            var root = new XElement(rootName);
            // Each entity becomes one tableName element whose children come from GetKeyValues in
            // dictionary order. An empty list still saves a file holding only the root element.
            foreach (T entity in list)
            {
                var dict = GetKeyValues<T>(entity, proNames);

                var xElement = new XElement(tableName);
                foreach (string key in dict.Keys)
                {
                    var ele = new XElement(key);
                    ele.Value = dict[key];
                    xElement.Add(ele);
                }
                root.Add(xElement);
            }
            document.Add(root);
            document.Save(fileName);

        }

        /// <summary>
        /// 向文档修改数据
        /// </summary>
        public static void UpdateXml<T>(string fileName, string tableName, T entity, string ID, params string[] proNames)
        where T : class,new()
        {

            // Without the file there is nothing to match, so the call does nothing. The dictionary
            // overload has no such check and expects the file to exist.
            if (!File.Exists(fileName))
            {
                return;
            }

            var dict = GetKeyValues<T>(entity, proNames);
            UpdateXml(fileName, tableName, ID, dict);
        }

        public static void UpdateXml(string fileName, string tableName, string ID, Dictionary<string, string> keyValues)
        {

            var xDocument = XDocument.Load(fileName);
            // Takes the first tableName element, at any depth, whose ID child text equals ID. If
            // nothing matches, the file is left unsaved and unchanged.
            var xElement = xDocument.Descendants(tableName).Where(x => (string)x.Element("ID") == ID).FirstOrDefault();
            if (xElement != null)
            {
                foreach (string key in keyValues.Keys)
                {
                    // SetElementValue replaces an existing child's text or adds a new child when
                    // the key has none, so keys absent from the record are appended.
                    xElement.SetElementValue(key, keyValues[key]);
                }
                xDocument.Save(fileName);
            }
        }

        public static List<Entity> GetXmlBusInfos<Entity>(string filePath) where Entity:class,new()
        {

            var results = new List<Entity>(); 
            //读取流程
            var cfgBusInfos = XmlHelper.GetXmlInfos<ConfigBusInfo>(filePath);
            foreach (var item in cfgBusInfos)
            {
                //利用反射，读取对应的
                var type = Type.GetType(item.EntityType);
                // Calls GetXmlInfos with the type named in the record, which must be resolvable by
                // Type.GetType. The element name in that file is therefore that type's simple
                // name.
                var locInfos = typeof(XmlHelper).GetMethod("GetXmlInfos")
                                                .MakeGenericMethod(type)
                                                .Invoke(null, new object[] { item.FilePath });
              // AddRange binds to IEnumerable<Entity>, so each loaded list must be assignable to
              // it, for example a list of a class deriving from Entity.
              results.GetType().GetMethod("AddRange").Invoke(results, new object[] { locInfos }); 

            }
            return  results;

        }

        /// <summary>
        /// XML文件转为序列化对象
        /// </summary>
        public static List<TEntity> GetXmlInfos<TEntity>(string filePath) where TEntity : class, new()
        {
            // The element name is the class name without namespace, so Person records must be
            // stored as Person elements.
            string tableName = typeof(TEntity).Name;
            return GetXmlInfo<TEntity>(filePath, tableName);

        }

        private static List<T> GetXmlInfo<T>(string fileName, string tableName) where T : class, new()
        {
            var results = new List<T>();
            var xDocument = XDocument.Load(fileName);
            // Descendants matches at any depth, so same-named elements nested inside other records
            // are also returned as separate results.
            var xElements = xDocument.Descendants(tableName);
            foreach (var xElement in xElements)
            {
                results.Add(GetXElementData<T>(xElement, xDocument));
            }
            return results;
        }


        private static T GetXElementData<T>(XElement element, XDocument document) where T : class, new()
        {
            T t = new T();
            // Only attributed properties are filled; all other properties keep whatever the
            // parameterless constructor set.
            foreach (var property in t.GetType().GetProperties().Where(x =>
                x.GetCustomAttributes(typeof(XmlFiledAttribute), true).Any()
                || x.GetCustomAttributes(typeof(XmlListFiledAttribute), true).Any()
                || x.GetCustomAttributes(typeof(XmlObjFiledAttribute), true).Any()
                ).ToArray())
            {
                if (property.GetCustomAttributes(typeof(XmlFiledAttribute), true).Any())
                {

                    if (element.Element(property.Name) != null)
                    {
                        // Converts the child's text with the property type's TypeConverter. For
                        // example, an int property with child <Age>30</Age> gets 30. A missing
                        // child leaves the default value, and text the converter cannot parse
                        // throws.
                        property.SetValue(t, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromString(element.Element(property.Name).Value));
                    }

                }
                else if (property.GetCustomAttributes(typeof(XmlObjFiledAttribute), true).Any())
                {
                    // Looks for the first element named after the property's type inside this
                    // record, then falls back to the first such element anywhere in the document.
                    // This lets a shared object be stored outside the records.
                    var ele = element.Descendants(property.PropertyType.Name).FirstOrDefault() ?? document.Descendants(property.PropertyType.Name).FirstOrDefault();
                    if (ele != null)
                    {
                        object obj = GetObject(Activator.CreateInstance(property.PropertyType), ele);
                        property.SetValue(t, Convert.ChangeType(obj, property.PropertyType));
                    }


                }
                else if (property.GetCustomAttributes(typeof(XmlListFiledAttribute), true).Any())
                {
                    object obj = Activator.CreateInstance(property.PropertyType);
                    // The empty collection is assigned before it is filled. Because the property
                    // holds the same instance, the later Add calls appear on the property.
                    property.SetValue(t, Convert.ChangeType(obj, property.PropertyType));//先创建实例

                    // The property type must be generic with the item type as its first argument
                    // and expose a public instance Add, as List<Item> does.
                    var refType = property.PropertyType.GenericTypeArguments[0];
                    if (element.Descendants(refType.Name).Any())
                    {

                        foreach (var ele in element.Descendants(refType.Name))
                        {
                            object refObj = GetObject(Activator.CreateInstance(refType), ele);
                            XmlHelper.InvokeMethod(obj, "Add", new object[] { refObj });
                        }

                    }
                    else if (document.Descendants(refType.Name).Any())
                    {

                        // Used only when the record has no item elements of its own. In that case
                        // every item element of that type in the whole document is added, so each
                        // record gets the same shared set.
                        foreach (var ele in document.Descendants(refType.Name))
                        {
                            object refObj = GetObject(Activator.CreateInstance(refType), ele);
                            XmlHelper.InvokeMethod(obj, "Add", new object[] { refObj });
                        }

                    }
                }
            }


            return t;
        }


        private static object GetObject(object t, XElement element)
        {
            // Applies the same three rules as GetXElementData to a nested object, but searches
            // only inside the given element. It has no document-wide fallback, and it recurses for
            // deeper objects and lists.
            foreach (var property in t.GetType().GetProperties().Where(x =>
                x.GetCustomAttributes(typeof(XmlFiledAttribute), true).Any()
                || x.GetCustomAttributes(typeof(XmlObjFiledAttribute), true).Any()
                || x.GetCustomAttributes(typeof(XmlListFiledAttribute), true).Any()
                ).ToArray())
            {
                if (property.GetCustomAttributes(typeof(XmlFiledAttribute), true).Any())
                {

                    if (element.Element(property.Name) != null)
                    {
                        property.SetValue(t, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromString(element.Element(property.Name).Value));
                    }

                }
                else if (property.GetCustomAttributes(typeof(XmlObjFiledAttribute), true).Any())
                {

                    // Takes the first match at any depth, so a same-named element deeper inside a
                    // nested list item can be picked if it comes first in document order.
                    var ele = element.Descendants(property.PropertyType.Name).FirstOrDefault();
                    if (ele != null)
                    {
                        object obj = GetObject(Activator.CreateInstance(property.PropertyType), ele);
                        property.SetValue(t, Convert.ChangeType(obj, property.PropertyType));
                    }


                }
                else if (property.GetCustomAttributes(typeof(XmlListFiledAttribute), true).Any())
                {

                    object obj = Activator.CreateInstance(property.PropertyType);
                    property.SetValue(t, Convert.ChangeType(obj, property.PropertyType));//先创建实例
                    var refType = property.PropertyType.GenericTypeArguments[0];
                    if (element.Descendants(refType.Name).Any())
                    {

                        foreach (var ele in element.Descendants(refType.Name))
                        {
                            object refObj = GetObject(Activator.CreateInstance(refType), ele);
                            XmlHelper.InvokeMethod(obj, "Add", new object[] { refObj });
                        }
                    }
                }
            }

            return t;

        }
        private static void InvokeMethod(Object excute, string methodName, params Object[] objs)
        {
            var flag = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance;
            // The method is found by name among public instance methods only. The arguments must
            // fit its parameters.
            excute.GetType().GetMethod(methodName, flag).Invoke(excute, objs);
        }

        private static Dictionary<string, string> GetKeyValues<T>(T entity, params string[] proNames) where T : class, new()
        {
            var dict = new Dictionary<string, string>();

            // Given names pick exactly those properties in that order. Each must be a public
            // property, and a repeated name throws on Dictionary.Add.
            if (proNames != null && proNames.Count() > 0)
            {
                foreach (string proName in proNames)
                {
                    // Convert.ToString turns a null property value into an empty string, so the
                    // element is written with no text rather than skipped.
                    var value = Convert.ToString(entity.GetType().GetProperty(proName).GetValue(entity, null));
                    dict.Add(proName, value);

                }

            }
            else
            {
                // Without names, only int, string and Guid properties are taken. For example, a
                // DateTime or bool property is left out of the XML.
                foreach (var pro in entity.GetType().GetProperties().Where(x => x.PropertyType.Equals(typeof(int)) || x.PropertyType.Equals(typeof(string)) || x.PropertyType.Equals(typeof(Guid))))
                {
                    dict.Add(pro.Name, Convert.ToString(pro.GetValue(entity, null)));
                }
            }
            return dict;
        }

        #endregion
    }

    public class ConfigBusInfo
    {
        /// <summary>
        /// Each ConfigBusInfo element names a data file and the type of the records it holds, and
        /// GetXmlBusInfos reads both children as text.
        /// </summary>
        [XmlFiled]
        public string FilePath { get; set; }
        [XmlFiled]
        public string EntityType { set; get; }
    }
}
