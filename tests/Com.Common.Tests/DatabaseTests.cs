using System.Collections.Generic;
using System.Data;
using System.Linq;
using Xunit;

namespace Com.Common.Tests
{
    /// <summary>
    /// SqlHelper, SqlMdHelper, SqlToolkit and SqlSimpleHelper against the MariaDB that test.sh starts ("mysql").
    /// </summary>
    public class DatabaseTests
    {
        private const string Count = "select count(*) from Person";

        private readonly SqlHelper db = SqlHelper.Create();

        public DatabaseTests()
        {
            db.ExecuteNonQuery("drop table if exists Person");
            db.ExecuteNonQuery("create table Person (ID varchar(20) primary key, Name varchar(50), City varchar(50))");
        }

        [Fact]
        public void SqlHelperAddsQueriesUpdatesAndDeletes()
        {
            Assert.True(db.DbConnectState);
            Assert.True(db.Add(new Person { ID = "1", Name = "Ann", City = "Rome" }));
            Assert.True(db.Add(new List<Person> { new Person { ID = "2", Name = "Bob", City = "Oslo" }, new Person { ID = "3", Name = "Bea" } }));

            Assert.Equal(new[] { "Bob", "Bea" }, db.CommonQuery("select * from Person p", new PersonFilter { Name = "B" }).Rows.Cast<DataRow>().Select(r => r["Name"]));
            var people = db.GetList<Person>("select * from Person order by ID").ToList();
            Assert.Equal(new[] { "Ann", "Bob", "Bea" }, people.Select(x => x.Name));
            Assert.Equal("", people[2].City);
            Assert.Equal(3, db.ExecuteScalar<int>(Count));

            Assert.Equal(1, db.ExecuteNonQuery(SqlFilterHelper.GetUpdateSql(new Person { City = "Pisa" }, "1")));
            Assert.Equal("Pisa", db.ExecuteScalar("select City from Person where ID = '1'"));

            Assert.True(db.Delete<Person>("1"));
            Assert.False(db.Delete<Person>("1"));
            Assert.True(db.Delete<Person>(new List<string> { "2" }));
            Assert.Equal(1L, db.ExecuteScalar(Count));
            Assert.True(db.Delete<Person>());
            Assert.Equal(0, db.ExecuteScalar<int>(Count));
        }

        [Fact]
        public void TransactionIsAllOrNothing()
        {
            var sqls = new List<string> { SqlFilterHelper.GetAddSql(new Person { ID = "1" }), SqlFilterHelper.GetAddSql(new Person { ID = "1" }) };

            Assert.False(db.ExecuteTransaction(sqls));
            Assert.False(db.Add(new List<Person> { new Person { ID = "2" }, new Person { ID = "2" } }));
            Assert.Equal(0, db.ExecuteScalar<int>(Count));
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
            Assert.False(db.ExecuteProcTrans("AddPerson"));
            Assert.Equal("Pro", db.ExecuteProcedure("PersonNames").Tables[0].Rows[0]["Name"]);
        }

        [Fact]
        public void SqlMdHelperReadsEncryptedSettings()
        {
            var md = SqlMdHelper.Create("Md");

            Assert.True(md.Add(new Person { ID = "1", Name = "Ann" }));
            Assert.Equal("Ann", md.GetList<Person>("select * from Person").Single().Name);
            Assert.Equal(1, md.ExecuteScalar<int>(Count));
        }

        [Fact]
        public void SqlToolkitWorksOnItsOpenConnection()
        {
            using (var kit = new SqlToolkit(""))
            {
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
            Assert.Equal(1, simple.ExecuteNonQuery(SqlFilterHelper.GetAddSql(new Person { ID = "1", Name = "Ann" })));
            Assert.Equal(1, simple.ExecuteScalar<int>(Count));
            simple.RollBackTransaction();
            Assert.Equal(0, db.ExecuteScalar<int>(Count));

            simple.BeginTransaction();
            simple.ExecuteNonQuery(SqlFilterHelper.GetAddSql(new Person { ID = "2", Name = "Bob" }));
            simple.CommitTransaction();
            Assert.Equal("Bob", simple.CommonQuery<PersonFilter>("select * from Person p").Rows[0]["Name"]);
            simple.Close();

            Assert.Equal("Bob", db.GetList<Person>("select * from Person").Single().Name);
        }

        [Fact]
        public void OracleTypeRunsOnItsStandIn()
        {
            var oracle = SqlHelper.Create("Oracle");
            oracle.ExecuteNonQuery("drop table if exists Person");
            oracle.ExecuteNonQuery("create table Person (ID varchar(20) primary key, Name varchar(50), City varchar(50))");

            Assert.True(oracle.Add(new List<Person> { new Person { ID = "1", Name = "Ann" }, new Person { ID = "2", Name = "Bob" } }));
            Assert.Equal(new[] { "Ann", "Bob" }, oracle.GetList<Person>("select * from Person order by ID").Select(x => x.Name));
            Assert.Equal("Bob", oracle.CommonQuery("select * from Person p", new PersonFilter { Name = "Bo" }).Rows[0]["Name"]);
            Assert.False(oracle.ExecuteTransaction(new List<string> { SqlFilterHelper.GetAddSql(new Person { ID = "3" }), SqlFilterHelper.GetAddSql(new Person { ID = "1" }) }));
            Assert.Equal(2, oracle.ExecuteScalar<int>(Count));
        }
    }
}
