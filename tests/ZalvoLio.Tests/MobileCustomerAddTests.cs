/*
 * Runs the customer and contact add commands through Excute with JSON built by Newtonsoft from
 * anonymous objects, so the anonymous property names become the keys the commands read. Each
 * command test ends either in a validation message given before any data access, or past
 * validation at the database, where only a failed result and the absence of the validation text
 * are asserted. The config commands for activities and fees throw instead of returning a failed
 * result. The last test copies a field setting into its mobile class and checks which values carry
 * over, which stay at their defaults, and that the copy is a separate object.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Xunit;
using ZalvoLio.Mobile.Bll;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Model;
using ZalvoLio.Model.Mobile;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// 079's customer and contact add commands (AddInterunitView, SaveInterunit, AddLinkManView), the
    /// activity and fee add configurations, and the copy of a field setting into its mobile form.
    /// </summary>
    public class MobileCustomerAddTests
    {
        /// <summary>
        /// Fills department and an empty Config as well as the name and id, so commands that read
        /// them find values rather than nulls.
        /// </summary>
        private static LoginUserInfo User()
        {
            return new LoginUserInfo { TypeID = "0000100001", Name = "张三", DepartmentTypeId = "00001", DepartmentName = "销售部", Config = new UserConfigInfo() };
        }

        /// <summary>
        /// Always sends page 1 of size 10; only Text and Parameters vary between tests.
        /// </summary>
        private static string Cmd(string text, object parameters)
        {
            return JsonConvert.SerializeObject(new { Text = text, PageIndex = 1, PageSize = 10, Parameters = parameters });
        }

        [Fact]
        public void AddInterunitView_WithoutStyle_AsksForOne()
        {
            // A style id of a single space is refused like an empty one, as a failed result with
            // the message.
            FetchResult r = new AddInterunitView { CurrentUser = User() }.Excute(Cmd("AddInterunitView", new { styleTypeId = " ", styleName = "" }));
            Assert.False(r.IsSuccess);
            Assert.Equal("请选择客户主分类。", r.Msg);
        }

        [Fact]
        public void AddInterunitView_WithStyle_RunsToTheDatabase()
        {
            FetchResult r = new AddInterunitView { CurrentUser = User() }.Excute(Cmd("AddInterunitView", new { styleTypeId = "00001", styleName = "客户" }));
            // No SQL Server: the template lookup of the style fails and the command reports it.
            Assert.False(r.IsSuccess);
            // Not getting the style message shows the style check passed before the failure.
            Assert.NotEqual("请选择客户主分类。", r.Msg);
            Assert.False(string.IsNullOrEmpty(r.Msg));
        }

        [Fact]
        public void SaveInterunit_WithoutEntity_IsAParameterError_AndWithOneRunsToTheDatabase()
        {
            var save = new SaveInterunit { CurrentUser = User() };
            // An empty Entities array is a parameter error, returned rather than thrown.
            FetchResult none = save.Excute(JsonConvert.SerializeObject(new { Text = "SaveInterunit", Entities = new object[0] }));
            Assert.False(none.IsSuccess);
            Assert.Equal("参数错误。", none.Msg);

            // The customer's fields sit under MasterData inside the one entity, which is the shape
            // that gets past the parameter check.
            var post = new { Text = "SaveInterunit", Entities = new[] { new { MasterData = new { Name = "测试客户", Style = "00001" } } } };
            FetchResult r = save.Excute(JsonConvert.SerializeObject(post));
            Assert.False(r.IsSuccess);
            Assert.NotEqual("参数错误。", r.Msg);
            // Neither the parameter error nor the success message shows the save passed its checks
            // and failed later.
            Assert.NotEqual("添加客户成功。", r.Msg);
        }

        [Fact]
        public void AddLinkManView_RunsToTheDatabase_AndReportsTheFailure()
        {
            FetchResult r = new AddLinkManView { CurrentUser = User() }.Excute(Cmd("AddLinkManView", new { }));
            // The right check reads the user's rights from the database first.
            Assert.False(r.IsSuccess);
            Assert.False(string.IsNullOrEmpty(r.Msg));
            // The failure is reported as a message of its own, not as a null reference raised
            // while reading the rights.
            Assert.DoesNotContain("Object reference", r.Msg);
        }

        [Fact]
        public void ActivityAndFeeConfigs_StopAtTheDatabase()
        {
            // Unlike the commands above, these two let the database failure escape as an
            // exception, so ThrowsAny is used.
            Assert.ThrowsAny<Exception>(() => new GetActivityField { CurrentUser = User() }.Excute(Cmd("GetActivityField", new { styleTypeId = "00001" })));
            Assert.ThrowsAny<Exception>(() => new GetFeeAddConfig { CurrentUser = User() }.Excute(Cmd("GetFeeAddConfig", new { })));
        }

        [Fact]
        public void FieldSetting_IsCopiedIntoItsMobileForm()
        {
            var item = new ConstDefineCustomSettingInfo
            {
                TagObjectName = "TAG_LINKMAN_SEX", CoTableField = "Sex", ShowType = FormFieldShowType.DropDownList,
                GetValueFlag = FieldValueFlag.数据字段值, Flag = FormFieldFlagType.System, CanEdit = 0, IsDynamic = true,
                Options = new List<string> { "Male" }
            };
            // Copies the properties the two classes share; the asserts below show which ones.
            ConstDefineCustomSettingInfoMobile m = item.CopySameObjectProperty2Other<ConstDefineCustomSettingInfo, ConstDefineCustomSettingInfoMobile>();
            Assert.Equal("TAG_LINKMAN_SEX", m.TagObjectName);
            Assert.Equal("Sex", m.CoTableField);
            Assert.Equal(FormFieldShowType.DropDownList, m.ShowType);
            Assert.Equal(FieldValueFlag.数据字段值, m.GetValueFlag);
            Assert.Equal(FormFieldFlagType.System, m.Flag);
            Assert.Equal(0, m.CanEdit);
            Assert.True(m.IsDynamic);
            // Options is the same list instance, not a copy, so a change to the list shows through
            // both objects.
            Assert.Same(item.Options, m.Options);
            // What only the mobile form has is left for the command to fill in.
            Assert.Null(m.EntityPropertyName);
            Assert.Null(m.TreeType);
            // IsReadonly exists only on the mobile form and stays at false.
            Assert.False(m.IsReadonly);
            // The copy is a new object: changing it leaves the template's setting as it was.
            m.ShowType = FormFieldShowType.Tree;
            Assert.Equal(FormFieldShowType.DropDownList, item.ShowType);
        }
    }
}
