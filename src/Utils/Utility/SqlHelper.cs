/*
 * Provides a database access helper that reads a connection string and a provider name from
 * configuration, builds the matching ADO.NET connection and data adapter, and runs SQL text,
 * stored procedures and transactions. Callers get an instance from Create, which caches one helper
 * per configuration suffix. Each method that talks to the database creates a new connection of its
 * own, so instances keep no connection state between calls. Insert and delete SQL comes from
 * SqlFilterHelper, and multi-statement writes go through ExecuteTransaction so they commit or roll
 * back together. Results come back as a DataSet, a DataTable, a raw reader, a scalar, or entities
 * filled by reflection in MapEntity.
 */
namespace Com.Common
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Data;
    using System.Data.Common;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Text;
    
    using System.Diagnostics;
    /// <summary>
    /// Instances hold only the two configuration values, so one cached helper can serve many calls.
    /// </summary>
    public class SqlHelper
    {
        #region 静态创建类 
        /// <summary>
        /// Cache of helpers keyed by the Type suffix passed to Create; the empty string key is the
        /// default configuration. Entries are only ever added, so each suffix reads configuration
        /// once per process.
        /// </summary>
        private static Dictionary<string, SqlHelper> _list = new Dictionary<string, SqlHelper>();
        /// <summary>
        /// 创建类
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static SqlHelper Create(string type = "")
        {
            // Synchronized locks the whole static method, so two threads asking for the same new
            // suffix cannot both construct a helper and Add it; without the lock the second Add
            // would throw on the duplicate key.
            SqlHelper helper = null;
            // Works as a key lookup: a key equal to type under case-sensitive string comparison
            // supplies the cached helper.
            foreach(string key in _list.Keys)
            {
                if (key.Equals(type)) { helper = _list[type];break; }
            }
            // On a miss the constructor reads configuration at once, so a missing configuration
            // entry throws here and nothing is cached for that suffix.
            if (helper == null)
            {
                helper = new SqlHelper(type);
                _list.Add(type, helper);
            }
            return helper;
        }
        #endregion
        #region 公共属性
        /// <summary>
        /// Probes connectivity by opening a new connection on every read. Any exception from Open
        /// is traced and reported as false instead of being thrown, and the finally block closes
        /// the connection either way.
        /// </summary>
        public bool DbConnectState
        {
            get
            {
                var result = false;
                var conn = this.CreateConnection();
                try
                {
                    conn.Open();
                    if (conn.State == ConnectionState.Open)
                    {
                        result = true;
                    }
                }
                catch (Exception ex)
                {
                    Trace.Write(ex.Message, "error");
                }
                finally { conn.Close(); }
                return result;
            }
        }
        #endregion
        #region 构造函数
        /// <summary>
        /// Provider connection string, read from the configuration entry chosen by the Type suffix.
        /// </summary>
        string connString;
        /// <summary>
        /// Provider name, read from a second connectionStrings entry; CreateConnection and
        /// CreateDataAdapter switch on it with case ignored.
        /// </summary>
        string dataBaseType;
        /// <summary>
        /// Private, so instances come only from Create and its cache.
        /// </summary>
        private SqlHelper(string Type)
        {
            this.SetConnectionString(Type);
        }
        #endregion
        #region 公共方法
        #region 增删改方法执行
        /// <summary>
        /// 添加记录
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="t"></param>
        /// <returns></returns>
        public bool Add<TEntity>(TEntity t) where TEntity : class, new()
        {
           // The single statement goes through the int ExecuteNonQuery overload, which traces
           // errors and returns 0, so true means at least one row was affected and false covers
           // both a failure and an insert of zero rows.
           string sql = SqlFilterHelper.GetAddSql<TEntity>(t);
            return this.ExecuteNonQuery(sql)>0;
        }
        /// <summary>
        /// 批量添加
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="list"></param>
        /// <returns></returns>
        public bool Add<TEntity>(List<TEntity> list) where TEntity : class, new()
        {
            // One INSERT per entity, all run in one transaction through the bool ExecuteNonQuery
            // overload, so either every row is added or none are. An empty list runs no statement,
            // commits, and returns true.
            List<string> sqls = new List<string>();
            foreach (var t in list)
            {
                sqls.Add(SqlFilterHelper.GetAddSql<TEntity>(t));
            }
            return this.ExecuteNonQuery(sqls);
        }
        /// <summary>
        /// 删除一条或所有数据
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool Delete<TEntity>(string id = "") where TEntity : class, new()
        {
            // The id is handed unchanged to SqlFilterHelper; the result is true only when the
            // statement affected at least one row.
            string sql = SqlFilterHelper.GetDeleteSql<TEntity>(id);
            return this.ExecuteNonQuery(sql)>0;
        }
        /// <summary>
        /// 批量删除 
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="ids"></param>
        /// <returns></returns>
        public bool Delete<TEntity>(List<string> ids) where TEntity : class, new()
        {
            // All deletes run in one transaction, so one failing statement rolls back the others.
            // A statement that matches no row does not fail, so true does not prove that every id
            // existed.
            List<string> sqls=new List<string>();
            foreach (var t in ids)
            {
                sqls.Add(SqlFilterHelper.GetDeleteSql<TEntity>(t));
            }
            return this.ExecuteNonQuery(sqls);
        }

        /// <summary>
        /// 执行器非查询语句
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="ps"></param>
        /// <returns></returns>
        public int ExecuteNonQuery(string sql, params IDataParameter[] ps)
        {
            // Wraps the statement in a one-item list for the protected int overload, which sums
            // affected rows and returns the total instead of a success flag.
            return this.ExecuteNonQuery(new List<string>() { sql }, CommandType.Text, ps);
        }

        /// <summary>
        /// 执行非查询性质事物
        /// </summary>
        /// <param name="sqls"></param>
        /// <param name="ps"></param>
        /// <returns></returns>
        public bool ExecuteNonQuery(List<string> sqls, params IDataParameter[] ps)
        {
            // The CommandType argument selects the protected ExecuteTransaction, so the list runs
            // atomically and the result is a commit flag, not a row count.
            return this.ExecuteTransaction(sqls,CommandType.Text,ps);
        }
        #endregion
        #region 查询相关方法
        /// <summary>
        /// 根据指定类型T获取对应的集合
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sql"></param>        
        /// <returns></returns>
        public DataTable CommonQuery<T>(string sql,T t=null) where T : class
        {
            // The text GetFilter builds from t is appended to sql with no separator added here.
            var condition = SqlFilterHelper.GetFilter<T>(t);
            sql += condition;
            // Only the first result table is returned; further result sets from the same command
            // are dropped.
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
            // The connection opened below is not closed on success: it passes to the returned
            // reader, which the caller owns.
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
                // CloseConnection makes closing or disposing the reader also close the connection,
                // so the caller must dispose the reader to release it.
                reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                // Clearing detaches the caller's parameter objects from this command, so the same
                // objects can be passed to a later call.
                cmd.Parameters.Clear();
            }
            catch (Exception ex)
            {
                // On failure no reader exists to own the connection, so it is disposed here before
                // the error is traced and rethrown.
                if (conn != null) { conn.Dispose(); }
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
            // Runs lazily as an iterator: the query executes only when enumeration starts, and the
            // connection stays open until enumeration ends or the enumerator is disposed. At that
            // point the using closes the reader and, through CloseConnection, the connection too.
            // Each row is mapped by MapEntity.
            using (var reader = this.ExecuteReader(sql, ps.ToArray()))
            {
                while (reader.Read()) { yield return this.MapEntity<TEntity>(reader); };
                reader.Close();
            }
        }
        public object ExecuteScalar(string sql, params IDataParameter[] ps)
        {
            // Uses its own connection and command, both disposed by the using blocks. A null
            // result from the provider, meaning an empty result set, is replaced by -1, while a
            // database NULL comes back as DBNull.Value unchanged.
            object data = new object();
            try
            {
                using (IDbConnection conn = this.CreateConnection())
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
                    data = cmd.ExecuteScalar();
                    if (data == null)
                    {
                        data = -1;
                    }
                    cmd.Parameters.Clear();
                }
            }
            catch (Exception ex)
            {
                Trace.Write(string.Format("执行{0}方法异常【{1}】原因：{2}", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), sql, ex.Message), "error");
                throw;
            }
            return data;
        }

        /// <summary>
        /// Same flow as the object overload, followed by a conversion to T.
        /// </summary>
        public T ExecuteScalar<T>(string sql, params IDataParameter[] ps)
        {
            object data = new object();
            try
            {
                using (IDbConnection conn = this.CreateConnection())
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
                    data = cmd.ExecuteScalar();
                    if (data == null)
                    {
                        data = -1;
                    }
                    cmd.Parameters.Clear();
                }
            }
            catch (Exception ex)
            {
                Trace.Write(string.Format("执行【{0}】操作异常，原因：{1}", sql, ex.Message), "error");
                throw;
            }
            // DBNull gives default(T); anything else goes through Convert.ChangeType. Example:
            // COUNT returning 5 with T=int yields 5; an empty result set becomes -1, so T=int
            // returns -1 rather than 0, and T=string returns "-1".
            return data == DBNull.Value ? default(T) : (T)Convert.ChangeType(data, typeof(T));
        }

        #endregion
        #region 事物操作
        /// <summary>
        /// 事务执行多条数据库语句
        /// </summary>
        /// <param name="sqls">string sql 数据库操作语句</param>
        /// <param name="ps">数据库参数可为NULL</param>
        /// <returns></returns>
        public bool ExecuteTransaction(List<string> sqls, params IDataParameter[] ps)
        {
            // Public entry for a batch of SQL text statements that share one parameter list;
            // commit and rollback follow the protected overload.
            return this.ExecuteTransaction(sqls, CommandType.Text, ps);
        }      
        /// <summary>
        /// 执行事务中包含一条语句的多次执行
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="ps"></param>
        /// <returns></returns>
        public bool ExecuteTransaction(string sql, params IDataParameter[] ps)
        {
            try
            {
                // A single statement still runs inside its own transaction, so the result reports
                // whether it committed.
                return this.ExecuteTransaction(new List<string>() { sql }, CommandType.Text, ps);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
      
        #endregion

        #region 参数传存储
        /// <summary>
        /// 执行存储过程返回DataSet结果集
        /// </summary>
        /// <param name="ProcName"></param>
        /// <param name="ps"></param>
        /// <returns></returns>
        public DataSet ExecuteProcedure(string ProcName, params IDataParameter[] ps)
        {
            // ProcName becomes the command text under CommandType.StoredProcedure; the adapter
            // fills one table for each result set the procedure returns.
            return this.ExecuteDataSet(ProcName, CommandType.StoredProcedure, ps);
        }
        /// <summary>
        /// 执行事务操作的存储过程
        /// </summary>
        /// <param name="ProcName"></param>
        /// <param name="ps"></param>
        /// <returns></returns>
        public bool ExecuteProcTrans(string ProcName, params IDataParameter[] ps)
        {
            // Runs the procedure once inside a transaction; false means it threw and was rolled
            // back.
            return this.ExecuteTransaction(new List<string>() { ProcName }, CommandType.StoredProcedure, ps);
        }
        /// <summary>
        /// 执行事务操作的存储过程
        /// </summary>
        /// <param name="ProcName"></param>
        /// <param name="ps"></param>
        /// <returns></returns>
        public bool ExecuteProcNonQuery(string ProcName, params IDataParameter[] ps)
        {
            // The CommandType argument selects the protected bool overload: true once the
            // procedure has run, false after an error is traced, and no transaction is opened.
            return this.ExecuteNonQuery(ProcName, CommandType.StoredProcedure,ps);
        }
        #endregion
        #endregion

        #region 私有方法
        /// <summary>
        /// Reads two entries from the connectionStrings section: the real connection string and the
        /// provider name, which is stored there as if it were a connection string. A missing entry
        /// makes the indexer return null, so reading its ConnectionString throws and construction
        /// fails.
        /// </summary>
        private void SetConnectionString(string Type = "")
        {
            if (!string.IsNullOrEmpty(Type))
            {
                // Example: Type "2" reads "ConnectString2" and "DataBaseType2"; an empty Type
                // reads the unsuffixed names in the else branch.
                this.connString = ConfigurationManager.ConnectionStrings["ConnectString"+Type].ConnectionString;
                this.dataBaseType = ConfigurationManager.ConnectionStrings["DataBaseType"+Type].ConnectionString;
            }
            else
            {
                this.connString = ConfigurationManager.ConnectionStrings["ConnectString"].ConnectionString;
                this.dataBaseType = ConfigurationManager.ConnectionStrings["DataBaseType"].ConnectionString;
            }
            
        }
        
        /// <summary>
        /// Maps the configured provider name to a new, unopened connection. Case is ignored, so
        /// "MySQL" selects the MySQL client.
        /// </summary>
        protected IDbConnection CreateConnection()
        {
            IDbConnection conn = null;
            switch (dataBaseType.ToLower())
            {
                case "oracle": conn = new Oracle.ManagedDataAccess.Client.OracleConnection(this.connString); break;
                case "mysql": conn = new MySql.Data.MySqlClient.MySqlConnection(this.connString); break;
                case "sqlserver": conn = new System.Data.SqlClient.SqlConnection(this.connString); break;
                case "oledb": conn = new System.Data.OleDb.OleDbConnection(this.connString); break;
                case "odbc": conn = new System.Data.Odbc.OdbcConnection(this.connString); break;
                // Any unrecognized name, including a misspelling, falls back to SQL Server.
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
            // Must agree with CreateConnection: each case casts the command to its provider's
            // command type, and the cast matches because the command came from a connection built
            // from the same dataBaseType.
            IDbDataAdapter adapter = null;
            switch (this.dataBaseType.ToLower())
            {
                case "sqlserver": adapter = new System.Data.SqlClient.SqlDataAdapter(cmd as System.Data.SqlClient.SqlCommand); break;
                case "oracle": adapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(cmd as Oracle.ManagedDataAccess.Client.OracleCommand); break;
                case "mysql": adapter = new MySql.Data.MySqlClient.MySqlDataAdapter(cmd as MySql.Data.MySqlClient.MySqlCommand); break;
                case "oledb": adapter = new System.Data.OleDb.OleDbDataAdapter(cmd as System.Data.OleDb.OleDbCommand); break;
                case "odbc": adapter = new System.Data.Odbc.OdbcDataAdapter(cmd as System.Data.Odbc.OdbcCommand); break;
                default: adapter = new System.Data.SqlClient.SqlDataAdapter(cmd as System.Data.SqlClient.SqlCommand); break;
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
            // Running total of affected rows across all statements.
            int line = 0;
            // Holds the statement currently running so the error trace can name it.
            StringBuilder sqltext = new StringBuilder();
            try
            {
                using (IDbConnection conn = this.CreateConnection())
                {
                    using (IDbCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandType = cmdType;
                        if (ps != null && ps.Length > 0)
                        {
                            // Parameters are attached once and stay on the command for every
                            // statement in cmdTexts, so each statement sees the same parameter
                            // set.
                            foreach (var t in ps) { cmd.Parameters.Add(t); }
                        }
                        conn.Open();
                        // No transaction here: earlier statements stay in effect if a later one
                        // fails.
                        foreach (var t in cmdTexts)
                        {
                            sqltext.Clear(); sqltext.Append(t);  
                            cmd.CommandText = t;
                            line+=cmd.ExecuteNonQuery();
                        }
                        cmd.Parameters.Clear();
                    }
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                // Errors are traced and not rethrown, and the method returns whatever had been
                // summed before the failure. Example: statements affecting 2 and 1 rows followed
                // by a failing third return 3; a failed Open returns 0.
                Trace.Write(string.Format("执行{0}方法异常【{1}】原因：{2}", MethodInfo.GetCurrentMethod().DeclaringType.Name, sqltext.ToString(), ex.Message), "error");
                sqltext.Clear();
            }
            return line;
        }
        protected bool ExecuteNonQuery(string sql, CommandType cmdType, params IDataParameter[] ps)
        {
            // True once the command has run; the affected-row count is ignored, so an UPDATE that
            // matches no rows still returns true.
            bool isOk = false;                      
            try
            {
                using (IDbConnection conn = this.CreateConnection())
                {
                    using (IDbCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandType = cmdType;
                        if (ps != null && ps.Length > 0)
                        {
                            foreach (var t in ps) { cmd.Parameters.Add(t); }
                        }
                        conn.Open();
                        cmd.CommandText = sql;
                        cmd.ExecuteNonQuery();
                        cmd.Parameters.Clear();
                        isOk = true;
                    }
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                // Errors are traced and reported as false, not rethrown.
                Trace.Write(string.Format("执行{0}方法异常【{1}】原因：{2}", MethodInfo.GetCurrentMethod().DeclaringType.Name, sql, ex.Message), "error");
            }
            return isOk;
        }
       
        /// <summary>
        /// 事务执行多条数据库语句
        /// </summary>
        /// <param name="cmdTexts">string sql 数据库操作语句</param>
        /// <param name="ps">数据库参数可为NULL</param>
        /// <returns></returns>
        protected bool ExecuteTransaction(List<string> cmdTexts, CommandType cmdType, params IDataParameter[] ps)
        {
            // Becomes true only after Commit succeeds.
            bool Flag = false;
            StringBuilder sqltext = new StringBuilder();
            // Connection creation, Open and BeginTransaction sit outside the try, so a failure
            // there propagates to the caller instead of returning false.
            using (IDbConnection conn = this.CreateConnection())
            {
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandType = cmdType;
                    if (ps != null && ps.Length > 0)
                    {
                        foreach (var t in ps) { cmd.Parameters.Add(t); }
                    }
                    
                    conn.Open();
                    // The transaction has to be set on the command before any statement runs;
                    // providers such as SqlClient reject a command on a connection with a pending
                    // transaction that is not assigned to it.
                    var trans = conn.BeginTransaction();
                    cmd.Transaction = trans;
                    try
                    {
                        // Statements run in list order, and the first failure stops the loop.
                        foreach (var t in cmdTexts)
                        {
                            sqltext.Clear(); sqltext.Append(t);
                            cmd.CommandText = t;
                            cmd.ExecuteNonQuery();
                        }
                        trans.Commit();
                        Flag = true;
                    }
                    catch (Exception ex)
                    {
                        // Any failure undoes every earlier statement in the batch; the error is
                        // then traced and false is returned.
                        trans.Rollback();
                        Trace.Write(string.Format("执行{0}方法异常【{1}】原因：{2}", MethodInfo.GetCurrentMethod().DeclaringType.Name, sqltext.ToString(), ex.Message), "error");
                        sqltext.Clear();
                    }
                    cmd.Parameters.Clear();
                    conn.Close();
                }
            }
            return Flag;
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
            // Created before the try so a successful Fill returns it populated; on failure the
            // exception is rethrown instead.
            DataSet dataSet = new DataSet();
            try
            {
                using (IDbConnection conn = this.CreateConnection())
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
                        // The connection is never opened explicitly: DbDataAdapter.Fill opens a
                        // closed connection itself and closes it again when done.
                        adapter.Fill(dataSet);
                        cmd.Parameters.Clear();
                    }
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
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
            // Builds one entity from the reader's current row without advancing the reader.
            // Columns are matched to public properties by name with case ignored; unmatched
            // columns and read-only properties are skipped.
            TEntity t = null;
            try
            {
                t = new TEntity();
                //子类的所有可获取数据的属性列表--赋值目标
                var pifs = typeof(TEntity).GetProperties();
                // Each column has its own try, so a conversion failure is traced and leaves that
                // property at its default while the remaining columns are still mapped.
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    try
                    {
                        string dbfiledname = reader.GetName(i).ToLower();
                        // Both sides are lowercased: a column named USER_NAME maps to a property
                        // User_Name but not to UserName.
                        bool isExist = pifs.Where<PropertyInfo>(x => x.Name.ToLower().Equals(dbfiledname)).Any();
                        if (isExist)
                        {
                            // If two properties differ only by case, the first one GetProperties
                            // returns is used.
                            PropertyInfo pif = pifs.Where(x => x.Name.ToLower().Equals(dbfiledname)).First();
                            if (pif.CanWrite)//有写才赋值 
                            {
                                object val = reader.GetValue(i);
                                // A DBNull leaves value-type and nullable properties at their
                                // defaults; only string properties are set to an empty string
                                // instead of null.
                                if (val != DBNull.Value)//null跳过
                                {
                                    // DateTime? goes through Convert.ToDateTime, which accepts
                                    // strings as well as DateTime values.
                                    if (pif.PropertyType == typeof(DateTime?))
                                    {
                                        pif.SetValue(t, Convert.ToDateTime(val), null);
                                    }
                                    else
                                    {
                                        // Nullable targets convert to their underlying type.
                                        // Example: a decimal 5 read into an int? property becomes
                                        // ChangeType(5m, typeof(int)) = 5, which is then assigned
                                        // to the int?.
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
                // Reached only for failures outside the per-column handler; if the constructor
                // threw, t is still null and null is returned.
                Trace.Write(ex.Message, "error");
            }
            return t;
        }
        /// <summary>
        /// DataTable转list
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="dt"></param>
        /// <returns></returns>
        private List<TEntity> TableToList<TEntity>(DataTable dt) where TEntity : class, new()
        {
            // Turns every DataRow into a new entity by reading, for each writable property, the
            // column with the property's name.
            List<TEntity> list = new List<TEntity>();
            try
            {
                PropertyInfo[] pifs = typeof(TEntity).GetProperties();
                foreach (DataRow row in dt.Rows)
                {
                    var t = new TEntity();
                    foreach (PropertyInfo pif in pifs)
                    {
                        if (pif.CanWrite)//有写才赋值 
                        {
                            try
                            {
                                // A property with no matching column makes the indexer throw; the
                                // inner catch traces it and moves on, so that property keeps its
                                // default.
                                object val = row[pif.Name];
                                if (val != DBNull.Value)//null跳过
                                {
                                    if (pif.PropertyType == typeof(DateTime?))
                                    {
                                        pif.SetValue(t, Convert.ToDateTime(val), null);
                                    }
                                    else
                                    {
                                        pif.SetValue(t, Convert.ChangeType(val, Nullable.GetUnderlyingType(pif.PropertyType) ?? pif.PropertyType), null);
                                    }
                                }
                                else
                                  if (pif.PropertyType == typeof(string)) { pif.SetValue(t, string.Empty, null); }
                            }
                            catch (Exception ex) { Trace.Write(string.Format("执行{0}方法异常【{1}】原因：{2}", MethodInfo.GetCurrentMethod().DeclaringType.ToString(), pif.Name, ex.Message), "error"); }
                        }
                    }
                    // Each row yields one entity even if every property failed to map.
                    list.Add(t);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return list;

        }
        #endregion
    }
}
