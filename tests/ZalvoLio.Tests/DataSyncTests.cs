using System;
using System.Data;
using System.Linq;
using System.Reflection;
using Xunit;
using ZalvoLio.Frame.Common;
using ZalvoLio.Frame.DataSync;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// Rules of the ERP data-sync parts (ZalvoLio.Frame.DataSync) that the data-sync job rests on
    /// and that run without the ERP or CRM database: how a CRM value is cut to an ERP column's
    /// byte width, how the job's stored SyncType names are read, how the sync maps empty values
    /// and pinyin codes, what an unsupported object name answers before any database call, and
    /// (on the DAL tests' recording databases) what a CRM-to-K3 customer sync writes.
    /// </summary>
    public class DataSyncTests
    {
        // No server is reached: the sync classes only build their database objects in the constructor.
        private const string NoServer = "Data Source=127.0.0.1,1;Initial Catalog=none;User ID=sa;Password=x;Connect Timeout=1";

        [Fact]
        public void GetByteString_cuts_to_the_column_byte_width_counting_a_chinese_character_as_two_bytes()
        {
            // 客户 takes 4 bytes in the ERP's GB2312 columns; the next character would make 6.
            Assert.Equal("客户", FunCommon.GetByteString("客户名称ABC", 5));
            Assert.Equal("客户名称AB", FunCommon.GetByteString("客户名称ABC", 10));
            // A character is never split: 3 bytes hold only one Chinese character.
            Assert.Equal("客", FunCommon.GetByteString("客户", 3));
            Assert.Equal("客户", FunCommon.GetByteString("客户", 4));
        }

        [Fact]
        public void GetByteString_keeps_text_that_fits_and_gives_empty_text_for_null_and_DBNull()
        {
            Assert.Equal("A01-0001", FunCommon.GetByteString("A01-0001", 26));
            Assert.Equal("12345", FunCommon.GetByteString(12345, 26));
            Assert.Equal(string.Empty, FunCommon.GetByteString(null, 50));
            Assert.Equal(string.Empty, FunCommon.GetByteString(DBNull.Value, 50));
            Assert.Equal(new string('x', 26), FunCommon.GetByteString(new string('x', 40), 26));
        }

        [Fact]
        public void The_job_reads_both_the_old_and_the_new_SyncType_names_case_insensitively()
        {
            Assert.Equal(DataSyncType.ECTV3, (DataSyncType)Enum.Parse(typeof(DataSyncType), "v3", true));
            Assert.Equal(DataSyncType.ECTHH, (DataSyncType)Enum.Parse(typeof(DataSyncType), "ECT2HH", true));
            Assert.Equal(DataSyncType.ECTQP3S, (DataSyncType)Enum.Parse(typeof(DataSyncType), "qp", true));
            Assert.Equal(DataSyncType.U6, (DataSyncType)Enum.Parse(typeof(DataSyncType), "ECTU6", true));
            // RENMETRA is a product of its own, not another name of an older member.
            DataSyncType renmetra = (DataSyncType)Enum.Parse(typeof(DataSyncType), "renmetra", true);
            foreach (DataSyncType t in new[] { DataSyncType.ECTV3, DataSyncType.ECTA8, DataSyncType.PUBHH, DataSyncType.ECTHH, DataSyncType.ECTCMSQ, DataSyncType.ECTGM, DataSyncType.ECTK3, DataSyncType.ECTQP3S, DataSyncType.U6 })
            {
                Assert.NotEqual(t, renmetra);
            }
        }

        [Fact]
        public void Empty_database_values_map_to_empty_text_false_and_zero_and_pinyin_keeps_ascii_without_blanks()
        {
            Assert.Equal(string.Empty, Utility.ConvertToStr(DBNull.Value));
            Assert.False(Utility.ConvertToBool(DBNull.Value));
            Assert.Equal(0m, Utility.ConvertToDec(null));
            Assert.Equal("AB-12", Utility.GetPYString("A B-1\r\n2\\"));
        }

        [Fact]
        public void Pinyin_takes_the_gb2312_initial_of_each_chinese_character_and_a_star_for_a_one_byte_one()
        {
            Assert.Equal("kh", Utility.GetPYString("客户"));
            Assert.Equal("A*B", Utility.GetPYString("A\tB"));
        }

        [Fact]
        public void A_new_ERP_department_code_is_a_fresh_32_digit_guid()
        {
            string a = Utility.GetGuid();
            string b = Utility.GetGuid();
            Assert.Equal(32, a.Length);
            Assert.NotEqual(a, b);
            Assert.True(Guid.TryParseExact(a, "N", out _));
        }

        [Fact]
        public void An_unsupported_object_is_answered_without_a_database_call()
        {
            string msg;
            int code;
            new V3(NoServer, NoServer).Synchronization(0, "00001", "00001", "voucher", "", out msg, out code);
            Assert.Equal("不支持该类型数据同步", msg);
            Assert.Equal(0, code);
        }

        [Fact]
        public void A_K3_supplier_found_by_name_is_updated_to_the_CRM_customer_number()
        {
            var crm = new DalBllTests.FakeDatabase();
            var erp = new DalBllTests.FakeDatabase();
            crm.OnExecute = cmd =>
            {
                if (!cmd.CommandText.Contains("FROM    CRM_Interunit")) return null;
                var ds = new DataSet();
                ds.Tables.Add(new DataTable { Columns = { "TypeID", "SerialNumber", "Name", "Telephone", "Fax", "Email", "Field1", "Field2", "Field3", "Field5", "Field6" } });
                ds.Tables[0].Rows.Add("0000100001", "KH-0007", "Acme", "", "", "", "", "", "", "", "");
                return ds;
            };
            erp.OnExecute = cmd =>
            {
                if (!cmd.CommandText.Contains("where Fname=@FName")) return null;
                var ds = new DataSet();
                ds.Tables.Add(new DataTable { Columns = { "FItemId", "Fcontact", "FshortName" } });
                ds.Tables[0].Rows.Add("301", "Li", "Acme");
                return ds;
            };
            var sync = new ECTK3(NoServer, NoServer);
            typeof(ECTK3).GetField("db", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(sync, crm);
            typeof(ECTK3).GetField("erpdb", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(sync, erp);

            string msg;
            int code;
            sync.Synchronization(0, "00001", "t_Supplier", "interunit", "", out msg, out code, 0);

            string item = erp.Executed.Single(c => c.CommandText.Contains("UPDATE t_Item")).CommandText;
            string supplier = erp.Executed.Single(c => c.CommandText.Contains("UPDATE t_Supplier")).CommandText;
            Assert.Contains("', 'KH-0007', 'Acme', 0, 'KH-0007', 'KH-0007'", item);
            Assert.EndsWith("'KH-0007', 'KH-0007', 'Acme'", supplier);
        }
    }
}
