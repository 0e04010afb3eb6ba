using System.Collections.Generic;
using Xunit;

namespace Com.Common.Tests
{
    public class Person
    {
        [DbFiled]
        public string ID { get; set; }

        [DbFiled]
        public string Name { get; set; }

        [DbFiled]
        public string City { get; set; }

        public string Note { get; set; }
    }

    public class PersonArchive
    {
        [DbFiled]
        public string Name { get; set; }

        [DbFiled]
        public string ID { get; set; }

        [DbFiled]
        public string Archived { get; set; }
    }

    public class PersonFilter
    {
        [DbFiled(TableName = "p")]
        public string Name { get; set; }

        [DbFiled]
        public int? Age { get; set; }
    }

    public class SqlFilterHelperTests
    {
        [Fact]
        public void AddSqlTakesMarkedPropertiesThatHoldValuesWithQuotesDoubled()
        {
            var people = new List<Person> { new Person { ID = "1", Name = "O'Neil", Note = "x" }, new Person { ID = "2" } };

            Assert.Equal("insert into Person(ID,Name) values ('1','O''Neil') ", SqlFilterHelper.GetAddSql(people[0]));
            Assert.Equal(new[] { "insert into Person(ID,Name) values ('1','O''Neil') ", "insert into Person(ID) values ('2') " },
                SqlFilterHelper.GetAddSql(people));
        }

        [Fact]
        public void InsertSelectNamesTheMarkedPropertiesBothTypesHold()
        {
            Assert.Equal("insert into Person(ID,Name)  select ID,Name from  PersonArchive", SqlFilterHelper.GetAddSql<Person, PersonArchive>());
        }

        [Fact]
        public void UpdateAndDeleteAreKeyedOnId()
        {
            Assert.Equal("update Person set Name='A''B' where ID = '7''' ", SqlFilterHelper.GetUpdateSql(new Person { ID = "1", Name = "A'B" }, "7'"));
            Assert.Equal("delete from Person  where ID = '7' ", SqlFilterHelper.GetDeleteSql<Person>("7"));
            Assert.Equal("delete from Person ", SqlFilterHelper.GetDeleteSql<Person>());
        }

        [Fact]
        public void FilterMatchesStringsByPrefixAndOtherValuesExactly()
        {
            Assert.Equal(" where instr(p.Name,'O''N') = 1 and Age = '3'", SqlFilterHelper.GetFilter(new PersonFilter { Name = "O'N", Age = 3 }));
            Assert.Equal(" where Age = '3'", SqlFilterHelper.GetFilter(new PersonFilter { Age = 3 }));
            Assert.Equal("", SqlFilterHelper.GetFilter(new PersonFilter()));
        }
    }
}
