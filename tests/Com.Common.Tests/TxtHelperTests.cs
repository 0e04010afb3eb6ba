/*
 * Writes a DataTable to a separated text file with no header line and reads it back into a table
 * of strings. It also checks that a missing file or a file with ragged lines reads as null.
 */
using System;
using System.Data;
using System.IO;
using Xunit;

namespace Com.Common.Tests
{
    public class TxtHelperTests
    {
        [Fact]
        public void TableIsWrittenAndReadBackWithItsSeparator()
        {
            var file = Path.Combine(Path.GetTempPath(), "comcommon-table.txt");
            var table = new DataTable();
            table.Columns.Add("Name");
            table.Columns.Add("When", typeof(DateTime));
            table.Columns.Add("Note");
            table.Rows.Add("a", new DateTime(2026, 1, 2, 3, 4, 5), DBNull.Value);
            table.Rows.Add(DBNull.Value, DBNull.Value, "z");

            Assert.True(TxtHelper.TableConvertTxt(table, file, "|"));
            // Dates are written as yyyy-MM-dd HH:mm:ss, and DBNull is written as an empty field.
            Assert.Equal(new[] { "a|2026-01-02 03:04:05|", "||z" }, File.ReadAllLines(file));

            var read = TxtHelper.TxtConvertTable(file, '|');
            Assert.Equal(new object[] { "a", "2026-01-02 03:04:05", "" }, read.Rows[0].ItemArray);
            Assert.Equal(new object[] { "", "", "z" }, read.Rows[1].ItemArray);
            Assert.Equal("col2", read.Columns[2].ColumnName);

            Assert.Null(TxtHelper.TxtConvertTable(file + ".missing"));
            // The extra line has four fields against the three in the earlier lines, which makes
            // the read give null.
            File.AppendAllText(file, "a|b|c|d" + Environment.NewLine);
            Assert.Null(TxtHelper.TxtConvertTable(file, '|'));
        }
    }
}
