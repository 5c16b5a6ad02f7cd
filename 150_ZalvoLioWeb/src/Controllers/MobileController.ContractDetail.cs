/*
 * Builds the mobile contract detail page for the contract identified by typeID. It reads the
 * current user's rights on that record to set secrecy, audit and sign flags, loads the mobile
 * field template and splits it into base fields (some column names remapped) and grouped sections,
 * then attaches annexes and CC lists to each progress record. Last, it flattens the contract
 * detail into a property-name-to-value dictionary with formatted money, dates and numbers and
 * renders the view with the detail model. An exception at any step sends the user to the error
 * page with its message.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.BLL;
using ZalvoLio.Comment;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System.Reflection;
using System.Net.Mail;

using Microsoft.Practices.EnterpriseLibrary.Logging;

using ZalvoLio.Frame.Const;
using ZalvoLio.Frame.BehindTask;



using ZalvoLio.Frame.Configuration;
using ZalvoLio.CheckAndSign;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

#endregion

namespace ZalvoLio.Web.Controllers
{
    public partial class MobileController : MobileBaseController
    {
        #region 合同详细

        /// <summary>
        /// Only typeID drives the lookups; the other query values are copied into ViewBag unchanged
        /// for the view to use.
        /// </summary>
        [HttpGet]
        public ActionResult ContractDetail(string typeID, string returnUrl = "", string returnPage = "", string toDoType = "", string IsOnlyIncludeNotReadMessage = "")
        {
            ViewBag.ReturnUrl = returnUrl;
            ViewBag.ReturnPage = returnPage;
            ViewBag.ToDoType = toDoType;
            ViewBag.ReadMessage = IsOnlyIncludeNotReadMessage;


            try
            {
                var m_mgr = ConfigBuilder.Create<ContractConfigInfo>(true);


                //权限识别
                RightManager rightMgr = new RightManager();
                // opRight comes back as a bit set of OperationRightType flags, and creatorTypeId
                // as the record creator's ID.
                int opRight = 0;
                string creatorTypeId = "";
                rightMgr.GetSingleRecordRight(CrmBizObjectType.Contract, RightModuleOpType.View, RightModuleViewType.LeftMine, typeID, out opRight, out creatorTypeId);
                OperationRightType currOpRightType = (OperationRightType)opRight;
                // Each test needs the flag's bits all set; secrecy is also granted when the
                // current user created the record, even if the SeeSecrecy bit is missing.
                ViewBag.SeeSecret = (currOpRightType & OperationRightType.SeeSecrecy) == OperationRightType.SeeSecrecy || creatorTypeId == CurrentUserInfo.TypeID;
                ViewBag.isCheck = (currOpRightType & OperationRightType.Audit) == OperationRightType.Audit;
                ViewBag.isSign = (currOpRightType & OperationRightType.SignPerson) == OperationRightType.SignPerson;

                //获取合同关联会审配置
                GetContractRelationCheckSign(typeID);

                // The query only narrows by object type and mobile usage; the three trailing
                // arguments are passed as null.
                List<ConstDefineCustomSettingInfo> fieldCustsetList = new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter
                {
                    CobjectType = CrmBizObjectType.Contract
                    ,
                    TemplateUsedType = FieldTemplateUsedType.Mobile
                }, null, null, null);

                //需排除的字段
                List<ConstDefineCustomSettingInfo> baseFields = fieldCustsetList.FindAll(item => item.Flag != FormFieldFlagType.Mobile && item.TagObjectName != "合同产品" && item.TagObjectName != "合同条款" && item.TagObjectName != "TAG_Contract_Append1" && item.TagObjectName != "TAG_Contract_Append2" && item.TagObjectName != "TAG_Contract_Excutor" && item.TagObjectName != "TAG_Contract_Receiver" && item.TagObjectName != "TAG_Contract_CreateDate" && item.TagObjectName != "TAG_Contract_CreatorName");

                // These four grouped sections are rendered apart from baseFields, which excludes
                // them plus the executor, receiver, create date and creator name tags and any
                // field flagged Mobile; oterFields does not check Flag.
                List<ConstDefineCustomSettingInfo> oterFields = fieldCustsetList.FindAll(item => item.TagObjectName == "合同条款" || item.TagObjectName == "合同产品" || item.TagObjectName == "TAG_Contract_Append1" || item.TagObjectName == "TAG_Contract_Append2");

                // The rename mutates the shared template items in place, pointing columns at
                // detail-model names; for example ContractMoney becomes Amount, which is a
                // ValueDicts key formatted as currency below.
                baseFields.ForEach(item =>
                {
                    switch (item.CoTableField)
                    {
                        case "OrderOfSign":
                            item.CoTableField = "CheckTypeName";
                            break;
                        case "CustName":
                            item.CoTableField = "CoInterunit_Name";
                            break;
                        case "EmployeeName":
                            item.CoTableField = "SignEmployeeName";
                            break;
                        case "StatusName":
                            item.CoTableField = "ExecuteStatusName";
                            break;
                        case "ContractMoney":
                            item.CoTableField = "Amount";
                            break;
                        case "TypeName":
                            item.CoTableField = "ClassName";
                            break;
                    }
                });
                ViewBag.baseFields = baseFields;
                ViewBag.oterFields = oterFields;

                //附件
                var annexmgr = new AnnexManager();
                //纪要
                var contractM = new ContractManager();
                ViewBag.ContractRecord = contractM.GetProgressRecordList(typeID);
                // ViewBag is dynamic, so the cast to ContractProgressRecordInfo happens at run
                // time for each element.
                foreach (ContractProgressRecordInfo item in ViewBag.ContractRecord)
                {
                    item.AnnexList = annexmgr.GetList(new AnnexFilter { CobjectType = CrmBizObjectType.ContractRecord, CobjectTypeID = item.ID.ToString() });

                    // ID.Value needs a non-null ID; a null one throws InvalidOperationException,
                    // which the catch below turns into the error page.
                    item.ccList = contractM.GetProgressRecord_CCList(typeID, item.ID.Value);
                }

                //获取最新值
                Dictionary<string, object> ValueDicts = new Dictionary<string, object>();
                // A null result fails at the first property read and ends on the error page.
                ContractDetail _info = contractM.GetConractDetails(typeID);
                // Every public instance property becomes a key; Add throws if a name repeats.
                PropertyInfo[] propertys = typeof(ContractDetail).GetProperties(BindingFlags.Public | BindingFlags.Instance);
                foreach (PropertyInfo item in propertys)
                {
                    // Nulls become empty strings; Amount uses the current culture's currency
                    // format, so 1234.5 shows as "$1,234.50" under en-US, dates use yyyy-MM-dd and
                    // Num1 to Num3 use N2, giving "1,234.50". Other properties keep their raw
                    // values via reflection.
                    if (item.Name == "Amount") ValueDicts.Add(item.Name, _info.Amount.HasValue ? _info.Amount.Value.ToString("C2") : "");
                    else if (item.Name == "SignDate") ValueDicts.Add(item.Name, _info.SignDate.HasValue ? _info.SignDate.Value.ToString("yyyy-MM-dd") : "");
                    else if (item.Name == "NullityDate") ValueDicts.Add(item.Name, _info.NullityDate.HasValue ? _info.NullityDate.Value.ToString("yyyy-MM-dd") : "");
                    else if (item.Name == "Date1") ValueDicts.Add(item.Name, _info.Date1.HasValue ? _info.Date1.Value.ToString("yyyy-MM-dd") : "");
                    else if (item.Name == "Date2") ValueDicts.Add(item.Name, _info.Date2.HasValue ? _info.Date2.Value.ToString("yyyy-MM-dd") : "");
                    else if (item.Name == "Num1") ValueDicts.Add(item.Name, _info.Num1.HasValue ? _info.Num1.Value.ToString("N2") : "");
                    else if (item.Name == "Num2") ValueDicts.Add(item.Name, _info.Num2.HasValue ? _info.Num2.Value.ToString("N2") : "");
                    else if (item.Name == "Num3") ValueDicts.Add(item.Name, _info.Num3.HasValue ? _info.Num3.Value.ToString("N2") : "");
                    else ValueDicts.Add(item.Name, item.GetValue(_info, null));
                }
                ViewBag.ValueDicts = ValueDicts;

                ViewBag.CommentList = contractM.GetCommentList(typeID);

                return View(_info);
            }
            catch (Exception exp)
            {

                // Only the exception message is forwarded; the stack trace is not passed on here.
                return RedirectToErrorPage(exp.Message);
            }
        }

        #endregion
    }
}
