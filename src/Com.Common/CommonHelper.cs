/*
 * Static helpers that convert data by reflection and string handling: DataTable rows to entity
 * lists and back, flat JSON text to a DataTable, property copies between objects, entity
 * properties to a query string, and entity lists to an .xlsx file. They also make line-prefixed
 * ids from the clock and a counter, cache one instance per type, deep-copy through binary
 * serialization and load image files as icons. The id counter and instance dictionary are static
 * state shared by every caller.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Data;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Diagnostics;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System.Drawing;
using Newtonsoft.Json;

namespace Com.Common
{
    /// <summary>
    /// 公共帮助类
    /// </summary>
    public static class CommonHelper
    {
        /// <summary>
        /// 单例实例字典
        /// </summary>
        private static Dictionary<Type, object> _instances = new Dictionary<Type, object>();

        #region 常量

        /// <summary>
        /// 生产的随机数种子
        /// </summary>
        private static int randSeed = 1;

        #endregion

        /// <summary>
        /// Builds an id from line, then the current time down to sub-second digits, then a counter.
        /// The FFFFFF part drops trailing zeros and the counter is not padded, so lengths vary. The
        /// counter runs from 1 to 1000000: at 1000000 it is used and incremented, and the next call
        /// resets it to 1.
        /// </summary>
        public static string CreateId(string line)
        {
            if (randSeed > 1000000)
            {
                randSeed = 1;
            }
            var number = string.Format("{0}{1}{2}", line, DateTime.Now.ToString("yyyyMMddHHmmssfffFFFFFF"), randSeed);
            randSeed++;
            return number;
        }

        /// <summary>
        /// Returns the instance cached for TInstance. On the first request for that type it creates
        /// one with the parameterless constructor and stores it.
        /// </summary>
        public static TInstance CreateSingleInstance<TInstance>()
            where TInstance : class, new()
        {
            TInstance result = default(TInstance);
            Type type = typeof(TInstance);
            if (_instances.Keys.Contains(type))
            {
                result = _instances[type] as TInstance;
            }
            else
            {
                result = new TInstance();
                _instances.Add(type, result);
            }
            return result;
        }

        /// <summary>  
        /// 将DataTable转换为泛型List<Model>  
        /// 说明：仅支持简单实体类对象，自定义类型对象不支持  
        /// 示例：List<Custom> cList = TableToList<Custom>(DataTable);  
        /// </summary>  
        /// <typeparam name="TEntity">泛型参数</typeparam>  
        /// <param name="dt">数据表</param>  
        /// <returns>泛型列表</returns>  
        public static List<TEntity> TableToList<TEntity>(DataTable dt) where TEntity : class, new()
        {
            List<TEntity> result = new List<TEntity>();
            try
            {
                PropertyInfo[] proInfos = (typeof(TEntity)).GetProperties();
                foreach (DataRow row in dt.Rows)
                {
                    TEntity item = new TEntity();
                    foreach (var proInfo in proInfos)
                    {
                        if (proInfo.CanWrite)
                        {
                            try
                            {
                                // A missing column makes this indexer throw. The inner catch
                                // traces it and leaves that property at its default, so the
                                // remaining properties are still filled.
                                var value = row[proInfo.Name];
                                if (value != System.DBNull.Value)
                                {
                                    // Nullable DateTime is converted directly. Other types go
                                    // through Convert.ChangeType to the underlying type of a
                                    // nullable, so an int? property receives an int.
                                    if (proInfo.PropertyType == typeof(DateTime?))
                                    {
                                        proInfo.SetValue(item, Convert.ToDateTime(value), null);
                                    }
                                    else
                                    {
                                        proInfo.SetValue(item, Convert.ChangeType(value, Nullable.GetUnderlyingType(proInfo.PropertyType) ?? proInfo.PropertyType), null);
                                    }
                                }
                                else if (proInfo.PropertyType == typeof(string))
                                {
                                    // DBNull becomes an empty string for string properties, while
                                    // other types keep their default values.
                                    proInfo.SetValue(item, string.Empty, null);
                                }
                            }
                            catch (Exception ex)
                            {
                                Trace.Write(string.Format("执行{0}方法异常【{1}】原因：{2}", MethodBase.GetCurrentMethod().DeclaringType.ToString(), proInfo.Name, ex.Message), "error");
                            }
                        }
                    }
                    result.Add(item);
                }
            }
            catch (Exception ex)
            {
                // Errors outside the per-property block, such as a null table, are rethrown to the
                // caller.
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// 返回值为object结果
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <returns></returns>
        public static DataTable ListToTable<T>(List<T> list) where T : class
        {
            DataTable dt = new DataTable();
            foreach (var pro in typeof(T).GetProperties())//获取T对象上的所有属性
            {
                // Columns are added by name only, so each has the default string type and values
                // are stored as their string conversion.
                dt.Columns.Add(pro.Name);//把所有属性的名称添加到datatable的头信息中
            }
            foreach (var item in list)//把每一条数据库中的每一条信息添加到datatable中
            {
                var row = dt.NewRow();//创建新行
                //把当前行的每一个属性的值赋值给datatable的相应行的相应列
                foreach (var info in item.GetType().GetProperties())
                {
                    row[info.Name] = info.GetValue(item, null) ?? DBNull.Value;
                }
                dt.Rows.Add(row);//最后把当前行添加到datatable中
            }
            return dt;
        }


        public static DataTable JsonToDataTable(string strJson)
        {
            strJson = strJson.Replace(",\"", "\u0001\"").Replace("\":", "\"\u0002");
            //取出表名  
            Regex rg = new Regex("(?<={\")[^\"]+(?=\"\u0002\\[)", RegexOptions.IgnoreCase);
            string strName = string.IsNullOrEmpty(rg.Match(strJson).Value) ? "table1" : rg.Match(strJson).Value;
            DataTable tb = null;
            //去除表名  
            strJson = strJson.Substring(strJson.IndexOf("[") + 1);
            strJson = strJson.Substring(0, strJson.IndexOf("]"));

            //获取数据  
            rg = new Regex(@"(?<={)[^}]+(?=})");
            MatchCollection mc = rg.Matches(strJson);
            for (int i = 0; i < mc.Count; i++)
            {
                string strRow = mc[i].Value;
                string[] strRows = strRow.Split(new char[] { '\u0001' });

                //创建表  
                if (tb == null)
                {
                    // Columns come from the first object's keys, with surrounding quotes removed,
                    // and every column holds text.
                    tb = new DataTable();
                    tb.TableName = strName;
                    foreach (string str in strRows)
                    {
                        DataColumn dc = new DataColumn();
                        string[] strCell = str.Split(new char[] { '\u0002' });

                        if (strCell[0].Substring(0, 1) == "\"")
                        {
                            dc.ColumnName = strCell[0].Substring(1, strCell[0].Length - 2);
                        }
                        else
                        {
                            dc.ColumnName = strCell[0];
                        }
                        tb.Columns.Add(dc);
                    }
                    tb.AcceptChanges();
                }

                //增加内容  
                DataRow dr = tb.NewRow();
                // Values are placed by position, so every later object must list the same keys in
                // the same order, and no more of them than the first.
                for (int r = 0; r < strRows.Length; r++)
                {
                    // Each value is trimmed, full-width commas and colons become ASCII ones, and
                    // all double quotes are removed. A null literal in any letter case becomes an
                    // empty string.
                    string rstring = strRows[r].Split(new char[] { '\u0002' })[1].Trim().Replace("，", ",").Replace("：", ":").Replace("\"","");
                    dr[r] = rstring.ToLower().Equals("null") ? "" : rstring;
                }
                tb.Rows.Add(dr);
                tb.AcceptChanges();
            }

            // With no objects in the array, no table is created and null is returned.
            return tb;
        }

        /// <summary>
        /// 深度克隆
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="RealObject"></param>
        /// <returns></returns>
        public static T Clone<T>(T RealObject)
        {
            // Round-trips the object through BinaryFormatter in memory, so every type in its
            // object graph must be marked serializable or Serialize throws.
            using (Stream objectStream = new MemoryStream())
            {
                //利用 System.Runtime.Serialization序列化与反序列化完成引用对象的复制 
                IFormatter formatter = new BinaryFormatter();
                formatter.Serialize(objectStream, RealObject);
                objectStream.Seek(0, SeekOrigin.Begin);
                return (T)formatter.Deserialize(objectStream);
            }
        }

        /// <summary>
        /// 获取指定路径的图标
        /// </summary>
        /// <param name="pathName"></param>
        /// <returns></returns>
        public static System.Drawing.Icon GetIcon(string pathName)
        {
            System.Drawing.Icon icon = null;
            try
            {
                if (File.Exists(pathName))
                {
                    // Any path not containing .ico, matched case-sensitively anywhere in the path,
                    // has its white pixels made transparent before conversion.
                    var image = System.Drawing.Image.FromFile(pathName);

                    if (image == null)
                    {
                        return null;
                    }
                    //获取图片
                    System.Drawing.Bitmap bmp = (System.Drawing.Bitmap)image;

                    //图片透明化
                    if (pathName.IndexOf(".ico") < 0)
                        bmp.MakeTransparent(Color.White);

                    //转换图片为图标
                    icon = System.Drawing.Icon.FromHandle(bmp.GetHicon());
                    image.Dispose();
                }
            }
            catch (Exception ex)
            {
                Trace.Write(ex.Message, "error");
            }
            // A missing file gives null. Any failure, such as an image that is not a Bitmap, is
            // traced and also gives null. On success, a clone of the icon built from the handle is
            // returned.
            return icon == null ? null : (System.Drawing.Icon)icon.Clone();
        }

        /// <summary>
        /// 转换对象
        /// </summary>
        /// <param name="obj"></param>
        public static T ConvertObject<T>(object obj)
            where T : class, new()
        {
            // Copies each public property of T that has a same-named property on obj.
            // Convert.ChangeType converts the value to T's property type or its nullable
            // underlying type. A property whose conversion fails, such as null into an int, is
            // traced and keeps its default.
            T result = new T();
            var currentProps = result.GetType().GetProperties();
            var sourceProps = obj.GetType().GetProperties();

            foreach (var prop in currentProps)
            {
                if (sourceProps.Where(x => x.Name == prop.Name).Any())
                {
                    try
                    {
                        var sourceProp = sourceProps.Where(x => x.Name == prop.Name).First();
                        prop.SetValue(result, Convert.ChangeType(sourceProp.GetValue(obj), Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType));
                    }
                    catch (Exception ex)
                    {
                        Trace.Write(ex.Message, "error");
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 转换为单一对象
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static T ConvertSingleObject<T>(object obj)
            where T : class, new()
        {
            // Same copy as ConvertObject, limited to target properties typed exactly int, string
            // or DateTime. Nullable and other property types stay at their defaults.
            T result = new T();
            var currentProps = result.GetType().GetProperties().
                Where(x => x.PropertyType == typeof(int) || x.PropertyType == typeof(string) || x.PropertyType == typeof(DateTime));
            var sourceProps = obj.GetType().GetProperties();
            foreach (var prop in currentProps)
            {
                if (sourceProps.Where(x => x.Name == prop.Name).Any())
                {
                    try
                    {
                        var sourceProp = sourceProps.Where(x => x.Name == prop.Name).First();
                        prop.SetValue(result, Convert.ChangeType(sourceProp.GetValue(obj), prop.PropertyType));
                    }
                    catch (Exception ex)
                    {
                        Trace.Write(ex.Message, "error");
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 转换为单一集合
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="objs"></param>
        /// <returns></returns>
        public static List<T> ConvertSingleList<T>(List<T> objs)
            where T : class, new()
        {
            // Each element is copied into a new T through ConvertSingleObject, so the result keeps
            // only its int, string and DateTime properties.
            List<T> result = new List<T>();
            foreach (var t in objs)
            {
                result.Add(CommonHelper.ConvertSingleObject<T>(t));
            }
            return result;
        }

        /// <summary>
        /// 获取请求字符串
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <returns></returns>
        public static string GetRequestParam<T>(T t)
            where T : class
        {
            if (t == null)
            {
                return "";
            }
            // Only properties marked with DbFiledAttribute take part, and those whose value is
            // null are skipped.
            var props = t.GetType().GetProperties().Where(x => x.GetCustomAttributes(typeof(DbFiledAttribute), false).Any());

            StringBuilder newBuilder = new StringBuilder();
            foreach (var prop in props)
            {
                if (prop.GetValue(t) != null)
                {
                    // Values are escaped with Uri.EscapeDataString. Name "a b" and Id 3 give
                    // Name=a%20b&Id=3&, then the lines below add the leading ? and drop the final
                    // &, giving ?Name=a%20b&Id=3. With no pairs the result is empty.
                    newBuilder.Append(string.Format("{0}={1}&", prop.Name, Uri.EscapeDataString(prop.GetValue(t).ToString())));
                }
            }
            if (newBuilder.Length > 0)
            {
                newBuilder.Insert(0, "?");
                newBuilder.Remove(newBuilder.Length - 1, 1);
            }
            else
            {
                newBuilder.Clear();
            }
            return newBuilder.ToString();
        }

        /// <summary>
        /// 导出excel(支持千万级数据导出)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source">数据集合</param>
        /// <param name="SavePath">保存路径</param>
        /// <param name="colHeaders">header</param>
        public static void ToExcel<T>(List<T> source, string SavePath, List<string> colHeaders = null)
        where T : class
        {
            // Builds the whole .xlsx workbook in memory with NPOI and writes it to SavePath at the
            // end, replacing any existing file.
            IWorkbook xssfworkbook = new XSSFWorkbook();
            ISheet sheet = xssfworkbook.CreateSheet();
            sheet.CreateRow(0);
            int index = 0;
            // Custom headers only label columns. Data cells always follow the order of T's
            // TypeDescriptor properties, so headers must be listed in that order to line up.
            if (colHeaders != null && colHeaders.Count > 0)
            {
                foreach (var item in colHeaders)
                {
                    sheet.GetRow(0).CreateCell(index).SetCellValue(item);
                    index++;
                }
            }
            else
            {             
                foreach (PropertyDescriptor column in System.ComponentModel.TypeDescriptor.GetProperties(typeof(T)))
                {
                    string property = column.Name;
                    sheet.GetRow(0).CreateCell(index).SetCellValue(property);
                    index++;
                }
            }

            int rowNumer = 1;
            foreach (T item in source)
            {
                sheet.CreateRow(rowNumer);
                int cellNum = 0;
                foreach (PropertyDescriptor column in System.ComponentModel.TypeDescriptor.GetProperties(typeof(T)))
                {
                    sheet.GetRow(rowNumer).CreateCell(cellNum).SetCellValue(column.GetValue(item)==null ? null: column.GetValue(item).ToString());
                    cellNum++;
                }
                rowNumer++;

            }
            using (var fs = new FileStream(SavePath, FileMode.Create, FileAccess.Write))
            {
                xssfworkbook.Write(fs);
            }
        }


    }
}
