/*
 * A single shared manager builds Word export templates and filled Word reports for CRM business
 * objects, and manages the stored export configuration files for them. Both Word methods turn
 * field settings into ReportField lists and pass them to WordReportHelper. Those lists are built
 * only for Contact and Customer; for any other object type they stay null. MakeWordReport fills a
 * user-info placeholder whose key is the same constant that MakeWordReportTemplate writes into
 * templates. AddFile, DeleteFile and GetList go through OpenXmlManagerDAL, and AddFile turns its
 * numeric result into an exception.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Common;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using ZalvoLio.Frame.WordReport;
using DoddleReport;
using System.Linq.Expressions;

using System.Data;
using System.IO;
using DoddleReport.OpenXml;
using OfficeOpenXml;
using OfficeOpenXml.Style;



namespace ZalvoLio.PubBusiness.OpenXml
{
    public class OpenXmlManager
    {
      #region Singleton
        private static OpenXmlManager _instance = null;
        private static object s_lock = new object();
        public static OpenXmlManager Instance
        {
            get
            {
                // Fast path: once the instance exists, reads take no lock.
                if (null != _instance) return _instance;
                lock (s_lock)
                {
                    // Checked again inside the lock because another thread may have created the
                    // instance between the first check and acquiring the lock.
                    if (null == _instance) {
                        OpenXmlManager instance = new OpenXmlManager();
                        // Interlocked.Exchange publishes the fully built object with a memory
                        // fence, so threads on the unlocked fast path never see a partially
                        // constructed instance.
                        System.Threading.Interlocked.Exchange(ref _instance, instance);
                    }
                }

                return _instance;
            }
        }

        private CrmLogger _logger = null;
        OpenXmlManagerDAL _dal = null;
        /// <summary>
        /// With no access modifier the constructor is private, so Instance is the only way to
        /// obtain a manager.
        /// </summary>
        OpenXmlManager()
        {
            _logger = new CrmLogger();
            _dal = new OpenXmlManagerDAL();
        }
        #endregion

        /// <summary>
        /// Placeholder key written into templates and matched, lower-cased, by the value resolver
        /// in MakeWordReport to insert the current user's name.
        /// </summary>
        private const string _currentUserName = "currentusername";
        /// <summary>
        /// Display label shown for the current-operator field in generated templates.
        /// </summary>
        private const string _currentUserShowName = "当前操作员";

        /// <summary>
        /// 生成Word导出模版
        /// </summary>
        /// <param name="crmBiz"></param>
        /// <param name="master_filedset"></param>
        /// <param name="detail_filedset"></param>
        /// <param name="word_templeate_pathandname"></param>
        /// <param name="word_path"></param>
        /// <param name="word_name"></param>
        /// <param name="document_title"></param>
        /// <returns></returns>
        public bool MakeWordReportTemplate(CrmBizObjectType crmBiz,List<ConstDefineCustomSettingInfo> master_filedset,
            List<ConstDefineCustomSettingInfo> detail_filedset, string word_templeate_pathandname, 
            string word_path, string word_name, string document_title)
        {
            try
            {
                // The output folder must exist before the helper writes into it.
                if (!Directory.Exists(word_path)) Directory.CreateDirectory(word_path);



                // These lists remain null for object types other than Contact and Customer, and
                // the helper receives them as null.
                List<ReportField> masterfields = null;
                List<ReportField> detailfields = null;
                List<ReportField> userinfofields = null;

                //客户、联系人的Html编辑器和图片字段各一个固定处理
                if (crmBiz == CrmBizObjectType.Contact || crmBiz == CrmBizObjectType.Customer)
                {
                    if (master_filedset != null && master_filedset.Count > 0)
                    {
                        masterfields = new List<ReportField>();
                        foreach (var itemfield in master_filedset)
                        {
                            // Show types map as follows: HTML becomes Html, ImageInput becomes
                            // Image, and every other show type is exported as plain String. Every
                            // master field uses the SingleLine style.
                            ReportFiledDataType outputDataType = ReportFiledDataType.String;
                            if (itemfield.ShowType == FormFieldShowType.HTML)
                            {
                                outputDataType = ReportFiledDataType.Html;
                            }
                            else if (itemfield.ShowType == FormFieldShowType.ImageInput)
                            {
                                outputDataType = ReportFiledDataType.Image;
                            }


                            masterfields.Add(new ReportField(ReportFieldStyle.SingleLine)
                            {
                                FileName = itemfield.CoTableField,
                                DisplayName = itemfield.TagObjectValue,
                                FileType = outputDataType
                            });
                        }

                    }

                    if (detail_filedset != null && detail_filedset.Count > 0)
                    {
                        detailfields = new List<ReportField>();
                        foreach (var itemfield in detail_filedset)
                        {
                            // Detail fields are laid out as table columns and always exported as
                            // String, whatever their show type.
                            detailfields.Add(new ReportField(ReportFieldStyle.Table)
                            {
                                FileName = itemfield.CoTableField,
                                DisplayName = itemfield.TagObjectValue,
                                FileType = ReportFiledDataType.String
                            });
                        }
                    }


                    // This list holds a single centred field keyed by _currentUserName, so the
                    // template carries a slot for the operator's name.
                    userinfofields = new List<ReportField>();
                    userinfofields.Add(new ReportField(ReportFieldStyle.CenterLine)
                    {
                        FileName = _currentUserName,
                        DisplayName = _currentUserShowName,
                        FileType = ReportFiledDataType.String
                    });
                }

                // The full path is built by plain concatenation, so word_path must end with a
                // directory separator. For example, "C:\\out\\" plus "a.docx" gives
                // "C:\\out\\a.docx", while "C:\\out" would give "C:\\outa.docx". The detail fields
                // are wrapped in a one-element array.
                WordReportHelper.CreateReportDefaultStyle(word_templeate_pathandname,
                    word_path + word_name, document_title, userinfofields, masterfields,
                    new List<ReportField>[] { detailfields });

                // The only result is true; every failure reaches the caller as an exception.
                return true;

            }
            catch(Exception)
            {
                throw;
            }
        }


        #region Word导出

        /// <summary>
        /// 导出word
        /// </summary>
        /// <param name="crmBiz"></param>
        /// <param name="word_templeate_pathandname"></param>
        /// <param name="word_save_path"></param>
        /// <param name="word_save_name"></param>
        /// <param name="master_dt"></param>
        /// <param name="htmlorimage_filed"></param>
        /// <param name="detail_dt"></param>
        /// <param name="currentUser"></param>
        /// <param name="WebServerAppPath"></param>
        /// <returns></returns>
        public bool MakeWordReport(CrmBizObjectType crmBiz, string word_templeate_pathandname,
            string word_save_path, string word_save_name, DataTable master_dt,
            List<ConstDefineCustomSettingInfo> htmlorimage_filed, DataTable detail_dt,
            LoginUserInfo currentUser, string WebServerAppPath)
        {
            try
            {
                // Without the template file nothing can be filled, so the method stops with a
                // user-facing message asking for the export template to be configured.
                if (!File.Exists(word_templeate_pathandname))
                {
                    throw new Exception("请配置对应的导出模版后再执行导出操作。");
                }

                // The save path and file name are joined by concatenation, as in
                // MakeWordReportTemplate, so word_save_path needs a trailing separator.
                if (!Directory.Exists(word_save_path)) Directory.CreateDirectory(word_save_path);

                List<ReportField> htmlOrImageFields = null;

                //客户、联系人的Html编辑器和图片字段各一个固定处理
                if (crmBiz == CrmBizObjectType.Contact || crmBiz == CrmBizObjectType.Customer)
                {
                    // Html and image fields are classified the same way as in
                    // MakeWordReportTemplate, so the helper knows which master columns hold markup
                    // or image paths.
                    if (htmlorimage_filed != null && htmlorimage_filed.Count>0)
                    {
                        htmlOrImageFields = new List<ReportField>();
                        foreach (var itemfield in htmlorimage_filed)
                        {
                            ReportFiledDataType outputDataType = ReportFiledDataType.String;
                            if (itemfield.ShowType == FormFieldShowType.HTML)
                            {
                                outputDataType = ReportFiledDataType.Html;
                            }
                            else if (itemfield.ShowType == FormFieldShowType.ImageInput)
                            {
                                outputDataType = ReportFiledDataType.Image;
                            }
                            htmlOrImageFields.Add(new ReportField(ReportFieldStyle.SingleLine)
                            {
                                FileName = itemfield.CoTableField,
                                DisplayName = itemfield.TagObjectValue,
                                FileType = outputDataType
                            });
                        }

                    }
                }

                // Two callbacks go to the helper: the first turns a stored file path into a
                // physical path, and the second supplies values for named placeholders.
                WordReportHelper.MakeReport(word_templeate_pathandname, word_save_path + word_save_name,
                    master_dt, htmlOrImageFields,
                (fieldName, filePath) =>
                {

                    string path = "";
                    // A blank path yields "" instead of a mapped path.
                    if (!string.IsNullOrWhiteSpace(filePath))
                    {
                        // The path is resolved against the site root of the current web request.
                        // For example, "/upload/a.png" becomes MapPath("~/upload/a.png"). This
                        // needs a live HttpContext.
                        path = System.Web.HttpContext.Current.Server.MapPath("~" + filePath);
                    }
                    return path;
                },
                    (key) =>
                    {
                        string value = "";
                        // The comparison ignores case, so "CurrentUserName" also resolves to
                        // currentUser.Name. Any other key resolves to "".
                        var lowerKey = key.ToLower();
                        if (lowerKey == _currentUserName)
                        {
                            value = currentUser.Name;
                        }

                        return value;
                    }, WebServerAppPath, new DataTable[] { detail_dt });

                return true;

            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region 客户、联系人无模版导出配置


        public void AddFile(CrmBizObjectType obj, string templeateId, string filePath, string fileName,string creatorTypeId)
        {
           // The DAL returns 1 when five configuration files already exist for this object type
           // and template id, and 0 after a successful insert.
           int resultError= _dal.Add(obj, templeateId, filePath, fileName,creatorTypeId);
           switch (resultError)
            {
                case 1:
                    // Only code 1 is turned into an error. Any other code returns silently.
                    throw new Exception("一个模版最多能上传5个导出配置文件。");
           }
        }

        public void DeleteFile(int id)
        {
            // Removes one configuration row by its database ID.
            _dal.Delete(id);
        }
        public ListAndTotalCount<PrintToWordInfo> GetList(CrmBizObjectType obj, string templeateId)
        {
            DataTable dt = _dal.SelectList(obj, templeateId);
            List<PrintToWordInfo> listInfo = new List<PrintToWordInfo>();
            // A null or empty table yields an empty list, not null.
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    listInfo.Add(new PrintToWordInfo(dr));
                }
            }
            // TotalCount is simply the list size, because there is no paging.
            return new ListAndTotalCount<PrintToWordInfo>() { List = listInfo, TotalCount = listInfo.Count };

        }

        #endregion
    }
}
