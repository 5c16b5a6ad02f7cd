/*
 * Records how users pick menu functions and stores per-user favorite data, and uses both to build
 * short "top N" function lists and menus. A static table maps each module name to its default
 * function keys, and a flattened copy of all of them serves when no module is given. Each public
 * method passes its work to the data layer object made in the constructor, then turns the returned
 * DataTable rows into key lists, menu trees or favorite values. When usage history gives fewer
 * than the requested number of functions, the gap is filled from the defaults. Most methods let
 * custom CRM exceptions pass and log and rewrap any other failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.PubBusiness.UserFavorite
{
    /// <summary>
    /// 用户使用历史
    /// </summary>
    public class UserExperienceManager : CrmBllBase
    {
        /// <summary>
        /// Data layer used by every method below; each manager instance creates its own in the
        /// constructor.
        /// </summary>
        private UserExperienceManagerDal Dal;
        /// <summary>
        /// 各功能框里默认显示的系统功能
        /// 例如：商机模块显示“增加”功能，那么数据就应为：[moudleName]CoOpportunity，value:{"add"}
        /// 当用户没有TOP N的功能时会显示这些系统功能
        /// </summary>
        private static Dictionary<string,List<string>> _systemDefaultMoudleMenu;

        /// <summary>
        /// 系统默认的所有功能（为按模块分类）
        /// </summary>
        private static List<string> _systemDefaultAllMenu;

        /// <summary>
        /// Runs once before the class is first used; both static fields are then shared by all
        /// instances and are only read afterwards.
        /// </summary>
        static UserExperienceManager()
        {
            // Keys and values are enum member names as strings, and the dictionary uses the
            // default case-sensitive comparer, so a MoudleName must match an enum name exactly to
            // get defaults. In the menu-tree overload the list order is the fill order; in the
            // key-list overloads Intersect keeps the caller's FunKey order instead.
            _systemDefaultMoudleMenu = new Dictionary<string, List<string>>() {
                                            {SystemMenuType.CoWorkAssignMain.ToString(),
                                                new List<string>()
                                                    {  SystemMenuType.CoWorkAssignMain_Create.ToString() }
                                            },
                                            {SystemMenuType.CoWorkAssignMgr.ToString(),
                                                new List<string>()
                                                    {
                                                       SystemMenuType.CoWorkAssignMgr_Create.ToString(),
                                                       SystemMenuType.CoWorkAssignMgr_OverDue.ToString(),
                                                       SystemMenuType.CoWorkAssignMgr_Estimate.ToString(),
                                                       SystemMenuType.CoWorkAssignMgr_MyCoWorkflowStep.ToString(),
                                                       SystemMenuType.CoWorkAssignMgr_MyDoWorkflowStep.ToString(),
                                                       SystemMenuType.CoWorkAssignMgr_MySupervisionOverdue.ToString(),
                                                       SystemMenuType.CoWorkAssignMgr_MySupervisionFinished.ToString()
                                                    }
                                             },
                                            {SystemMenuType.CoWorkAssignmentAll.ToString(),
                                                        new List<string>()
                                                            {
                                                               SystemMenuType.CoWorkAssignMgr_Create.ToString(),
                                                               SystemMenuType.CoWorkAssignMgr_MyDoWorkflowStep.ToString(),
                                                               SystemMenuType.CoWorkAssignMgr_MySupervisionFinished.ToString()
                                                            }
                                                 },
                                            {SystemMenuType.MieOpportunityMain.ToString(),
                                                new List<string>()
                                                    {
                                                       SystemMenuType.MieOpportunityMain_Create.ToString(),
                                                       SystemMenuType.MieOpportunityMain_OverDue.ToString()
                                                    }
                                             },
                                            {SystemMenuType.MieOpportunityMgr.ToString(),
                                                new List<string>()
                                                    {
                                                       SystemMenuType.MieOpportunityMgr_Create.ToString(),
                                                       SystemMenuType.MieOpportunityMgr_OverDue.ToString(),
                                                       SystemMenuType.MieOpportunityMgr_AverageTurnoverDaysList.ToString(),
                                                       SystemMenuType.MieOpportunityMgr_MyCoWorkflowStep.ToString(),
                                                       SystemMenuType.MieOpportunityMgr_MyDoWorkflowStep.ToString(),
                                                       SystemMenuType.MieOpportunityMgr_AverageTurnoverDaysListAlt.ToString(),
                                                       SystemMenuType.MieOpportunityMgr_MostPerhapsThreeMonthOpportunityList.ToString(),
                                                       SystemMenuType.MieOpportunityMgr_MyCreateOpportunityStatData.ToString(),
                                                       SystemMenuType.MieOpportunityMgr_StatData.ToString()
                                                    }
                                             },
                                            {SystemMenuType.CrmSetManage.ToString(),
                                                new List<string>()
                                                    {
                                                       SystemMenuType.CrmSetManage_StaffCreate.ToString(),
                                                       SystemMenuType.CrmSetManage_BusinessUnitCreate.ToString(),
                                                       SystemMenuType.CrmSetManage_RoleCreate.ToString(),
                                                       SystemMenuType.CrmSetManage_MyUpDown.ToString()
                                                    }
                                             },
                                             {SystemMenuType.TeleSaleMain.ToString(),
                                                        new List<string>()
                                                            {
                                                               SystemMenuType.TeleSaleMain_LeadCreate.ToString(),
                                                               SystemMenuType.TeleSaleMain_ColdCall.ToString(),
                                                               SystemMenuType.TeleSaleMain_Conversion.ToString(),
                                                               SystemMenuType.TeleSaleMain_Photo.ToString(),
                                                               SystemMenuType.TeleSaleMain_CallBack.ToString()
                                                            }
                                                 },
                                             {SystemMenuType.ProductMain.ToString(),
                                                 new List<string>()
                                                    {
                                                       SystemMenuType.ProductMain_Create.ToString()
                                                    }
                                             },
                                             {SystemMenuType.MailMain.ToString(),
                                                        new List<string>()
                                                            {
                                                               SystemMenuType.MailMain_Create.ToString(),
                                                               SystemMenuType.MailMain_Drafts.ToString(),
                                                               SystemMenuType.MailMain_MyCoWorkflowStep.ToString(),
                                                               SystemMenuType.MailMain_Conversion.ToString()
                                                            }
                                                 }
                                    };
            // Flattened list of every default key across all modules, used by the overload that
            // takes no module name.
            _systemDefaultAllMenu = new List<string>();
            // Some keys, such as CoWorkAssignMgr_Create, sit under more than one module and so
            // appear more than once here; Intersect later drops repeats and takes its order from
            // FunKey, so neither the repeats nor the dictionary's enumeration order change any
            // result.
            _systemDefaultMoudleMenu.Values.ToList().ForEach(item => _systemDefaultAllMenu.AddRange(item));
        }        

        /// <summary>
        /// The logged-in user goes to the base class; the favorite-data methods read
        /// CurrentUserInfo.TypeID from it.
        /// </summary>
        public UserExperienceManager(LoginUserInfo user)
            : base(user)
        {
            Dal = new UserExperienceManagerDal();
        }

        /// <summary>
        /// 增加只要发生了一次的使用历史
        /// </summary>
        /// <param name="info">使用历史</param>
        public void AddOnceExperience(UserExperienceInfo info)
        {
            // The record is passed straight to the data layer with no checks here.
            try
            {
                Dal.AddOnceExperience(info);          
            }
            catch (CrmCustomException)
            {
                // A bare throw keeps the CRM exception and its original stack trace unchanged.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure is logged with the generic unknown-error text plus the full
                // exception details.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // It is then rethrown as a ProgramException carrying only the message and -1; the
                // original stack survives only in the log entry.
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 取得各模块右键菜单TOP功能
        /// </summary>
        /// <param name="EmployeeTypeID"></param>
        /// <param name="MoudleName"></param>
        /// <param name="FunKey"></param>
        /// <param name="top"></param>
        /// <param name="topFun"></param>
        public void GetMoudleMenuTopExperience(string EmployeeTypeID, string MoudleName, List<string> FunKey, int top, out List<string> topFun)
        {
            // A null FunKey gives the caller a null topFun, not an empty list, and skips the
            // database.
            topFun = null;
            if (FunKey == null) return;
            //菜单项小于TOP项时，直接返回
            if (FunKey.Count <= top)
            {
                // With 3 permitted keys and top 5, topFun becomes a copy of all 3 without any
                // database call; since it is a copy, later edits to topFun leave FunKey untouched.
                topFun = new List<string>();
                topFun.AddRange(FunKey);
                return;
            }
            try
            {
               // History rows are taken in the order the data layer returns them; the permission
               // filter by FunKey below applies only to the default keys added afterwards.
               DataTable dataTable = Dal.GetMoudleMenuTopExperience(EmployeeTypeID, MoudleName.ToString(), top);
               // For example, with top 3, history [a], FunKey [x, b, c, d] and module defaults [c,
               // b], Intersect yields [b, c] in FunKey order, Except keeps both, and Take(2) gives
               // [a, b, c]. A module name missing from the default table leaves topFun with the
               // history keys only.
               topFun = new List<string>();
               foreach (DataRow row in dataTable.Rows)
               {
                   topFun.Add(row["FunKey"].ToString()); 
               }

               //如果该个人与个人模块的菜单次数统计小于top，由该模块下默认的排序补充top
               if (topFun.Count < top && _systemDefaultMoudleMenu.ContainsKey(MoudleName))
               {
                   //默认的排序项(剔除没有权限的)
                   var defaultKeys = FunKey.Intersect(_systemDefaultMoudleMenu[MoudleName]);
                   //剔除在topFun中的项，保证添加的数据不与topFun有重复项
                   defaultKeys = defaultKeys.Except(topFun);
                   //取positionconfig的前top-topFun.Count项
                   topFun.AddRange(defaultKeys.Take(top - topFun.Count));
               }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Same logging and wrapping as in AddOnceExperience.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 取得个人TOP功能
        /// </summary>
        /// <param name="EmployeeTypeID"></param>
        /// <param name="FunKey"></param>
        /// <param name="top"></param>
        /// <param name="topFun"></param>
        public void GetMoudleMenuTopExperience(string EmployeeTypeID, 
            List<string> FunKey, int top, out List<string> topFun)
        {
            // Same null rule as the module overload: no FunKey gives a null result.
            topFun = null;
            if (FunKey == null) return;
            //菜单项小于TOP项时，直接返回
            if (FunKey.Count <= top)
            {
                // Short path: when every permitted key fits, all of them are returned in FunKey
                // order.
                topFun = new List<string>();
                topFun.AddRange(FunKey);
                return;
            }
            try
            {
                // History here spans all modules for the employee, so the fill uses the flattened
                // default list rather than one module's list, and it runs whenever fewer than top
                // rows come back.
                topFun = new List<string>();
                // For example, with top 4, history [a, b], FunKey [b, m, n, p] and m and n among
                // the defaults, Intersect gives [m, n], Except removes nothing, and Take(2) yields
                // [a, b, m, n].
                foreach (DataRow row in Dal.GetMoudleMenuTopExperience(EmployeeTypeID, top).Rows)
                {
                    topFun.Add(row["FunKey"].ToString());
                }
                //如果该个人与个人模块的菜单次数统计小于top，由该模块下默认的排序补充top
                if (topFun.Count < top)
                {
                    //默认的排序项(剔除没有权限的)
                    var defaultKeys = FunKey.Intersect(_systemDefaultAllMenu).Except(topFun);
                    //取positionconfig的前top-topFun.Count项
                    topFun.AddRange(defaultKeys.Take(top - topFun.Count));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Same logging and wrapping as in AddOnceExperience.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Compares strings ignoring case under the current culture; Equals calls x.Equals, so x
        /// must not be null, while GetHashCode maps null to 0.
        /// </summary>
        class strComparer : IEqualityComparer<string>
        {
            #region IEqualityComparer<string> 成员

            /// <summary>
            /// 忽略大小写判断。
            /// </summary>
            /// <param name="x"></param>
            /// <param name="y"></param>
            /// <returns></returns>
            public bool Equals(string x, string y)
            {
                // For example, "add" and "ADD" compare equal here.
                return x.Equals(y, StringComparison.CurrentCultureIgnoreCase);
            }

            public int GetHashCode(string obj)
            {
                if (obj == null)
                    return 0;
                return obj.GetHashCode();
            }

            #endregion
        }
        /// <summary>
        /// Treats two MenuModel items as the same when their MenuKey values are equal.
        /// </summary>
        public class List_MenuModel_DistinctBy_MenuKey : IEqualityComparer<MenuModel>
        {

            #region IEqualityComparer<MenuModel> 成员

            public bool Equals(MenuModel x, MenuModel y)
            {
                // x and y are both dereferenced, so neither may be null.
                if (x.MenuKey == y.MenuKey)
                    return true;
                return false;
            }

            public int GetHashCode(MenuModel obj)
            {
                // Every item gets the same hash, so Distinct and other hash-based operations put
                // all items in one bucket and decide by Equals alone.
                return 0;
            }

            #endregion
        }
        /// <summary>
        /// 根据MenuKey取MenuModel，目前实现为遍历查询。
        /// </summary>
        /// <param name="parentmenu"></param>
        /// <param name="menukey"></param>
        /// <returns>MenuModel</returns>
        private MenuModel GetMenuModelByKey(MenuModel parentmenu,string menukey)
        {
            // A null tree gives null, which the callers treat as key not found.
            if (parentmenu == null)
                return null;
            // The node itself is checked first, ignoring case with an ordinal comparison, so a key
            // naming the whole module returns the module root.
            if (parentmenu.MenuKey.Equals(menukey, StringComparison.OrdinalIgnoreCase))
                return parentmenu;
            // A node without a child list cannot hold the key.
            if (parentmenu.Children == null)
                return null;
            MenuModel result=null;
            foreach (MenuModel menu in parentmenu.Children)
            {
                
                // Direct children are matched by the same case-insensitive ordinal rule.
                if (menu.MenuKey.Equals(menukey, StringComparison.OrdinalIgnoreCase))
                {
                    result = menu;
                }
                else if (menu.isParentMenu)
                {
                    // Only children flagged isParentMenu are searched deeper; a non-matching child
                    // without that flag is skipped together with anything below it.
                    result = GetMenuModelByKey(menu, menukey);
                }
                // Returns the first match found depth-first, so a duplicate key later in the tree
                // is never reached.
                if (result != null)
                    return result;
            }

            // Null here means the key is nowhere in this subtree.
            return result;
        }
        
        /// <summary>
        /// 取得各模块右键菜单TOP功能
        /// </summary>
        /// <param name="EmployeeTypeID"></param>
        /// <param name="menudata"></param>
        /// <param name="top"></param>
        /// <returns></returns>
        public Dictionary<string,MenuModel> GetMoudleMenuTopExperience(string EmployeeTypeID, Dictionary<string, MenuModel> menudata, int top)
        {
            // No menu data gives null and no database calls.
            if (menudata == null)
                return null;
            // Output keeps the same module keys as menudata, each mapped to a new wrapper menu.
            Dictionary<string, MenuModel> result = new Dictionary<string, MenuModel>();
            try
            {
                // Each module costs one data-layer query; the key list is copied, and the loop
                // changes only captions and child lists, never the dictionary itself.
                menudata.Keys.ToList().ForEach
                    (
                        key =>
                            {
                                // This is the caller's own MenuModel, and it is changed in place
                                // below.
                                MenuModel menu = menudata[key];
                                List<string> FunKey = new List<string>();
                                // The module key is used as the module name for history, so it
                                // must match the names the history was stored under.
                                DataTable dataTable = Dal.GetMoudleMenuTopExperience(EmployeeTypeID, key, top);
                                // A null table means no history, so only defaults fill the menu.
                                if (dataTable != null)
                                {
                                    foreach (DataRow row in dataTable.Rows)
                                    {
                                        FunKey.Add(row["FunKey"].ToString());
                                    }
                                }
                                // Tracks the keys actually placed at the top level, which is how
                                // progress toward top is counted.
                                List<string> existmenu = new List<string>();
                                // The wrapper inherits the module's caption; its children become
                                // the top functions followed by the full original menu.
                                MenuModel topmenu = new MenuModel();
                                topmenu.Caption = menu.Caption;
                                topmenu.Children = new List<MenuModel>();
                                // The caller's menu object is renamed in place and later becomes
                                // the last child, so each result reads [history items, default
                                // items, original menu as "更多..."].
                                menu.Caption = "更多...";

                                FunKey.ForEach(menukey =>
                                {
                                    // A history key not found in this module's tree is dropped and
                                    // does not count toward top.
                                    MenuModel existmenuitem = GetMenuModelByKey(menu, menukey);
                                    if (existmenuitem != null)
                                    {
                                        // The found item is the same object that remains inside
                                        // menu, so it shows both at the top level and again under
                                        // "更多...".
                                        topmenu.Children.Add(existmenuitem);
                                        existmenu.Add(menukey);
                                    }
                                });
                                // The fill runs only for modules listed in the default table;
                                // defaults are filtered by presence in the tree, not by the
                                // caller's permissions.
                                if (existmenu.Count < top && _systemDefaultMoudleMenu.ContainsKey(key))
                                {
                                    //默认的排序项(剔除已存在的)
                                    var defaultKeys = _systemDefaultMoudleMenu[key].Except(existmenu).ToList();
                                    // This caps the fill at the smaller of the free slots and the
                                    // defaults left over. For example, with top 5, 3 keys from
                                    // history and 4 unused defaults, takeCount is 2, so 5 entries come
                                    // before "more".
                                    int takeCount = top - existmenu.Count > defaultKeys.Count ? defaultKeys.Count : top - existmenu.Count;

                                    // existmenu is cleared and reused to hold the default keys
                                    // still to add. This is only correct because defaultKeys was
                                    // materialised with ToList above. A deferred Except would read
                                    // existmenu after the Clear and no longer remove keys that
                                    // were already added.
                                    existmenu.Clear();
                                    // Defaults are taken in the table's own order.
                                    existmenu.AddRange(defaultKeys.Take(takeCount));
                                    existmenu.ForEach(menukey =>
                                    {
                                        // A default key missing from this tree is skipped after
                                        // being counted in takeCount, so the top part can end up
                                        // shorter than top.
                                        MenuModel existmenuitem = GetMenuModelByKey(menu, menukey);
                                        if (existmenuitem != null)
                                        {
                                            topmenu.Children.Add(existmenuitem);
                                        }
                                    });
                                }
                                // The renamed original menu always comes last, even when nothing
                                // was found from history or defaults.
                                topmenu.Children.Add(menu);
                                // Keys come from a dictionary, so Add cannot hit a duplicate.
                                result.Add(key, topmenu);
                            }
                    );
                // Every module in menudata has an entry in the result.
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Same logging and wrapping as in AddOnceExperience.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 增加个人常用数据(超过G_USERFAVORITEDATA表里限制的条数，将删除最早的记录)
        /// </summary>
        /// <param name="coobject"></param>
        /// <param name="subcoobject"></param>
        /// <param name="datatype"></param>
        /// <param name="data"></param>
        public void UpdateUserFavoriteData(CrmBizObjectType coobject, string subcoobject, FavoriteDataType datatype, List<string> data)
        {
            // The id comes from the logged-in user, not from the caller, so a call writes only
            // that user's favorites.
            try
            {
                // The trimming of old rows when a limit is exceeded happens in the data layer, not
                // here.
                Dal.UpdateUserFavoriteData(CurrentUserInfo.TypeID, coobject, subcoobject, datatype, data);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Same logging and wrapping as in AddOnceExperience.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 增加个人常用数据(超过G_USERFAVORITEDATA表里限制的条数，将删除最早的记录)
        /// </summary>
        /// <param name="coobject"></param>
        /// <param name="datatype"></param>
        /// <param name="data"></param>
        public void UpdateUserFavoriteData(CrmBizObjectType coobject, string subcoobject, FavoriteDataType datatype, string data)
        {
            // Wraps the single value in a one-item list and reuses the list overload, so both
            // share the same error handling.
            UpdateUserFavoriteData(coobject, subcoobject, datatype, new List<string>() { data });
        }

        /// <summary>
        /// 删除个人常用数据
        /// </summary>
        /// <param name="coobject"></param>
        /// <param name="subcoobject"></param>
        /// <param name="datatype"></param>
        public void RemoveUserFavoriteData(CrmBizObjectType coobject, string subcoobject, FavoriteDataType datatype)
        {
            // This call has no catch blocks, so any data-layer exception reaches the caller as it
            // was thrown, without logging.
            Dal.RemoveUserFavoriteData(CurrentUserInfo.TypeID, coobject, subcoobject, datatype);
        }

        /// <summary>
        /// 取得个人常用数据
        /// </summary>
        /// <param name="coobject"></param>
        /// <param name="subcoobject"></param>
        /// <param name="datatype"></param>
        /// <returns></returns>
        public List<object> GetUserFavoriteData(CrmBizObjectType coobject, string subcoobject, FavoriteDataType datatype)
        {
            // Null is returned unless a supported object and type pair is asked for.
            List<object> result = null;
            try
            {
                DataTable dataTable = Dal.GetUserFavoriteData(CurrentUserInfo.TypeID, coobject, subcoobject, datatype);
                // A null table skips the switch and returns null.
                if (dataTable != null)
                {
                    // Only two cases produce a list: CoOpportunity with Remark, and MktSaleClue
                    // with Remark or WORKFLOW; every other pair returns null even when rows exist.
                    switch (coobject)
                    {
                        case CrmBizObjectType.CoOpportunity:
                            if (datatype == FavoriteDataType.Remark)
                            {
                                result = new List<object>();
                                foreach (DataRow item in dataTable.Rows)
                                {
                                    // Each row becomes an anonymous object whose FavoriteData
                                    // comes from the TypeID column and whose DataKey comes from
                                    // the Name column; because the list is typed as object,
                                    // callers in other assemblies need reflection or dynamic to
                                    // read them.
                                    result.Add(new
                                    { FavoriteData = item["TypeID"].ToString(), DataKey = item["Name"].ToString() });
                                }
                                // In a supported case with no rows, the result is an empty list,
                                // not null.
                                return result;
                            }
                            break;
                        case CrmBizObjectType.MktSaleClue:
                            if ((datatype == FavoriteDataType.Remark) || (datatype == FavoriteDataType.WORKFLOW))
                            {
                                result = new List<object>();
                                foreach (DataRow item in dataTable.Rows)
                                {
                                    // Same row mapping as in the CoOpportunity case.
                                    result.Add(new
                                    { FavoriteData = item["TypeID"].ToString(), DataKey = item["Name"].ToString() });
                                }
                                return result;
                            }
                            break;
                        default:
                            break;
                    }
                }
                // Reached for null tables and unsupported pairs, where result is still null.
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Same logging and wrapping as in AddOnceExperience.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 取得个人常用数据
        /// </summary>
        /// <param name="coobject"></param>
        /// <param name="datatype"></param>
        /// <returns></returns>
        public string GetUserFavoriteSingleData(CrmBizObjectType coobject, string subcoobject, FavoriteDataType datatype)
        {
            try
            {
                // Uses the same query as GetUserFavoriteData but returns one value instead of a
                // list.
                DataTable dataTable = Dal.GetUserFavoriteData(CurrentUserInfo.TypeID, coobject, subcoobject, datatype);
                if (dataTable != null)
                {
                    //个人偏好设定 Email或Email组显示格式
                    switch (coobject)
                    {
                        // MailMoudle and PubSetting are handled the same way, and each returns a
                        // value only for the MailMoudle_ShowMode type.
                        case CrmBizObjectType.MailMoudle:
                            if (datatype == FavoriteDataType.MailMoudle_ShowMode)
                            {
                                if (dataTable.Rows.Count > 0)
                                {
                                    // Only the first row is used, and any further rows are
                                    // ignored.
                                    return Convert.ToString(dataTable.Rows[0]["FavoriteData"]);
                                }
                                else
                                {
                                    // Null means the setting has not been stored yet for this
                                    // user.
                                    return null;
                                }
                            }
                            break;
                        // Same handling as the MailMoudle branch above.
                        case CrmBizObjectType.PubSetting:
                            if (datatype == FavoriteDataType.MailMoudle_ShowMode)
                            {
                                if (dataTable.Rows.Count > 0)
                                {
                                    return Convert.ToString(dataTable.Rows[0]["FavoriteData"]);
                                }
                                else
                                {
                                    return null;
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
                // Every unsupported object and type pair, or a null table, ends here as null.
                return null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Same logging and wrapping as in AddOnceExperience.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
