/*
 * Builds one SQL Server script that rebuilds the WeChat app and menu tables from a menu
 * configuration embedded in the assembly as XML, keeping only the apps and menu items that belong
 * to the given module numbers. The three mapping classes mirror that XML. A single shared
 * generator loads it once. Each GetMenuSql call works on a per-call copy, removes some menu items
 * depending on which modules are present, then emits insert-or-reuse blocks for each matching app.
 * The generated script finishes by deleting apps that were not emitted and updating company-wide
 * app fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;
using ZalvoLio.Frame.Common;
using ZalvoLio.Frame.WeixinQYH.Model;

namespace ZalvoLio.Business.WeiXinManage
{

    #region  微信菜单的XML配置映射
    /// <summary>
    /// CRM菜单信息
    /// </summary>
    public class CRMWeiXinMenu
    {
        /// <summary>
        /// 菜单名称
        /// </summary>
        public string MenuName { get; set; }

        /// <summary>
        /// 菜单关键词
        /// </summary>
        public string MenuKey { get; set; }

        /// <summary>
        /// 模块
        /// </summary>
        public UInt64 Moudle { get; set; }

        /// <summary>
        /// 父级菜单ID
        /// </summary>
        public int MenuParentID { get; set; }

        /// <summary>
        /// 菜单ID
        /// </summary>
        public int MenuID { get; set; }

        /// <summary>
        /// 菜单类型
        /// </summary>
        public string MenuType { get; set; }
    }


    /// <summary>
    /// CRM模块对应的微信应用菜单信息
    /// </summary>
    public class CRMWeiXinAppMenu
    {
        /// <summary>
        /// 微信应用名称
        /// </summary>
        public string WeiXinAppName { get; set; }

        /// <summary>
        /// 微信应用逻辑名称
        /// </summary>
        public string WeiXinAppLogic { get; set; }

        /// <summary>
        /// 模块
        /// </summary>
        public UInt64 Moudle { get; set; }

        /// <summary>
        /// 微信应用关键词
        /// </summary>
        public string WeiXinAppKey { get; set; }

        /// <summary>
        /// 菜单
        /// </summary>
        public List<CRMWeiXinMenu> MenuItem { get; set; }

        /// <summary>
        /// 应用类型
        /// </summary>
        public AppType WeiXinAppType { get; set; }

        /// <summary>
        /// 默认回调Action
        /// </summary>
        public string WeiXinAppCallBackAction { get; set; }

        /// <summary>
        /// 控制器
        /// </summary>
        public string WeiXinAppController { get; set; }
    }

    /// <summary>
    /// 所有微信菜单
    /// </summary>
    [XmlRoot("CRMWeiXinMenu")]
    public class CRMWeiXinAllIniMenu
    {
        /// <summary>
        /// 所有微信菜单应用
        /// </summary>
        public List<CRMWeiXinAppMenu> CRMWeiXinAllAppMenu { get; set; }
    }

    #endregion


    /// <summary>
    /// CRM自定义微信菜单生成器
    /// </summary>
    public class CRMWeiXimMenuGenerate
    {
        #region 静态构造

        /// <summary>
        /// The singleton is created in the static constructor, so the XML is read once when the
        /// type is first used; an exception while loading surfaces as a TypeInitializationException
        /// on that first access.
        /// </summary>
        private static readonly CRMWeiXimMenuGenerate _instance;
        static CRMWeiXimMenuGenerate()
        {
            _instance = new CRMWeiXimMenuGenerate();
        }
        public static CRMWeiXimMenuGenerate Instance { get { return _instance; } }

        #endregion

        #region 获取Xml配置

        /// <summary>
        /// The configuration is shared by every caller of Instance and is only read after
        /// construction; GetMenuSql edits a copy of it instead.
        /// </summary>
        private CRMWeiXinAllIniMenu menuresource;

        /// <summary>
        /// 获取Xml配置
        /// </summary>
        /// <returns></returns>
        private CRMWeiXinAllIniMenu getXmlResource()
        {
            // The resource name is this class's namespace plus ".weixinmenu.xml", read as UTF-8
            // text and handed to the XML serializer helper.
            using (var sr = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(GetType().Namespace + ".weixinmenu.xml"), Encoding.UTF8))
            {
                return XmlSerializerHelper<CRMWeiXinAllIniMenu>.Get(sr.ReadToEnd());
            }
        }

        /// <summary>
        /// Copies the root object, each app object and each MenuItem list, but the CRMWeiXinMenu
        /// objects inside the lists are shared. Removing items from a copied list is isolated;
        /// changing a menu item's properties would change the shared configuration. Null apps stay
        /// null.
        /// </summary>
        private CRMWeiXinAllIniMenu copyMenuResource()
        {
            return new CRMWeiXinAllIniMenu
            {
                CRMWeiXinAllAppMenu = menuresource.CRMWeiXinAllAppMenu == null ? null : menuresource.CRMWeiXinAllAppMenu.Select(app => app == null ? null : new CRMWeiXinAppMenu
                {
                    WeiXinAppName = app.WeiXinAppName,
                    WeiXinAppLogic = app.WeiXinAppLogic,
                    Moudle = app.Moudle,
                    WeiXinAppKey = app.WeiXinAppKey,
                    MenuItem = app.MenuItem == null ? null : new List<CRMWeiXinMenu>(app.MenuItem),
                    WeiXinAppType = app.WeiXinAppType,
                    WeiXinAppCallBackAction = app.WeiXinAppCallBackAction,
                    WeiXinAppController = app.WeiXinAppController
                }).ToList()
            };
        }
        #endregion

        #region 构造
        private CRMWeiXimMenuGenerate()
        {
            menuresource = getXmlResource();
        }
        #endregion

        #region 获取配置SQL
        /// <summary>
        /// 获取菜单配置SQL
        /// 原则：即使模块授权无，菜单配置要持久
        /// </summary>
        /// <returns></returns>
        public string GetMenuSql(List<int> moudle, out string WeiXinAppWhereSql)
        {
            // The out value is assigned up front, so it stays null if an exception is thrown or if
            // no app matches.
            WeiXinAppWhereSql = null;
            if (this.menuresource == null)
            {
                throw new Exception("微信菜单无效");
            }

            // An empty list is accepted and produces a script that only clears the menu and app
            // tables and runs the closing updates.
            if (moudle == null)
            {
                throw new Exception("模块数据无效");
            }

            // Removes duplicate numbers and replaces the local reference with a new list, so the
            // Remove below never changes the caller's list.
            moudle = moudle.Distinct().ToList();

            // Each call works on its own copy of the menu lists, so removals below do not touch
            // the shared configuration.
            var menuresource = copyMenuResource();

            //模块员工P分享模块与我的客户模块共用一个分享入口
            if (moudle.Exists(item => item == 2))
            {
                if (moudle.Exists(item => item == 1))
                {
                    moudle.Remove(1);
                }
            }

            StringBuilder sql = new StringBuilder();
            // The menu table is always emptied and rebuilt from scratch, while existing app rows
            // are reused where they match. This keeps app rows across runs even when a module is
            // not licensed.
            sql.AppendLine("delete from CRM_WeiXinMenu");
            if (moudle.Exists(item => item == 2))
            {
                // In T-SQL the IF governs only the following UPDATE statement, so the rename runs
                // only when the old name is still present.
                sql.AppendLine("IF EXISTS(SELECT 1 FROM dbo.CRM_WeiXinApp WHERE AppKey='WeiXinApp_MyTask' and AppName='日程管理')");
                sql.AppendLine("update CRM_WeiXinApp set AppName='目标绩效' where AppKey='WeiXinApp_MyTask' and AppName='日程管理'");
            }
            // With module 41, the "服务请求" items in both circle apps are dropped unless module 5 is
            // present. The "客户社区" items are dropped unless module 12 is present.
            if (moudle.Contains(41))
            {
                if (!moudle.Contains(5))
                {
                    // This removes the item from this call's copy of the configuration, so later
                    // calls still see the full menu.
                    var items = menuresource.CRMWeiXinAllAppMenu.Find(item => item.WeiXinAppKey == "WeiXinApp_InterunitCircleInSide").MenuItem;
                    // Only the first item with this name is removed from each list.
                    var index = items.FindIndex(p => p.MenuName == "服务请求");
                    if (index > -1)
                    {
                        items.RemoveAt(index);
                    }

                    var items1 = menuresource.CRMWeiXinAllAppMenu.Find(item => item.WeiXinAppKey == "WeiXinApp_InterunitCircleOutSide").MenuItem;
                    var index1 = items1.FindIndex(p => p.MenuName == "服务请求");
                    if (index1 > -1)
                    {
                        items1.RemoveAt(index1);
                    }
                }
                if (!moudle.Contains(12))
                {
                    var items = menuresource.CRMWeiXinAllAppMenu.Find(item => item.WeiXinAppKey == "WeiXinApp_InterunitCircleInSide").MenuItem;
                    var index = items.FindIndex(p => p.MenuName == "客户社区");
                    if (index > -1)
                    {
                        items.RemoveAt(index);
                    }

                    var items1 = menuresource.CRMWeiXinAllAppMenu.Find(item => item.WeiXinAppKey == "WeiXinApp_InterunitCircleOutSide").MenuItem;
                    var index1 = items1.FindIndex(p => p.MenuName == "客户社区");
                    if (index1 > -1)
                    {
                        items1.RemoveAt(index1);
                    }
                }
            }

            // Records app keys in the order they are first emitted; it decides both the
            // deduplication below and the final AppKey filter.
            var existsApp = new List<string>();
            int i = 0;
            // Outer loop is apps in XML order, inner loop is modules in list order, and this order
            // fixes the numbering of the SQL variables.
            menuresource.CRMWeiXinAllAppMenu.ForEach(item =>
            {
                moudle.ForEach(moudlekey =>
                {
                    // Module number n maps to bit n of the Moudle mask. For example, module 5
                    // gives 32, and an app with Moudle 36 (32+4) passes the test.
                    var temp1 = (UInt64)Math.Pow(2, moudlekey);
                    if ((item.Moudle & temp1) == temp1)
                    {
                        //相同的微信应用去掉
                        //处理发起会话一个应用的情况
                        if (existsApp.IndexOf(item.WeiXinAppKey) == -1 || item.WeiXinAppType == AppType.HtmlApp)
                        {
                            // The counter gives each block its own @idN and @appidN names, because
                            // T-SQL variables are scoped to the whole batch and declaring the same
                            // name twice fails.
                            var temp = "@id" + (++i);
                            var temp5 = "@appid" + i;
                            if (existsApp.IndexOf(item.WeiXinAppKey) == -1)
                            {
                                existsApp.Add(item.WeiXinAppKey);
                            }
                            // An existing app is recognised by Controller plus
                            // DefaultCallBackAction, not by AppKey.
                            sql.AppendLine(string.Format("IF NOT EXISTS(SELECT 1 FROM dbo.CRM_WeiXinApp WHERE Controller='{0}' AND DefaultCallBackAction='{1}')", item.WeiXinAppController, item.WeiXinAppCallBackAction));
                            sql.AppendLine("BEGIN");
                            sql.AppendLine(string.Format("DECLARE {0} INT", temp));
                            // AppID is inserted as 0 and ReleaseMenu as 1. isWeiXinMessageHandled
                            // is 1 only for MessageApp, and AppHome gets the callback action only
                            // for HtmlApp.
                            sql.AppendLine(string.Format(@"INSERT INTO CRM_WeiXinApp(AppID,AppName,AppDesscription,AppLogic,AppToken,AppEncodingAESKey,AppKey,CorpID,AppType,DefaultCallBackAction,ReleaseMenu,AppSecret,isWeiXinMessageHandled,AppHome,Controller)VALUES(0,'{0}','','{1}','','','{2}','',{3},'{4}',1,null,{5},'{6}','{7}')", item.WeiXinAppName, item.WeiXinAppLogic, item.WeiXinAppKey, (int)item.WeiXinAppType, item.WeiXinAppCallBackAction, item.WeiXinAppType == AppType.MessageApp ? 1 : 0, item.WeiXinAppType == AppType.HtmlApp ? item.WeiXinAppCallBackAction : string.Empty, item.WeiXinAppController));
                            sql.AppendLine(string.Format("SET {0}=SCOPE_IDENTITY()", temp));

                            // Only menu items carrying the current module's bit are inserted, so
                            // an app shared by several modules gets each module's items in that
                            // module's own block.
                            item.MenuItem.ForEach(menuitem =>
                            {
                                if ((menuitem.Moudle & temp1) == temp1)
                                {
                                    sql.AppendLine(string.Format(@"INSERT INTO CRM_WeiXinMenu(MenuID,AppID,MenuName,MenuType,MenuKey,MenuParentID)
	                            VALUES({0},{5},'{1}','{2}','{3}',{4})", menuitem.MenuID, menuitem.MenuName, menuitem.MenuType, menuitem.MenuKey, menuitem.MenuParentID, temp));
                                }
                            });
                            sql.AppendLine("END");
                            sql.AppendLine("ELSE");
                            sql.AppendLine("BEGIN");
                            sql.AppendLine(string.Format("DECLARE {0} INT", temp5));
                            // Fetches the id of the already existing app row so its menu items can
                            // be attached to it.
                            sql.AppendLine(string.Format("select {1}=id from CRM_WeiXinApp where Controller='{0}' AND DefaultCallBackAction='{2}'", item.WeiXinAppController, temp5, item.WeiXinAppCallBackAction));
                            item.MenuItem.ForEach(menuitem =>
                              {
                                  if ((menuitem.Moudle & temp1) == temp1)
                                  {
                                      sql.AppendLine(string.Format(@"INSERT INTO CRM_WeiXinMenu(MenuID,AppID,MenuName,MenuType,MenuKey,MenuParentID)
	                            VALUES({0},{5},'{1}','{2}','{3}',{4})", menuitem.MenuID, menuitem.MenuName, menuitem.MenuType, menuitem.MenuKey, menuitem.MenuParentID, temp5));
                                  }
                              });
                            sql.AppendLine("END");
                        }
                    }
                });
            });

            //由于微信会话原因，删除无用的自定义菜单
            if (existsApp.Count > 0)
            {
                // Joins the keys as a quoted, comma-separated list; for example, keys X and Y give
                // 'X','Y'.
                string temp = "";
                existsApp.ForEach(item =>
                {
                    if (temp == "")
                    {
                        temp = "'" + item + "'";
                        return;
                    }
                    temp += ",'" + item + "'";
                });
                WeiXinAppWhereSql = temp;
                // App rows whose AppKey was not emitted in this run are removed; with no emitted
                // apps the whole table is cleared.
                sql.AppendLine("DELETE FROM dbo.CRM_WeiXinApp WHERE AppKey not in(" + temp + ")");
            }
            else
            {
                sql.AppendLine("DELETE FROM dbo.CRM_WeiXinApp");
            }

            // Copies the company's CorpID onto every app row, including rows reused from earlier
            // runs.
            sql.AppendLine("DECLARE @CorpID varchar(200)");
            sql.AppendLine("SELECT @CorpID=CorpID FROM dbo.CRM_WeiXinCompany");
            sql.AppendLine("UPDATE dbo.CRM_WeiXinApp SET CorpID=@CorpID");
            // When the company is flagged as an enterprise account, only the WeiXinApp_Message app
            // keeps message handling switched on.
            sql.AppendLine(@"
                IF EXISTS (SELECT 1 FROM dbo.CRM_WeiXinCompany WHERE isQyWeiXin = 1)
                BEGIN
	                UPDATE CRM_WeiXinApp SET isWeiXinMessageHandled = 1 WHERE AppKey = 'WeiXinApp_Message'
	                UPDATE CRM_WeiXinApp SET isWeiXinMessageHandled = 0 WHERE AppKey <> 'WeiXinApp_Message'
                END
                ");
            // The whole script is returned as one text batch; WeiXinAppWhereSql carries the same
            // quoted key list used in the final delete.
            return sql.ToString();
        }

        #endregion
    }
}
