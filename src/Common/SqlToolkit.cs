/*
 * Wraps ADO.NET access to one configured database over a single connection that the constructor
 * opens and the query and execute methods share until Dispose closes it. CreateConnection and
 * CreateDataAdapter switch on the same configured type name, so an adapter always matches the
 * commands its connection creates. Public methods funnel into protected workers: a list
 * ExecuteNonQuery that sums row counts without a transaction, a single-statement ExecuteNonQuery
 * that returns true or false, an ExecuteTransaction that commits or rolls back a whole list, and
 * ExecuteDataSet. Failures are traced under category "error". The non-query and transaction
 * workers then return a failure value, while reader, scalar and data set calls rethrow.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Linq;
using System.Reflection;
using System.Text;
namespace Com.Common
{
	/// <summary>
	/// Owns one open connection for its lifetime, so dispose it, for example in a using block, to
	/// close that connection.
	/// </summary>
	public class SqlToolkit:IDisposable
	{
        /// <summary>
        /// Provider connection string read by SetConnectionString; CreateConnection passes it to
        /// whichever provider class is chosen.
        /// </summary>
        private string connString;
        /// <summary>
        /// Configured provider name, compared lower-cased against oracle, mysql, sqlserver, oledb
        /// and odbc. It is read from the connection strings section just like connString.
        /// </summary>
        private string dataBaseType;
        /// <summary>
        /// Connection opened in the constructor and reused by every command. The workers reopen it
        /// if they find it closed, but ExecuteReader does not check its state.
        /// </summary>
        private IDbConnection conn;
        /// <summary>
        /// Probes the database on a fresh connection rather than the shared one, so it reports
        /// whether a new connection can be opened right now. Any failure is traced and gives false,
        /// and the probe connection is closed either way.
        /// </summary>
        public bool DbConnectState
        {
            get
            {
                bool state = false;
                IDbConnection conn= CreateConnection();
                try
                {
                    conn.Open();
                    if (conn.State == ConnectionState.Open)
                        state = true;
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.Write(ex.Message,"error");
                }
                finally
                {
                    conn.Close();
                }
                return state;
            }

        }
        /// <summary>
        /// Type selects the configuration entries (see SetConnectionString). Because the connection
        /// is opened here, a bad connection string or an unreachable server throws from the
        /// constructor.
        /// </summary>
        public SqlToolkit(string Type)
        {
            SetConnectionString(Type);
            //根据数据库连接类型初始化相应的连接
            conn = CreateConnection();
            //打开数据库连接
            conn.Open();
        }
        #region 增加

        /// <summary>
        /// 增加(实体)
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="t"></param>
        /// <returns></returns>
        public bool Add<TEntity>(TEntity t) where TEntity : class, new()
        {

            // SqlFilterHelper turns the entity into one statement, which runs without a
            // transaction. True means at least one row was affected; a failed statement also
            // yields 0 and so false, because the list worker swallows the error.
            var sql = SqlFilterHelper.GetAddSql(t);
            return ExecuteNonQuery(sql) > 0;
        }

        /// <summary>
        /// 增加(实体批量)
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="list"></param>
        /// <returns></returns>
        public bool Add<TEntity>(List<TEntity> list) where TEntity : class, new()
        {
            // Builds one statement per entity and runs them all in one transaction through
            // ExecuteNonQuery(List), so either every row is inserted or none is. An empty list
            // commits nothing and returns true.
            var cmdTextList = new List<string>();
            foreach (var t in list)
            {
                cmdTextList.Add(SqlFilterHelper.GetAddSql(t));
            }
            return ExecuteNonQuery(cmdTextList);
        }

        #endregion

        #region 删除

        /// <summary>
        /// 删除
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool Delete<TEntity>(string id = "") where TEntity : class, new()
        {

            // The id, empty by default, is passed to SqlFilterHelper unchanged; true means at
            // least one row was affected.
            var sql = SqlFilterHelper.GetDeleteSql<TEntity>(id);
            return ExecuteNonQuery(sql) > 0;
        }

        public bool Delete<TEntity>(List<string> ids) where TEntity : class, new()
        {
            // Same all-or-nothing transaction as the batch Add, with one delete statement per id.
            var cmdTextList = new List<string>();
            foreach (var t in ids)
            {
                cmdTextList.Add(SqlFilterHelper.GetDeleteSql<TEntity>(t));
            }
            return ExecuteNonQuery(cmdTextList);
        }

        #endregion
        
        #region 数据更新

        #region ExecuteNonQuery()执行非查询

        /// <summary>
        /// 执行非查询SQL语句, 返回SQL语句影响的行数
        /// </summary>
        /// <param name="sql">SQL语句</param>
        /// <returns>SQL影响行数</returns>
        public int ExecuteNonQuery(string sql, params IDataParameter[] ps)
        {

            // Goes through the protected list worker with no transaction and returns its summed
            // row count. On failure the error is traced and the count comes back as 0 instead of
            // an exception.
            return ExecuteNonQuery(new List<string> { sql }, CommandType.Text, ps);
        }      
        /// <summary>
        /// Despite the name, this runs the statements in one transaction and returns true only if
        /// all of them succeeded and were committed. The same parameters are attached to every
        /// statement.
        /// </summary>
        public bool ExecuteNonQuery(List<string> sqls, params IDataParameter[] ps)
        {
            return ExecuteTransaction(sqls, CommandType.Text, ps);
        }
        #endregion

        #endregion

        /// <summary>
        /// 根据帅选条件去查询
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <returns></returns>
        public DataTable CommonQuery<T>(string sql, T t = null) where T:class
        {
            // The filter text that SqlFilterHelper builds from t is appended directly to sql, and
            // only the first table of the result is returned.
            string filterSql = SqlFilterHelper.GetFilter(t);
            sql += filterSql;
            return ExecuteDataSet(sql).Tables[0];
        }
        #region 数据查询
        #region ExecuteReader

        /// <summary>
        /// 执行查询语句,返回IDataReader
        /// 不要忘记在使用完IDataReader后关闭
        /// </summary>
        /// <param name="sql">查询语句</param>
        /// <returns>IDataReader对象</returns>
        public IDataReader ExecuteReader(string sql, params IDataParameter[] ps)
        {
           
            
            // The command runs on the shared connection without opening it first, so it relies on
            // the connection the constructor opened. The returned reader keeps using that
            // connection until the caller closes or disposes it.
            IDataReader rdr = null;
            try
            {
                IDbCommand dbCommand = conn.CreateCommand();
                dbCommand.CommandText = sql;
                dbCommand.Connection = conn;
                
                if (ps != null && ps.Length > 0)
                {

                    for (int i = 0; i < ps.Length; i++)
                    {
                        dbCommand.Parameters.Add(ps[i]);
                    }
                }
                
                rdr = dbCommand.ExecuteReader();
                // Parameters are detached once the reader exists, so the same parameter objects
                // can later be added to another command.
                dbCommand.Parameters.Clear(); 
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.Write(string.Format("执行{0}方法异常【{1}】原因：{2}", MethodBase.GetCurrentMethod().DeclaringType.ToString(), sql, ex.Message), "error");
                throw;
            }
           
            return rdr;
        }
        #endregion
        #region ExecuteDataSet
        /// <summary>
        /// 执行查询语句,返回DataSet
        /// </summary>
        /// <param name="sql">查询语句</param>
        /// <returns>DataSet对象</returns>
        public DataSet ExecuteDataSet(string sql, params IDataParameter[] ps)
        {
           return ExecuteDataSet(sql, CommandType.Text, ps);
        }
        #endregion


        /// <summary>
        /// Runs as an iterator, so nothing executes until enumeration starts. Each Read yields one
        /// entity built by MapEntity, and the reader is disposed when enumeration finishes or the
        /// enumerator is disposed early, as when a foreach breaks.
        /// </summary>
        public virtual IEnumerable<TEntity> GetList<TEntity>(string sql, params DbParameter[] ps) where TEntity : class, new()
        {
            using (var reader = ExecuteReader(sql, ps.ToArray()))
            {
                while (reader.Read())
                {
                    yield return MapEntity<TEntity>(reader);
                }
            }
        }

      
        #region ExecuteScaler()
        /// <summary>
        /// 执行查询语句,返回第一行第一列
        /// </summary> 
        /// <param name="sql">查询语句</param>
        /// <returns>第一行第一列的Object值</returns>
        public Object ExecuteScalar(string sql, params IDataParameter[] ps)
        {
            Object result = new Object();

            try
            {
                using (IDbCommand dbCommand = conn.CreateCommand())
                {
                    dbCommand.CommandText = sql;
                    dbCommand.Connection = conn;
                    if (conn.State != ConnectionState.Open)
                        conn.Open();

                    if (ps != null && ps.Length > 0)
                    {

                        for (int i = 0; i < ps.Length; i++)
                        {
                            dbCommand.Parameters.Add(ps[i]);
                        }
                    }
                    result = dbCommand.ExecuteScalar();
                    // When no row is returned, the result is a boxed int -1 instead of null. A row
                    // whose value is NULL returns DBNull.Value unchanged.
                    if (result == null)
                    {
                        result = -1;
                    }
                    dbCommand.Parameters.Clear();
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.Write(string.Format("执行{0}方法异常【{1}】原因：{2}", MethodBase.GetCurrentMethod().DeclaringType.ToString(), sql, ex.Message), "error");
                throw;
            }
            return result;
        }
        #endregion

        /// <summary>
        /// 查询
        /// </summary> 
        /// <param name="sql">查询语句</param>
        /// <returns>第一行第一列的Object值</returns>
        public T ExecuteScalar<T>(string sql, params IDataParameter[] ps)
        {
            // Executes exactly like the non-generic ExecuteScalar, including the -1 for no row,
            // and then converts the result to T.
            Object result = new Object();

            try
            {
                using (IDbCommand dbCommand = conn.CreateCommand())
                {
                    dbCommand.CommandText = sql;
                    dbCommand.Connection = conn;
                    if (conn.State != ConnectionState.Open)
                        conn.Open();

                    if (ps != null && ps.Length > 0)
                    {

                        for (int i = 0; i < ps.Length; i++)
                        {
                            dbCommand.Parameters.Add(ps[i]);
                        }
                    }
                    result = dbCommand.ExecuteScalar();
                    if (result == null)
                    {
                        result = -1;
                    }
                    dbCommand.Parameters.Clear();
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.Write(string.Format("执行【{0}】操作异常，原因：{1}", sql,  ex.Message), "error");
                throw;
            }
            // DBNull becomes default(T); anything else goes through Convert.ChangeType, including
            // the substituted -1. So with no row, T = int gives -1 and T = string gives "-1",
            // whereas a NULL value gives 0 or null.
            return result == DBNull.Value ? default(T) : (T)Convert.ChangeType(result, typeof(T));
        }

        #endregion
        #region 事务处理
        /// <summary>
        /// 执行带事务的执行列表
        /// </summary>
        /// <param name="sqls">执行语句列表</param>
        /// <returns>成功返回true 失败返回false</returns>
        public bool ExecuteTransaction(List<string> sqls, params IDataParameter[] ps)
        {
            return ExecuteTransaction(sqls, CommandType.Text, ps);
        }
        /// <summary>
        /// 执行单笔带事务的SQL
        /// </summary>
        /// <param name="sqls"></param>
        /// <returns></returns>
        public bool ExecuteTransaction(string sql, params IDataParameter[] ps)
        {
            // The protected worker already catches execution failures and returns false. Only
            // errors raised before its try block, such as opening the connection or beginning the
            // transaction, reach this catch and are thrown again.
            try
            {
                return ExecuteTransaction(new List<string> { sql }, CommandType.Text, ps);
            }
            catch (Exception ex)
            {
                throw ex;
                
            }
           
        }

        #endregion

        #region  存储过程操作

        /// <summary>
        /// 执行存储过程
        /// </summary>
        /// <param name="ProcName">存储过程名</param>
        /// <returns></returns>
        public DataSet ExecuteProcedure(string ProcName, params IDataParameter[] ps)
        {
            // CommandType.StoredProcedure makes ProcName the procedure name, and the adapter fills
            // the DataSet with one table per result set.
            return ExecuteDataSet(ProcName, CommandType.StoredProcedure, ps);
        }

        /// <summary>
        /// 执行带事务的存储过程
        /// </summary>
        /// <param name="ProcName"></param>
        /// <param name="ps"></param>
        /// <returns></returns>
        public bool ExecuteProcTrans(string ProcName, params IDataParameter[] ps)
        {
            // The procedure runs inside a transaction that is rolled back if it throws; false
            // means it failed.
            return ExecuteTransaction(new List<string>() { ProcName }, CommandType.StoredProcedure, ps);
        }
        /// <summary>
        /// 执行非查询存储过程
        /// </summary>
        /// <param name="ProcName"></param>
        /// <param name="ps"></param>
        /// <returns></returns>
        public bool ExecuteProcNonQuery(string ProcName, params IDataParameter[] ps)
        {
            // Uses the single-statement worker, so true only means no exception was raised,
            // whatever the number of affected rows.
            return ExecuteNonQuery(ProcName, CommandType.StoredProcedure, ps);
        }

        #endregion

        /// <summary>
        /// Closes the shared connection; the connection object itself is not disposed here.
        /// </summary>
        public void Dispose()
        {
            conn.Close();
        }

        /// <summary>
        /// Reads the connection string named "ConnectString" and the provider name stored under the
        /// connection string name "DataBaseType", each suffixed with Type when Type is not empty.
        /// For example, Type "Log" reads "ConnectStringLog" and "DataBaseTypeLog". A missing entry
        /// makes the indexer return null, so reading its ConnectionString throws.
        /// </summary>
        private void SetConnectionString(string Type="")
        {
            if (!string.IsNullOrEmpty(Type))
            {
                this.connString = System.Configuration.ConfigurationManager.ConnectionStrings["ConnectString"+Type].ConnectionString;
                this.dataBaseType = System.Configuration.ConfigurationManager.ConnectionStrings["DataBaseType"+Type]. ConnectionString;
            }
            else
            {
                this.connString = System.Configuration.ConfigurationManager.ConnectionStrings["ConnectString"].ConnectionString;
                this.dataBaseType = System.Configuration.ConfigurationManager.ConnectionStrings["DataBaseType"].ConnectionString;
            }
        }

        /// <summary>
        /// 创建数据库连接
        /// </summary>
        /// <returns></returns>
        protected IDbConnection CreateConnection()
        {
            IDbConnection conn = null;
            // Matching is case-insensitive through ToLower. The Oracle and MySQL classes come from
            // their client libraries, and any unrecognised name, such as "mssql", falls through to
            // SqlConnection.
            switch (dataBaseType.ToLower())
            {
                case "oracle":
                    conn = new Oracle.ManagedDataAccess.Client.OracleConnection(connString);
                    break;


                case "mysql":
                    conn = new MySql.Data.MySqlClient.MySqlConnection(connString);
                    break;
                case "sqlserver":
                    conn = new System.Data.SqlClient.SqlConnection(connString);
                    break;
                case "oledb":
                    conn = new OleDbConnection(connString);
                    break;
                case "odbc":
                    conn = new System.Data.Odbc.OdbcConnection(connString);
                    break;
                default:
                    conn = new System.Data.SqlClient.SqlConnection(connString);
                    break;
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
            // Each branch casts the command with as, which gives null for a command from another
            // provider. Because this switch uses the same dataBaseType as CreateConnection,
            // including the SqlClient default, commands from the shared connection always match.
            IDbDataAdapter adapter = null;
            switch (dataBaseType.ToLower())
            {
                case "sqlserver":
                    adapter = new System.Data.SqlClient.SqlDataAdapter(cmd as System.Data.SqlClient.SqlCommand);
                    break;
                case "oracle":
                    adapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(cmd as Oracle.ManagedDataAccess.Client.OracleCommand);
                    break;
                case "mysql":
                    adapter = new MySql.Data.MySqlClient.MySqlDataAdapter(cmd as MySql.Data.MySqlClient.MySqlCommand);
                    break;
                case "oledb":
                    adapter = new OleDbDataAdapter(cmd as OleDbCommand);
                    break;
                case "odbc":
                    adapter = new System.Data.Odbc.OdbcDataAdapter(cmd as System.Data.Odbc.OdbcCommand);
                    break;
                default:
                    adapter = new System.Data.SqlClient.SqlDataAdapter(cmd as System.Data.SqlClient.SqlCommand);
                    break;
            }
            return adapter;
        }

        /// <summary>
        /// Runs the statements one after another on one command, with the same parameters attached
        /// to all of them and no transaction, and returns the sum of affected rows. For example,
        /// statements affecting 2 and 3 rows give 5. If the second one throws, the first stays
        /// applied, the error and failing statement are traced, and 2 is returned.
        /// </summary>
        protected int ExecuteNonQuery(List<string> cmdTexts, CommandType cmdType, params IDataParameter[] ps)
        {
            int result = 0;
            StringBuilder sb = new StringBuilder();
            try
            {
                using (IDbCommand dbCommand = conn.CreateCommand())
                {
                    dbCommand.CommandType = cmdType;
                    if (ps != null && ps.Length > 0)
                    {
                        foreach (IDataParameter parm in ps)
                        {
                            dbCommand.Parameters.Add(parm);
                        }
                    }

                    if (conn.State != ConnectionState.Open)
                        conn.Open();
                    foreach (var sql in cmdTexts)
                    {
                        // sb holds only the statement currently running, so the catch can report
                        // which one failed.
                        sb.Clear();
                        sb.Append(sql);

                        dbCommand.CommandText = sql;
                        result += dbCommand.ExecuteNonQuery();
                    }

                    dbCommand.Parameters.Clear();

                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.Write(string.Format("执行{0}方法异常【{1}】原因：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, sb.ToString(), ex.Message), "error");
                sb.Clear();
            }
            return result;
        }

       
        /// <summary>
        /// Single-statement counterpart that returns true whenever ExecuteNonQuery raised no
        /// exception, even if no row was affected; failures are traced and give false.
        /// </summary>
        protected bool ExecuteNonQuery(string sql, CommandType cmdType, params IDataParameter[] ps)
        {
            bool result = false;
            
            try
            {
                using (IDbCommand dbCommand = conn.CreateCommand())
                {
                    dbCommand.CommandType = cmdType;
                    if (ps != null && ps.Length > 0)
                    {
                        foreach (IDataParameter parm in ps)
                        {
                            dbCommand.Parameters.Add(parm);
                        }
                    }
                    if (conn.State != ConnectionState.Open)
                        conn.Open();
                    dbCommand.CommandText = sql;
                    dbCommand.ExecuteNonQuery();
                    dbCommand.Parameters.Clear();

                    result = true;

                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.Write(string.Format("执行{0}方法异常【{1}】原因：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, sql, ex.Message), "error");
            }
            return result;
        }

        /// <summary>
        /// 带事务的非查询操作
        /// </summary>
        /// <param name="cmdTexts"></param>
        /// <param name="cmdType"></param>
        /// <param name="ps"></param>
        /// <returns></returns>
        protected bool ExecuteTransaction(List<string> cmdTexts, CommandType cmdType, params IDataParameter[] ps)
        {

            // Opens the shared connection if needed, begins a transaction, runs every statement on
            // one command with the same parameters, and commits only after all of them succeed.
            // For example, with three statements where the second throws, the first is rolled
            // back, the second is traced, the third never runs and false is returned. Errors from
            // opening the connection or beginning the transaction occur outside the try and
            // propagate to the caller.
            bool result = false;
            StringBuilder sb = new StringBuilder();
            using (IDbCommand dbCommand = conn.CreateCommand())
            {
                dbCommand.CommandType = cmdType;
                if (ps != null && ps.Length > 0)
                {
                    foreach (IDataParameter parm in ps)
                    {
                        dbCommand.Parameters.Add(parm);
                    }
                }
                if (conn.State != ConnectionState.Open)
                    conn.Open();
                // The command has to be enlisted in the transaction, because providers such as
                // SqlClient reject a command on a connection with a pending local transaction
                // unless its Transaction is set.
                var trans = conn.BeginTransaction();
                dbCommand.Transaction = trans;
                try
                {
                    foreach (var sql in cmdTexts)
                    {
                        sb.Clear();
                        sb.Append(sql);
                        dbCommand.CommandText = sql;
                        dbCommand.ExecuteNonQuery();
                    }
                    trans.Commit();
                    result = true;
                }
                catch (Exception ex)
                {
                    trans.Rollback();
                    System.Diagnostics.Trace.Write(string.Format("执行{0}方法异常【{1}】原因：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, sb.ToString(), ex.Message), "error");
                    sb.Clear();
                }
                dbCommand.Parameters.Clear();
            }
            return result;
        }


        /// <summary>
        /// 执行查询
        /// </summary>
        /// <param name="cmdText"></param>
        /// <param name="cmdType"></param>
        /// <param name="ps"></param>
        /// <returns></returns>
        protected DataSet ExecuteDataSet(string cmdText, CommandType cmdType, params IDataParameter[] ps)
        {

            // Adds the parameters, then lets the matching data adapter fill a new DataSet; any
            // failure is traced with the command text and rethrown.
            DataSet dataSet = new DataSet();

            try
            {
                using (IDbCommand dbCommand = conn.CreateCommand())
                {
                    dbCommand.CommandText = cmdText;
                    dbCommand.CommandType = cmdType;
                    if (ps != null && ps.Length > 0)
                    {

                        for (int i = 0; i < ps.Length; i++)
                        {
                            dbCommand.Parameters.Add(ps[i]);
                        }
                    }
                    var adapter = CreateDataAdapter(dbCommand);
                    // Fill opens the connection itself if it is closed and returns it to that
                    // state afterwards, so this path does not depend on the shared connection
                    // being open.
                    adapter.Fill(dataSet);
                    dbCommand.Parameters.Clear();
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.Write(string.Format("执行{0}方法异常【{1}】原因：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, cmdText, ex.Message), "error");
                throw;
            }
            return dataSet;
        }

        /// <summary>

        /// 填充实体
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="reader"></param>
        /// <returns></returns>
        protected TEntity MapEntity<TEntity>(IDataReader reader) where TEntity : class, new()
        {
            // Creates a TEntity and copies every reader column whose name matches a writable
            // property, ignoring case; columns with no matching property are skipped. If the
            // constructor throws, the error is traced and null is returned.
            TEntity entity = default(TEntity);
            try
            {
                entity = new TEntity();
                PropertyInfo[] properties = typeof(TEntity).GetProperties();

                for (int i = 0; i < reader.FieldCount; i++)
                {
                    try
                    {
                        string dbfiledname = reader.GetName(i).ToLower();

                        // Names must match exactly apart from case, so column "USER_NAME" fills
                        // property User_Name but not UserName. If two properties differ only in
                        // case, the first one GetProperties returns is used.
                        if (properties.Where(x => x.Name.ToLower().Equals(dbfiledname)).Any())
                        {

                            PropertyInfo property = properties.Where(x => x.Name.ToLower().Equals(dbfiledname)).First();
                            if (property.CanWrite)
                            {
                                object val = reader.GetValue(i);
                                if (val != DBNull.Value)
                                {
                                    // Nullable DateTime properties are set with Convert.ToDateTime
                                    // of the value.
                                    if (property.PropertyType == typeof(DateTime?))
                                    {
                                        property.SetValue(entity, Convert.ToDateTime(val), null);
                                    }
                                    else
                                    {
                                        // Other values are converted to the underlying type of a
                                        // Nullable property, or to the property type itself. So an
                                        // int column can fill an int? property, and a decimal
                                        // column can fill an int property.
                                        property.SetValue(entity, Convert.ChangeType(val, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType), null);
                                    }
                                }
                                else
                                {
                                    // A NULL value leaves the property at its default, except that
                                    // string properties are set to an empty string.
                                    if (property.PropertyType == typeof(string))
                                    {
                                        property.SetValue(entity, string.Empty, null);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A conversion or assignment failure on one column is traced with the
                        // column name and the loop continues, so the entity is still returned with
                        // its other columns filled.
                        System.Diagnostics.Trace.Write(string.Format("执行{0}方法异常【{1}】原因：{2}", MethodBase.GetCurrentMethod().DeclaringType.ToString(), reader.GetName(i), ex.Message), "error");
                    }
                }

            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.Write(ex.Message, "error");
            }

            return entity;
        }
    }
}
