/*
 * Exercises the general helpers: DataTable to list and back, JSON rows to a table, copying objects
 * by property name, deep cloning, query strings, Excel export, ids, shared single instances and
 * icons. The small classes at the top are the shapes these helpers map by property name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using NPOI.XSSF.UserModel;
using Xunit;

namespace Com.Common.Tests
{
    /// <summary>
    /// A string, an int and a nullable DateTime, so TableToList must convert each column's value to
    /// the matching property type.
    /// </summary>
    public class Reading
    {
        public string Tag { get; set; }

        public int Value { get; set; }

        public DateTime? At { get; set; }
    }

    [Serializable]
    public class Batch
    {
        /// <summary>
        /// Only the two DbFiled properties appear in GetRequestParam's output, and only when they
        /// hold a value.
        /// </summary>
        [DbFiled]
        public string Code { get; set; }

        [DbFiled]
        public string Line { get; set; }

        public int Count { get; set; }

        public List<string> Items { get; set; }
    }

    /// <summary>
    /// Same names as Batch, but Count is a string, so ConvertObject must turn 3 into "3".
    /// </summary>
    public class BatchView
    {
        public string Code { get; set; }

        public string Count { get; set; }
    }

    public class CommonHelperTests
    {
        [Fact]
        public void TablesAndListsConvertBothWays()
        {
            var table = new DataTable();
            table.Columns.Add("Tag");
            table.Columns.Add("Value", typeof(long));
            table.Columns.Add("At", typeof(string));
            // A DBNull tag, a long value and a date held as text; the assertions expect "", int 5
            // and 2026-01-02.
            table.Rows.Add(DBNull.Value, 5L, "2026-01-02");

            var row = CommonHelper.TableToList<Reading>(table).Single();
            Assert.Equal("", row.Tag);
            Assert.Equal(5, row.Value);
            Assert.Equal(new DateTime(2026, 1, 2), row.At);

            row.Tag = "t";
            var back = CommonHelper.ListToTable(new List<Reading> { row });
            // Columns follow property order, and every value is stored as text, so the int 5 comes
            // back as "5".
            Assert.Equal(new[] { "Tag", "Value", "At" }, back.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal("t", back.Rows[0]["Tag"]);
            Assert.Equal("5", back.Rows[0]["Value"]);

            var shifts = CommonHelper.ListToTable(new List<Shift> { new Shift { Size = 3 } });
            // Null properties become DBNull, and Size 3 is stored as the string "3".
            Assert.Equal(new object[] { DBNull.Value, "3", DBNull.Value }, shifts.Rows[0].ItemArray);
            // Remaking Size as a long column makes the reverse trip convert a long 4 into Shift's
            // Size.
            shifts.Columns.Remove("Size");
            shifts.Columns.Add("Size", typeof(long));
            shifts.Rows[0]["Size"] = 4L;
            Assert.Equal(4, CommonHelper.TableToList<Shift>(shifts).Single().Size);
        }

        [Fact]
        public void JsonRowsBecomeATable()
        {
            // The first tag holds a full-width comma, which the row below expects as a plain one;
            // a null becomes "" and "#1*2" is kept unchanged.
            var table = CommonHelper.JsonToDataTable("{\"rows\":[{\"Tag\":\"a，b\",\"Value\":1},{\"Tag\":null,\"Value\":2},{\"Tag\":\"#1*2\",\"Value\":3}]}");

            Assert.Equal(new[] { "Tag", "Value" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new object[] { "a,b", "1" }, table.Rows[0].ItemArray);
            Assert.Equal(new object[] { "", "2" }, table.Rows[1].ItemArray);
            Assert.Equal(new object[] { "#1*2", "3" }, table.Rows[2].ItemArray);
        }

        [Fact]
        public void ObjectsConvertByPropertyName()
        {
            var batch = new Batch { Code = "B1", Count = 3, Items = new List<string> { "x" } };

            var view = CommonHelper.ConvertObject<BatchView>(batch);
            Assert.Equal("B1", view.Code);
            Assert.Equal("3", view.Count);

            // The assertions expect Code and Count copied but the list-valued Items left null.
            var single = CommonHelper.ConvertSingleList(new List<Batch> { batch }).Single();
            Assert.Equal("B1", single.Code);
            Assert.Equal(3, single.Count);
            Assert.Null(single.Items);
            Assert.Null(CommonHelper.ConvertSingleObject<Batch>(view).Items);
        }

        [Fact]
        public void CloneIsADeepCopy()
        {
            var batch = new Batch { Code = "B1", Items = new List<string> { "x" } };

            var copy = CommonHelper.Clone(batch);
            // Adding to the copy's list must leave the original's list as it was, which shows the
            // list itself was copied.
            copy.Items.Add("y");

            Assert.Equal("B1", copy.Code);
            Assert.Equal(new[] { "x" }, batch.Items);
        }

        [Fact]
        public void RequestParamHoldsMarkedPropertiesThatHoldValues()
        {
            // Count carries no DbFiled mark, so only Code appears; Line is left out while it is
            // null.
            Assert.Equal("?Code=B1", CommonHelper.GetRequestParam(new Batch { Code = "B1", Count = 3 }));
            // Values are URL-encoded, so "L 2" becomes "L%202", and the pairs are joined with "&".
            Assert.Equal("?Code=B1&Line=L%202", CommonHelper.GetRequestParam(new Batch { Code = "B1", Line = "L 2" }));
            Assert.Equal("", CommonHelper.GetRequestParam(new Batch()));
            // An empty object and a null object both give an empty string with no "?".
            Assert.Equal("", CommonHelper.GetRequestParam<Batch>(null));
        }

        [Fact]
        public void ExcelHoldsHeadersAndRows()
        {
            var file = Path.Combine(Path.GetTempPath(), "comcommon-readings.xlsx");
            var readings = new List<Reading> { new Reading { Tag = "t1", Value = 7 } };

            // The given headers replace the property names in row 0; every cell is text, so 7
            // reads as "7" and the null time as "".
            CommonHelper.ToExcel(readings, file, new List<string> { "标签", "值", "时间" });
            var sheet = new XSSFWorkbook(file).GetSheetAt(0);
            Assert.Equal(new[] { "标签", "值", "时间" }, sheet.GetRow(0).Cells.Select(c => c.StringCellValue));
            Assert.Equal(new[] { "t1", "7", "" }, sheet.GetRow(1).Cells.Select(c => c.StringCellValue));

            // Without headers, the property names Tag, Value and At form the header row.
            CommonHelper.ToExcel(readings, file + ".xlsx");
            Assert.Equal(new[] { "Tag", "Value", "At" }, new XSSFWorkbook(file + ".xlsx").GetSheetAt(0).GetRow(0).Cells.Select(c => c.StringCellValue));
        }

        [Fact]
        public void IdsDifferAndSingleInstancesAreShared()
        {
            var first = CommonHelper.CreateId("L1");
            var second = CommonHelper.CreateId("L1");

            Assert.StartsWith("L1", first);
            // Two ids asked for in a row with the same prefix still differ.
            Assert.NotEqual(first, second);
            Assert.Same(CommonHelper.CreateSingleInstance<Batch>(), CommonHelper.CreateSingleInstance<Batch>());
            Assert.Same(SingleObjHelper.Get<Batch>(), SingleObjHelper.Get<Batch>());
        }

        [Fact]
        public void IconIsMadeFromAnImageWithWhiteTransparent()
        {
            var file = Path.Combine(Path.GetTempPath(), "comcommon-icon.png");
            using (var image = new Bitmap(16, 16))
            {
                // The icon must make the white pixel fully transparent and keep the red one as it
                // is.
                image.SetPixel(0, 0, Color.White);
                image.SetPixel(1, 0, Color.Red);
                image.Save(file, ImageFormat.Png);
            }

            using (var icon = CommonHelper.GetIcon(file))
            using (var bitmap = icon.ToBitmap())
            {
                Assert.Equal(0, bitmap.GetPixel(0, 0).A);
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(1, 0).ToArgb());
            }
            // A missing image file gives null instead of throwing.
            Assert.Null(CommonHelper.GetIcon(file + ".missing"));
        }
    }
}
