/*
 * Checks plug-in models built from data rows or plain values, without a database. WorkOutRow makes
 * a one-row table with the columns WorkOutInfo reads, so its constructor can parse stored names
 * back into nullable enums. WorkErrandManager's private static XmlAttr is called by reflection.
 * ServiceRequestInfo and CommunityEntityTool supply the status text.
 */
using System;
using System.Data;
using System.Reflection;
using Xunit;
using ZalvoLio.Model;
using ZalvoLio.Plugin.LorleVik;
using ZalvoLio.Plugin.WorkAttendance;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// Rules of the plug-ins (work attendance 019/030, interunit circle 045, service request 105)
    /// that jobs rest on: how an attendance bill read back from the database names its approval
    /// order and states, how an errand's legs are written into the XML its procedure reads, and
    /// how a service request shows its state.
    /// </summary>
    public class PluginTests
    {
        /// <summary>
        /// Rows.Add returns the added row, which still belongs to its table, so the constructor can
        /// read the columns by name.
        /// </summary>
        private static DataRow WorkOutRow(string orderOfSign, string wayOfSendMessage, string checkStatus, string signStatus)
        {
            var t = new DataTable();
            t.Columns.Add("ID", typeof(int));
            t.Columns.Add("TypeId", typeof(string));
            t.Columns.Add("Subject", typeof(string));
            t.Columns.Add("OrderOfSign", typeof(string));
            t.Columns.Add("WayOfSendMessage", typeof(string));
            t.Columns.Add("CheckStatus", typeof(string));
            t.Columns.Add("SignStatus", typeof(string));
            return t.Rows.Add(7, "00007", "拜访客户", orderOfSign, wayOfSendMessage, checkStatus, signStatus);
        }

        [Fact]
        public void A_work_out_bill_reads_its_approval_order_and_states_by_their_stored_names()
        {
            // The names the work-out DAL writes (a new bill: waiting for approval and for signing).
            var info = new WorkOutInfo(WorkOutRow(
                CheckMethodType.Sequence.ToDBString(), SignMethodType.Normal.ToDBString(),
                CheckStateType.CheckBefore.ToDBString(), SignStateType.SignBefore.ToDBString()));

            Assert.Equal("00007", info.TypeId);
            Assert.Equal(CheckMethodType.Sequence, info.CheckType);
            Assert.Equal(SignMethodType.Normal, info.SignType);
            Assert.Equal(CheckStateType.CheckBefore, info.CheckStatus);
            Assert.Equal(SignStateType.SignBefore, info.SignStatus);
        }

        [Fact]
        public void A_work_out_bill_with_an_unknown_or_empty_stored_name_has_no_order_and_no_state_names()
        {
            // Unknown names ("ByOrder", "Approved"), an empty one and blank spaces all leave the
            // enum null and the display name empty.
            var info = new WorkOutInfo(WorkOutRow("ByOrder", "", "Approved", "   "));

            Assert.Null(info.CheckType);
            Assert.Null(info.SignType);
            Assert.Null(info.CheckStatus);
            Assert.Null(info.SignStatus);
            Assert.Equal(string.Empty, info.CheckTypeName);
            Assert.Equal(string.Empty, info.SignTypeName);
            Assert.Equal(string.Empty, info.CheckStatusName);
            Assert.Equal(string.Empty, info.SignStatusName);
        }

        [Fact]
        public void An_errand_leg_written_into_the_procedure_xml_is_escaped_and_null_becomes_empty()
        {
            // XmlAttr is private and static, hence the null target in each Invoke.
            MethodInfo xmlAttr = typeof(WorkErrandManager).GetMethod("XmlAttr", BindingFlags.NonPublic | BindingFlags.Static);

            // The characters &, <, > and the double quote are escaped; the Chinese character
            // passes through untouched.
            Assert.Equal("A&amp;B &lt;&quot;站&quot;&gt;", (string)xmlAttr.Invoke(null, new object[] { "A&B <\"站\">" }));
            // A value that is not a string comes back as its text.
            Assert.Equal("3", (string)xmlAttr.Invoke(null, new object[] { 3 }));
            Assert.Equal(string.Empty, (string)xmlAttr.Invoke(null, new object[] { null }));
        }

        [Fact]
        public void A_service_request_shows_its_state_by_description_and_an_unnamed_state_by_number()
        {
            Assert.Equal("已派工", new ServiceRequestInfo { Status = ServiceRequestStatusType.Dispatching }.StatusName);
            // A new request has the default Status, whose description is "未分派".
            Assert.Equal("未分派", new ServiceRequestInfo().StatusName);
            // 42 has no named member, so its number is shown as text.
            Assert.Equal("42", new ServiceRequestInfo { Status = (ServiceRequestStatusType)42 }.StatusName);
            Assert.Equal(string.Empty, CommunityEntityTool.GetEnumDescription(null));
        }
    }
}
