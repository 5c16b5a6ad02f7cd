/*
 * Business operations for sign-in records: reading them with their attachments and linked
 * customers, exporting them, adding them with customer links and deleting them. Reads go through
 * SignInManagerDAL, and each row is then enriched by AnnexManager, by GetSigninCoInterunitList
 * over the shared BasicObjectManagerDAL, and for schedule rows by ScheduleManager.
 * WorkTraceDataExport builds on GetSignInList, and AddSignIn relies on the DAL insert writing the
 * new ID back into the info object before customers are linked to it. Every public method rethrows
 * CrmCustomException and logs any other exception before rethrowing its message as a
 * ProgramException with code -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;

namespace ZalvoLio.Business.MyTask
{
    /// <summary>
    /// 签到签到业务管理类
    /// </summary>
    public class SignInManager : ZalvoLio.Common.CrmBllBase
    {
        private SignInManagerDAL DAL;
        /// <summary>
        /// Used only by GetSigninCoInterunitList to read customer links; created once per manager
        /// instance.
        /// </summary>
        ZalvoLio.PubBusiness.CoObject.BasicObjectManagerDAL coobjectDal;
        public SignInManager(ZalvoLio.Model.LoginUserInfo user)
            : base(user)
        {
            DAL = new SignInManagerDAL();
            coobjectDal = new ZalvoLio.PubBusiness.CoObject.BasicObjectManagerDAL();
        }

        /// <summary>
        /// 根据对象类型和对象ID取得关联记录
        /// </summary>
        /// <param name="objecttype">关联对象类型</param>
        /// <param name="signid">关联对象ID</param>
        /// <returns></returns>
        public List<InterunitInfo> GetSigninCoInterunitList(CrmBizObjectType objecttype, string signid)
        {
            try
            {
                List<InterunitInfo> list = new List<InterunitInfo>();
                // Reads the Customer objects linked to the given object type and ID, passing the
                // current user's TypeID; the 0 and true arguments are passed as they stand. Each
                // row becomes one InterunitInfo, so no links give an empty list.
                var datatable = coobjectDal.SelectCoObjectListByObject(CurrentUserInfo.TypeID, objecttype, signid, CrmBizObjectType.Customer, 0, true);
                foreach (var item in datatable.Rows)
                {
                    list.Add(new InterunitInfo(item as System.Data.DataRow));
                }
                return list;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取签到签到列表
        /// </summary>
        /// <returns>签到签到列表信息</returns>
        public List<SignInInfo> GetSignInList(SignInFilter filter)
        {
            try
            {
                List<SignInInfo> list = new List<SignInInfo>();
                // The DAL filters by the filter and the current user's TypeID; a null or empty
                // table skips enrichment and returns an empty list, never null.
                var dt = DAL.SelectSignInList(filter, CurrentUserInfo.TypeID);
                if (dt != null && dt.Rows.Count > 0)
                {
                    SignInInfo info = null;
                    // One AnnexManager and one ScheduleManager are built for the whole loop and
                    // reused for every row.
                    ZalvoLio.PubBusiness.CommonBusiness.AnnexManager annexManager = new ZalvoLio.PubBusiness.CommonBusiness.AnnexManager(CurrentUserInfo);
                    ScheduleManager manager = new ScheduleManager(CurrentUserInfo);
                    foreach (var item in dt.Rows)
                    {
                        info = new SignInInfo(item as System.Data.DataRow);

                        // Sign-in rows key their attachments and links on the numeric ID as a
                        // string, e.g. ID 42 becomes "42".
                        if (info.ObjectType == CrmBizObjectType.SignIn)
                        {
                            info.AnnexList = annexManager.GetList(new AnnexFilter()
                            {
                                CobjectType = info.ObjectType,
                                CobjectTypeID = info.ID.ToString()
                            });
                            info.InterunitList = GetSigninCoInterunitList(info.ObjectType, info.ID.ToString());
                        }
                        else if (info.ObjectType == CrmBizObjectType.Schedule)
                        {
                            // Schedule rows key attachments, links and schedule results on TypeID
                            // instead of ID; rows of any other object type are added with only the
                            // fields read from the row itself.
                            info.AnnexList = annexManager.GetList(new AnnexFilter()
                            {
                                CobjectType = info.ObjectType,
                                CobjectTypeID = info.TypeID
                            });
                            info.InterunitList = GetSigninCoInterunitList(info.ObjectType, info.TypeID);
                            info.ResultList = manager.GetScheduleResultList(info.TypeID);
                            if (info.ResultList != null && info.ResultList.Count > 0)
                            {
                                info.ResultList.Where(c => c.ResultGps != null && !string.IsNullOrWhiteSpace(c.ResultGps.Address));
                            }
                        }

                        list.Add(info);
                    }
                }
                return list;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 导出数据
        /// </summary>
        public System.Data.DataTable WorkTraceDataExport(SignInFilter filter)
        {
            try
            {
                // Reuses the full read path, so each exported row already has its linked customers
                // attached.
                List<SignInInfo> list = this.GetSignInList(filter);
                System.Data.DataTable dt = new System.Data.DataTable("WorkTraceDataExport");

                // Each column uses the same text as caption and name, and the writes below index
                // the row by these exact names, so renaming a column means renaming its write as
                // well.
                dt.Columns.Add(new System.Data.DataColumn() { Caption = "创建者", ColumnName = "创建者", DataType = typeof(string) });
                dt.Columns.Add(new System.Data.DataColumn() { Caption = "创建时间", ColumnName = "创建时间", DataType = typeof(DateTime) });
                dt.Columns.Add(new System.Data.DataColumn() { Caption = "地点", ColumnName = "地点", DataType = typeof(string) });
                dt.Columns.Add(new System.Data.DataColumn() { Caption = "主题", ColumnName = "主题", DataType = typeof(string) });
                dt.Columns.Add(new System.Data.DataColumn() { Caption = "关联客户", ColumnName = "关联客户", DataType = typeof(string) });
                list.ForEach((item) =>
                {
                    System.Data.DataRow dr = dt.NewRow();
                    dr["创建者"] = item.CreatorName;
                    dr["创建时间"] = item.CreateDate;
                    dr["地点"] = item.Address;
                    dr["主题"] = item.Description;
                    // Linked customer names are joined with commas, e.g. customers A and B give
                    // "A,B"; no links give an empty string.
                    dr["关联客户"] = string.Join(",", item.InterunitList.Select(interunit => interunit.Name).ToArray());
                    dt.Rows.Add(dr);
                });
                // Marks every added row as Unchanged, so the returned table reports no pending
                // changes.
                dt.AcceptChanges();
                return dt;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 添加签到签到
        /// </summary>
        /// <param name="info">签到签到信息</param>
        public void AddSignIn(SignInInfo info, List<string> CoInterunit)
        {
            try
            {
                // The insert writes the new identity into info.ID; it must run before the link
                // below, which uses that ID.
                DAL.InsertSignIn(info);
                // A null list skips linking, while an empty list is still passed to
                // BatchSaveCoObject.
                if (CoInterunit != null)
                {
                    ZalvoLio.PubBusiness.CoObject.AssociatedObjectManager associatedObjectManager = new ZalvoLio.PubBusiness.CoObject.AssociatedObjectManager(CurrentUserInfo);
                    // Links are stored from the SignIn object with this ID to the Customer objects
                    // named by the given strings.
                    associatedObjectManager.BatchSaveCoObject(CrmBizObjectType.SignIn, info.ID.ToString(), CrmBizObjectType.Customer, CoInterunit);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取签到签到
        /// </summary>
        /// <param name="id">签到签到ID</param>
        /// <returns>签到签到信息</returns>
        public SignInInfo GetSignIn(int id)
        {
            try
            {
                SignInInfo info = null;
                // Uses the single-ID DAL query; if it returns several rows only the first is read,
                // and no row leaves info null.
                var dt = DAL.SelectSignInList(id, CurrentUserInfo.TypeID);
                if (dt != null && dt.Rows.Count > 0)
                {
                    info = new SignInInfo(dt.Rows[0]);
                    // Attachments and links are keyed by the ID as a string, the same way
                    // GetSignInList keys SignIn rows.
                    info.AnnexList = new ZalvoLio.PubBusiness.CommonBusiness.AnnexManager(CurrentUserInfo).GetList(new AnnexFilter()
                    {
                        CobjectType = info.ObjectType,
                        CobjectTypeID = info.ID.ToString()
                    });
                    info.InterunitList = GetSigninCoInterunitList(info.ObjectType, info.ID.ToString());
                }
                return info;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除签到签到
        /// </summary>
        /// <param name="idList">签到签到ID列表</param>
        public void RemoveSignIn(List<int> idList)
        {
            try
            {
                // A null or empty list is ignored by the DAL, so nothing is deleted and no error
                // is raised.
                DAL.DeleteSignIn(idList);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
