/*
 * Runs the service commands through Excute with JSON built from anonymous objects, where Entities
 * and Parameters are left null when not given. An empty Entities array gives a parameter error as
 * a failed result, while missing required fields and database failures come out of Excute as
 * exceptions, caught with Assert.Throws or Record.Exception. The database tests assert only that
 * the message names the database, so they pass whichever data call fails first.
 */
using System;
using Newtonsoft.Json;
using Xunit;
using ZalvoLio.Common.Exception;
using ZalvoLio.Mobile.Bll;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Model;
using ZalvoLio.Model.Mobile;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// 079's service commands (AddService, AddServiceProcess, GetProcessNoteConfig) and the field-setting
    /// copy the config commands send to the mobile app.
    /// </summary>
    public class MobileServiceCommandTests
    {
        private static LoginUserInfo User()
        {
            return new LoginUserInfo { TypeID = "0000100001", Name = "张三", DepartmentTypeId = "001" };
        }

        /// <summary>
        /// Entities and Parameters default to null and are then sent as JSON nulls, not left out.
        /// </summary>
        private static string Cmd(string text, object entities = null, object parameters = null)
        {
            return JsonConvert.SerializeObject(new { Text = text, PageIndex = 1, PageSize = 10, Entities = entities, Parameters = parameters });
        }

        [Fact]
        public void AddService_WithoutEntity_ReportsParameterError()
        {
            // An empty Entities array is a parameter error, returned rather than thrown.
            FetchResult r = new AddService { CurrentUser = User() }.Excute(Cmd("AddService", new object[0]));
            Assert.False(r.IsSuccess);
            Assert.Equal("参数错误。", r.Msg);
        }

        /// <summary>
        /// Each row blanks one required field and keeps the others filled, so each message is tied
        /// to one field.
        /// </summary>
        [Theory]
        [InlineData("", "0000100002", "0000100001", "服务主题不能为空。")]
        [InlineData("打印机故障", "", "0000100001", "服务客户不能为空。")]
        [InlineData("打印机故障", "0000100002", "", "服务处理人员不能为空。")]
        public void AddService_MissingRequiredField_IsRefusedBeforeTheDatabase(string subject, string interunit, string excutor, string msg)
        {
            var entity = new { Subject = subject, InterunitTypeID = interunit, ExcutorTypeID = excutor, Department = "001" };
            // A missing field is thrown as a BusinessException, not returned as a failed result.
            var ex = Assert.Throws<BusinessException>(() => new AddService { CurrentUser = User() }.Excute(Cmd("AddService", new[] { entity })));
            Assert.Equal(msg, ex.Message);
        }

        [Fact]
        public void AddService_Complete_RunsToTheDatabase()
        {
            var entity = new { Subject = "打印机故障", InterunitTypeID = "0000100002", ExcutorTypeID = "0000100001", Department = "001", Style = "0000100001" };
            // No SQL Server here: past the checks the first data call (trial count or insert) fails.
            Exception ex = Record.Exception(() => new AddService { CurrentUser = User() }.Excute(Cmd("AddService", new[] { entity })));
            Assert.NotNull(ex);
            Assert.Contains("数据库", ex.Message);
        }

        [Fact]
        public void AddServiceProcess_WithoutPostData_ReportsParameterError_AndWithIt_RunsToTheDatabase()
        {
            FetchResult r = new AddServiceProcess { CurrentUser = User() }.Excute(Cmd("AddServiceProcess", new object[0]));
            Assert.False(r.IsSuccess);
            Assert.Equal("参数错误。", r.Msg);

            // The process data sits under MasterData, the shape that gets past the parameter
            // check.
            var post = new { MasterData = new { ServiceTypeID = "0000100003", Description = "已上门", ToSchedule = false } };
            Exception ex = Record.Exception(() => new AddServiceProcess { CurrentUser = User() }.Excute(Cmd("AddServiceProcess", new[] { post })));
            // Reading the message assumes something was thrown; no exception would fail the test
            // at this line.
            Assert.Contains("数据库", ex.Message);
        }

        [Fact]
        public void GetProcessNoteConfig_RunsToTheDatabase()
        {
            // The opportunity id goes in Parameters with no entities.
            Exception ex = Record.Exception(() => new GetProcessNoteConfig { CurrentUser = User() }
                .Excute(Cmd("GetProcessNoteConfig", null, new { SalesTypeID = "0000100004" })));
            Assert.Contains("数据库", ex.Message);   // no SQL Server: the opportunity's lookup fails
        }
    }
}
