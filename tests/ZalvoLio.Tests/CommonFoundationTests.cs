/*
 * Checks the common data and text helpers against fixed inputs: the DataRow field reader built by
 * DbFieldReaderFactory and its DataRowExt extensions, the two date JsonConverters, the CRM
 * exception types and StringExt. Row builds a one-column table holding a single value, so each
 * reader test varies only the column type and the stored value. DateHolder carries one property
 * per date converter for the JSON writing and reading tests.
 */
using System;
using System.Data;
using Newtonsoft.Json;
using Xunit;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.JSON;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// Rules of the common foundation (part 120) that the models rest on: the DataRow field
    /// reader, the Chinese-format JSON date converters, the CRM exceptions and StringExt.
    /// </summary>
    public class CommonFoundationTests
    {
        /// <summary>A one-row table whose column "V" has the given type and holds the value.</summary>
        private static DataRow Row(Type columnType, object value)
        {
            var table = new DataTable();
            table.Columns.Add("V", columnType);
            var row = table.NewRow();
            // A DataRow marks a missing value with DBNull.Value, so a null argument is mapped to
            // it.
            row["V"] = value ?? DBNull.Value;
            // Adding the row attaches it to the table before any reader sees it.
            table.Rows.Add(row);
            return row;
        }

        private class DateHolder
        {
            [JsonConverter(typeof(JsonChinaDateTimeConverter))]
            public DateTime? At { get; set; }

            [JsonConverter(typeof(JsonChinaDateConverter))]
            public DateTime? Day { get; set; }
        }

        [Theory]
        [InlineData("DBNull")]
        [InlineData("missing column")]
        [InlineData("null row")]
        public void Reader_gives_null_for_an_absent_value(string absence)
        {
            // Three ways of having no value: a DBNull cell in an int column, a field name that is
            // not in the table, and no row at all.
            DataRow row = absence == "null row" ? null : Row(typeof(int), null);
            string field = absence == "missing column" ? "Other" : "V";
            ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

            // Every read type must give null here, rather than throwing or giving 0.
            Assert.Null(reader.ReadString(field));
            Assert.Null(reader.ReadInt(field));
            Assert.Null(reader.ReadUInt(field));
            Assert.Null(reader.ReadLong(field));
            Assert.Null(reader.ReadDecimal(field));
            Assert.Null(reader.ReadDouble(field));
            Assert.Null(reader.ReadFloat(field));
            Assert.Null(reader.ReadBool(field));
            Assert.Null(reader.ReadDateTime(field));
        }

        [Fact]
        public void Reader_matches_column_names_without_regard_to_case()
        {
            var reader = new SqlDbFieldReader(Row(typeof(string), "abc"));

            // "v" finds the column "V".
            Assert.Equal("abc", reader.ReadString("v"));
        }

        [Fact]
        public void Reader_keeps_blank_text_but_reads_it_as_no_number_or_date()
        {
            var reader = DbFieldReaderFactory.CreateReader(Row(typeof(string), "  "));

            // Blank text is kept as it is for ReadString, but number, bool and date reads give
            // null; non-numeric text such as "12a" throws instead.
            Assert.Equal("  ", reader.ReadString("V"));
            Assert.Null(reader.ReadInt("V"));
            Assert.Null(reader.ReadDecimal("V"));
            Assert.Null(reader.ReadBool("V"));
            Assert.Null(reader.ReadDateTime("V"));
        }

        [Theory]
        [InlineData(typeof(int), 42, 42)]
        [InlineData(typeof(long), 42L, 42)]
        [InlineData(typeof(decimal), 42.0, 42)]
        [InlineData(typeof(string), " 42 ", 42)]
        [InlineData(typeof(bool), true, 1)]
        public void ReadInt_converts_numbers_text_and_bits(Type columnType, object stored, int expected)
        {
            // Attribute arguments cannot be decimal, so the decimal case is written as the double
            // 42.0 and converted here. Text " 42 " reads as 42 despite its spaces, and true reads
            // as 1.
            object value = columnType == typeof(decimal) ? Convert.ToDecimal(stored) : stored;

            Assert.Equal(expected, DbFieldReaderFactory.CreateReader(Row(columnType, value)).ReadInt("V"));
        }

        [Theory]
        [InlineData(typeof(bool), true, true)]
        [InlineData(typeof(bool), false, false)]
        [InlineData(typeof(int), 0, false)]
        [InlineData(typeof(int), 2, true)]
        [InlineData(typeof(string), "True", true)]
        [InlineData(typeof(string), "0", false)]
        [InlineData(typeof(string), "1", true)]
        public void ReadBool_reads_bits_numbers_and_text(Type columnType, object stored, bool expected)
        {
            // Any non-zero int reads as true (2 gives true), and text reads "True" and "1" as true
            // and "0" as false.
            Assert.Equal(expected, DbFieldReaderFactory.CreateReader(Row(columnType, stored)).ReadBool("V"));
        }

        [Fact]
        public void Reader_parses_text_with_the_invariant_culture()
        {
            var reader = DbFieldReaderFactory.CreateReader(Row(typeof(string), "3.50"));
            var dateReader = DbFieldReaderFactory.CreateReader(Row(typeof(string), "2020-03-05 14:20:00"));

            // With the invariant culture '.' is the decimal point, so "3.50" reads as 3.5 whatever
            // the machine's culture is.
            Assert.Equal(3.50m, reader.ReadDecimal("V"));
            Assert.Equal(3.5, reader.ReadDouble("V"));
            Assert.Equal(3.5f, reader.ReadFloat("V"));
            Assert.Equal(new DateTime(2020, 3, 5, 14, 20, 0), dateReader.ReadDateTime("V"));
        }

        [Fact]
        public void Reader_throws_on_text_that_is_not_a_number()
        {
            var reader = DbFieldReaderFactory.CreateReader(Row(typeof(string), "12a"));

            // Non-numeric text throws FormatException, unlike blank text, which gives null.
            Assert.Throws<FormatException>(() => reader.ReadInt("V"));
        }

        [Fact]
        public void DataRowExt_reads_with_the_reader_rules()
        {
            DataRow row = Row(typeof(double), 116.4);

            // The DataRowExt extension, also callable as a static method, follows the reader: a
            // missing column gives null.
            Assert.Equal(116.4, row.ReadDouble("V"));
            Assert.Equal("x", DataRowExt.ReadString(Row(typeof(string), "x"), "V"));
            Assert.Null(row.ReadDouble("Missing"));
        }

        [Fact]
        public void Json_converters_write_the_chinese_date_formats()
        {
            var holder = new DateHolder { At = new DateTime(2023, 3, 5, 14, 20, 7), Day = new DateTime(2023, 3, 5, 14, 20, 7) };

            string json = JsonConvert.SerializeObject(holder);

            // At is written with its time to the second, while Day drops the time and keeps only
            // the date.
            Assert.Equal("{\"At\":\"2023-03-05 14:20:07\",\"Day\":\"2023-03-05\"}", json);
            // Null properties are written as JSON null.
            Assert.Equal("{\"At\":null,\"Day\":null}", JsonConvert.SerializeObject(new DateHolder()));
        }

        [Theory]
        [InlineData("{\"At\":\"2023-03-05 14:20:07\",\"Day\":\"2023-03-05\"}", "2023-03-05 14:20:07", "2023-03-05 00:00:00")]
        [InlineData("{\"At\":\"2023-03-05\",\"Day\":\"2023/3/5 08:00\"}", "2023-03-05 00:00:00", "2023-03-05 08:00:00")]
        [InlineData("{\"At\":\"\",\"Day\":null}", null, null)]
        public void Json_converters_read_date_text_with_or_without_time(string json, string at, string day)
        {
            var holder = JsonConvert.DeserializeObject<DateHolder>(json);

            // "2023-03-05" read into At gives midnight, and "2023/3/5 08:00" read into Day keeps
            // its 08:00; an empty string and null both give null.
            Assert.Equal(at, holder.At?.ToString("yyyy-MM-dd HH:mm:ss"));
            Assert.Equal(day, holder.Day?.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        [Fact]
        public void Crm_exceptions_carry_code_minus_one_unless_given_and_their_type()
        {
            CrmCustomException business = new BusinessException("b");
            CrmCustomException program = new ProgramException("p", null, 100);
            CrmCustomException right = new CrmRightException("r", null);

            // BusinessException without a code carries -1, while ProgramException keeps the 100 it
            // was given.
            Assert.Equal(-1, business.ErrorCode);
            Assert.Equal(CustomExceptionType.BusinessException, business.ExceptionType);
            Assert.Equal(100, program.ErrorCode);
            Assert.Equal(CustomExceptionType.ProgramException, program.ExceptionType);
            Assert.Equal(CustomExceptionType.RightException, right.ExceptionType);
            Assert.Equal("r", right.Message);
        }

        [Fact]
        public void ReplaceSqlInjectChar_removes_quote_semicolon_and_comment_marks()
        {
            Assert.Equal("ONeil x", "O'Neil; --x".ReplaceSqlInjectChar());
            Assert.Equal("a b", "a/* */b".ReplaceSqlInjectChar());
        }

        [Fact]
        public void StringExt_text_helpers()
        {
            Assert.Equal("Hello world", "<p>Hello <b>world</b></p>".ClearHtml());
            // Both "\r\n" and "\n" become <br/>.
            Assert.Equal("a<br/>b<br/>c", "a\r\nb\nc".LineToBR());
            Assert.Equal("ab", "a\r\nb".ClearLine());
            // ' and " each gain a backslash, and a newline becomes the two characters \n.
            Assert.Equal("it\\'s \\\"x\\\"\\n", "it's \"x\"\n".ReplaceJsonEscapeChar());
            // The character's three UTF-8 bytes encode to four base64 characters.
            Assert.Equal("5Lit", "中".Base64Encode("utf-8"));
            // The MD5 digest written as 32 lower-case hex digits.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", "abc".GetMd5HashCode());
        }
    }
}
