/*
 * Reads and writes a plugin's stored settings, a style-type string, agent account records and
 * linkman records, and looks up customers and employees. Each operation goes to a data-access
 * object, and the DataTable or DataSet rows it returns are shaped into model objects. A single
 * instance is built by the static constructor, which creates the data-access object and the logger
 * and reads the stored settings once to cache the auth code and vendor id. Every public method
 * handles errors the same way: CrmCustomException passes through unchanged, while any other
 * exception is logged with its full text and rethrown as a ProgramException carrying only the
 * message and -1. The three customer queries share GetResultInterunitList, which joins a customer
 * table with a linkman table in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Common.Exception;
using UILang = ZalvoLio.Common.Resources.UILang.Base;
using ZalvoLio.Common.Util;
using System.Data;
using ZalvoLio.Common.Model;
using ZalvoLio.Common.GenericsEnumManager;
using ZalvoLio.Model;
using ZalvoLio.Common;

namespace ZalvoLio.Plugin.HelpMeManage
{
    /// <summary>
    /// The constructor is private, so _instance is the only object of this class. If reading the
    /// settings fails during type initialization, the runtime wraps the failure in a
    /// TypeInitializationException, and every later use of the type throws again instead of
    /// retrying.
    /// </summary>
    public class HelpMeManager
    {
        /// <summary>
        /// All reads and writes go through this one data-access object, created once with the
        /// instance.
        /// </summary>
        private HelpMeManagerDAL DAL;
        /// <summary>
        /// Set once by the static constructor and never reassigned.
        /// </summary>
        private static readonly HelpMeManager _instance;
        private CrmLogger _logger;
        /// <summary>
        /// This field and m_vendorId are loaded in the constructor and changed only by SaveSetting.
        /// Nothing in the class reads the stored settings again, so these values stay as they were
        /// at startup or at the last save made through this instance.
        /// </summary>
        private string m_authCode;
        private string m_vendorId;

        protected CrmLogger Logger
        {
            get
            {
                return this._logger;
            }
        }

        /// <summary>
        /// The DAL and logger must be assigned before GetSetting runs, because GetSetting queries
        /// the DAL and its catch block writes to Logger. If no settings row exists, GetSetting
        /// returns a default-constructed info, and the cached values are whatever that default
        /// holds.
        /// </summary>
        private HelpMeManager()
        {
            this.DAL = new HelpMeManagerDAL();
            this._logger = new CrmLogger();
            HelpMeSettingInfo info = this.GetSetting();
            this.m_authCode = info.AuthCode;
            this.m_vendorId = info.VendorId;
        }

        /// <summary>
        /// The runtime runs a static constructor at most once, before the first access to the type,
        /// so Instance never sees a half-built object.
        /// </summary>
        static HelpMeManager()
        {
            _instance = new HelpMeManager();
        }

        public static HelpMeManager Instance
        {
            get
            {
                return _instance;
            }
        }
        public string AuthCode
        {
            get { return this.m_authCode; }
        }
        public string VendorId
        {
            get { return this.m_vendorId; }
        }

        #region 配置
        /// <summary>
        /// The cached vendor id and auth code are updated only after InsertOrUpdateSetting returns.
        /// If the write throws, the cache keeps its previous values and stays in step with the
        /// stored row.
        /// </summary>
        public void SaveSetting(HelpMeSettingInfo info)
        {
            try
            {
                this.DAL.InsertOrUpdateSetting(info);
                this.m_vendorId = info.VendorId;
                this.m_authCode = info.AuthCode;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // The full exception text, including the stack trace, goes only to the log. The
                // rethrown ProgramException carries just the message.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// Only the first row of the result is used. A null or empty table yields a new default
        /// HelpMeSettingInfo instead of null, so the constructor can read its fields without a null
        /// check.
        /// </summary>
        public HelpMeSettingInfo GetSetting()
        {
            try
            {
                HelpMeSettingInfo info = new HelpMeSettingInfo();
                DataTable dt = this.DAL.SelectSetting();
                if (null != dt && dt.Rows.Count > 0)
                {
                    info = new HelpMeSettingInfo(dt.Rows[0]);
                }
                return info;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region 配置混合客户性质

        /// <summary>
        /// The style-type id string is passed to the data layer unchanged, with no parsing or
        /// validation here.
        /// </summary>
        public void SaveInterunitStyle(string styleTypeIdStr)
        {
            try
            {
                this.DAL.InsertOrUpdateInterunitStyle(styleTypeIdStr);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Each row becomes one HelpMeInterunitStyleInfo. A null or empty table gives an empty
        /// list, never null.
        /// </summary>
        public List<HelpMeInterunitStyleInfo> GetInterunitStyle()
        {
            try
            {
                DataTable dt = this.DAL.SelectInterunitStyle();
                List<HelpMeInterunitStyleInfo> list = new List<HelpMeInterunitStyleInfo>();
                if (null != dt && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        list.Add(new HelpMeInterunitStyleInfo(dr));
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
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region 客服账号及权限管理
        /// <summary>
        /// Chooses between an update and an insert by Id, then turns the status code returned by
        /// the data layer into an error. Any code other than 1 or 2 counts as success.
        /// </summary>
        public void SaveKfInfo(HelpMeKfInfo info)
        {
            try
            {
                int state = 0;
                // Id is nullable. An Id of null or of zero or less means a new record and goes to
                // InsertKf. Only a positive Id updates an existing one: Id = null gives an insert,
                // Id = 0 gives an insert, Id = 7 gives an update.
                if (info.Id != null)
                {
                    if (info.Id > 0)
                    {
                        state = DAL.UpdateKf(info);
                    }
                    else
                    {
                        state = this.DAL.InsertKf(info);
                    }
                }
                else
                {
                    state = this.DAL.InsertKf(info);
                }
                // Codes 1 and 2 stand for two different binding conflicts, each with its own
                // message. These plain Exceptions are caught by the general catch below, so they
                // are logged and reach the caller as a ProgramException carrying that same
                // message.
                if (state == 1)
                {
                    throw new Exception("该职员已绑定帮我吧账号。");
                }
                else if (state == 2)
                {
                    throw new Exception("帮我吧账号已被职员绑定。");
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// Returns the first matching row and never returns null. When no row is found, the plain
        /// Exception thrown here is caught below and reaches the caller as a ProgramException.
        /// </summary>
        public HelpMeKfInfo GetKfDetail(int Id)
        {
            try
            {
                DataTable dt = this.DAL.SelectKfDetail(Id);
                if (null != dt && dt.Rows.Count > 0)
                {
                    return new HelpMeKfInfo(dt.Rows[0]);
                }
                else
                {
                    throw new Exception("未找到该客服信息，它可能被删除。");
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// The data layer's outcome is not inspected here, so an Id that matches no record
        /// completes without error unless the data layer itself throws.
        /// </summary>
        public void RemoveKf(int Id)
        {
            try
            {
                this.DAL.DeleteKf(Id);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// Builds one page of agent records.
        /// </summary>
        public ListAndTotalCount<HelpMeKfInfo> GetKfList(FilterBaseWithPager filter)
        {
            try
            {
                DataTable dt = this.DAL.SelectKfList(filter);
                ListAndTotalCount<HelpMeKfInfo> list = new ListAndTotalCount<HelpMeKfInfo>();
                // TotalCount is read from the filter only after SelectKfList has run. The reported
                // count is whatever value the filter holds once the query call returns.
                list.TotalCount = filter.TotalCount;
                foreach (DataRow dr in dt.Rows)
                {
                    list.List.Add(new HelpMeKfInfo(dr));
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #endregion

        #region 轮询同步混合客户数据
        /// <summary>
        /// Maps each row to a CRMPostClientData holding three string columns. A DBNull value
        /// becomes an empty string through ToString. The resultTotalCount flag goes to the data
        /// layer unchanged.
        /// </summary>
        public List<ZalvoLio.OutSide.BangWoBa.Model.CRMPostClientData> GetSyncInterunitList(FilterBaseWithPager filter, bool resultTotalCount)
        {
            try
            {
                DataTable dt = this.DAL.SelectSyncInterunitList(filter, resultTotalCount);
                List<ZalvoLio.OutSide.BangWoBa.Model.CRMPostClientData> list = new List<ZalvoLio.OutSide.BangWoBa.Model.CRMPostClientData>();
                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new ZalvoLio.OutSide.BangWoBa.Model.CRMPostClientData
                    {
                        companyid = dr["companyid"].ToString(),
                        servicestarttime = dr["servicestarttime"].ToString(),
                        serviceendtime = dr["serviceendtime"].ToString()
                    });
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #endregion

        #region 客户信息查询
        /// <summary>
        /// Looks up customers by the given id string. The matching rows are shaped by
        /// GetResultInterunitList, so the result is keyed by company id.
        /// </summary>
        public Dictionary<string, ZalvoLio.OutSide.BangWoBa.Model.QueryClientResultItem> GetInterunitByIdList(string interunitIdStr)
        {
            try
            {
                DataSet ds = this.DAL.SelectInterunitByIdList(interunitIdStr);
                return GetResultInterunitList(ds);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Same shaping as the id lookup, but the data layer selects the customers by name.
        /// </summary>
        public Dictionary<string, ZalvoLio.OutSide.BangWoBa.Model.QueryClientResultItem> GetInterunitByInterunitNameList(string interunitName)
        {
            try
            {
                DataSet ds = this.DAL.SelectInterunitByInterunitNameList(interunitName);
                return GetResultInterunitList(ds);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Selects customers through their linkmen, with key and type passed to the data layer
        /// unchanged. The result has the same keyed shape as the other two lookups.
        /// </summary>
        public Dictionary<string, ZalvoLio.OutSide.BangWoBa.Model.QueryClientResultItem> GetInterunitByLinkManList(string key, string type)
        {
            try
            {
                DataSet ds = this.DAL.SelectInterunitByLinkManList(key, type);
                return GetResultInterunitList(ds);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Expects exactly two tables: table 0 holds the customers (companyid, companyname,
        /// updatetime) and table 1 their linkmen (interunitid, cid, crealname, cmobile, cremark). A
        /// null DataSet or any other table count gives an empty dictionary. Each dictionary entry
        /// is keyed by the company id string.
        /// </summary>
        private Dictionary<string, ZalvoLio.OutSide.BangWoBa.Model.QueryClientResultItem> GetResultInterunitList(DataSet ds)
        {
            Dictionary<string, ZalvoLio.OutSide.BangWoBa.Model.QueryClientResultItem> resultDict = new Dictionary<string, ZalvoLio.OutSide.BangWoBa.Model.QueryClientResultItem>();
            if (ds != null && ds.Tables.Count == 2)
            {
                DataTable dtInterunit = ds.Tables[0];
                DataTable dtLinkman = ds.Tables[1];
                foreach (DataRow dr in dtInterunit.Rows)
                {
                    // Picks this customer's linkmen with a DataTable filter expression. For a
                    // companyid of 42 the filter is " interunitid= 42", which returns every
                    // linkman row whose interunitid equals 42.
                    DataRow[] drsLinkman = dtLinkman.Select(" interunitid= " + dr["companyid"].ToString());
                    List<ZalvoLio.OutSide.BangWoBa.Model.QueryClientResultItem_Linkman> linkmanList = new List<ZalvoLio.OutSide.BangWoBa.Model.QueryClientResultItem_Linkman>();
                    // DataTable.Select returns an empty array when nothing matches, so a customer
                    // with no linkmen still gets an entry, with an empty contactor list.
                    if (drsLinkman != null && drsLinkman.Length > 0)
                    {
                        foreach (DataRow linkmanDr in drsLinkman)
                        {
                            linkmanList.Add(new ZalvoLio.OutSide.BangWoBa.Model.QueryClientResultItem_Linkman()
                            {
                                cid = linkmanDr["cid"].ToString(),
                                crealname = linkmanDr["crealname"].ToString(),
                                cmobile = linkmanDr["cmobile"].ToString(),
                                cremark = linkmanDr["cremark"].ToString()
                            });
                        }
                    }
                    // Dictionary.Add throws on a repeated key. A company id that appears twice in
                    // table 0 therefore raises an ArgumentException, which the calling method logs
                    // and rethrows as a ProgramException.
                    resultDict.Add(dr["companyid"].ToString(), new ZalvoLio.OutSide.BangWoBa.Model.QueryClientResultItem()
                    {
                        company = new ZalvoLio.OutSide.BangWoBa.Model.QueryClientResultItem_Client()
                        {
                            companyid = dr["companyid"].ToString(),
                            companyname = dr["companyname"].ToString(),
                            updatetime = dr["updatetime"].ToString(),
                        },
                        contactor = linkmanList
                    });
                }
            }
            return resultDict;
        }
        #endregion

        #region 联系人管理

        /// <summary>
        /// Passes the linkman id and the three new values straight to the data layer. No check or
        /// default is applied here.
        /// </summary>
        public void ModifyLinkManInfo(int linkManId, string linkManMobilePhone, string linkManName, string linkManDescription)
        {
            try
            {
                this.DAL.UpdateCrmLinkManInfo(linkManId, linkManMobilePhone, linkManName, linkManDescription);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Looks up the customer's type id from its numeric id, builds a LinkManInfo from the given
        /// name, mobile phone and description, and fills defaults before inserting. The int
        /// returned by the data layer is passed back to the caller unchanged.
        /// </summary>
        public int AddLinkManInfo(int interunitId, string linkManMobilePhone, string linkManName, string linkManDescription, string creatorTypeId)
        {
            try
            {
                string interunitTypeId = this.DAL.SelectInterunitById(interunitId);
                LinkManInfo linkManInfo = new LinkManInfo()
                {
                    InterunitTypeID = interunitTypeId,
                    Name = linkManName,
                    MobilePhone = linkManMobilePhone,
                    Description = linkManDescription
                };
                linkManInfo.CreatorTypeID = creatorTypeId;
                // isSL defaults to 1 when unset, while the other nullable numeric flags below
                // default to 0.
                linkManInfo.isSL = linkManInfo.isSL == null ? 1 : linkManInfo.isSL;
                // When no sex is set, the default is the string form of SexType.Male.
                linkManInfo.Sex = string.IsNullOrWhiteSpace(linkManInfo.Sex) ? SexType.Male.ToString() : linkManInfo.Sex;
                linkManInfo.BirthDay = linkManInfo.BirthDay == null ? null : linkManInfo.BirthDay;
                // A string field that is null, empty or whitespace is normalized to an empty
                // string, so the insert receives a value for each of these fields. Fax alone uses
                // IsNullOrEmpty, so a whitespace-only fax is kept as it is.
                linkManInfo.Job = string.IsNullOrWhiteSpace(linkManInfo.Job) ? string.Empty : linkManInfo.Job;
                linkManInfo.Department = string.IsNullOrWhiteSpace(linkManInfo.Department) ? string.Empty : linkManInfo.Department;
                linkManInfo.Fax = string.IsNullOrEmpty(linkManInfo.Fax) ? string.Empty : linkManInfo.Fax;
                linkManInfo.OfficePhone = string.IsNullOrWhiteSpace(linkManInfo.OfficePhone) ? string.Empty : linkManInfo.OfficePhone;
                // A whitespace-only mobile phone given by the caller is stored as an empty string.
                linkManInfo.MobilePhone = string.IsNullOrWhiteSpace(linkManInfo.MobilePhone) ? string.Empty : linkManInfo.MobilePhone;
                linkManInfo.Call = string.IsNullOrWhiteSpace(linkManInfo.Call) ? string.Empty : linkManInfo.Call;
                linkManInfo.HomePhone = string.IsNullOrWhiteSpace(linkManInfo.HomePhone) ? string.Empty : linkManInfo.HomePhone;
                linkManInfo.MimiPhone = string.IsNullOrWhiteSpace(linkManInfo.MimiPhone) ? string.Empty : linkManInfo.MimiPhone;
                linkManInfo.OfficeEMail = string.IsNullOrWhiteSpace(linkManInfo.OfficeEMail) ? string.Empty : linkManInfo.OfficeEMail;
                linkManInfo.PersonEMail = string.IsNullOrWhiteSpace(linkManInfo.PersonEMail) ? string.Empty : linkManInfo.PersonEMail;
                linkManInfo.MailAddress = string.IsNullOrWhiteSpace(linkManInfo.MailAddress) ? string.Empty : linkManInfo.MailAddress;
                linkManInfo.PostalCode = string.IsNullOrWhiteSpace(linkManInfo.PostalCode) ? string.Empty : linkManInfo.PostalCode;
                linkManInfo.Address = string.IsNullOrWhiteSpace(linkManInfo.Address) ? string.Empty : linkManInfo.Address;
                // A description of only spaces given by the caller is likewise stored as empty.
                linkManInfo.Description = string.IsNullOrWhiteSpace(linkManInfo.Description) ? string.Empty : linkManInfo.Description;
                // Unlike the other flags, any non-null value becomes 1, not its own value, so this
                // field ends up as either 0 or 1.
                linkManInfo.DefaultLinkMan = linkManInfo.DefaultLinkMan == null ? 0 : 1;
                linkManInfo.DepartmentTypeID = string.IsNullOrWhiteSpace(linkManInfo.DepartmentTypeID) ? string.Empty : linkManInfo.DepartmentTypeID;
                linkManInfo.Instrist = string.IsNullOrWhiteSpace(linkManInfo.Instrist) ? string.Empty : linkManInfo.Instrist;
                linkManInfo.Inactive = linkManInfo.Inactive == null ? 0 : linkManInfo.Inactive;
                linkManInfo.Hometown = string.IsNullOrWhiteSpace(linkManInfo.Hometown) ? string.Empty : linkManInfo.Hometown;
                linkManInfo.Classification1 = linkManInfo.Classification1 == null ? 0 : linkManInfo.Classification1;
                linkManInfo.Notify = linkManInfo.Notify == null ? 0 : linkManInfo.Notify;
                linkManInfo.Field1 = string.IsNullOrWhiteSpace(linkManInfo.Field1) ? string.Empty : linkManInfo.Field1;
                linkManInfo.Field2 = string.IsNullOrWhiteSpace(linkManInfo.Field2) ? string.Empty : linkManInfo.Field2;
                linkManInfo.Field3 = string.IsNullOrWhiteSpace(linkManInfo.Field3) ? string.Empty : linkManInfo.Field3;
                linkManInfo.Field4 = string.IsNullOrWhiteSpace(linkManInfo.Field4) ? string.Empty : linkManInfo.Field4;
                linkManInfo.Field5 = string.IsNullOrWhiteSpace(linkManInfo.Field5) ? string.Empty : linkManInfo.Field5;
                linkManInfo.Field6 = string.IsNullOrWhiteSpace(linkManInfo.Field6) ? string.Empty : linkManInfo.Field6;
                linkManInfo.Field7 = string.IsNullOrWhiteSpace(linkManInfo.Field7) ? string.Empty : linkManInfo.Field7;
                linkManInfo.Field8 = string.IsNullOrWhiteSpace(linkManInfo.Field8) ? string.Empty : linkManInfo.Field8;
                linkManInfo.Field9 = string.IsNullOrWhiteSpace(linkManInfo.Field9) ? string.Empty : linkManInfo.Field9;
                linkManInfo.Field10 = string.IsNullOrWhiteSpace(linkManInfo.Field10) ? string.Empty : linkManInfo.Field10;
                linkManInfo.Field11 = string.IsNullOrWhiteSpace(linkManInfo.Field11) ? string.Empty : linkManInfo.Field11;
                linkManInfo.Field12 = string.IsNullOrWhiteSpace(linkManInfo.Field12) ? string.Empty : linkManInfo.Field12;
                linkManInfo.Field13 = string.IsNullOrWhiteSpace(linkManInfo.Field13) ? string.Empty : linkManInfo.Field13;
                linkManInfo.Field14 = string.IsNullOrWhiteSpace(linkManInfo.Field14) ? string.Empty : linkManInfo.Field14;
                linkManInfo.Field15 = string.IsNullOrWhiteSpace(linkManInfo.Field15) ? string.Empty : linkManInfo.Field15;
                linkManInfo.Field16 = string.IsNullOrWhiteSpace(linkManInfo.Field16) ? string.Empty : linkManInfo.Field16;
                linkManInfo.Field17 = string.IsNullOrWhiteSpace(linkManInfo.Field17) ? string.Empty : linkManInfo.Field17;
                linkManInfo.Field18 = string.IsNullOrWhiteSpace(linkManInfo.Field18) ? string.Empty : linkManInfo.Field18;
                linkManInfo.Field19 = string.IsNullOrWhiteSpace(linkManInfo.Field19) ? string.Empty : linkManInfo.Field19;
                linkManInfo.Field20 = string.IsNullOrWhiteSpace(linkManInfo.Field20) ? string.Empty : linkManInfo.Field20;
                linkManInfo.TypeID = string.IsNullOrWhiteSpace(linkManInfo.TypeID) ? "" : linkManInfo.TypeID;
                return this.DAL.AddCrmLinkManInfo(linkManInfo);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #endregion

        #region CRM员工

        /// <summary>
        /// Uses only the first matching row and puts EmployeeTypeID in Value and EmployeeName in
        /// Text. When no employee matches the account, it returns null, so callers must check for
        /// it.
        /// </summary>
        public ListItem GetCrmEmployeeInfo(string bwbAcc)
        {
            try
            {
                DataTable dt = this.DAL.SelectCrmEmployeeInfo(bwbAcc);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return new ListItem()
                    {
                        Value = dt.Rows[0]["EmployeeTypeID"].ToString(),
                        Text = dt.Rows[0]["EmployeeName"].ToString()
                    };
                }
                return null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Each row becomes a ListItem with BwbId as Value and Name as Text. A null or empty table
        /// gives an empty list.
        /// </summary>
        public List<ListItem> GetCrmEmployeeList(string bwbServiceNameStr)
        {
            try
            {
                DataTable dt = this.DAL.SelectCrmEmployeeList(bwbServiceNameStr);
                List<ListItem> list = new List<ListItem>();
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        list.Add(new ListItem()
                        {
                            Value = dr["BwbId"].ToString(),
                            Text = dr["Name"].ToString()
                        });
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
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region 客户管理

        /// <summary>
        /// Builds one InterunitInfo per row, passing null as the second constructor argument. A
        /// table with no rows gives an empty list.
        /// </summary>
        public List<InterunitInfo> GetInterunitList(string userTypeId, InterunitSearchFilter filter)
        {
            try
            {
                DataTable dt = this.DAL.SelectInterunitList(userTypeId, filter);
                List<InterunitInfo> list = new List<InterunitInfo>();
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        list.Add(new InterunitInfo(dr, null));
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
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region 同步

        /// <summary>
        /// All three out values are filled by the data layer call. If that call throws, the caller
        /// receives a ProgramException or the original CrmCustomException and no out values are
        /// returned.
        /// </summary>
        public void GetModifyInterunit(int feeId, out int enableSync, out int interunitId, out DateTime maxEndTime)
        {
            try
            {
                this.DAL.SelectModifyInterunit(feeId, out enableSync, out interunitId, out maxEndTime);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #endregion
    }
}
