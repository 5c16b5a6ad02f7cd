/*
 * Looks up one record in crm.TaldaTro by id and compares its Status with
 * CrmServiceRequestStatus.Stage5 to choose the public type id of either InterunitInfo or
 * IndividualInfo, returning it in a one-column DataTable that holds one row, or no row when
 * nothing matches.
 */
using System.Linq;
using System.Web;
using System.Data.SqlClient;
using System.Data;

using ZalvoLio.Common;
using ZalvoLio.Common.EntLib;
using ZalvoLio.Common.Web;
using ZalvoLio.Business.Common;

using ZalvoLio.Frame.IPlugin;
using ZalvoLio.Frame.Plugin;
using ZalvoLio.Model;
using ZalvoLio.WeiXinWeb;
using ZalvoLio.Frame.WeixinQYH.ClientModel;
using ZalvoLio.Frame.WeixinQYH;
using ZalvoLio.WeiXinAppManager;
using System.Data.Common;
using ZalvoLio.Frame.Http;
using ZalvoLio.Frame.WeixinQYH.Client;
using ZalvoLio.PubBusiness.Common;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.Plugin.LorleVik;
using ZalvoLio.Business.InterunitManage;
using ZalvoLio.Business.ServiceManage;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.Const;
using ZalvoLio.Plugin.Communicate;
using ZalvoLio.Plugin.ServiceRequest;
using ZalvoLio.Plugin.QYHInterunitCircleMessage;
using ZalvoLio.WebCommon;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.Plugin.QYHInterunitCircleCommunicate;
using ZalvoLio.Plugin.TaldaTro;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.Plugin.QYHInterunitCircleCommunity;

namespace ZalvoLio.Plugin.QYHInterunitCircleDLL
{
    public partial class QYHInterunitCircleImp
    {
        /// <summary>
        /// 获取报修客户管理的客户类型（如果 serviceRequestStatusDT &lt; 5，返回企业，serviceRequestStatus >=5,个人）
        /// </summary>
        public DataTable GetInterunitTypeIdByServiceRequestId(int serviceRequestId)
        {
            string strSql = @"select * from crm.TaldaTro r where r.id = @Id";
            // The id is passed as a SqlParameter rather than concatenated into the SQL text.
            DataTable serviceRequestStatusDT = SqlHelper.GetDataTable(strSql,new SqlParameter("@Id",serviceRequestId));
            string interunitTypeId = "";
            // If the table is null or has no rows, interunitTypeId stays empty and the result
            // below ends up with no rows.
            if (serviceRequestStatusDT != null && serviceRequestStatusDT.Rows.Count > 0)
            {
                // Only the first row's Status is read; a value below Stage5 selects the
                // InterunitInfo type, and Stage5 or higher selects IndividualInfo.
                if (DBConvert.ToInt32(serviceRequestStatusDT.Rows[0]["Status"]) < CrmServiceRequestStatus.Stage5)
                {
                    interunitTypeId = RelationTypeHelper.Instance.ObjectPubTypeId<InterunitInfo>();
                }
                else
                {
                    interunitTypeId = RelationTypeHelper.Instance.ObjectPubTypeId<IndividualInfo>();
                }
            }
            // The InterunitTypeId column is added every time, so callers always get the same
            // schema even when there is no match.
            DataTable dtResult = new DataTable();
            dtResult.Columns.Add("InterunitTypeId");
            // A row is added only when a type id was resolved, so callers should check Rows.Count
            // before reading Rows[0].
            if (!string.IsNullOrEmpty(interunitTypeId))
            {
                DataRow dr = dtResult.NewRow();
                dr["InterunitTypeId"] = interunitTypeId;
                dtResult.Rows.Add(dr);
            }
            return dtResult;
        }
    }
}
