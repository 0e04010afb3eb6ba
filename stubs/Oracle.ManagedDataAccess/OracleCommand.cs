// Stand-in for Oracle's client (Oracle.ManagedDataAccess.Client.OracleCommand), which is not served here:
// every call is handed on to a SQLite command (Mono.Data.Sqlite).
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace Oracle.ManagedDataAccess.Client
{
    public class OracleCommand : DbCommand
    {
        private readonly SqliteCommand inner = new SqliteCommand();

        private OracleConnection connection;

        /// <summary>
        /// The command text is run by SQLite, so PL/SQL blocks and other Oracle-only SQL that the
        /// real OracleCommand sends to an Oracle server are not understood here.
        /// </summary>
        public override string CommandText { get => inner.CommandText; set => inner.CommandText = value; }

        public override int CommandTimeout { get => inner.CommandTimeout; set => inner.CommandTimeout = value; }

        public override CommandType CommandType { get => inner.CommandType; set => inner.CommandType = value; }

        public override UpdateRowSource UpdatedRowSource { get => inner.UpdatedRowSource; set => inner.UpdatedRowSource = value; }

        public override bool DesignTimeVisible { get; set; }

        protected override DbConnection DbConnection
        {
            get => connection;
            set
            {
                connection = (OracleConnection)value;
                inner.Connection = connection?.Inner;
            }
        }

        protected override DbParameterCollection DbParameterCollection => inner.Parameters;

        protected override DbTransaction DbTransaction { get => inner.Transaction; set => inner.Transaction = (SqliteTransaction)value; }

        public override void Cancel() => inner.Cancel();

        public override int ExecuteNonQuery() => inner.ExecuteNonQuery();

        public override object ExecuteScalar() => inner.ExecuteScalar();

        public override void Prepare() => inner.Prepare();

        protected override DbParameter CreateDbParameter() => inner.CreateParameter();

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => inner.ExecuteReader(behavior);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                inner.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
