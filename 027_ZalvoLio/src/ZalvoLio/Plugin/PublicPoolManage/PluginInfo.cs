/*
 * Describes the public-pool plugin to the host framework: a fixed title, version and description,
 * the assembly name as Name, the "PublicPool" entry controller and a menu tree. The constructor
 * creates the validate and register helpers that the properties hand out. MenuVisible decides for
 * each item whether the current user sees it, using PublicPoolManger's manager and user checks on
 * the identity it is given.
 */
using ZalvoLio.Common.Web;
using ZalvoLio.Frame.Plugin;
using ZalvoLio.Plugin.PublicPoolManage.AppCode.BLL;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ZalvoLio.Plugin.PublicPoolManage
{
    public class PluginInfo : IPlugin
    {

        /// <summary>
        /// Matches the ActionParentName "PublicPool" on the controller's AuthorityFilter.
        /// </summary>
        public const string ControllerName = "PublicPool";
        private ZalvoLio.Frame.Plugin.IPluginValidate m_IPluginValidate;
        private ZalvoLio.Frame.Plugin.IPluginRegister m_IPluginRegister;

        private const string m_ProductTag = "ac90fffd0f7e48c4b806aa9fe023244d";

        /// <summary>
        /// One top item with five sub-items. MenuVisible matches these captions by their text, so a
        /// renamed caption must also be changed there.
        /// </summary>
        private List<PluginMenuItem> m_menu = new List<PluginMenuItem>
        {
             new PluginMenuItem
             {
                  Caption   ="客户公共池",
                  Action=string.Empty,
                MenuTopParent= Frame.Plugin.MenuTopObject.ActivityManager,
                           Offset=0,
                           Shape=MenuShape.Item,
                  SubMenu=new List<PluginMenuItem>
                   {
                        new PluginMenuItem  {   Caption="公共池参数",Action="/ParameterSettingIndex/",
                            SubMenu=null},
                            new PluginMenuItem  {   Caption="分配给我的客户",Action="/MyPublicPoolIndex/",
                                     SubMenu=null},
                                new PluginMenuItem  {   Caption="转入公共池",Action="/InterunitMoveIndex/",
                                     SubMenu=null},
                                     new PluginMenuItem  {   Caption="公共池列表",Action="/PublicPoolIndex/",
                                     SubMenu=null},
                                     new PluginMenuItem  {   Caption="操作日志",Action="/PublicPoolLogIndex/",
                                     SubMenu=null}
                   }
             }
            

        };

        public PluginInfo()
        {
            m_IPluginValidate = new ZalvoLio.Frame.Plugin.PluginValidate();
            m_IPluginRegister = new ZalvoLio.Frame.Plugin.PluginRegister();
        }
        public string Title
        {
            get { return "客户公共池"; }
        }

        public string Name
        {
            // Taken from the name of the assembly that holds this class.
            get { return System.Reflection.Assembly.GetAssembly(this.GetType()).GetName().Name; }
        }

        public Version Version
        {
            get { return new Version(1, 0, 0, 0); }
        }


        public string EntryControllerName { get { return ControllerName; } }

        /// <summary>
        /// A settable list kept apart from Menu, which returns m_menu.
        /// </summary>
        public List<PluginMenuItem> SubMenu
        { get; set; }

        public List<PluginMenuItem> Menu
        {
            get { return m_menu; }
        }

        /// <summary>
        /// Admins see every item. Otherwise a manager sees the top item and every sub-item except
        /// the parameter page. A user who is not a manager sees the top item, the
        /// assigned-customers page and the pool list. Anyone else sees nothing. Both role checks
        /// run before the admin test, each with an empty second argument, and the manager branch
        /// wins when both are true.
        /// </summary>
        public bool MenuVisible(bool isAdmin, string Identity, Frame.Plugin.PluginMenuItem item)
        {
            PublicPoolManger pm = new PublicPoolManger(WebCurrentUserInfo.CurrentUserInfo);
            bool b1 = pm.IsManager(Identity, "");
            bool b2 = pm.IsUser(Identity, "");
            if (isAdmin)
            {
                return true;
            }
            else
            {
                if (b1)
                {
                    if(item.Caption=="转入公共池" || item.Caption == "操作日志" ||item.Caption == "分配给我的客户" || item.Caption == "公共池列表" || item.Caption == "客户公共池")
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (b2)
                {
                    if (item.Caption == "分配给我的客户"  || item.Caption == "公共池列表" || item.Caption == "客户公共池")
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }              
            }
        }

        public string ProductTag
        {
            get { return m_ProductTag; }
        }

        public Frame.Plugin.IPluginValidate PluginValidate
        {
            get { return m_IPluginValidate; }
        }

        public string PlugDescription
        {
            get { return "客户公共池，可以实现公共客户资源的分配。其主要特点是可将公共的客户资源设置为公共池客户，将公共池客户分配给销售人员或有权限的人自己领取，每个销售只能领取一定数量的公共池客户，且在期限内必须有相应的跟进动作或回款，否则客户就会自动回归公共池池中，重新分配给其他销售。"
            + "有权限的业务人员均可对公海客户进行跟踪,以期达到激活休眠客户的目的,通过客户池的功能有效避免客户信息的浪费现象，最大化分配客户资源。"
            + "如需购买，请联系当地代理商或厂商（000-00000000）"; }
        }

        public Frame.Plugin.IPluginRegister PluginRegister
        {
            get { return m_IPluginRegister; }
        }


        /// <summary>
        /// No required-plugin list is supplied, so this returns null.
        /// </summary>
        public List<PlugRequriedInfo> PlugRequriedInfo
        {
            get { return null; }
        }

        public string SQL
        {
            // No SQL is supplied, so this also returns null.
            get { return null; }
        }

        public bool IsNeedRegister
        {
            // Returns true, so the plugin reports that it needs registration.
            get { return true; }
        }
    }
}
