/*
 * Gives per-configuration database access that opens a fresh connection for each call and runs SQL
 * text or stored procedures through whichever provider the configured type name selects. Create
 * caches one instance per configuration suffix. Construction reads a connection string and a
 * database type from the config file and passes both through MD5Helper.Md5Decrypt. The
 * entity-level Add and Delete take their SQL from SqlFilterHelper and send it through the
 * transactional executors or the non-transactional ones in the base region. Queries return a
 * DataSet, a DataTable, an IDataReader, a scalar, or entities mapped by column name through
 * reflection. Some executors trace errors and report false or zero, while others trace and
 * rethrow.
 */
using MySql.Data.MySqlClient;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace Com.Common
{
    /// <summary>
    /// Both fields are assigned only by SetConnectionString during construction and are only read
    /// afterwards.
    /// </summary>
    public class SqlMdHelper
    {
        /// <summary>
        /// 数据库连接串
        /// </summary>
        private string connString;
        /// <summary>
        /// 数据库类型
        /// </summary>
        private string dataBaseType;
        /// <summary>
        /// 验证是否可链接数据库
        /// </summary>
        public bool DbConnectState
        {
            // Each read opens and closes a new connection, so it costs a round trip, and any
            // failure to open is traced and reported as false.
            get
            {
                bool connState = false;
                IDbConnection conn = this.CreateConnection();
                try
                {
                    conn.Open();
                    if (conn.State == ConnectionState.Open)
                    {
                        connState = true;
                    }
                }
                catch(Exception ex)
                {
                    Trace.Write(ex.Message, "error");
                }
                finally
                {
                    // Close runs in finally, so a connection that did open is closed before the
                    // result is returned.
                    conn.Close();
                }
                return connState;
            } 
        }
        /// <summary>
        /// Maps a configuration suffix to its instance; Create is the only method that writes to
        /// it.
        /// </summary>
        private static Dictionary<string, SqlMdHelper> _list = new Dictionary<string, SqlMdHelper>();
        /// <summary>
        /// 构造函数，默认读取配置文件数据库链接
        /// </summary>
        private SqlMdHelper(string Type)
        {
            SetConnectionString(Type);
        }

        /// <summary>
        /// Synchronized on a static method locks on the type, so concurrent first calls for one
        /// suffix produce a single cached instance. The empty default key selects the unsuffixed
        /// config entries.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static SqlMdHelper Create(string type = "")
        {
            SqlMdHelper _instance = null;
            // The loop performs an exact, case-sensitive key lookup, and a match returns the
            // cached instance.
            foreach (var key in _list.Keys)
            {
                if (key.Equals(type))
                {
                    _instance = _list[type];
                    break;
                }
            }
            // The instance is built before it is cached, so a failing config read throws without
            // caching anything and a later call tries again.
            if (_instance == null)
            {
                _instance = new SqlMdHelper(type);
                _list.Add(type, _instance);
            }
            return _instance;
        }
        /// <summary>
        /// 添加数据
        /// </summary>
        /// <typeparam name="TEntity">实体类</typeparam>
        /// <param name="t">实体</param>
        /// <returns></returns>
        public bool Add<TEntity>(TEntity t) where TEntity : class, new()
        {
            // Returns true when the insert reports at least one affected row. The underlying
            // executor traces a failure and returns 0, so an execution error shows as false, while
            // an error from building the SQL is rethrown.
            string sql = SqlFilterHelper.GetAddSql(t);
            return ExecuteNonQuery(sql) > 0;
        }
        /// <summary>
        /// 添加集合类型数据
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="list"></param>
        /// <returns></returns>
        public bool Add<TEntity>(List<TEntity> list) where TEntity : class, new()
        {
            List<string> strItems = new List<string>();
            foreach (var item in list)
            {
                strItems.Add(SqlFilterHelper.GetAddSql(item));
            }
            // All inserts run in one transaction, and a failing statement rolls back the whole
            // batch and yields false. An empty list still opens a connection and commits an empty
            // transaction, which returns true.
            return ExecuteNonQuery(strItems);
        }
        /// <summary>
        /// 删除数据
        /// </summary>
        /// <typeparam name="TEntity">实体类</typeparam>
        /// <param name="id">主键</param>
        /// <returns></returns>
        public bool Delete<TEntity>(string id = "") where TEntity : class, new()
        {
            // An empty id deletes every row of the table. Because the result is count > 0,
            // deleting an id that does not exist returns false.
            string sql = SqlFilterHelper.GetDeleteSql<TEntity>(id);
            return ExecuteNonQuery(sql) > 0;
        }
        /// <summary>
        /// 删除指定的主键集合数据
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="ids"></param>
        /// <returns></returns>
        public bool Delete<TEntity>(List<string> ids) where TEntity : class, new()
        {
            List<string> strItems = new List<string>();
            foreach (var id in ids)
            {
                // Each id becomes its own statement in one transaction; an empty string in the
                // list produces a delete with no where clause.
                strItems.Add(SqlFilterHelper.GetDeleteSql<TEntity>(id));
            }
            return ExecuteNonQuery(strItems);
        }
        /// <summary>
        /// 执行Sql操作
        /// </summary>
        /// <param name="sql"></param>
        public int ExecuteNonQuery(string sql, params IDataParameter[] ps)
        {
            // Wraps the single statement in a list for the multi-statement executor and returns
            // the affected row count, which is 0 when execution fails because the error is traced
            // and not thrown.
            return ExecuteNonQuery(new List<string>() { sql }, CommandType.Text, ps);
        }
        /// <summary>
        /// 批量执行Sql操作
        /// </summary>
        /// <param name="sqls"></param>
        public bool ExecuteNonQuery(List<string> sqls, params IDataParameter[] ps)
        {
            // Runs the whole batch inside one transaction, so the result is all-or-nothing and is
            // true only after commit.
            return ExecuteTransaction(sqls, CommandType.Text, ps);
        }
        /// <summary>
        /// 执行一个通用查询
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sql"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        public DataTable CommonQuery<T>(string sql, T t = null) where T : class
        {
            // The filter is appended directly to sql, so sql must end where a where clause can
            // begin. When t is null, GetFilter throws on GetType inside its own try, traces it and
            // returns an empty filter, so sql runs unchanged.
            string strSql = SqlFilterHelper.GetFilter(t);
            sql = sql + strSql;
            DataSet ds = ExecuteDataSet(sql);
            // Tables[0] is the first result set; a command that returns no result set leaves the
            // DataSet empty and this indexer throws.
            return ds.Tables[0];
        }
        /// <summary>
        /// 执行sql语句返回DataReader
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public IDataReader ExecuteReader(string sql, params IDataParameter[] ps)
        {
            // The caller owns the returned reader: CommandBehavior.CloseConnection keeps the
            // connection open until the reader is closed or disposed.
            IDataReader reader = null;
            IDbConnection conn = null;
            try
            {
                conn = this.CreateConnection();
                IDbCommand cmd = conn.CreateCommand();
                cmd.CommandText = sql;
                cmd.Connection = conn;
                conn.Open();
                if (ps != null && ps.Length > 0)
                {
                    for (int i = 0; i < ps.Length; i++)
                    {
                        cmd.Parameters.Add(ps[i]);
                    }
                }
                reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                // Detaches the parameters from this command; providers such as SqlClient refuse a
                // parameter that is still held by another command's collection.
                cmd.Parameters.Clear();
            }
            catch(Exception ex)
            {
                // On failure no reader will own the connection, so it is disposed here before the
                // error is traced and rethrown.
                if (conn != null)
                {
                    conn.Dispose();
                }
                Trace.Write(string.Format("执行{0}方法异常【{1}】原因：{2}", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), sql, ex.Message), "error");
                throw;
            }
            return reader;
        }
        /// <summary>
        /// 执行sql语句返回DataSet
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public DataSet ExecuteDataSet(string sql, params IDataParameter[] ps)
        {
            return ExecuteDataSet(sql, CommandType.Text, ps);
        }
        /// <summary>
        /// 获取指定实体集合
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="sql"></param>
        /// <param name="ps"></param>
        /// <returns></returns>
        public virtual IEnumerable<TEntity> GetList<TEntity>(string sql, params DbParameter[] ps) where TEntity : class, new()
        {
            // As an iterator, nothing executes until enumeration starts, and the reader and its
            // connection stay open until enumeration finishes or the enumerator is disposed. Each
            // row becomes a new entity through MapEntity.
            using (var reader = ExecuteReader(sql, ps.ToArray()))
            {
                while (reader.Read())
                {
                    yield return MapEntity<TEntity>(reader);
                }
                reader.Close();
            }
        }
        /// <summary>
        /// 执行查询，并返回查询所返回的结果集中第一行的第一列。忽略其他列或行。
        /// </summary>
        public object ExecuteScalar(string sql, params IDataParameter[] ps)
        {
            // ADO.NET returns null from ExecuteScalar when there are no rows, and this is turned
            // into -1, while a database NULL in the first cell comes back as DBNull.Value.
            object value = new object();
            try
            {
                using (IDbConnection conn = this.CreateConnection())
                {
                    using (IDbCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = sql;
                        cmd.Connection = conn;
                        conn.Open();
                        if (ps != null && ps.Length > 0)
                        {
                            for (int i = 0; i < ps.Length; i++)
                            {
                                cmd.Parameters.Add(ps[i]);
                            }
                        }
                        value = cmd.ExecuteScalar();
                        if (value == null)
                        {
                            value = -1;
                        }
                        cmd.Parameters.Clear();
                    }
                    conn.Close();
                }
            }
            catch(Exception ex)
            {
                Trace.Write(string.Format("执行{0}方法异常【{1}】原因：{2}", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), sql, ex.Message), "error");
                throw;
            }
            return value;
        }
        public T ExecuteScalar<T>(string sql, params IDataParameter[] ps)
        {
            object value = new object();
            try
            {
                using (IDbConnection conn = this.CreateConnection())
                {
                    using (IDbCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = sql;
                        cmd.Connection = conn;
                        conn.Open();
                        if (ps != null && ps.Length > 0)
                        {
                            for (int i = 0; i < ps.Length; i++)
                            {
                                cmd.Parameters.Add(ps[i]);
                            }
                        }
                        value = cmd.ExecuteScalar();
                        if (value == null)
                        {
                            value = -1;
                        }
                        cmd.Parameters.Clear();
                    }
                    conn.Close();
                }
            }
            catch(Exception ex)
            {
                Trace.Write(string.Format("执行【{0}】操作异常，原因：{1}", sql, ex.Message), "error");
                throw;
            }
            // The -1 for no rows goes through ChangeType, so T int gives -1 and T string gives
            // "-1", while DBNull gives default(T).
            return value == DBNull.Value ? default(T) : (T)Convert.ChangeType(value, typeof(T));
        }
        /// <summary>
        /// 执行sql语句事务
        /// </summary>
        public bool ExecuteTransaction(List<string> sqls, params IDataParameter[] ps)
        {
            // Runs the list in one transaction with the same parameters bound for every statement.
            return this.ExecuteTransaction(sqls, CommandType.Text, ps);
        }
        /// <summary>
        /// 执行sql语句事务
        /// </summary>
        public bool ExecuteTransaction(string sql, params IDataParameter[] ps)
        {
            try
            {
                // Failures to create or open the connection propagate, while statement failures
                // inside the transaction are rolled back and reported as false.
                return this.ExecuteTransaction(new List<string>() { sql }, CommandType.Text, ps);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 带参数执行存储过程
        /// </summary>
        public DataSet ExecuteProcedure(string ProcName, params IDataParameter[] ps)
        {
            // ProcName is used as the command text, and each result set the procedure returns
            // becomes a table in the DataSet.
            return ExecuteDataSet(ProcName, CommandType.StoredProcedure, ps);
        }

        /// <summary>
        /// 带参数执行存储过程事务
        /// </summary>
        public bool ExecuteProcTrans(string ProcName, params IDataParameter[] ps)
        {
            // The procedure runs inside a transaction, so on error its work is rolled back and
            // false is returned.
            return this.ExecuteTransaction(new List<string>() { ProcName }, CommandType.StoredProcedure, ps);
        }
        /// <summary>
        /// 执行存储过程
        /// </summary>
        public bool ExecuteProcNonQuery(string ProcName, params IDataParameter[] ps)
        {
            // Resolves to the protected bool overload, which returns true once the call completes,
            // whatever the affected count; errors are traced and give false.
            return this.ExecuteNonQuery(ProcName, CommandType.StoredProcedure, ps);
        }
        #region 基础方法
        /// <summary>
        /// 从配置文件加载链接串
        /// </summary>
        private void SetConnectionString(string Type = "")
        {
            // Type is a suffix on the config entry names: Report reads ConnectStringReport and
            // DataBaseTypeReport, and empty reads the plain names. A missing entry makes the
            // indexer return null, and reading ConnectionString then throws out of Create.
            string connstr = "";
            string dataBasetype = "";
            if (!string.IsNullOrEmpty(Type))
            {
                connstr = ConfigurationManager.ConnectionStrings["ConnectString" + Type].ConnectionString;
                dataBasetype = ConfigurationManager.ConnectionStrings["DataBaseType" + Type].ConnectionString;
            }
            else
            {
                connstr = ConfigurationManager.ConnectionStrings["ConnectString"].ConnectionString;
                dataBasetype = ConfigurationManager.ConnectionStrings["DataBaseType"].ConnectionString;
            }
            // Both stored values pass through MD5Helper.Md5Decrypt before use, so the config holds
            // them in the form that helper reads.
            this.connString = MD5Helper.Md5Decrypt(connstr);
            this.dataBaseType = MD5Helper.Md5Decrypt(dataBasetype);
        }
        /// <summary>
        /// 根据数据库类型创建相应的连接对象
        /// </summary>
        protected IDbConnection CreateConnection()
        {
            IDbConnection conn = null;
            // The match is case-insensitive through ToLower, and any unrecognised type, including
            // an empty one, falls back to SqlConnection.
            switch (this.dataBaseType.ToLower())
            {
                case "oracle":
                    conn = new OracleConnection(connString);
                    break;
                case "mysql":
                    conn = new MySqlConnection(this.connString);
                    break;
                case "sqlserver":
                    conn = new SqlConnection(this.connString);
                    break;
                case "oledb":
                    conn = new System.Data.OleDb.OleDbConnection(this.connString);
                    break;
                case "odbc":
                    conn = new System.Data.Odbc.OdbcConnection(this.connString);
                    break;
                default:
                    conn = new SqlConnection(this.connString);
                    break;
            }
            return conn;
        }

        /// <summary>
        /// 根据数据库类型创建相应的适配器类
        /// </summary>
        protected IDbDataAdapter CreateDataAdapter(IDbCommand cmd)
        {
            // The as cast gives null for a command from a different provider. Because cmd comes
            // from CreateConnection with the same type switch and the same default, the two always
            // match.
            IDbDataAdapter adapter = null;
            switch (this.dataBaseType.ToLower())
            {
                case "sqlserver":
                    adapter = new SqlDataAdapter(cmd as SqlCommand);
                    break;
                case "oracle":
                    adapter = new OracleDataAdapter(cmd as OracleCommand);
                    break;
                case "mysql":
                    adapter = new MySqlDataAdapter(cmd as MySqlCommand);
                    break;
                case "oledb":
                    adapter = new System.Data.OleDb.OleDbDataAdapter(cmd as System.Data.OleDb.OleDbCommand);
                    break;
                case "odbc":
                    adapter = new System.Data.Odbc.OdbcDataAdapter(cmd as System.Data.Odbc.OdbcCommand);
                    break;
                default:
                    adapter = new SqlDataAdapter(cmd as SqlCommand);
                    break;
            }
            return adapter;
        }

        /// <summary>
        /// 执行一组脚本
        /// </summary>
        protected int ExecuteNonQuery(List<string> cmdTexts, CommandType cmdType, params IDataParameter[] ps)
        {
            // Statements run one after another on a single connection without a transaction, and
            // their affected counts are added, so two statements touching 1 and 3 rows return 4.
            // If one fails, earlier ones have already run, the failing text is traced and the
            // count so far is returned.
            int result = 0;
            StringBuilder sqls = new StringBuilder();
            try
            {
                using (IDbConnection conn = CreateConnection())
                {
                    using (IDbCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandType = cmdType;
                        // The parameter set is bound once and shared by every statement in the
                        // list.
                        if (ps != null && ps.Length > 0)
                        {
                            foreach (IDataParameter p in ps)
                            {
                                cmd.Parameters.Add(p);
                            }
                        }
                        conn.Open();
                        foreach (string item in cmdTexts)
                        {
                            // sqls holds only the current statement, so the trace names the
                            // statement that failed.
                            sqls.Clear();
                            sqls.Append(item);
                            cmd.CommandText = item;
                            result += cmd.ExecuteNonQuery();
                        }
                        cmd.Parameters.Clear();
                    }
                    conn.Close();
                }
            }
            catch(Exception ex)
            {
                Trace.Write(string.Format("执行{0}方法异常【{1}】原因：{2}", MethodInfo.GetCurrentMethod().DeclaringType.Name, sqls.ToString(), ex.Message), "error");
                sqls.Clear();
            }
            return result;
        }
        /// <summary>
        /// 执行sql语句或存储过程
        /// </summary>
        protected bool ExecuteNonQuery(string sql, CommandType cmdType, params IDataParameter[] ps)
        {
            // The result only means the call completed without error; the affected row count is
            // discarded.
            bool result = false;
            try
            {
                using (IDbConnection conn = CreateConnection())
                {
                    using (IDbCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandType = cmdType;
                        if (ps != null && ps.Length > 0)
                        {
                            foreach (IDataParameter p in ps)
                            {
                                cmd.Parameters.Add(p);
                            }
                        }
                        conn.Open();
                        cmd.CommandText = sql;
                        cmd.ExecuteNonQuery();
                        cmd.Parameters.Clear();
                        result = true;
                    }
                    conn.Close();
                }
            }
            catch(Exception ex)
            {
                Trace.Write(string.Format("执行{0}方法异常【{1}】原因：{2}", MethodInfo.GetCurrentMethod().DeclaringType.Name, sql, ex.Message), "error");
            }
            return result;
        }
        /// <summary>
        /// 在事务中执行一组脚本
        /// </summary>
        protected bool ExecuteTransaction(List<string> cmdTexts, CommandType cmdType, params IDataParameter[] ps)
        {
            // Creating the connection, Open and BeginTransaction sit outside the inner try, so
            // their failures reach the caller. Only statement failures are caught, rolled back and
            // reported as false.
            bool result = false;
            StringBuilder sqls = new StringBuilder();
            using (IDbConnection conn = CreateConnection())
            {
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    IDbTransaction trans;
                    cmd.CommandType = cmdType;
                    if (ps != null && ps.Length > 0)
                    {
                        foreach (IDataParameter p in ps)
                        {
                            cmd.Parameters.Add(p);
                        }
                    }
                    conn.Open();
                    trans = conn.BeginTransaction();
                    // The command must be enlisted in the transaction before executing, because
                    // providers such as SqlClient reject a command without it while a local
                    // transaction is pending.
                    cmd.Transaction = trans;
                    try
                    {
                        foreach (string item in cmdTexts)
                        {
                            sqls.Clear();
                            sqls.Append(item);
                            cmd.CommandText = item;
                            cmd.ExecuteNonQuery();
                        }
                        trans.Commit();
                        result = true;
                    }
                    catch(Exception ex)
                    {
                        // Rollback undoes every statement already run in this batch, so the list
                        // is applied entirely or not at all.
                        trans.Rollback();
                        Trace.Write(string.Format("执行{0}方法异常【{1}】原因：{2}", MethodInfo.GetCurrentMethod().DeclaringType.Name, sqls.ToString(), ex.Message), "error");
                        sqls.Clear();
                    }
                    cmd.Parameters.Clear();
                }
                conn.Close();
            }
            return result;
        }

        /// <summary>
        /// 执行sql语句或存储过程
        /// </summary>
        protected DataSet ExecuteDataSet(string cmdText, CommandType cmdType, params IDataParameter[] ps)
        {
            // DataAdapter.Fill opens a closed connection and closes it again itself, so there is
            // no explicit Open here. Errors are traced with the command text and rethrown.
            DataSet result = new DataSet();
            try
            {
                using (IDbConnection conn = CreateConnection())
                {
                    using (IDbCommand cmd = conn.CreateCommand())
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
                        IDbDataAdapter adapter = this.CreateDataAdapter(cmd);
                        adapter.Fill(result);
                        cmd.Parameters.Clear();
                    }
                    conn.Close();
                }
            }
            catch(Exception ex)
            {
                Trace.Write(string.Format("执行{0}方法异常【{1}】原因：{2}", MethodInfo.GetCurrentMethod().DeclaringType.Name, cmdText, ex.Message), "error");
                throw;
            }
            return result;
        }
        /// <summary>
        /// 映射实体
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="reader"></param>
        /// <returns></returns>
        protected TEntity MapEntity<TEntity>(IDataReader reader) where TEntity : class, new()
        {
            // Columns are matched to properties by lowercased name, so column USERNAME fills
            // UserName but USER_NAME does not. Columns that have no matching writable property are
            // ignored.
            TEntity entity = default(TEntity);
            try
            {
                entity = new TEntity();
                PropertyInfo[] infos = typeof(TEntity).GetProperties();
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    try
                    {
                        string dbfiledname = reader.GetName(i).ToLower();
                        if (infos.Where(x => x.Name.ToLower().Equals(dbfiledname)).Any())
                        {
                            PropertyInfo info = infos.Where(x => x.Name.ToLower().Equals(dbfiledname)).First();
                            if (info.CanWrite)
                            {
                                object value = reader.GetValue(i);
                                // DBNull leaves the property at its constructor default, except
                                // that string properties receive an empty string instead of null.
                                if (value != DBNull.Value)
                                {
                                    // DateTime? needs its own branch because ChangeType cannot
                                    // target Nullable<T>; other nullable properties are converted
                                    // to their underlying type, so a decimal column fills an int?
                                    // property as int.
                                    if (info.PropertyType == typeof(DateTime?))
                                    {
                                        info.SetValue(entity, Convert.ToDateTime(value), null);
                                    }
                                    else
                                    {
                                        info.SetValue(entity, Convert.ChangeType(value, Nullable.GetUnderlyingType(info.PropertyType) ?? info.PropertyType), null);
                                    }
                                }
                                else if (info.PropertyType == typeof(string))
                                {
                                    info.SetValue(entity, string.Empty, null);
                                }
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        // A failing column is traced and skipped, so the entity is returned with
                        // only the columns that converted.
                        Trace.Write(string.Format("执行{0}方法异常【{1}】原因：{2}", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), reader.GetName(i), ex.Message), "error");
                        continue;
                    }
                }
            }
            catch(Exception ex)
            {
                // If the constructor throws, the error is traced and null is returned in place of
                // an entity.
                Trace.Write(ex.Message, "error");
            }
            return entity;
        }

        /// <summary>
        /// 数据表转换为集合
        /// </summary>
        /// <typeparam name="TEntity">实体类</typeparam>
        /// <param name="dt">数据表</param>
        /// <returns></returns>
        private List<TEntity> TableToList<TEntity>(DataTable dt) where TEntity : class, new()
        {
            // Walks properties instead of columns. row[info.Name] throws when the table has no
            // column of that name, and that property is then traced and skipped.
            List<TEntity> result = new List<TEntity>();
            try
            {
                PropertyInfo[] infos = typeof(TEntity).GetProperties();
                foreach (DataRow row in dt.Rows)
                {
                    // Each row gets a new model, added in row order, so the list has one entry per
                    // row even when some properties fail.
                    TEntity model = new TEntity();
                    foreach (PropertyInfo info in infos)
                    {
                        if (info.CanWrite)
                        {
                            try
                            {
                                object value = row[info.Name];
                                if (value != DBNull.Value)
                                {
                                    if (info.PropertyType == typeof(DateTime?))
                                    {
                                        info.SetValue(model, Convert.ToDateTime(value), null);
                                    }
                                    else
                                    {
                                        info.SetValue(model, Convert.ChangeType(value, Nullable.GetUnderlyingType(info.PropertyType) ?? info.PropertyType), null);
                                    }
                                }
                                else if (info.PropertyType == typeof(string))
                                {
                                    info.SetValue(model, string.Empty, null);
                                }
                            }
                            catch(Exception ex)
                            {
                                Trace.Write(string.Format("执行{0}方法异常【{1}】原因：{2}", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), info.Name, ex.Message), "error");
                                continue;
                            }
                        }
                    }
                    result.Add(model);
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
            return result;
        }
        #endregion
    }
}
