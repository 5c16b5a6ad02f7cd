/*
 * Pages through employees, starting from a fixed filter over department "001" that includes admins
 * and the current user and keeps only active staff. The keyword, exclusion list, employee type and
 * object type from the command adjust that filter. UtilityManager.SelectEmployee runs the filter
 * and returns its FetchResult, and any exception becomes a failed result with the message.
 */
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model;
using ZalvoLio.Model;
using Newtonsoft.Json;
using System;
using EmployeeSearchFilter = ZalvoLio.Mobile.Model.EmployeeSearchFilter;

namespace ZalvoLio.Mobile.Bll
{
    /// <summary>
    /// 获取指定范围内的员工数据。
    /// </summary>
    public class GetEmployeeInfo : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            try
            {
                var cmd = JsonConvert.DeserializeObject<CmdLight>(cmdJson);

                #region 构造过滤条件
                //关键字
                string keyWords = string.Empty;
                if (cmd.Parameters.ContainsKey("keyWords") && !string.IsNullOrWhiteSpace(cmd.Parameters["keyWords"].ToString()))
                {
                    keyWords = cmd.Parameters["keyWords"] as string;
                }

                //对象类型
                CrmBizObjectType objectType = (CrmBizObjectType)Convert.ToInt32(cmd.Parameters["objectType"] as string);

                //人员类型
                EmployeeType employeeType = (EmployeeType)Convert.ToInt32(cmd.Parameters["employeeType"] as string);

                //排除ID
                string excludeTypeIDs = string.Empty;
                // Object and employee types go through as string first, and Convert.ToInt32 turns
                // a null string into 0, so a non-string value becomes the enum member with value 0
                // instead of throwing. excludeTypeIDs stays empty when the key is absent but
                // becomes null when the value is not a string.
                if (cmd.Parameters.ContainsKey("excludeTypeIDs"))
                {
                    excludeTypeIDs = cmd.Parameters["excludeTypeIDs"] as string;
                }

                //加载此次取出的员工范围，作为过滤条件出现。
                EmployeeSearchFilter search = new EmployeeSearchFilter()
                {
                    PageIndex = cmd.PageIndex,
                    PageSize = cmd.PageSize,
                    CurrentUserID = CurrentUser.TypeID,
                    DepartmentID = "001",
                    IncludeAdmin = true,
                    Includeself = true,
                    OnlyHasCheckRight = false,
                    Keywords = keyWords,
                    OnlyActive = true,
                    OnlyOperator = EmployeeType.ConcernPerson != employeeType,
                    EmployeeClassID = null,
                    ExcludeIds = excludeTypeIDs,
                    TotalCount = 0,
                    CheckRightTypeStr = string.Empty,
                    CommonPersonalGroupType = string.Empty,
                    CommonPersonalGroupID = null
                };

                // OnlyOperator is already true for every type except ConcernPerson. For Operator
                // lookups on Fee, Contract or Price objects the search also requires the named
                // check right, e.g. Operator with Contract sets ContractOper. Any other object
                // type keeps OnlyHasCheckRight false.
                if (employeeType == EmployeeType.Operator)
                {
                    if (objectType == CrmBizObjectType.Fee)
                    {
                        search.OnlyHasCheckRight = true;
                        search.CheckRightTypeStr = "FeeManageOper";
                    }
                    else if (objectType == CrmBizObjectType.Contract)
                    {
                        search.OnlyHasCheckRight = true;
                        search.CheckRightTypeStr = "ContractOper";
                    }
                    else if (objectType == CrmBizObjectType.Price)
                    {
                        search.OnlyHasCheckRight = true;
                        search.CheckRightTypeStr = "PriceOper";
                    }
                }
                #endregion

                // Paging comes straight from the command, and TotalCount starts at 0 in the
                // filter.
                return UtilityManager.SelectEmployee(search);
            }
            catch (Exception ex)
            {
                return new FetchResult()
                {
                    IsSuccess = false,
                    Msg = ex.Message
                };
            }
            
        }
    }
}
