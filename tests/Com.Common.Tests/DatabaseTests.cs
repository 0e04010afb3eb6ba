/*
 * Runs the data-access helpers against a live database: SqlHelper for plain statements,
 * transactions and stored procedures, SqlMdHelper, SqlToolkit within one using block,
 * SqlSimpleHelper under caller-driven transactions, and a connection configured as "Oracle". xUnit
 * makes a new instance of the class for each test, so the constructor drops and recreates Person
 * every time and each test starts from an empty table. Insert and update SQL comes from
 * SqlFilterHelper, and queries are narrowed by PersonFilter.
 */
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using MySql.Data.MySqlClient;
using Xunit;

namespace Com.Common.Tests
{
    /// <summary>
    /// SqlHelper, SqlMdHelper, SqlToolkit and SqlSimpleHelper against the MariaDB that test.sh starts ("mysql").
    /// In the "Trace" collection with LogHelperTests, since both add a listener to Trace.Listeners.
    /// </summary>
    [Collection("Trace")]
    public class DatabaseTests
    {
        /// <summary>
        /// Shared count query; read untyped it comes back as a long, as the comparisons with 1L
        /// show.
        /// </summary>
        private const string Count = "select count(*) from Person";

        /// <summary>
        /// Default connection settings; a new helper is made for each test instance.
        /// </summary>
        private readonly SqlHelper db = SqlHelper.Create();

        public DatabaseTests()
        {
            // Dropping first lets the setup run again whatever an earlier test left in the table.
            db.ExecuteNonQuery("drop table if exists Person");
            db.ExecuteNonQuery("create table Person (ID varchar(20) primary key, Name varchar(50), City varchar(50))");
        }

        [Fact]
        public void SqlHelperAddsQueriesUpdatesAndDeletes()
        {
            Assert.True(db.DbConnectState);
            Assert.True(db.Add(new Person { ID = "1", Name = "Ann", City = "Rome" }));
            Assert.True(db.Add(new List<Person> { new Person { ID = "2", Name = "Bob", City = "Oslo" }, new Person { ID = "3", Name = "Bea" } }));

            // The Name filter "B" matches Bob and Bea but not Ann, so it is a partial match and
            // not equality.
            Assert.Equal(new[] { "Bob", "Bea" }, db.CommonQuery("select * from Person p", new PersonFilter { Name = "B" }).Rows.Cast<DataRow>().Select(r => r["Name"]));
            var people = db.GetList<Person>("select * from Person order by ID").ToList();
            Assert.Equal(new[] { "Ann", "Bob", "Bea" }, people.Select(x => x.Name));
            // Bea was added without a City, and the mapped object is expected to hold "" instead
            // of null.
            Assert.Equal("", people[2].City);
            Assert.Equal(3, db.ExecuteScalar<int>(Count));

            // The update SQL built from a Person with only City set, for id "1", changes exactly
            // one row.
            Assert.Equal(1, db.ExecuteNonQuery(SqlFilterHelper.GetUpdateSql(new Person { City = "Pisa" }, "1")));
            // The untyped ExecuteScalar returns the raw column value, here a varchar read as a
            // string.
            Assert.Equal("Pisa", db.ExecuteScalar("select City from Person where ID = '1'"));

            Assert.True(db.Delete<Person>("1"));
            // Deleting an id that is already gone returns false, so the result reports whether a
            // row was removed.
            Assert.False(db.Delete<Person>("1"));
            Assert.True(db.Delete<Person>(new List<string> { "2" }));
            Assert.Equal(1L, db.ExecuteScalar(Count));
            // With no ids given, Delete removes every row of the table.
            Assert.True(db.Delete<Person>());
            Assert.Equal(0, db.ExecuteScalar<int>(Count));
        }

        [Fact]
        public void QueryErrorsReachTheCallerAndFreeTheirConnection()
        {
            // "One" and "MdOne" have a pool of one connection
            var one = SqlHelper.Create("One");
            // Each failing query must throw MySqlException to the caller; with a single pooled
            // connection, a query that kept its connection after an error would leave the
            // following calls unable to connect.
            Assert.Throws<MySqlException>(() => one.GetList<Person>("select Nope from Person").ToList());
            Assert.Throws<MySqlException>(() => one.CommonQuery<PersonFilter>("select Nope from Person"));
            Assert.Throws<MySqlException>(() => one.ExecuteScalar<int>("select Nope from Person"));
            // max(Name) over an empty table is NULL, which the typed ExecuteScalar turns into 0.
            Assert.Equal(0, one.ExecuteScalar<int>("select max(Name) from Person"));
            // A literal column aliased Size fills Shift.Size, so results are matched to properties
            // by column name.
            Assert.Equal(3, one.GetList<Shift>("select 3 as Size").Single().Size);

            var md = SqlMdHelper.Create("MdOne");
            Assert.Throws<MySqlException>(() => md.GetList<Person>("select Nope from Person").ToList());
            Assert.Throws<MySqlException>(() => md.CommonQuery<PersonFilter>("select Nope from Person"));
            Assert.Throws<MySqlException>(() => md.ExecuteScalar<int>("select Nope from Person"));
            Assert.Equal(0, md.ExecuteScalar<int>("select max(Name) from Person"));
            Assert.Equal(3, md.GetList<Shift>("select 3 as Size").Single().Size);

            // The same three failures followed by working queries, this time all on one SqlToolkit
            // inside its using block.
            using (var kit = new SqlToolkit(""))
            {
                Assert.Throws<MySqlException>(() => kit.GetList<Person>("select Nope from Person").ToList());
                Assert.Throws<MySqlException>(() => kit.CommonQuery<PersonFilter>("select Nope from Person"));
                Assert.Throws<MySqlException>(() => kit.ExecuteScalar<int>("select Nope from Person"));
                Assert.Equal(0, kit.ExecuteScalar<int>("select max(Name) from Person"));
                Assert.Equal(3, kit.GetList<Shift>("select 3 as Size").Single().Size);
            }
        }

        [Fact]
        public void SqlSimpleHelperGivesErrorsAndKeepsNoParametersOfAFailedStatement()
        {
            var simple = new SqlSimpleHelper("");
            simple.Open();
            // The failing insert runs inside a transaction the caller opened, and the caller rolls
            // it back before the next statement.
            simple.BeginTransaction();
            Assert.Throws<MySqlException>(() => simple.ExecuteNonQuery("insert into Nope (ID) values (@id)", new MySqlParameter("@id", "1")));
            simple.RollBackTransaction();

            // Reusing @id right after the failed statement would clash if that statement's
            // parameter were still on the command.
            Assert.Equal(0, simple.ExecuteScalar<int>("select count(*) from Person where ID = @id", new MySqlParameter("@id", "1")));
            Assert.Throws<MySqlException>(() => simple.GetList<Person>("select Nope from Person").ToList());
            Assert.Throws<MySqlException>(() => simple.CommonQuery<PersonFilter>("select Nope from Person"));
            Assert.Throws<MySqlException>(() => simple.ExecuteScalar<int>("select Nope from Person"));
            Assert.Equal(0, simple.ExecuteScalar<int>("select max(Name) from Person"));
            Assert.Equal(3, simple.GetList<Shift>("select 3 as Size").Single().Size);

            var listener = new TraceListenerEx();
            var logged = new List<string>();
            listener.OnLog += (type, msg) => { lock (logged) { logged.Add(type + ":" + msg); } };
            Trace.Listeners.Add(listener);
            try
            {
                // "x" cannot become Shift's Size; the test expects null and an error line, naming
                // the column in 【】, sent through Trace instead of an exception.
                Assert.Null(simple.GetList<Shift>("select 'x' as Size").Single().Size);
            }
            finally
            {
                // Removed in finally so that a failed assertion does not leave the listener on the
                // process-wide Trace.Listeners.
                Trace.Listeners.Remove(listener);
            }
            Assert.Contains(logged, x => x.StartsWith("error:") && x.Contains("【Size】"));
            simple.Close();
        }

        [Fact]
        public void TransactionIsAllOrNothing()
        {
            // Both statements insert the same primary key, so the second fails and the whole
            // transaction must roll back.
            var sqls = new List<string> { SqlFilterHelper.GetAddSql(new Person { ID = "1" }), SqlFilterHelper.GetAddSql(new Person { ID = "1" }) };

            Assert.False(db.ExecuteTransaction(sqls));
            // Adding a list works the same way: a duplicate id inside the list undoes the first
            // insert as well.
            Assert.False(db.Add(new List<Person> { new Person { ID = "2" }, new Person { ID = "2" } }));
            Assert.Equal(0, db.ExecuteScalar<int>(Count));
            // A single statement passed on its own commits, as the count of 1 shows.
            Assert.True(db.ExecuteTransaction(sqls[0]));
            Assert.Equal(1, db.ExecuteScalar<int>(Count));
        }

        [Fact]
        public void StoredProceduresRun()
        {
            db.ExecuteNonQuery("drop procedure if exists AddPerson");
            db.ExecuteNonQuery("create procedure AddPerson() insert into Person (ID, Name) values ('9', 'Pro')");
            db.ExecuteNonQuery("drop procedure if exists PersonNames");
            db.ExecuteNonQuery("create procedure PersonNames() select Name from Person");

            Assert.True(db.ExecuteProcNonQuery("AddPerson"));
            // A second run of AddPerson inserts ID "9" again and breaks the primary key, so
            // ExecuteProcTrans returns false.
            Assert.False(db.ExecuteProcTrans("AddPerson"));
            // ExecuteProcedure returns a DataSet, and the procedure's result set is its first
            // table.
            Assert.Equal("Pro", db.ExecuteProcedure("PersonNames").Tables[0].Rows[0]["Name"]);
        }

        [Fact]
        public void SqlMdHelperReadsEncryptedSettings()
        {
            var md = SqlMdHelper.Create("Md");

            // Adds, reads back and counts one row through the "Md" settings.
            Assert.True(md.Add(new Person { ID = "1", Name = "Ann" }));
            Assert.Equal("Ann", md.GetList<Person>("select * from Person").Single().Name);
            Assert.Equal(1, md.ExecuteScalar<int>(Count));
        }

        [Fact]
        public void SqlToolkitWorksOnItsOpenConnection()
        {
            using (var kit = new SqlToolkit(""))
            {
                // Both inserts go through the toolkit's connection before the using block disposes
                // it.
                Assert.True(kit.Add(new List<Person> { new Person { ID = "1", Name = "Ann" }, new Person { ID = "2", Name = "Bob" } }));
                Assert.Equal("Bob", kit.GetList<Person>("select * from Person order by ID").Last().Name);
                Assert.Equal(1, kit.CommonQuery("select * from Person p", new PersonFilter { Name = "A" }).Rows.Count);
                Assert.True(kit.Delete<Person>("1"));
                Assert.Equal(1, kit.ExecuteScalar<int>(Count));
            }
        }

        [Fact]
        public void SqlSimpleHelperCommitsOrRollsBackWhatTheCallerSays()
        {
            var simple = new SqlSimpleHelper("");
            simple.Open();

            simple.BeginTransaction();
            // Inside the transaction the insert is visible on the same connection, so the count is
            // 1.
            Assert.Equal(1, simple.ExecuteNonQuery(SqlFilterHelper.GetAddSql(new Person { ID = "1", Name = "Ann" })));
            Assert.Equal(1, simple.ExecuteScalar<int>(Count));
            simple.RollBackTransaction();
            // db has its own connection, so a count of 0 here shows the rolled-back row never
            // reached the table.
            Assert.Equal(0, db.ExecuteScalar<int>(Count));

            simple.BeginTransaction();
            simple.ExecuteNonQuery(SqlFilterHelper.GetAddSql(new Person { ID = "2", Name = "Bob" }));
            simple.CommitTransaction();
            // The committed row is read back on the same open connection, with no filter given.
            Assert.Equal("Bob", simple.CommonQuery<PersonFilter>("select * from Person p").Rows[0]["Name"]);
            simple.Close();

            // After Close, the committed row is also seen through the separate db helper.
            Assert.Equal("Bob", db.GetList<Person>("select * from Person").Single().Name);
        }

        [Fact]
        public void OracleTypeRunsOnItsStandIn()
        {
            // This connection's Person table is made here, because the constructor only prepared
            // the default connection.
            var oracle = SqlHelper.Create("Oracle");
            oracle.ExecuteNonQuery("drop table if exists Person");
            oracle.ExecuteNonQuery("create table Person (ID varchar(20) primary key, Name varchar(50), City varchar(50))");

            Assert.True(oracle.Add(new List<Person> { new Person { ID = "1", Name = "Ann" }, new Person { ID = "2", Name = "Bob" } }));
            Assert.Equal(new[] { "Ann", "Bob" }, oracle.GetList<Person>("select * from Person order by ID").Select(x => x.Name));
            Assert.Equal("Bob", oracle.CommonQuery("select * from Person p", new PersonFilter { Name = "Bo" }).Rows[0]["Name"]);
            // ID "3" is new but ID "1" already exists, so the transaction fails and the count
            // stays at 2, without "3".
            Assert.False(oracle.ExecuteTransaction(new List<string> { SqlFilterHelper.GetAddSql(new Person { ID = "3" }), SqlFilterHelper.GetAddSql(new Person { ID = "1" }) }));
            Assert.Equal(2, oracle.ExecuteScalar<int>(Count));
        }
    }
}
