using System;
using System.Collections.Generic;
using Xunit;
using ZalvoLio.Business.BBS;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.Dict;
using ZalvoLio.PubBusiness.UserLoginProcess;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// Files that once stood in the list of files left out and are now in the library: the
    /// dictionary manager (110), the advanced-query option lists (062's UtilityManager), the
    /// associated objects (107), the picture topics (111) and the login process (094).
    /// </summary>
    public class LeftOutTests
    {
        private static LoginUserInfo User()
        {
            var user = new LoginUserInfo("E0000012345", "tester", false);
            user.Config = new UserConfigInfo();
            return user;
        }

        [Fact]
        public void The_dictionary_refuses_to_add_to_a_list_whose_type_is_not_set()
        {
            var manager = new EnumManager(EnumType.NotSet, User());

            var ex = Assert.Throws<BusinessException>(() => manager.Add(new EnumItemInfo<EnumType> { Name = "x" }));
            Assert.Equal(UILang.Base.ENUMTYPE_NOTSET, ex.Message);
        }

        [Fact]
        public void A_list_name_the_dictionary_does_not_know_goes_to_the_custom_type_handler_by_that_name()
        {
            var manager = new EnumManager(EnumType.NotSet, User());
            manager.ChangeEnumType("MyOwnList");

            // No handler: the type is unknown, and nothing is read.
            var unknown = Assert.Throws<BusinessException>(() => manager.GetList());
            Assert.Equal(UILang.Base.ENUMTYPE_UNKNOW, unknown.Message);

            string asked = null;
            manager.CustomTypeDbInfoHandler += name => { asked = name; return null; };
            Assert.Throws<BusinessException>(() => manager.GetList());
            Assert.Equal("MyOwnList", asked);
        }

        [Theory]
        [InlineData(EnumType.ActivityClassification1, "CRM_ActivityClassification1")]
        [InlineData(EnumType.ActivityClassification2, "CRM_ActivityClassification2")]
        public void Each_activity_classification_list_is_kept_in_its_own_table(EnumType type, string table)
        {
            var manager = new EnumManager(type, User());
            var info = (DynamicEnumDatabaseInfo)typeof(EnumManager).GetMethod("SelectEnumDatabaseInfo", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(manager, new object[] { "E0000012345", true });
            Assert.Equal(table, info.TableName);
        }

        [Fact]
        public void The_advanced_query_offers_male_and_female_for_a_contact_s_sex()
        {
            List<EnumItemInfo<EnumType>> items =
                UtilityManager.GetAdvancedQueryEnumableList(User(), CrmBizObjectType.LinkMan, "TAG_LINKMAN_SEX");

            Assert.Equal(new[] { "Male", "FeMale" }, items.ConvertAll(i => i.ID).ToArray());
        }

        [Fact]
        public void The_advanced_query_offers_yes_and_no_for_a_contact_s_inactive_flag()
        {
            List<EnumItemInfo<EnumType>> items =
                UtilityManager.GetAdvancedQueryEnumableList(User(), CrmBizObjectType.LinkMan, "TAG_LINKMAN_INACTIVE");

            Assert.Equal(new[] { "1", "0" }, items.ConvertAll(i => i.ID).ToArray());
        }

        [Fact]
        public void Associated_objects_of_an_object_come_from_the_user_s_cache_all_or_only_those_shown()
        {
            LoginUserInfo user = User();
            user.Config.AllCoobjects[CrmBizObjectType.Interunit] = new[] { CrmBizObjectType.Contract, CrmBizObjectType.Service };
            user.Config.ShowCoobjects[CrmBizObjectType.Interunit] = new[] { CrmBizObjectType.Contract };
            var manager = new AssociatedObjectManager(user);

            // Both lists are cached, so the database is not asked (it is not reachable here).
            Assert.Equal(new[] { CrmBizObjectType.Contract, CrmBizObjectType.Service }, manager.GetCoObjectItems(CrmBizObjectType.Interunit));
            Assert.Equal(new[] { CrmBizObjectType.Contract }, manager.GetCoObjectItems(CrmBizObjectType.Interunit, true));
        }

        [Fact]
        public void Removing_picture_topics_with_no_ids_deletes_nothing()
        {
            // A blank id list builds no DELETE; a real one goes to the database, which is not set up here.
            new PictureTopicManager(User()).Remove("  ");

            var ex = Assert.Throws<BusinessException>(() => new PictureTopicManager(User()).Remove("1,2"));
            Assert.Equal(UILang.Base.CONNSTRING_ISEMPTY, ex.Message);
        }

        [Fact]
        public void A_login_first_reads_the_security_settings_and_stops_there_without_a_database()
        {
            var login = new LoginModel { AccountName = "admin", Password = "x" };
            string error;

            // No connection is set up here, so the first read (the security settings) is refused
            // before any account is checked.
            var ex = Assert.Throws<BusinessException>(() =>
                UserLoginProcess.UserLogin(login, LoginStyle.PCWeb, false, "127.0.0.1", null, false, 0, out error));
            Assert.Equal(UILang.Base.CONNSTRING_ISEMPTY, ex.Message);
        }
    }
}
