/*
 * Business-layer service over the data-access class for inter-unit service requests, opinions,
 * contact login configuration and visible forum boards. Each method creates a fresh DAL instance
 * and calls it, then converts the returned DataTable rows into model objects through their DataRow
 * constructors. The logged-in user handed to the constructor is the only state kept, and it is
 * used to choose the request department and to scope list queries. Most methods rethrow
 * CrmCustomException unchanged, while any other exception is logged with its full text and
 * rethrown as a ProgramException with code -1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Model;
using ZalvoLio.Business.ServiceManage;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Exception;
using ZalvoLio.Business.InterunitManage;


namespace ZalvoLio.Business.InterunitService
{
    /// <summary>
    /// 企业单元服务类
    /// </summary>
    public class InterunitServiceManager : CrmBllBase
    {
        /// <summary>
        /// The user is passed to the base class, which exposes it as CurrentUserInfo; SaveRquest
        /// and GetList read their department and type values from it.
        /// </summary>
        public InterunitServiceManager(LoginUserInfo user) : base(user) { }

        #region  服务登录

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="loginUser"></param>
        /// <param name="pwd"></param>
        /// <returns></returns>
        public List<LinkLoginConfigInfo> Login(string loginUser, string pwd)
        {
            try
            {
                // When no rows match, the caller gets an empty list rather than null.
                List<LinkLoginConfigInfo> listInfo = new List<LinkLoginConfigInfo>();

                InterunitServicemanagerDAL dal = new InterunitServicemanagerDAL();
                // The DAL receives both login name and password; each returned row becomes one
                // configuration entry, so one login can yield several entries.
                DataTable dt = dal.SelectLoginConfig(loginUser, pwd);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        listInfo.Add(new LinkLoginConfigInfo(dr));
                    }
                }

                return listInfo;
            }
            catch (CrmCustomException)
            {
                // Custom exceptions are rethrown with a bare throw, which keeps their type,
                // message and stack trace for the caller.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure is logged with the generic unknown-error text followed by the
                // full exception. It is then replaced by a ProgramException that carries only the
                // original message and code -1.
                this.Logger.Write(String.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #endregion

        #region 企业单元服务

        /// <summary>
        /// 添加或编辑事件
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public string SaveRquest(ReqeustInfo info)
        {
            try
            {
                string msg = string.Empty;
                // A null ID marks a new request to insert; any non-null ID is treated as an edit
                // of an existing request.
                if (info.ID == null)
                {
                    // For the add operation type, the department comes from the current user's
                    // department type ID. For any other operation type, it is taken from the
                    // inter-unit record that InterunitTypeID looks up.
                    if (info.OperType == (int)TypeOPerType.AddOper)
                    {
                        info.Department = this.CurrentUserInfo.DepartmentTypeId;
                    }
                    else
                    {
                        InterunitManager interunitManager = new InterunitManager(this.CurrentUserInfo);
                        info.Department = interunitManager.GetInterunitInfo(info.InterunitTypeID, true).Department;
                    }
                    // Whatever string InsertRequest returns is passed straight back to the caller
                    // as the result.
                    msg = new InterunitServicemanagerDAL().InsertRequest(info);
                }
                else
                {
                    // For edits the result is the existing ID as text, set before the update runs,
                    // so UpdateRequest's outcome plays no part in the returned value.
                    msg = info.ID.ToString();
                    new InterunitServicemanagerDAL().UpdateRequest(info);
                }
                return msg;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取联系人登录配置
        /// </summary>
        /// <param name="linkertypeId"></param>
        /// <returns></returns>
        public LinkLoginConfigInfo GetLinkLoginConfigInfo(string linkertypeId)
        {
            // This method has no try/catch, so any DAL exception reaches the caller unwrapped and
            // unlogged. The second lookup argument is passed as null.
            DataTable dt = new ServiceManagerDAL().SelectLinkmanByTypeId(linkertypeId, null);
            if (dt != null && dt.Rows.Count > 0)
            {
                // Only the first matching row is used, and null is returned when nothing matches.
                return new LinkLoginConfigInfo(dt.Rows[0]);
            }
            return null;
        }

        /// <summary>
        /// 保存意见和建议
        /// </summary>
        /// <param name="info"></param>
        public void SaveOpinion(OpinionInfo info)
        {
            try
            {
                // The opinion is handed to the DAL as is, with no fields filled in here.
                new InterunitServicemanagerDAL().InsertOpinion(info);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取企业单元服务列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public ListAndTotalCount<ReqeustInfo> GetList(RequestFilter filter)
        {
            try
            {
                InterunitServicemanagerDAL interunitServicemanagerDAL = new InterunitServicemanagerDAL();
                ListAndTotalCount<ReqeustInfo> list = new ListAndTotalCount<ReqeustInfo>();
                int totalCount = 0;
                // Results are scoped to the current user's TypeID plus the filter. TotalCount
                // comes from the out value set by the DAL, not from the number of rows in this
                // table.
                DataTable dt = interunitServicemanagerDAL.SelectRequest(this.CurrentUserInfo.TypeID,filter,out totalCount);
                // List is always created, so callers get an empty list rather than null when no
                // rows come back.
                list.List = new List<ReqeustInfo>();
                list.TotalCount = totalCount;
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        list.List.Add(new ReqeustInfo(dr));
                    }
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取企业单元服务备注
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetComment(int id)
        {
            try
            {
                DataTable dt = new InterunitServicemanagerDAL().SelectRequestByID(id);

                string comment = "";

                if (dt != null && dt.Rows.Count > 0)
                {
                    // The comment is the first column of the first row. With no row the result
                    // stays an empty string, and a database null also becomes an empty string
                    // through ToString.
                    comment = dt.Rows[0][0].ToString();
                }

                return comment;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 更改处理状态
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="state"></param>
        public void EditState(int Id, int state)
        {
            try
            {
                // The state value is forwarded without any range check, so the meaning of each
                // number is left to the data layer.
                new InterunitServicemanagerDAL().UpdateState(Id,state);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 更改备注
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="comment"></param>
        public void EditComment(int Id ,string comment)
        {
            try
            {
                // The comment text is passed through unchanged, including null or empty values.
                new InterunitServicemanagerDAL().UpdateComment(Id, comment);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取企业单元服务信息
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public ReqeustInfo GetRequestInfo(int ID)
        {
            try
            {
                DataTable dt = new InterunitServicemanagerDAL().SelectRequest(ID);
                // An empty ReqeustInfo is returned instead of null when the ID matches nothing. If
                // several rows come back, the loop overwrites info each time and the last row
                // wins.
                ReqeustInfo info = new ReqeustInfo();
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        info = new ReqeustInfo(dr);
                    }
                }
                return info;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除请求
        /// </summary>
        /// <param name="id"></param>
        public void RemoveRequest(int id)
        {
            try
            {
                // Deletion is by ID alone; nothing here checks that the request exists or belongs
                // to the current user.
                new InterunitServicemanagerDAL().DeleteRequest(id);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message,null, -1);
            }
        }

        /// <summary>
        /// 我的请求
        /// </summary>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public ListAndTotalCount<ReqeustInfo> MyRequestList(DateTime beginDate, DateTime endDate, string InterunitTypeID,string linkmanTypeId, int pageIndex, int pageSize)
        {
            try
            {
                ListAndTotalCount<ReqeustInfo> list = new ListAndTotalCount<ReqeustInfo>();
                int totalCount = 0;
                // Unlike GetList, this query is not scoped by the current user; it filters by the
                // given date range, inter-unit type ID and linkman type ID. In the DAL call, the
                // paging arguments come before linkmanTypeId, which differs from this method's
                // parameter order.
                DataTable dt = new InterunitServicemanagerDAL().SelectMyRequest(beginDate, endDate, InterunitTypeID, pageIndex, pageSize, linkmanTypeId, out totalCount);

                list.List = new List<ReqeustInfo>();
                list.TotalCount = totalCount;
                // Rows are iterated directly; when the table has no rows the result is an empty
                // list with the DAL-reported total.
                foreach (DataRow dr in dt.Rows)
                {
                    list.List.Add(new ReqeustInfo(dr));
                }
                return list; 
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取可访问论坛版块
        /// </summary>
        /// <returns></returns>
        public ListAndTotalCount<BbsTopicInfo> GetVisitTopicList(int pageIndex, int pageSize)
        {
            try
            {
                int totalCount = 0;
                List<BbsTopicInfo> list = new List<BbsTopicInfo>();

                InterunitServicemanagerDAL dal = new InterunitServicemanagerDAL();
                // Paging is done in the DAL. For example, pageIndex 2 with pageSize 20 returns at
                // most 20 boards, while totalCount reports the full number available.
                DataTable dt = dal.SelectVisitBbs(pageIndex, pageSize,out totalCount);

                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new BbsTopicInfo(dr));
                }

                // The result is built in one object initializer from the collected list and the
                // out total.
                return new ListAndTotalCount<BbsTopicInfo>() { TotalCount = totalCount, List = list };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #endregion
      
    }
}
