/*
 * Offers the same configuration-driven provider selection as SqlHelper, but keeps one connection,
 * one command and an optional transaction open across calls. A caller constructs it with a
 * configuration suffix, calls Open before anything else, may wrap work in BeginTransaction with
 * CommitTransaction or RollBackTransaction, and ends with Close. Every query and write reuses the
 * shared command, so parameters are cleared after each call, and once a transaction is attached
 * every later statement runs inside it. Most failures are traced and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using Oracle.ManagedDataAccess.Client;
using System.Data.Common;
using MySql.Data.MySqlClient;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Diagnostics;

namespace Com.Common
{
    public class SqlSimpleHelper
    {
        #region 私有变量
        string connString;
        string dataBaseType;
        /// <summary>
        /// Created by Open and used by every call until Close; it is null before Open, so calling
        /// any other member first throws.
        /// </summary>
        IDbConnection conn;
        /// <summary>
        /// Single command reused for every statement; its CommandText, CommandType and Transaction
        /// carry over from one call to the next.
        /// </summary>
        IDbCommand cmd;
        /// <summary>
        /// Set by BeginTransaction and null until then.
        /// </summary>
        IDbTransaction trans;
        #endregion

        #region 构造函数
        /// <summary>
        /// Reads configuration at once; no connection is made until Open.
        /// </summary>
        public SqlSimpleHelper(string Type)
        {
            this.SetConnectionString(Type);
        }
        #endregion

        #region 公共方法

        #region 改变数据库连接
        /// <summary>
        /// 创建Connection连接
        /// </summary>
        public bool Open()
        {
            // Must come before every other call: it creates the connection and the shared command,
            // then opens the connection. Failures are traced and rethrown, so when it returns at
            // all, it returns true.
            bool flag = false;
            try
            {
                conn = this.CreateConnection();
                cmd = conn.CreateCommand();
                conn.Open();
                flag = true;
            }
            catch (Exception ex)
            {
                Trace.Write( string.Format("打开数据库连接异常，原因：{0}", ex.Message), "error");
                throw ex;
            }
            return flag;
        }
        /// <summary>
        /// 开启事务
        /// </summary>
        public void BeginTransaction()
        {
            // Attaching the transaction to the shared command makes every later statement run
            // inside it.
            trans = conn.BeginTransaction();
            cmd.Transaction = trans;
        }
        /// <summary>
        /// 提交操作
        /// </summary>
        public void CommitTransaction()
        {
            // Commits every statement run through cmd since BeginTransaction; trans is null unless
            // BeginTransaction was called.
            trans.Commit();
        }
        /// <summary>
        /// 回滚操作
        /// </summary>
        public void RollBackTransaction()
        {
            // Undoes every statement run through cmd since BeginTransaction.
            trans.Rollback();
        }
        /// <summary>
        /// 关闭数据库连接
        /// </summary>
        public void Close()
        {
            // Closes the connection and disposes the shared command, so Open has to be called
            // again before further use.
            conn.Close();
            cmd.Dispose();
        }
        #endregion

        #region 查询相关方法
        /// <summary>
        /// 执行通用查询
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sql"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        public DataTable CommonQuery<T>(string sql, T t = null) where T : class
        {
            // Same as SqlHelper.CommonQuery, but runs on the shared open connection and inside the
            // transaction when one is active.
            string filter = SqlFilterHelper.GetFilter<T>(t);
            sql += filter;
            return this.ExecuteDataSet(sql).Tables[0];
        }
        /// <summary>
        /// 执行DataReader查询
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="ps"></param>
        /// <returns></returns>
        public IDataReader ExecuteReader(string sql, params IDataParameter[] ps)
        {
            IDataReader reader = null;
            try
            {
                // Runs on the shared command and connection instead of a new one.
                cmd.CommandText = sql;
                if (ps != null && ps.Length > 0)
                {
                    for (int i = 0; i < ps.Length; i++)
                    {
                        cmd.Parameters.Add(ps[i]);
                    }
                }
                // No CloseConnection flag: closing the reader leaves the connection open for later
                // calls until Close releases it.
                reader = cmd.ExecuteReader();
                cmd.Parameters.Clear();
            }
            catch (Exception ex)
            {
                cmd.Parameters.Clear();
                Trace.Write(string.Format("执行{0}方法异常【{1}】原因：{2}", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), sql, ex.Message), "error");
                throw;
            }
            return reader;
        }
        /// <summary>
        /// 执行DataSet查询
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="ps"></param>
        /// <returns></returns>
        public DataSet ExecuteDataSet(string sql, params IDataParameter[] ps)
        {
            return this.ExecuteDataSet(sql, CommandType.Text, ps);
        }
        /// <summary>
        /// 反射成实体
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="sql"></param>
        /// <param name="ps"></param> 
        /// <returns></returns>
        public virtual IEnumerable<TEntity> GetList<TEntity>(string sql, params DbParameter[] ps) where TEntity : class, new()
        {
            // Lazy like SqlHelper.GetList: the query runs when enumeration starts, and the using
            // disposes the reader when it ends, but the connection stays open.
            using (var reader = this.ExecuteReader(sql, ps.ToArray()))
            {
                while (reader.Read()) { yield return this.MapEntity<TEntity>(reader); };
            };
        }
        /// <summary>
        /// 查询首行首列的值
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="ps"></param>
        /// <returns></returns>
        public object ExecuteScalar(string sql, params IDataParameter[] ps)
        {
            object data = new object();
            try
            {
                cmd.CommandText = sql;
                if (ps != null && ps.Length > 0)
                {
                    for (int i = 0; i < ps.Length; i++)
                    {
                        cmd.Parameters.Add(ps[i]);
                    }
                }
                data = cmd.ExecuteScalar();
                if (data == null)
                {
                    // Null, meaning an empty result set, becomes -1; DBNull.Value is returned
                    // unchanged.
                    data = -1;
                }
                cmd.Parameters.Clear();
            }
            catch (Exception ex)
            {
                cmd.Parameters.Clear();
                Trace.Write(string.Format("执行{0}方法异常【{1}】原因：{2}", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), sql, ex.Message), "error");
                throw;
            }
            return data;
        }
        /// <summary>
        /// 查询首行首列的值
        /// </summary> 
        /// <param name="sql"></param>
        /// <param name="ps"></param>
        /// <returns></returns>
        public T ExecuteScalar<T>(string sql, params  IDataParameter[] ps)
        {
            object data = new object();
            try
            {
                cmd.CommandText = sql;
                if (ps != null && ps.Length > 0)
                {
                    for (int i = 0; i < ps.Length; i++)
                    {
                        cmd.Parameters.Add(ps[i]);
                    }
                }
                data = cmd.ExecuteScalar();
                if (data == null)
                {
                    data = -1;
                }
                cmd.Parameters.Clear();
            }
            catch (Exception ex)
            {
                cmd.Parameters.Clear();
                Trace.Write(string.Format("执行【{0}】操作异常，原因：{1}", sql, ex.Message), "error");
                throw;
            }
            // Example: a NULL result with T=int returns 0, while an empty result set returns -1.
            return data == DBNull.Value ? default(T) : (T)Convert.ChangeType(data, typeof(T));
        }
       
        #endregion
        #region 增删改方法执行
        /// <summary>
        /// 执行器非查询语句
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="ps"></param>
        /// <returns></returns>
        public int ExecuteNonQuery(string sql, params IDataParameter[] ps)
        {
            // The CommandType argument selects the protected int overload, so affected rows are
            // summed and errors are rethrown after tracing.
            return this.ExecuteNonQuery(new List<string>() { sql }, CommandType.Text, ps);
        }
        #endregion
        #endregion

        #region 私有方法
        /// <summary>
        /// Same lookup as SqlHelper: suffixed entry names when Type is non-empty, plain names
        /// otherwise, and a missing entry makes construction throw.
        /// </summary>
        private void SetConnectionString(string Type = "")
        {
            if (!string.IsNullOrEmpty(Type))
            {
                this.connString = ConfigurationManager.ConnectionStrings["ConnectString" + Type].ConnectionString;
                this.dataBaseType = ConfigurationManager.ConnectionStrings["DataBaseType" + Type].ConnectionString;
            }
            else
            {
                this.connString = ConfigurationManager.ConnectionStrings["ConnectString"].ConnectionString;
                this.dataBaseType = ConfigurationManager.ConnectionStrings["DataBaseType"].ConnectionString;
            }
        }       
        /// <summary>
        /// Builds a new, unopened connection for the configured provider; unknown names fall back
        /// to SQL Server.
        /// </summary>
        protected IDbConnection CreateConnection()
        {
            IDbConnection conn = null;
            switch (dataBaseType.ToLower())
            {
                case "oracle": conn = new OracleConnection(this.connString); break;
                case "mysql": conn = new MySqlConnection(this.connString); break;
                case "sqlserver": conn = new System.Data.SqlClient.SqlConnection(this.connString); break;
                case "oledb": conn = new OleDbConnection(this.connString); break;
                case "odbc": conn = new OdbcConnection(this.connString); break;
                default: conn = new System.Data.SqlClient.SqlConnection(this.connString); break;
            }
            return conn;
        }
        /// <summary>
        /// 创建数据库适配器
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        protected IDbDataAdapter CreateDataAdapter(IDbCommand cmd)
        {
            // Casts the shared command to the provider's command type; the cast matches because
            // both come from the same dataBaseType.
            IDbDataAdapter adapter = null;
            switch (this.dataBaseType.ToLower())
            {
                case "sqlserver": adapter = new SqlDataAdapter(cmd as SqlCommand); break;
                case "oracle": adapter = new OracleDataAdapter(cmd as OracleCommand); break;
                case "mysql": adapter = new MySqlDataAdapter(cmd as MySqlCommand); break;
                case "oledb": adapter = new OleDbDataAdapter(cmd as OleDbCommand); break;
                case "odbc": adapter = new OdbcDataAdapter(cmd as OdbcCommand); break;
                default: adapter = new SqlDataAdapter(cmd as SqlCommand); break;
            }
            return adapter;
        }
        /// <summary>
        /// 执行非查询性质操作
        /// </summary>
        /// <param name="cmdTexts"></param>
        /// <param name="cmdType"></param>
        /// <param name="ps"></param>
        /// <returns></returns>
        protected int ExecuteNonQuery(List<string> cmdTexts, CommandType cmdType, params IDataParameter[] ps)
        {
            // Runs each statement on the shared command, so with an active transaction the batch
            // joins it; without one, each statement stands on its own.
            int result = 0;
            StringBuilder sqlstr = new StringBuilder();
            try
            {
                // The CommandType set here stays on the shared command for later calls that do not
                // set it, such as ExecuteReader and ExecuteScalar.
                cmd.CommandType = cmdType;
                if (ps != null && ps.Length > 0)
                {
                    foreach (var t in ps) { cmd.Parameters.Add(t); }
                }
                foreach (var temp in cmdTexts)
                {
                    sqlstr.Clear(); sqlstr.Append(temp);
                    cmd.CommandText = temp;
                    // Totals the affected rows; statements affecting 4 and 0 rows return 4.
                    result += cmd.ExecuteNonQuery();
                }
                cmd.Parameters.Clear();
            }
            catch (Exception ex)
            {
                // Parameters are cleared before rethrowing so the next call on the shared command
                // does not inherit them.
                cmd.Parameters.Clear();
                Trace.Write(string.Format("执行{0}方法异常【{1}】原因：{2}", MethodInfo.GetCurrentMethod().DeclaringType.Name, sqlstr.ToString(), ex.Message), "error");
                sqlstr.Clear();
                throw;
            }
            return result;
        }
        protected bool ExecuteNonQuery(string sql, CommandType cmdType, params IDataParameter[] ps)
        {
            // Unlike the list overload, errors are traced and reported as false rather than
            // rethrown, and the row count is ignored.
            bool result = false;  
            try
            {
                
                cmd.CommandType = cmdType;
                if (ps != null && ps.Length > 0)
                {
                    foreach (var t in ps) { cmd.Parameters.Add(t); }
                }
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();
                result = true;
            }
            catch (Exception ex)
            {
                cmd.Parameters.Clear();
                Trace.Write(string.Format("执行{0}方法异常【{1}】原因：{2}", MethodInfo.GetCurrentMethod().DeclaringType.Name, sql, ex.Message), "error");
            }
            return result;
        }
       
        /// <summary>
        /// 执行DataSet类型数据
        /// </summary>
        /// <param name="cmdText"></param>
        /// <param name="cmdType"></param>
        /// <param name="ps"></param>
        /// <returns></returns>
        protected DataSet ExecuteDataSet(string cmdText, CommandType cmdType, params IDataParameter[] ps)
        {
            DataSet dataSet = new DataSet();
            try
            {
                cmd.CommandText = cmdText;
                cmd.CommandType = cmdType;
                if (ps != null && ps.Length > 0)
                {
                    for (int i = 0; i < ps.Length; i++)
                    {
                        cmd.Parameters.Add(ps[i]);
                    }
                }
                // The adapter reuses the already open connection; Fill leaves a connection in the
                // state it found it in, so it stays open afterwards.
                IDbDataAdapter adapter = this.CreateDataAdapter(cmd);
                adapter.Fill(dataSet);
                cmd.Parameters.Clear();
            }
            catch (Exception ex)
            {
                cmd.Parameters.Clear();
                Trace.Write(string.Format("执行{0}方法异常【{1}】原因：{2}", MethodInfo.GetCurrentMethod().DeclaringType.Name, cmdText, ex.Message), "error");
                throw;
            }
            return dataSet;
        }
        /// <summary>
        /// 查询接口实现类
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="reader"></param>
        /// <returns></returns>
        protected TEntity MapEntity<TEntity>(IDataReader reader) where TEntity : class, new()
        {
            // Same column-to-property mapping as SqlHelper.MapEntity: names are matched with case
            // ignored, DBNull leaves defaults except that strings become empty, and a conversion
            // error in one column is traced while the others still map.
            TEntity t = null;
            try
            {
                t = new TEntity();
                //子类的所有可获取数据的属性列表--赋值目标
                var pifs = typeof(TEntity).GetProperties();
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    try
                    {
                        string dbfiledname = reader.GetName(i).ToLower();
                        bool isExist = pifs.Where<PropertyInfo>(x => x.Name.ToLower().Equals(dbfiledname)).Any();
                        if (isExist)
                        {
                            PropertyInfo pif = pifs.Where(x => x.Name.ToLower().Equals(dbfiledname)).First();
                            if (pif.CanWrite)//有写才赋值 
                            {
                                object val = reader.GetValue(i);
                                if (val != DBNull.Value)//null跳过
                                {
                                    if (pif.PropertyType == typeof(DateTime?))
                                    {
                                        pif.SetValue(t, Convert.ToDateTime(val), null);
                                    }
                                    else
                                    {
                                        // Example: a string "42" read into an int property becomes
                                        // 42 through ChangeType; "abc" throws, and that column is
                                        // traced and skipped.
                                        pif.SetValue(t, Convert.ChangeType(val, Nullable.GetUnderlyingType(pif.PropertyType) ?? pif.PropertyType), null);
                                    }
                                }
                                else
                                    if (pif.PropertyType == typeof(string)) { pif.SetValue(t, string.Empty, null); }
                            }
                        }
                    }
                    catch (Exception ex) { Trace.Write(string.Format("执行{0}方法异常【{1}】原因：{2}", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), reader.GetName(i), ex.Message), "error"); }
                }
            }
            catch (Exception ex)
            {
                Trace.Write(ex.Message, "error");
            }
            return t;
        }
        #endregion
    }
}
