/*
 * Converts between a DataTable and a delimited text file that has no header row. TableConvertTxt
 * writes one line per row, and TxtConvertTable reads each line back as a row of string columns
 * named col0, col1 and so on. Values are written as they are, without quoting, so a value
 * containing the separator splits into extra cells when read back. Both methods trace any error
 * and return false or null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Data;

namespace Com.Common
{
    public class TxtHelper
    {
        /// <summary>
        /// Overwrites fileName. A null table writes nothing and returns false, and a null separator
        /// falls back to a comma.
        /// </summary>
        public static bool TableConvertTxt(DataTable dt, string fileName, string fieldsTerminated = ",")
        {
            bool result = false;
            try
            {
                if (dt != null)
                {
                    if (fieldsTerminated == null)
                        fieldsTerminated = ",";
                    int dtLen = dt.Columns.Count;
                    StringBuilder sb = new StringBuilder();
                    using (StreamWriter sw = new StreamWriter(fileName, false))
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            for (int i = 0; i < dtLen; i++)
                            {
                                // A NULL becomes an empty cell and dates are written as yyyy-MM-dd
                                // HH:mm:ss; every cell, including the last, is followed by the
                                // separator.
                                if (dr[i] == DBNull.Value)
                                {
                                    sb.Append(fieldsTerminated);
                                }
                                else
                                {
                                    if (dt.Columns[i].DataType == typeof(System.DateTime))
                                    {
                                        sb.AppendFormat("{0}{1}", ((DateTime)dr[i]).ToString("yyyy-MM-dd HH:mm:ss"), fieldsTerminated);
                                    }
                                    else
                                    {
                                        sb.AppendFormat("{0}{1}", dr[i].ToString(), fieldsTerminated);
                                    }

                                }
                           }
                            // Drops the trailing separator left by the last cell. For example,
                            // cells 1, NULL and "a" build "1,,a," and are written as "1,,a".
                            sb.Remove(sb.Length - fieldsTerminated.Length, fieldsTerminated.Length);
                            sw.WriteLine(sb.ToString());
                            sw.Flush();
                            sb.Clear();
                        }
                        sw.Close();
                        sw.Dispose();
                    }
                    result = true;
                }

            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.Write(string.Format("执行{0}出错,原因：{1}", MethodBase.GetCurrentMethod().DeclaringType.ToString(), ex.Message), "error");
            }
            return result;
        }

        /// <summary>
        /// The first line fixes the column count and is also stored as a data row. A later line
        /// with fewer cells leaves the remaining columns NULL, while one with more cells throws on
        /// the extra index and the whole call returns null. An empty file gives a table with no
        /// columns or rows.
        /// </summary>
        public static DataTable TxtConvertTable(string fileName, char fieldsTerminated = ',')
        {
            DataTable dt = null;
            try
            {
                using (StreamReader sr = new StreamReader(fileName))
                {
                    dt = new DataTable();
                    bool colFlag = true;
                    string temp = null;
                    while ((temp = sr.ReadLine()) != null)
                    {
                        string[] cellArr = temp.Split(new char[] { fieldsTerminated });
                        if (colFlag)
                        {
                            colFlag = false;
                            //创建列
                            for (int c = 0; c < cellArr.Length; c++)
                            {
                                DataColumn dc = new DataColumn("col" + c.ToString());
                                dt.Columns.Add(dc);
                            }
                        }
                        //填充行
                        DataRow dr = dt.NewRow();
                        for (int i = 0; i < cellArr.Length; i++)
                        {
                            dr[i] = cellArr[i];
                        }
                        dt.Rows.Add(dr);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.Write(string.Format("执行{0}出错,原因：{1}", MethodBase.GetCurrentMethod().DeclaringType.ToString(), ex.Message), "error");
                dt = null;
            }
            return dt;
        }
    }
}
