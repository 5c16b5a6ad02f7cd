/*
 * Lists employees for a mobile picker. The client's paged filter becomes an EmployeeSearchFilter
 * with fixed defaults, which is narrowed by a right check for fee, contract and price selections.
 * It is then handed to UtilityManager.SelectEmployee, whose result is returned as it is, and
 * exceptions become a failed result.
 */
using System;
using ZalvoLio.Common;
using ZalvoLio.Model;
using ZalvoLio.Model.Mobile;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model;
using ZalvoLio.Mobile.Model.Query;
using Newtonsoft.Json;
using ZalvoLio.PubBusiness.CommonBusiness;
using EmployeeSearchFilter = ZalvoLio.Mobile.Model.EmployeeSearchFilter;

namespace ZalvoLio.Mobile.Bll

{
    /// <summary>
    /// 通用树形服务
    /// </summary>
    public class GetEmployeeInfoList : BllBase
    {
        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="cmdJson"></param>
        /// <returns></returns>
        public override FetchResult Excute(string cmdJson)
        {
            try
            {
                //解析输入参数
                var jsonCmd = JsonConvert.DeserializeObject<CmdFilter<Mobile_EmployeeSearchFilter2>>(cmdJson);

                // The defaults take active users only and include the admin and the current user.
                // OnlyOperator is true for every EmployeeType except Customer, and the keywords,
                // excluded IDs and personal group come straight from the client filter.
                EmployeeSearchFilter filter = new EmployeeSearchFilter
                    {
                        PageIndex = jsonCmd.PageIndex,
                        PageSize = jsonCmd.PageSize,
                        CurrentUserID = CurrentUser.TypeID,
                        DepartmentID = "001",
                        IncludeAdmin = true,
                        Includeself = true,
                        OnlyHasCheckRight = false,
                        Keywords = jsonCmd.Filter.KeyWords,
                        OnlyActive = true,
                        OnlyOperator = jsonCmd.Filter.EmployeeType != EmployeeType.Customer,
                        EmployeeClassID = null,
                        ExcludeIds = jsonCmd.Filter.ExcludeTypeIDs,
                        TotalCount = 0,
                        CheckRightTypeStr = string.Empty,
                        CommonPersonalGroupType = null,
                        CommonPersonalGroupID = jsonCmd.Filter.PersonalGroupID
                    };

                // Only when employees are picked for a fee, contract or price object is the list
                // limited to holders of the matching operation right. Any other type or object
                // keeps OnlyHasCheckRight false and an empty right string.
                if (jsonCmd.Filter.EmployeeType == EmployeeType.Employee)
                {
                    if (jsonCmd.Filter.ObjectType == CrmBizObjectType.Fee)
                    {
                        filter.OnlyHasCheckRight = true;
                        filter.CheckRightTypeStr = "FeeManageOper";
                    }
                    else if (jsonCmd.Filter.ObjectType == CrmBizObjectType.Contract)
                    {
                        filter.OnlyHasCheckRight = true;
                        filter.CheckRightTypeStr = "ContractOper";
                    }
                    else if (jsonCmd.Filter.ObjectType == CrmBizObjectType.Price)
                    {
                        filter.OnlyHasCheckRight = true;
                        filter.CheckRightTypeStr = "PriceOper";
                    }
                }
                
                return (UtilityManager.SelectEmployee(filter));
            }
            catch (Exception ex)
            {
                // A missing Filter in the command makes the filter construction throw, which also
                // lands here.
                return new FetchResult() { IsSuccess = false, Msg = ex.Message };
            }
        }


    }
}
