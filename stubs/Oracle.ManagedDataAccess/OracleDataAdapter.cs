// Stand-in for Oracle's client (Oracle.ManagedDataAccess.Client.OracleDataAdapter), which is not served here:
// it fills through the OracleCommand, whose SQLite command does the work.
using System.Data.Common;

namespace Oracle.ManagedDataAccess.Client
{
    public class OracleDataAdapter : DbDataAdapter
    {
        public OracleDataAdapter(OracleCommand selectCommand)
        {
            SelectCommand = selectCommand;
        }
    }
}
