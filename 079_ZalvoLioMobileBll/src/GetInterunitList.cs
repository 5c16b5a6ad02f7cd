/*
 * Lists trading units for the mobile client, paged and filtered by scope and keyword, with secret
 * contact fields hidden. Excute maps the requested type to the procedure's style value and calls
 * getinterunitlist. It then reshapes each row into an anonymous object with Id, Name, Tel and
 * Address. getinterunitlist runs the list procedure. For each row the user cannot see in full, it
 * loads that row's template fields and blanks the telephone or address fields marked secret. The
 * blanking has to finish before Excute builds Tel and Address, because those values are copied
 * straight from the row fields.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using Newtonsoft.Json;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.PubBusiness.Template;

namespace ZalvoLio.Mobile.Bll
{
    // 获得往来单位列表。
    public class GetInterunitList : BllBase
    {
        // (0)_int查询类型，1是所有，2是我的，3是下属。keyWords(1)关键字 。
        public override FetchResult Excute(string cmdJson)
        {
            FetchResult fetchResult = null;
            CmdLight cmd = JsonConvert.DeserializeObject<CmdLight>(cmdJson);
            // A type value that is not a string becomes null here and falls to the default branch.
            // A missing key throws, and nothing in this method catches it.
            string type = (cmd.Parameters as IDictionary<string, object>)["type"] as string;
            // The keyword is optional. An absent key gives an empty string, which is still sent to
            // the procedure as the keyword filter.
            string keyWords = (cmd.Parameters as IDictionary<string, object>).ContainsKey("keyWords")
                ? (cmd.Parameters as IDictionary<string, object>)["keyWords"].ToString() : string.Empty;
            // The page number and size arrive as ints on the command, become strings here, and are
            // later bound to Int32 parameters.
            string pageIndex = cmd.PageIndex.ToString();
            string pageSize = cmd.PageSize.ToString();
            string style = "";
            // Type 1 maps to an empty style, type 2 to "2" and type 3 to "1". Any other value,
            // null included, ends the call with a failed result before the database is touched.
            switch (type)
            {
                case "1":
                    style = "";
                    break;
                case "2":
                    style = "2";
                    break;
                case "3":
                    style = "1";
                    break;
                default:
                    fetchResult = new FetchResult { IsSuccess = false, Msg = "未知查询类型。" };
                    return fetchResult;
            }
            fetchResult = getinterunitlist(style, keyWords, pageIndex, pageSize);
            // Entities is replaced by a new list of anonymous objects, so callers see only Id,
            // Name, Tel and Address, not the full row.
            List<object> lstWeightInterunitListInfo = fetchResult.Entities;
            if (lstWeightInterunitListInfo != null)
            {
                fetchResult.Entities = new List<object>();
                // Tel joins both numbers with a comma when Telephone has text. For example,
                // Telephone "A" with mobile "B" gives "A,B", while a blank Telephone with mobile
                // "B" gives just "B".
                foreach (WeightInterunitListInfo wi in lstWeightInterunitListInfo)
                {
                    (fetchResult.Entities as List<object>).Add(
                        new { Id = wi.TypeId, Name = wi.Name, Tel = string.IsNullOrWhiteSpace(wi.Telephone) ? wi.InterunitMobilePhone : wi.Telephone + "," + wi.InterunitMobilePhone, Address = wi.FullAddress }
                    );
                }
            }
            return fetchResult;
        }

        /// <summary>
        /// 获得往来单位列表。
        /// </summary>
        /// <param name="Style">空是全部，2是我的，1是下属。</param>
        /// <param name="keyWords">关键字</param>
        /// <returns></returns>
        private FetchResult getinterunitlist(string Style, string keyWords, string pageIndex, string pageSize)
        {
            // The keyword passes through ReplaceSqlInjectChar before it reaches the procedure.
            // Every other filter is a fixed empty, null or constant value. Only the keyword, the
            // employee TypeID, the style and the paging change between calls.
            CmdWrapper cmd = CmdHelper.CommandProc<WeightInterunitListInfo>();
            cmd.Text = "spCRM_InterunitList_2";
            cmd.Parameters = new List<DbParam>
            {
                //总体检索
                CmdHelper.CreateParam("@chvKeywords",keyWords.ReplaceSqlInjectChar(),DataType.String,ParamDirection.Input),
                //查询方式 为，0000、00001(按编辑权限查询) 或 00010(生成报表)
                CmdHelper.CreateParam("@chvStyle","00001",DataType.String,ParamDirection.Input),
                //templet
                CmdHelper.CreateParam("@chvTemplet",String.Empty,DataType.String,ParamDirection.Input),
                //创建时间的上下限
        		CmdHelper.CreateParam("@dtmDateLowerLimit",null,DataType.DateTime,ParamDirection.Input),
                CmdHelper.CreateParam("@dtmDateUpperLimit",null,DataType.DateTime,ParamDirection.Input),
                //modifytime时间上下限
        		CmdHelper.CreateParam("@dtmDateLowerLimitModify",null,DataType.DateTime,ParamDirection.Input),
                CmdHelper.CreateParam("@dtmDateUpperLimitModify",null,DataType.DateTime,ParamDirection.Input),
                //转档时间
                CmdHelper.CreateParam("@dtmStartMoveDate",null,DataType.DateTime,ParamDirection.Input),
                CmdHelper.CreateParam("@dtmEndMoveDate",null,DataType.DateTime,ParamDirection.Input),
                //Classification
                CmdHelper.CreateParam("@intClassification1",String.Empty,DataType.String,ParamDirection.Input),
                CmdHelper.CreateParam("@intClassification2",String.Empty,DataType.String,ParamDirection.Input),
                CmdHelper.CreateParam("@intClassification3",String.Empty,DataType.String,ParamDirection.Input),
                CmdHelper.CreateParam("@intClassification4",String.Empty,DataType.String,ParamDirection.Input),
                CmdHelper.CreateParam("@intClass",String.Empty,DataType.String,ParamDirection.Input),
                CmdHelper.CreateParam("@intIsSigned",-1,DataType.Int32,ParamDirection.Input),
                //部门,创建人,员工类别
                CmdHelper.CreateParam("@chvDepartment",String.Empty,DataType.String,ParamDirection.Input),
                CmdHelper.CreateParam("@chvCreatorName",String.Empty,DataType.String,ParamDirection.Input),
                CmdHelper.CreateParam("@chvEmployeeTypeID",CurrentUser.TypeID,DataType.String,ParamDirection.Input),
                //排序字段
                CmdHelper.CreateParam("@sortColumn",String.Empty,DataType.String,ParamDirection.Input),
                CmdHelper.CreateParam("@sortOrder",String.Empty,DataType.String,ParamDirection.Input),
                //是否为垃圾数据
                CmdHelper.CreateParam("@chvDelFlag","0",DataType.String,ParamDirection.Input),
                //客户来源、客户状态、销售阶段
                CmdHelper.CreateParam("@strClassification6",String.Empty,DataType.String,ParamDirection.Input),
                CmdHelper.CreateParam("@strClassification7",String.Empty,DataType.String,ParamDirection.Input),
                CmdHelper.CreateParam("@strClassification8",String.Empty,DataType.String,ParamDirection.Input),
                //区域
                CmdHelper.CreateParam("@Region1",null,DataType.Int32,ParamDirection.Input),
                CmdHelper.CreateParam("@Region2",null,DataType.Int32,ParamDirection.Input),
                CmdHelper.CreateParam("@Region3",null,DataType.Int32,ParamDirection.Input),
                CmdHelper.CreateParam("@Region4",null,DataType.Int32,ParamDirection.Input),

                CmdHelper.CreateParam("@ManagerTypeID",String.Empty,DataType.String,ParamDirection.Input),
                //自定义检索
                CmdHelper.CreateParam("@chvCustormCondition",String.Empty,DataType.String,ParamDirection.Input),
                //动态字段
                CmdHelper.CreateParam("@DynamicFields",String.Empty,DataType.String,ParamDirection.Input),
                CmdHelper.CreateParam("@nocontact",null,DataType.Int32,ParamDirection.Input),
                CmdHelper.CreateParam("@contact",null,DataType.Int32,ParamDirection.Input),
                CmdHelper.CreateParam("@nochange",null,DataType.Int32,ParamDirection.Input),
                CmdHelper.CreateParam("@change",null,DataType.Int32,ParamDirection.Input),

                CmdHelper.CreateParam("@IsAudit",1,DataType.Int32,ParamDirection.Input),//是否审批中数据

                CmdHelper.CreateParam("@intPageNo",pageIndex,DataType.Int32,ParamDirection.Input),
                CmdHelper.CreateParam("@intCount",pageSize,DataType.Int32,ParamDirection.Input),
                CmdHelper.CreateParam("@style",Style,DataType.String,ParamDirection.Input),
                CmdHelper.CreateParam("@returnAll",0,DataType.Int32,ParamDirection.Input),
                CmdHelper.CreateParam("@OnlyModifyData",false,DataType.Boolean,ParamDirection.Input),//对修改过的数据导出
                CmdHelper.CreateParam("@DataPage",string.Empty,DataType.String,ParamDirection.Input),
                CmdHelper.CreateParam("@TotalCount",0,DataType.Int32,ParamDirection.Output)
            };
            // @TotalCount is declared as an output parameter, but this method reads only Entities
            // from the result.
            FetchResult fetchResult = DbContext.Execute(cmd);
            // A null result or zero rows is returned unchanged, with no rights checks.
            if (fetchResult != null && fetchResult.Entities.Count > 0)
            {
                RightManager rm = new RightManager(this.CurrentUser);
                // Each row gets its own rights lookup and, when restricted, its own template
                // query, so the work grows with the page size.
                foreach (WeightInterunitListInfo wi in fetchResult.Entities)
                {
                    // Declared inside the loop, so each row starts from 0 and an empty creator
                    // before the lookup fills them in.
                    string creatorTypeID = "";
                    int opRight = 0;
                    // When the user lacks bit 1024 and did not create the record, the row's
                    // telephone and address fields are blanked. Example: opRight 1025 keeps them
                    // visible, and 1023 blanks them unless the user is the creator.
                    rm.GetSingleRecordRight(CrmBizObjectType.Interunit, RightModuleOpType.Query, RightModuleViewType.SelfIncharge, wi.TypeId, false, out opRight, out creatorTypeID);
                    if ((opRight & (int)OperationRightType.SeeSecrecy) != (int)OperationRightType.SeeSecrecy && creatorTypeID != CurrentUser.TypeID)
                    {
                        // Template fields are loaded only for restricted rows, keyed by that row's
                        // UsetempletID. A field can therefore be secret in one unit's template and
                        // not in another's.
                        TemplateFieldManager tfm = new TemplateFieldManager(this.CurrentUser);
                        FieldTemplateListQueryFilter query = new FieldTemplateListQueryFilter();
                        query.CobjectType = CrmBizObjectType.Interunit;
                        query.FieldType = FieldTemplateFieldType.SearchResult;
                        query.TemplateId = wi.UsetempletID;
                        query.TemplateUsedType = FieldTemplateUsedType.DetailRecordPreview;
                        // Only the telephone and Field1 tags are kept, and the two are then tested
                        // separately, each on its first match.
                        List<ZalvoLio.Model.ConstDefineCustomSettingInfo> lstSecrecyField = tfm.GetFieldList(query).FindAll(
                            indexItem => indexItem.TagObjectName == "TAG_INTERUNIT_TELEPHONE" || indexItem.TagObjectName == "TAG_INTERUNIT_FIELD1");
                        if (lstSecrecyField != null)
                        {
                            List<ZalvoLio.Model.ConstDefineCustomSettingInfo> fieldPhone = lstSecrecyField.FindAll(indexItem => indexItem.TagObjectName == "TAG_INTERUNIT_TELEPHONE");
                            // Since && binds before ||, the phone fields are cleared when the
                            // telephone field is marked secret (IsSecrecy 1) or is absent from
                            // this template's list. IsSecrecy 0, or no value, keeps them.
                            if (fieldPhone != null && fieldPhone.Count > 0 && (fieldPhone[0].IsSecrecy.HasValue && fieldPhone[0].IsSecrecy.Value == 1)
                                || (fieldPhone == null || fieldPhone.Count == 0))
                            {
                                // Telephone and InterunitMobilePhone are both cleared, so the
                                // projected Tel cannot reveal the hidden field.
                                wi.Telephone = "";
                                wi.InterunitMobilePhone = "";
                            }
                            // The address check mirrors the phone check. If Field1 is secret or
                            // absent, both Field1 and FullAddress are cleared, and FullAddress is
                            // what Excute returns as Address.
                            List<ZalvoLio.Model.ConstDefineCustomSettingInfo> fieldAddr = lstSecrecyField.FindAll(indexItem => indexItem.TagObjectName == "TAG_INTERUNIT_FIELD1");
                            if (fieldAddr != null && fieldAddr.Count > 0 && (fieldAddr[0].IsSecrecy.HasValue && fieldAddr[0].IsSecrecy.Value == 1)
                                || (fieldAddr == null || fieldAddr.Count == 0))
                            {
                                wi.Field1 = "";
                                wi.FullAddress = "";
                            }
                        }
                        else
                        {
                            wi.Telephone = "";
                            wi.Field1 = "";
                            wi.FullAddress = "";
                        }
                    }
                }
            }
            // Rows go back with any blanked fields already in place, ready for Excute to project.
            return fetchResult;
        }
    }
}
