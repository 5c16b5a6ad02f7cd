/*
 * Moves, deletes and counts nodes in category trees for customers, sales tasks and service cases,
 * and moves nodes in the department tree, by calling StyleMoveManagerDAL. Callers pass node IDs as
 * one comma-separated string, which each method splits into a list before the DAL call.
 * GetTableName turns the tree type into the three-name array the DAL works on. Customer-category
 * and department moves go one node at a time and notify plug-ins found through Manager.Instance.
 * Most paths then write an action log through LogInfoManager. Failures other than
 * CrmCustomException are logged and rethrown as ProgramException.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Model;
using ZalvoLio.PubBusiness.LogManage;
using ZalvoLio.OutSidePlugInterfaceManager;
using ZalvoLio.OutSidePlugInterface;
 
namespace ZalvoLio.PubBusiness.CommonBusiness
{
    public class StyleMoveManager : CrmBllBase
    {
        /// <summary>
        /// Created once in the constructor, so every call on one manager instance uses the same DAL
        /// object.
        /// </summary>
        private StyleMoveManagerDAL DAL { get; set; }

        public StyleMoveManager(LoginUserInfo user)
            : base(user)
        {
            this.DAL = new StyleMoveManagerDAL();
        }


        /// <summary>
        /// 主分类删除
        /// </summary>
        /// <param name="typeids"></param>
        /// <param name="type"></param>
        public void RemoveStyle(string typeids, TreeType type)
        {
            try
            {
                List<string> lst = new List<string>();
                // Split keeps empty pieces: "5,,7" gives three IDs with an empty one in the
                // middle, and "" gives one empty ID. A null typeids throws here and leaves the
                // method as ProgramException.
                foreach (string item in typeids.Split(','))
                {
                    lst.Add(item);
                }
                if (lst.Count > 0)
                {
                    this.DAL.DeleteStyle(lst, GetTableName(type));
                }
                //日志记录
                if (type == TreeType.CrmCustomerType)
                {
                    // The log entry is written only after the delete has returned, and only for
                    // the three category trees; a Department delete logs nothing.
                    LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.客户主分类删除删除, CrmBizObjectType.CrmCustomerBasic, "客户主分类删除");
                }
                else if (type == TreeType.SaleStyle)
                {
                    LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.跟单主分类删除, CrmBizObjectType.SaleTask, "跟单主分类删除");
                }
                else if (type == TreeType.ServiceStyle)
                {
                    LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.服务主分类删除, CrmBizObjectType.ServiceCase, "服务主分类删除");
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 主分类搬移
        /// </summary>
        /// <param name="typeids"></param>
        /// <param name="targetTypeId"></param>
        /// <param name="type"></param>
        /// <param name="isDelStyle">是否是删除分类后的搬移</param>
        public void StyleMove(string typeids, string targetTypeId, TreeType type,bool isDelStyle=false)
        {
            try
            {
                List<string> lst = new List<string>();
                foreach (string item in typeids.Split(','))
                {
                    lst.Add(item);
                }

                string flag = string.Empty;
                // There are three paths. Departments and customer categories move node by node
                // with plug-in calls; the other trees move the whole list in a single DAL call.
                if (type != TreeType.Department)
                {
                    if (type == TreeType.CrmCustomerType)
                    {
                        string srcFullPathName;
                        // Plug-ins are looked up once, before the loop. A null result simply skips
                        // notification.
                        IEnumerable<IPlugin_InterunitStyleChange> plugins = Manager.Instance.GetPlugService<IPlugin_InterunitStyleChange>();

                        foreach (string item in lst)
                        {
                            // The DAL fills srcFullPathName for this node, and each plug-in
                            // receives it unchanged along with the node ID. If one node fails the
                            // loop stops, and nodes already moved are not undone here.
                            this.DAL.InterunitStyleMove(item, targetTypeId, this.CurrentUserInfo.TypeID, out srcFullPathName);
                            if (plugins!=null)
                            {
                                foreach (var itemPlug in plugins)
                                {
                                    itemPlug.StyleMove(this.CurrentUserInfo,item,srcFullPathName);
                                }
                            }
                          
                        }
                    }
                    else
                    {
                        // After a category delete, MoveStyle moves the list and returns no status.
                        // A plain move uses StyleMove instead, whose string result is checked
                        // below.
                        if (isDelStyle)
                            this.DAL.MoveStyle(lst, targetTypeId, GetTableName(type));
                        else
                            flag = this.DAL.StyleMove(lst, targetTypeId, GetTableName(type));
                    }
                }
                else
                {
                     string srcFullPathName;
                     IEnumerable<IPlugin_DepartmentChange> plugins = Manager.Instance.GetPlugService<IPlugin_DepartmentChange>();

                    foreach (string item in lst)
                    {
                        // The argument order differs from the customer path: here targetTypeId
                        // comes before the node ID.
                        this.DAL.DepartmentMove(targetTypeId,item, out srcFullPathName);
                        if (plugins != null)
                        {
                            foreach (var itemPlug in plugins)
                            {
                                itemPlug.DepartmentMove(this.CurrentUserInfo, item, srcFullPathName);
                            }
                        }

                    }
                }
                // flag is set only by the plain StyleMove path; everywhere else it stays empty and
                // both checks pass. Going by the messages, "-1" means the target is already at the
                // lowest level, and "-2" means the move would exceed the tree's depth limit.
                if (flag == "-1")
                {
                    throw new BusinessException("不能够在该节点下面搬移节点，它已处于最下级。");
                }
                if (flag == "-2")
                {
                    throw new BusinessException("不能搬移主分类，它将超过树形的最大级数。");
                }
                //日志记录
                if (type == TreeType.CrmCustomerType)
                {
                    LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.客户主分类搬移, CrmBizObjectType.CrmCustomerBasic,  "客户主分类搬移");
                }
                else if (type == TreeType.SaleStyle)
                {
                    // For sales and service trees, isDelStyle switches the log entry to the delete
                    // action, so a move that follows a delete is logged as that delete. Customer
                    // moves always log as a move, and department moves log nothing.
                    LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, isDelStyle?LogAction.跟单主分类删除:LogAction.跟单主分类搬移, CrmBizObjectType.SaleTask, isDelStyle ? "跟单主分类删除" : "跟单主分类搬移");
                }
                else if (type == TreeType.ServiceStyle)
                {
                    LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, isDelStyle ? LogAction.服务主分类删除 : LogAction.服务主分类搬移, CrmBizObjectType.ServiceCase, isDelStyle ? "服务主分类删除" : "服务主分类搬移");
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 统计节点信息
        /// </summary>
        /// <param name="typeids"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public int GetStyleNumber(string typeids, TreeType type)
        {
            try
            {
                int iSum = 0;
                // Null or blank input returns 0 without calling the database.
                if (!string.IsNullOrWhiteSpace(typeids))
                {
                    List<string> lst = new List<string>();
                    foreach (string item in typeids.Split(','))
                    {
                        lst.Add(item);
                    }
                    iSum = this.DAL.SelectStyleNumber(lst, GetTableName(type));
                }
                return iSum;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取所需的表
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public string[] GetTableName(TreeType type)
        {
            // Each tree maps to three names: two table names and a short tag, for example
            // CRM_ServiceManageStyle, CRM_ServiceManage and "service". A type not listed falls
            // through and returns the initial array of three nulls.
            string[] arrtable = new string[3];
            switch (type)
            {
                case TreeType.ServiceStyle:
                    arrtable = new string[] { "CRM_ServiceManageStyle", "CRM_ServiceManage", "service" };
                    break;
                case TreeType.SaleStyle:
                    arrtable = new string[] { "CRM_SalesTaskStyle", "CRM_SalesTask", "sale" };
                    break;
                case TreeType.CrmCustomerType:
                    arrtable = new string[] { "crm_interunitStyle", "crm_interunit", "interunit" };
                    break;
                case TreeType.Department:
                    arrtable = new string[] { "CRM_Department", "CRM_Employee", "Department" };
                    break;
            }
            return arrtable;
        }

        /// <summary>
        ///  分类搬移编辑窗口时查询分类信息
        /// </summary>
        /// <param name="typeIds"></param>
        /// <param name="type"></param>
        /// <param name="disableTypeIds"></param>
        /// <returns></returns>
        public List<ListItem> GetStyle(string typeIds, TreeType type, out string disableTypeIds)
        {
            try
            {
                // The out parameter is set first so that it has a value on every normal return,
                // including when the input is blank.
                disableTypeIds = "";
                List<ListItem> lstRef = new List<ListItem>();
                List<string> lst = new List<string>();
                if (!string.IsNullOrWhiteSpace(typeIds))
                {
                    foreach (string item in typeIds.Split(','))
                    {
                        lst.Add(item);
                    }
                    // The DataSet's second table supplies the option list and its first table
                    // supplies the IDs to disable.
                    var info = this.DAL.SelectStyle(lst, GetTableName(type));

                    if (info.Tables[1] != null && info.Tables[1].Rows.Count > 0)
                    {
                        foreach (System.Data.DataRow item in info.Tables[1].Rows)
                        {
                            // Column 0 of each row becomes the option text and column 1 becomes
                            // its value.
                            lstRef.Add(new ListItem() { Text = item[0].ToString(), Value = item[1].ToString() });
                        }
                    }

                    if (info.Tables[0] != null && info.Tables[0].Rows.Count > 0)
                    {
                        foreach (System.Data.DataRow item in info.Tables[0].Rows)
                        {
                            // IDs are joined with a trailing comma, so rows 3 and 8 give "3,8,".
                            // With no rows, disableTypeIds stays empty.
                            disableTypeIds += item[0].ToString() + ",";
                        }
                    }
                }
                return lstRef;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
