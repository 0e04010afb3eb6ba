/*
 * Builds SQL text from entity objects by reflection: it reads the public properties marked with
 * DbFiledAttribute, skips any whose value is null, and splices each remaining value into a where
 * clause, an insert, an update or a delete as a quoted literal. Every value is passed through
 * EscapeValue before it is embedded. The table name is the entity type's name and each column name
 * is a property name, so a property must be named exactly like its column. The insert and update
 * generators trace a failure and rethrow it, while GetFilter and GetDeleteSql trace it and return
 * whatever text was built so far.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Reflection;

namespace Com.Common
{
    /// <summary>
    /// All members are static and keep no state between calls, so they may be called in any order.
    /// </summary>
    public class SqlFilterHelper
    {
        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeValue(object value)
        {
            // A null value yields an empty string instead of throwing; for example, a null id in
            // GetUpdateSql produces where ID = ''.
            if (value == null)
            {
                return string.Empty;
            }
            // Doubling each single quote keeps the text inside the quotes that callers wrap around
            // it: O'Brien becomes O''Brien.
            return value.ToString().Replace("'", "''");
        }
        /// <summary>
        /// 生成查询过滤语句
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="entity"></param>
        /// <returns></returns>
        public static string GetFilter<TEntity>(TEntity entity) where TEntity : class
        {
            // strBuilder holds the clause built so far, and whether it is still empty decides if
            // the next condition starts with where or with and.
            StringBuilder strBuilder = new StringBuilder();
            StringBuilder strFields = new StringBuilder();
            try
            {
                // The attribute lookup here passes inherit=false, while the other generators pass
                // true.
                IEnumerable<PropertyInfo> propertys = from x in entity.GetType().GetProperties()
                                                      where x.GetCustomAttributes(typeof(DbFiledAttribute), false).Any()
                                                      select x;
                strFields.Clear();
                foreach (var prop in propertys)
                {
                    // Null properties are skipped, so only the properties that are set narrow the
                    // filter. An entity with nothing set yields an empty string and leaves the
                    // query unfiltered.
                    var value = prop.GetValue(entity, null);
                    if (value != null)
                    {
                        // The first condition opens with " where " and later ones with " and ";
                        // two set fields A and B give " where A... and B...".
                        strBuilder.Append((string.IsNullOrEmpty(strBuilder.ToString())) ? " where " : " and ");
                        DbFiledAttribute attrs = prop.GetCustomAttributes(typeof(DbFiledAttribute), false).First() as DbFiledAttribute;
                        // A non-empty TableName qualifies the column: TableName u with property
                        // Name gives u.Name.
                        strFields.Append((string.IsNullOrEmpty(attrs.TableName)) ? prop.Name : string.Format("{0}.{1}", attrs.TableName, prop.Name));
                        if (prop.PropertyType == typeof(string))
                        {
                            // instr(column,'value') = 1 holds when the value occurs at the first
                            // position, so string properties match by prefix instead of by
                            // equality; Name set to 'Li' matches 'Lin'.
                            strBuilder.Append("instr(" + strFields.ToString() + ",'" + EscapeValue(value) + "') = 1");
                        }
                        else
                        {
                            // Non-string values are compared as quoted text built from the value's
                            // ToString form, and the database converts them.
                            strBuilder.Append(strFields.ToString() + " = '" + EscapeValue(value) + "'");
                        }
                        // The column name is reset so the next property starts from an empty
                        // buffer.
                        strFields.Clear();
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure is only traced; the caller receives the conditions that were appended
                // before the error.
                Trace.Write(string.Format("执行{0}方法异常，原因：{1}", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), ex.Message), "error");
            }
            return strBuilder.ToString();
        }
        /// <summary>
        /// 获取新增操作SQL集合
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="entities"></param>
        /// <returns></returns>
        public static List<string> GetAddSql<TEntity>(List<TEntity> entities) where TEntity : class
        {
            List<string> sqls = new List<string>();
            // The result holds one statement per entity, in list order. An empty list gives an
            // empty result, and a null list throws from Any().
            if (entities.Any())
            {
                foreach (var entity in entities)
                {
                    sqls.Add(GetAddSql(entity));
                }
            }
            return sqls;
        }
        /// <summary>
        /// 生成新增SQL语句
        /// </summary>
        /// <typeparam name="TEntity">实体类</typeparam>
        /// <param name="entity">实体</param>
        /// <returns></returns>
        public static string GetAddSql<TEntity>(TEntity entity) where TEntity : class
        {
            StringBuilder strBuilder = new StringBuilder();
            StringBuilder strFields = new StringBuilder();
            StringBuilder strValues = new StringBuilder();
            try
            {
                // The table name comes from the runtime type of the entity, not from TEntity, so a
                // derived instance targets the derived type's name.
                string strFormat = "insert into " + entity.GetType().Name + "({0}) values ({1}) ";
                IEnumerable<PropertyInfo> propertys = from x in entity.GetType().GetProperties()
                                                      where x.GetCustomAttributes(typeof(DbFiledAttribute), true).Any()
                                                      select x;
                foreach (var prop in propertys)
                {
                    var value = prop.GetValue(entity, null);
                    // Null properties are left out of both the column list and the value list, so
                    // those columns do not appear in the statement.
                    if (value != null)
                    {
                        // DateTime values are written with ToString(), so the literal follows the
                        // current thread culture.
                        if (prop.PropertyType == typeof(DateTime?) || prop.PropertyType == typeof(DateTime))
                        {
                            strFields.AppendFormat("{0},", prop.Name);
                            strValues.AppendFormat("'{0}',", Convert.ToDateTime(value).ToString());
                        }
                        else
                        {
                            strFields.AppendFormat("{0},", prop.Name);
                            // A nullable value is converted to its underlying type (int? to int).
                            // For a non-nullable property, GetUnderlyingType returns null and the
                            // property type itself is used.
                            strValues.AppendFormat("'{0}',", EscapeValue(Convert.ChangeType(value, Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType)));
                        }
                    }
                }
                // Substring drops each list's trailing comma, so "A,B," becomes "A,B". If no
                // property had a value, both lengths are 0 and Substring(0,-1) throws, which is
                // traced and rethrown.
                strBuilder.AppendFormat(strFormat, strFields.ToString().Substring(0, strFields.Length - 1), strValues.ToString().Substring(0, strValues.Length - 1));
            }
            catch(Exception ex)
            {
                Trace.Write(string.Format("执行{0}方法异常，原因：{1}", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), ex.Message), "error");
                throw;
            }
            return strBuilder.ToString();
        }
        /// <summary>
        /// 生成批量新增SQL语句
        /// </summary>
        /// <typeparam name="T1"></typeparam>
        /// <typeparam name="T2"></typeparam>
        /// <returns></returns>
        public static string GetAddSql<T1, T2>() where T1 : class where T2 : class
        {
            StringBuilder strBuilder = new StringBuilder();
            StringBuilder strFields = new StringBuilder();
            StringBuilder strValues = new StringBuilder();
            try
            {
                // Produces insert into T1(cols) select cols from T2 with no where clause, so every
                // row of T2 is copied through the column names the two types share.
                string strFormat = "insert into " + typeof(T1).Name + "({0})  select {1} from  " + typeof(T2).Name;
                IEnumerable<PropertyInfo> propertys1 = from x in typeof(T1).GetProperties()
                                                       where x.GetCustomAttributes(typeof(DbFiledAttribute), true).Any()
                                                       select x;
                IEnumerable<PropertyInfo> propertys2 = from x in typeof(T2).GetProperties()
                                                       where x.GetCustomAttributes(typeof(DbFiledAttribute), true).Any()
                                                       select x;

                // Only those properties of T1 whose name also appears among T2's attributed
                // properties are included, in T1's order. For example, T1 {ID, Name, Age} and T2
                // {ID, Name} give (ID,Name) select ID,Name.
                foreach (var prop in propertys1)
                {
                    if (propertys2.Where(x => x.Name.Equals(prop.Name)).Any())
                    {
                        PropertyInfo propValue = propertys2.Where(x => x.Name.Equals(prop.Name)).First();
                        strFields.AppendFormat("{0},", prop.Name);
                        strValues.AppendFormat("{0},", propValue.Name);
                    }
                }
                // If the two types share no attributed property name, both lists are empty and
                // Substring(0,-1) throws.
                strBuilder.AppendFormat(strFormat, strFields.ToString().Substring(0, strFields.Length - 1), strValues.ToString().Substring(0, strValues.Length - 1));
            }
            catch (Exception ex)
            {
                Trace.Write(string.Format("执行{0}方法异常，原因：{1}", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), ex.Message), "error");
                throw;
            }
            return strBuilder.ToString();
        }
        /// <summary>
        /// 生成修改SQL语句
        /// </summary>
        /// <typeparam name="TEntity">实体类</typeparam>
        /// <param name="entity">实体</param>
        /// <param name="id">主键</param>
        /// <returns></returns>
        public static string GetUpdateSql<TEntity>(TEntity entity, string id) where TEntity : class
        {
            StringBuilder strBuilder = new StringBuilder();
            StringBuilder strFields = new StringBuilder();
            try
            {
                // The key column is fixed as ID, and the id is escaped and quoted into the where
                // clause.
                string strFormat = "update " + entity.GetType().Name + " set {0} where ID = '" + EscapeValue(id) + "' ";
                IEnumerable<PropertyInfo> propertys = from x in entity.GetType().GetProperties()
                                                      where x.GetCustomAttributes(typeof(DbFiledAttribute), true).Any()
                                                      select x;

                foreach (var prop in propertys)
                {
                    var value = prop.GetValue(entity, null);
                    // ID and null properties are left out of the set list, so a null property
                    // leaves its column unchanged.
                    if (value != null && !prop.Name.Equals("ID"))
                    {
                        // Only DateTime? takes this branch. A plain DateTime property goes to the
                        // else branch, where ChangeType keeps it a DateTime and EscapeValue
                        // formats it with ToString.
                        if (prop.PropertyType == typeof(DateTime?))
                        {
                            strFields.AppendFormat("{0}='{1}',", prop.Name, Convert.ToDateTime(value));
                        }
                        else
                        {
                            strFields.AppendFormat("{0}='{1}',", prop.Name, EscapeValue(Convert.ChangeType(value, Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType)));
                        }
                    }
                }
                // The trailing comma is removed; with no settable field the length is 0 and
                // Substring throws, which is then traced and rethrown.
                strBuilder.AppendFormat(strFormat, strFields.ToString().Substring(0, strFields.Length - 1));
            }
            catch (Exception ex)
            {
                Trace.Write(string.Format("执行{0}方法异常，原因：{1}", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), ex.Message), "error");
                throw;
            }
            return strBuilder.ToString();
        }
        /// <summary>
        /// 生成删除SQL语句
        /// </summary>
        /// <typeparam name="TEntity">实体类</typeparam>
        /// <param name="id">主键</param>
        /// <returns></returns>
        public static string GetDeleteSql<TEntity>(string id = "") where TEntity : class
        {
            StringBuilder strBuilder = new StringBuilder();
            try
            {
                // With no id the statement stays a bare delete from the table and removes every
                // row, and that is what the empty default produces.
                strBuilder.AppendFormat("delete from {0} ", typeof(TEntity).Name);
                if (!string.IsNullOrEmpty(id))
                {
                    // The id is escaped and compared as a quoted literal against the fixed ID
                    // column.
                    strBuilder.Append(string.Format(" where ID = '{0}' ", EscapeValue(id)));
                }
            }
            catch (Exception ex)
            {
                // A failure is traced but not rethrown, so the caller may receive a partial or
                // empty statement.
                Trace.Write(string.Format("执行{0}方法异常，原因：{1}", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), ex.Message), "error");
            }
            return strBuilder.ToString();
        }
    }
}
