/*
 * Returns a page of contacts for the mobile list view. Execute reads the keyword, company filter
 * and paging from the command and runs the stored procedure built by CreateCmd. It blanks office
 * phone, mobile phone and job on each row when the template marks them confidential, then projects
 * every row into a small anonymous object. The total row count, read from the rows, is returned as
 * an out parameter so the client can page. Any exception replaces the whole result with an
 * unsuccessful one carrying the message.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Model;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.Common.Util;
using Newtonsoft.Json;
using LinkManInfo = ZalvoLio.Mobile.Model.LinkManInfo;

namespace ZalvoLio.Mobile.Bll
{
    /// <summary>
    /// 联系人列表
    /// </summary>
    public class GetLinkManList : BllBase
    {
        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="cmdJson">参数</param>
        /// <returns>结果</returns>
        public override FetchResult Excute(string cmdJson)
        {
            var dataResult = new FetchResult();
            try
            {
                var cmd = JsonConvert.DeserializeObject<CmdLight>(cmdJson);
                // A missing key gives the empty string, while a present non-string value becomes
                // null through the "as" cast.
                var keyWords = cmd.Parameters.ContainsKey("keyWords") ? cmd.Parameters["keyWords"] as string : string.Empty;
                var interunitTypeID = cmd.Parameters.ContainsKey("interunitTypeID") ? cmd.Parameters["interunitTypeID"] as string : string.Empty;
                // Paging values are handed over as strings and typed as Int32 parameters in
                // CreateCmd.
                string pageIndex = cmd.PageIndex.ToString();
                string pageSize = cmd.PageSize.ToString();
                dataResult = DbContext.Execute(CreateCmd(keyWords, pageIndex, pageSize, CurrentUser, interunitTypeID));
                #region 权限处理 联系人模板相关字段的权限

                #region 联系人编号的查看权限
                RightManager rightManager = new RightManager(CurrentUser);
                int opRight = 0;
                string creatorTypeId = "";

                #region 模板字段中是否使用联系人编号
                TemplateFieldManager fieldBll;
                FieldTemplateListQueryFilter fieldFilter = new FieldTemplateListQueryFilter();
                fieldBll = new TemplateFieldManager(CurrentUser);
                fieldFilter.CobjectType = CrmBizObjectType.LinkMan;
                fieldFilter.FieldType = FieldTemplateFieldType.List;
                fieldFilter.TemplateId = 1;
                fieldFilter.TemplateUsedType = FieldTemplateUsedType.Aimed;
                var constDefineNames = fieldBll.GetFieldList(fieldFilter);
                var isAnyLinkmanCode = constDefineNames.FindAll(indexItem => indexItem.TagObjectName == "TAG_LINKMAN_MOBILEPHONE");
                #endregion

                #endregion
                #region 处理联系人信息中的 是否显示 密级字段的值  2014年12月24日 11:17:34

                if (dataResult != null && dataResult.Entities.Count > 0)
                {
                    foreach (LinkManInfo info in dataResult.Entities)
                    {
                        // The out values are overwritten for each row, so after the loop they hold
                        // only the last row's right.
                        rightManager.GetSingleRecordRight(CrmBizObjectType.LinkMan, RightModuleOpType.View, RightModuleViewType.Core, info.TypeId,
                            out opRight, out creatorTypeId);
                        #region 处理密级
                        // The secrecy map is loaded again for every row, and since the checks
                        // below depend only on its keys, every row gets the same blanking.
                        var secrecyField = new TemplateFieldManager(CurrentUser).GetLinkmanSecrecyFields();
                        // Blanked values become empty strings; only these three properties are
                        // touched, whatever other keys the map holds.
                        if (secrecyField.ContainsKey("OfficePhone"))
                            info.OfficePhone = string.Empty;
                        if (secrecyField.ContainsKey("Mobilephone"))
                            info.MobilePhone = string.Empty;
                        if (secrecyField.ContainsKey("Job"))
                            info.Job = string.Empty;
                        #endregion
                    }
                }
                #endregion

                #region 返回总数
                // The fetched list is kept aside so the result's Entities can be refilled with
                // projections while it is iterated.
                List<object> entities = dataResult.Entities;
                int total = 0;
                if (entities != null)
                {
                    dataResult.Entities = new List<object>();
                    foreach (LinkManInfo entity in entities)
                    {
                        // The total comes from the first row whose RecordCount is positive and is
                        // then kept; for example, rows reporting 37 give 37. If no row has a
                        // positive count, or Entities is null, the total stays 0.
                        if (total <= 0)
                        {
                            total = entity.RecordCount;
                        }
                        // Each row is cut down to these nine properties, so no other LinkManInfo
                        // data reaches the client.
                        dataResult.Entities.Add(new
                        {
                            entity.TypeId, //类别ID
                            entity.Name,   //姓名
                            entity.MobilePhone,  //手机
                            entity.OfficeEMail,  //信箱
                            entity.InterunitTypeID,  //单位类别ID
                            entity.InterunitName,    //单位名称
                            entity.RecordCount,     //查询总条数
                            entity.Job,         //职务
                            entity.OfficePhone  //办公电话
                        });
                    }
                }
                // The total is returned under the shared total-count parameter name, and is set
                // even when it is 0.
                dataResult.OutParams = new List<OutParam>()
                {
                    new OutParam()
                    {
                        Name = Tool.PARAM_NAME_TOTAL_COUNT,
                        value = total
                    }
                };
                #endregion

                #endregion
            }
            catch (Exception ex)
            {
                // The catch discards any partial result built above.
                dataResult = new FetchResult
                {
                    IsSuccess = false,
                    Msg = ex.Message
                };
            }
            return dataResult;
        }

        /// <summary>
        /// Builds the stored procedure call, mapping its rows to LinkManInfo. Only the keyword,
        /// company id, current user's id and paging vary per call; every other filter is fixed to
        /// the values listed.
        /// </summary>
        private static CmdWrapper CreateCmd(string keyWords, string pageIndex, string pageSize, LoginUserInfo loginUser, string interunitTypeID)
        {
            var cmd = CmdHelper.CommandProc<LinkManInfo>();
            cmd.Text = "spCRM_Interunit_LinkManListAll_2";
            // The keyword passes through ReplaceSqlInjectChar before binding; the paging strings
            // are bound as Int32 and the user's TypeID as the employee filter.
            cmd.Parameters = new List<DbParam>()
            {
                CmdHelper.CreateParam("@chvKeywords", keyWords.ReplaceSqlInjectChar(), DataType.String),
                CmdHelper.CreateParam("@chvInterunitStyle", "00001", DataType.String),
                CmdHelper.CreateParam("@chvSex", string.Empty, DataType.String),
                CmdHelper.CreateParam("@intClassification1", null, DataType.Int32),
                CmdHelper.CreateParam("@chvInterunitTypeID", interunitTypeID, DataType.String),
                CmdHelper.CreateParam("@intInterunitClassification1", string.Empty, DataType.String),
                CmdHelper.CreateParam("@intInterunitClassification2", string.Empty, DataType.String),
                CmdHelper.CreateParam("@intInterunitClassification3", string.Empty, DataType.String),
                CmdHelper.CreateParam("@intInterunitClassification4", string.Empty, DataType.String),
                CmdHelper.CreateParam("@Inactive", null, DataType.Int32),
                CmdHelper.CreateParam("@chvCreatorTypeID", string.Empty, DataType.String),
                CmdHelper.CreateParam("@dtmDateLowerLimit", null, DataType.DateTime),
                CmdHelper.CreateParam("@dtmDateUpperLimit", null, DataType.DateTime),
                CmdHelper.CreateParam("@chvDepartment", string.Empty, DataType.String),
                CmdHelper.CreateParam("@chvEmployeeTypeID", loginUser.TypeID, DataType.String),
                CmdHelper.CreateParam("@exceludes", string.Empty, DataType.String),
                CmdHelper.CreateParam("@chvCustormCondition", string.Empty, DataType.String),
                CmdHelper.CreateParam("@chvDelFlag", "0", DataType.String),
                CmdHelper.CreateParam("@nPageSize", pageSize, DataType.Int32),
                CmdHelper.CreateParam("@chvPageNo", pageIndex, DataType.Int32),
                CmdHelper.CreateParam("@ISSLYear",new ChinaDateTime(DateTime.Now).Year , DataType.Int32),     //判断是否有SSL元，为了实现框上显示SSL及客户/联系人在公海中不能浏览
                CmdHelper.CreateParam("@returnAll", 0, DataType.Int32)
            };
            return cmd;
        }
    }
}
