/*
 * Checks the SQL text SqlFilterHelper builds from classes whose properties carry DbFiled: inserts
 * from one entity or a list, insert-select between two types, update and delete keyed on ID, and
 * where clauses from a filter object. Only marked properties holding a value appear, table names
 * come from class names, and single quotes in values are doubled. Expected strings are exact,
 * including their trailing and doubled spaces.
 */
using System;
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

        /// <summary>
        /// Note has no DbFiled, so it stays out of the SQL even when set.
        /// </summary>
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
        /// <summary>
        /// TableName prefixes the column, giving p.Name in the filter.
        /// </summary>
        [DbFiled(TableName = "p")]
        public string Name { get; set; }

        [DbFiled]
        public int? Age { get; set; }
    }

    public class Shift
    {
        [DbFiled]
        public string ID { get; set; }

        [DbFiled]
        public int? Size { get; set; }

        [DbFiled]
        public DateTime? Start { get; set; }
    }

    public class SqlFilterHelperTests
    {
        [Fact]
        public void AddSqlTakesMarkedPropertiesThatHoldValuesWithQuotesDoubled()
        {
            var people = new List<Person> { new Person { ID = "1", Name = "O'Neil", Note = "x" }, new Person { ID = "2" } };

            Assert.Equal("insert into Person(ID,Name) values ('1','O''Neil') ", SqlFilterHelper.GetAddSql(people[0]));
            // The second person has only ID set, so its insert lists just ID.
            Assert.Equal(new[] { "insert into Person(ID,Name) values ('1','O''Neil') ", "insert into Person(ID) values ('2') " },
                SqlFilterHelper.GetAddSql(people));
        }

        [Fact]
        public void NullableValuesAndDatesAreWrittenAsTheEntityHoldsThem()
        {
            var start = new DateTime(2026, 1, 2, 3, 4, 5);

            // The date is concatenated through DateTime's default ToString, so the expected text
            // follows the current culture.
            Assert.Equal("insert into Shift(ID,Size,Start) values ('1','3','" + start + "') ", SqlFilterHelper.GetAddSql(new Shift { ID = "1", Size = 3, Start = start }));
            Assert.Equal("update Shift set Size='3' where ID = '1' ", SqlFilterHelper.GetUpdateSql(new Shift { ID = "1", Size = 3 }, "1"));
        }

        [Fact]
        public void SqlThatCannotBeMadeIsAnError()
        {
            Assert.ThrowsAny<Exception>(() => SqlFilterHelper.GetAddSql(new Shift()));
            // An entity with only ID set leaves nothing for the set list.
            Assert.ThrowsAny<Exception>(() => SqlFilterHelper.GetUpdateSql(new Shift { ID = "1" }, "1"));
            Assert.ThrowsAny<Exception>(() => SqlFilterHelper.GetAddSql<Shift, BatchView>());
        }

        [Fact]
        public void InsertSelectNamesTheMarkedPropertiesBothTypesHold()
        {
            // Columns follow Person's order and take only names both types mark, so
            // PersonArchive's Archived is left out.
            Assert.Equal("insert into Person(ID,Name)  select ID,Name from  PersonArchive", SqlFilterHelper.GetAddSql<Person, PersonArchive>());
        }

        [Fact]
        public void UpdateAndDeleteAreKeyedOnId()
        {
            // The where clause uses the id argument, not the entity's ID property, and doubles its
            // quote too.
            Assert.Equal("update Person set Name='A''B' where ID = '7''' ", SqlFilterHelper.GetUpdateSql(new Person { ID = "1", Name = "A'B" }, "7'"));
            Assert.Equal("delete from Person  where ID = '7' ", SqlFilterHelper.GetDeleteSql<Person>("7"));
            Assert.Equal("delete from Person ", SqlFilterHelper.GetDeleteSql<Person>());
        }

        [Fact]
        public void FilterMatchesStringsByPrefixAndOtherValuesExactly()
        {
            // Strings match by prefix through instr(...) = 1, while other values compare as quoted
            // text.
            Assert.Equal(" where instr(p.Name,'O''N') = 1 and Age = '3'", SqlFilterHelper.GetFilter(new PersonFilter { Name = "O'N", Age = 3 }));
            Assert.Equal(" where Age = '3'", SqlFilterHelper.GetFilter(new PersonFilter { Age = 3 }));
            Assert.Equal("", SqlFilterHelper.GetFilter(new PersonFilter()));
        }
    }
}
