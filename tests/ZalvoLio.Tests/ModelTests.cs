/*
 * Tests for model classes built from DataRows or initializers, each pinning one rule. They cover
 * how a reminder maps its stored columns and writes text forms back, and the defaults for blank
 * config values. They also check the null or default values taken when a column is DBNull, how the
 * sign-off DBMaps read names, how message links are formatted, and columns whose names differ from
 * the property they fill. Row builds a one-row table from name/value pairs for the later tests,
 * typing each column from its value.
 */
using System;
using System.Data;
using Xunit;
using ZalvoLio.Model;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// The model classes that carry a rule of their own: the reminder's stored text forms, the
    /// sign-off DBMaps and the second spellings some callers use.
    /// </summary>
    public class ModelTests
    {
        [Fact]
        public void Reminder_ReadsTheColumnsItsProcedureWrites()
        {
            var table = new DataTable();
            // The column names are the stored ones, such as NoticeDay and NoticeWeekSpace, not the
            // names of the properties they fill.
            foreach (string column in new[] { "ObjectType", "ObjectTypeID", "NoticeType", "NoticeDay", "NoticeWeekSpace", "NoticeMobile", "NoticeMail", "isOverAlert", "BeginNoticeDate" })
            {
                // NoticeType and NoticeDay are ints, isOverAlert a bool and BeginNoticeDate a
                // DateTime; every other column, including the week and the mobile flag, is text.
                table.Columns.Add(column, column == "NoticeType" || column == "NoticeDay" ? typeof(int) : column == "isOverAlert" ? typeof(bool) : column == "BeginNoticeDate" ? typeof(DateTime) : typeof(string));
            }
            // Takes the first declared value of each enum, so the test relies on no particular
            // member name.
            RemindMessageType objectType = (RemindMessageType)Enum.GetValues(typeof(RemindMessageType)).GetValue(0);
            RemindType remindType = (RemindType)Enum.GetValues(typeof(RemindType)).GetValue(0);
            // NoticeWeekSpace '3' and NoticeMobile '1' are text, and the model must parse them
            // into 3 and true.
            table.Rows.Add(objectType.ToString(), "T001", (int)remindType, 12, "3", "1", "a@b.c", true, new DateTime(2020, 5, 6));

            var info = new RemindMessageInfo(table.Rows[0]);

            Assert.Equal(objectType, info.ObjectType);
            Assert.Equal("T001", info.ObjectTypeID);
            Assert.Equal(remindType, info.RemindType);
            Assert.Equal(12, info.RemindDay);
            Assert.Equal(3, info.RemindWeek);
            Assert.True(info.IsRemindToMobile);
            Assert.Equal("a@b.c", info.RemindMail);
            Assert.True(info.IsOverRemind);
            Assert.Equal(new DateTime(2020, 5, 6), info.BeginRemindDate);
            // The text forms written back are the ones read.
            Assert.Equal("3", info.DBRemindWeek);
            Assert.Equal("1", info.DBRemindMobile);
        }

        [Fact]
        public void Reminder_WithoutMobileSendsZero()
        {
            // Built without a row, so the text forms come only from the properties set here.
            var info = new RemindMessageInfo { RemindWeek = 5, IsRemindToMobile = false };

            Assert.Equal("5", info.DBRemindWeek);
            Assert.Equal("0", info.DBRemindMobile);
        }

        [Fact]
        public void SystemConfig_BlankExportLimitAndReceiveMethodTakeTheirDefaults()
        {
            var config = new SystemConfigInfo();
            // Both values are blank strings, the case in which the config falls back to its
            // defaults.
            config.Init(new System.Collections.Concurrent.ConcurrentDictionary<string, ConfigItemInfo>
            {
                ["AllowExportMaxPageCount"] = new ConfigItemInfo { ParameterName = "AllowExportMaxPageCount", Value = "" },
                ["MsgReceiveMethod"] = new ConfigItemInfo { ParameterName = "MsgReceiveMethod", Value = "" }
            });

            // A blank export limit reads as 100 pages, and a blank receive method reads as the
            // enum's zero value.
            Assert.Equal(100, config.AllowExportMaxPageCount);
            Assert.Equal((CrmMsgReceiveMethod)0, config.MsgReceiveMethod);
        }

        [Fact]
        public void WorkFlowStep_WithoutTimeoutOrNodeTypeIsBuilt()
        {
            var table = new DataTable();
            table.Columns.Add("ID", typeof(int));
            table.Columns.Add("NodeType", typeof(int));
            table.Columns.Add("TimeoutType", typeof(int));
            // Both enum columns are DBNull; construction must not fail, and the step takes
            // NoTimeout and BeginNode.
            table.Rows.Add(1, DBNull.Value, DBNull.Value);

            var step = new WorkFlowInstanceSteps(table.Rows[0]);

            Assert.Equal(WorkFlowTimeoutType.NoTimeout, step.TimeoutType);
            Assert.Equal(WorkFlowNodeType.BeginNode, step.NodeType);
        }

        [Fact]
        public void SignOffDBMaps_StoreTheNameAndReadItBack()
        {
            Assert.Equal("Sequence", CheckMethodTypeDBMap.ToDBString(CheckMethodType.Sequence));
            // ToDBString writes the member name, and FromDBString2 reads the lowercase 'sequence'
            // as the same member.
            Assert.Equal(CheckMethodType.Sequence, CheckMethodTypeDBMap.FromDBString2("sequence"));
            Assert.Equal(SignMethodType.AfterSigned, SignMethodTypeDBMap.FromDBString2(SignMethodTypeDBMap.ToDBString(SignMethodType.AfterSigned)));
            // Null, an unknown name and a number all give null rather than an exception; '99' is
            // not taken as an enum number.
            Assert.Null(CheckMethodTypeDBMap.FromDBString2(null));
            Assert.Null(SignMethodTypeDBMap.FromDBString2("no such way"));
            Assert.Null(SignMethodTypeDBMap.FromDBString2("99"));
        }

        [Fact]
        public void K3ReceiptAndPaymentLines_KeepTheCentsOfTheDiscount()
        {
            var table = new DataTable();
            // A decimal column with two fractional digits; both line types must keep 12.35 rather
            // than rounding it.
            table.Columns.Add("Fdiscount", typeof(decimal));
            table.Rows.Add(12.35m);

            Assert.Equal(12.35m, new K3GridIncome(table.Rows[0]).Fdiscount);
            Assert.Equal(12.35m, new K3GridPayment(table.Rows[0]).Fdiscount);
        }

        [Fact]
        public void RENMETRABill_WithoutAVoucherTypeStillLoads()
        {
            var table = new DataTable();
            table.Columns.Add("BillCode", typeof(string));
            table.Columns.Add("vchType", typeof(int));
            // vchType is DBNull and only BillCode is checked, so the test proves construction
            // succeeds without it.
            table.Rows.Add("XS-001", DBNull.Value);

            var bill = new RENMETRABillInfo(table.Rows[0]);

            Assert.Equal("XS-001", bill.BillCode);
        }

        [Fact]
        public void SecondSpellings_AreTheSameValue()
        {
            // ID and Id are one value under two spellings, so setting one reads back through the
            // other.
            var annex = new AnnexInfo { ID = 7 };
            Assert.Equal(7, annex.Id);

            // IsShowInAdd/isShowInAdd, isAllowNull/IsAllowNull and Id/ID are each two spellings
            // over one value.
            var field = new ConstDefineCustomSettingInfo { IsShowInAdd = 1, isAllowNull = 0, Id = 4 };
            Assert.Equal(1, field.isShowInAdd);
            Assert.Equal(0, field.IsAllowNull);
            Assert.Equal(4, field.ID);

            Assert.Equal(DynamicEnumIDFieldDataType.AutoIncreaseID, DynamicEnumIDFieldDataType.AutoIncreaseID);
            Assert.Equal(DynamicEnumIDFieldDataType.StringTypeID, DynamicEnumIDFieldDataType.StringTypeID);
        }

        [Fact]
        public void Comment_WithoutAnObjectType_IsStillBuilt()
        {
            var table = new DataTable();
            table.Columns.Add("ID", typeof(int));
            table.Columns.Add("Content", typeof(string));
            table.Columns.Add("CoObjectType", typeof(int));
            table.Columns.Add("CreateDate", typeof(DateTime));
            // A DBNull CoObjectType must give null rather than a default enum value.
            table.Rows.Add(3, "noted", DBNull.Value, new DateTime(2020, 5, 6));

            var info = new CommentInfo(table.Rows[0]);

            Assert.Equal("noted", info.Content);
            Assert.Null(info.CoObjectType);
        }

        [Fact]
        public void CoOutMail_ReadsItsMailSetting()
        {
            var table = new DataTable();
            table.Columns.Add("MailSize", typeof(int));
            table.Columns.Add("MailSettingID", typeof(int));
            // Both columns are ints that map to the same-named properties.
            table.Rows.Add(2048, 7);

            var info = new CoOutMailInfo(table.Rows[0]);

            Assert.Equal(2048, info.MailSize);
            Assert.Equal(7, info.MailSettingID);
        }

        [Fact]
        public void Message_WithTwoWrappedLinks_MatchesEachLinkOnItsOwn()
        {
            // Each of the two links is wrapped in 『』. TypeId 34 and Type 5 come from the second
            // link, and Content keeps the text before it, which is 'see 『[RESLINK:Order|12|3]』 and
            // '. This shows each link is matched on its own, with no single match spanning both.
            var obj = new MessageHelper().FormatMessage("see 『[RESLINK:Order|12|3]』 and 『[RESLINK:Task|34|5]』");

            Assert.True(obj.isFormatted);
            Assert.Equal("34", obj.TypeId);
            Assert.Equal("5", obj.Type);
            Assert.Equal("see 『[RESLINK:Order|12|3]』 and ", obj.Content);
        }

        [Fact]
        public void Message_WithALineBreak_ShowsItAsAnHtmlBreak()
        {
            // The CRLF pair becomes a single <br /> in Content.
            Assert.Equal("a<br />b", new MessageHelper().FormatMessage("a\r\nb").Content);
        }

        /// <summary>
        /// Takes alternating column names and values, such as ("ID", 1, "CObject", "bbs"); the
        /// count must be even.
        /// </summary>
        private static DataRow Row(params object[] columnsAndValues)
        {
            var table = new DataTable();
            for (int i = 0; i < columnsAndValues.Length; i += 2)
            {
                // A DBNull value carries no type, so its column is made a string column; any other
                // value types its column by GetType().
                table.Columns.Add((string)columnsAndValues[i], columnsAndValues[i + 1] is DBNull ? typeof(string) : columnsAndValues[i + 1].GetType());
            }
            DataRow row = table.NewRow();
            for (int i = 0; i < columnsAndValues.Length; i += 2)
            {
                // i / 2 maps a pair to its column: the pair at 0 and 1 fills column 0, and the
                // pair at 2 and 3 fills column 1.
                row[i / 2] = columnsAndValues[i + 1];
            }
            table.Rows.Add(row);
            return row;
        }

        [Fact]
        public void Evaluation_ReadsItsRatingFromTheEvaluateColumn()
        {
            // CRM_CoEvaluate stores the rating in Evaluate (125's EvaluateDAL), the rater's id in CreateTypeID.
            var info = new EvaluateInfo(Row("CoObject", CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Contract), "CoObjectTypeID", "7",
                                            "Evaluate", "Poor", "CreateTypeID", "00001"));

            // The text 'Poor' in the Evaluate column must parse to EvaluateType.Poor.
            Assert.Equal(EvaluateType.Poor, info.EvaluateType);
            Assert.Equal("00001", info.CreateTypeID);
        }

        [Fact]
        public void ReturnedSellLine_TaxPriceIsThePriceNotTheRate()
        {
            // HanTaxPrice 11.7 must reach Taxprice, while taxrate 17 must not.
            Assert.Equal(11.7m, new HHBillReturnedSell(Row("HanTaxPrice", 11.7m, "taxrate", 17m)).Taxprice);
        }

        [Fact]
        public void ForumVoteRecord_KeepsItsStoredObjectType()
        {
            // 111's vote list selects 'bbs' as CObject.
            Assert.Equal(CrmBizObjectType.Bbs, new ObjectReadInfo(Row("ID", 1, "CObject", "bbs")).CObject);
        }

        [Fact]
        public void Fee_WithAnEmptySum_LoadsWithoutAmount()
        {
            // Sum is DBNull, so Amount must be null.
            Assert.Null(new FeeInfo(Row("TypeID", "F1", "Status", "Signed", "Sum", DBNull.Value)).Amount);
        }

        [Fact]
        public void ServiceFee_NotLinkedToAnObject_LoadsWithoutCoObject()
        {
            // A DBNull CoObject must give a null CoObject.
            Assert.Null(new ServiceFeeInfo(Row("TypeID", "S1", "CheckStatus", "Signed", "SignStatus", "Signed", "CoObject", DBNull.Value)).CoObject);
        }

        [Fact]
        public void ActionCoEmployee_WithAnEmptyStyle_LoadsAsExecutor()
        {
            // A DBNull Style falls back to Exector.
            Assert.Equal(ActionCoEmployeeType.Exector, new ActionCoEmployeeInfo(Row("EmployeeTypeID", "00001", "Style", DBNull.Value)).Style);
        }

        [Fact]
        public void BatchCustomerRow_GivesEachContactTheJobOfItsJobColumn()
        {
            // Contact 1 reads the unsuffixed columns and contact 2 those ending in 2, so each
            // contact's Job comes from its own LinkJob column.
            var item = new InterunitBacthInputItemInfo(Row("Name", "Acme", "LinkName", "Li", "LinkJob", "Buyer", "LinkMobilePhone", "13900000001",
                                                           "LinkName2", "Wang", "LinkJob2", "Clerk", "LinkMobilePhone2", "13900000002"));

            Assert.Equal("Buyer", item.LinkMan1.Job);
            Assert.Equal("13900000001", item.LinkMan1.Mobilephone);
            Assert.Equal("Clerk", item.LinkMan2.Job);
        }
    }
}
