/*
 * Handles a mobile request to create a service record. The first entity in the JSON command goes
 * to ServiceManager.ServiceOperation together with its product list and relation data, and any
 * attached annexes are then saved through AnnexManager. The reply reports success either way, and
 * workflow details come back only when the operation state is 1.
 */
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Mobile.Map;
using Newtonsoft.Json;
using ZalvoLio.Business.ServiceManage;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.Model.Mobile;

namespace ZalvoLio.Mobile.Bll
{
	public class AddService : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            // Only the first entity in the command is used; an empty entity list yields null,
            // which the next check turns into a failed result.
            var entity = JsonConvert.DeserializeObject<CmdLight<ServiceInfoMobile>>(cmdJson).Entities.FirstOrDefault();
            if (entity == null)
            {
                return new FetchResult() { IsSuccess = false, Msg = "参数错误。" };
            }
            var operKey = "";
			int OperationState = 0;
			string WFInstanceTypeID = "";
			int TaskID = 0;
			CrmMsgSendResult msgResult = new CrmMsgSendResult();

			new ServiceManager(base.CurrentUser).ServiceOperation(operKey, entity, entity.ProductList, null, string.Empty, string.Empty, new RelationInfo() { Interunit = entity.Interunit, Signed = entity.Signed, Auditor = entity.Auditor }, out OperationState, out WFInstanceTypeID, out TaskID, ref msgResult);

            if (entity.Annexs != null && entity.Annexs.Count > 0)
            {
                AnnexManager mgr = new AnnexManager(base.CurrentUser);
                mgr.Add(entity.Annexs);
            }

            // State 1 makes the response carry the service's ids along with the workflow instance
            // type and task id that ServiceOperation returned through its out parameters.
            if (OperationState == 1)
            {
                return new FetchResult() { IsSuccess = true, Msg = "新增服务成功。", Entities = new List<object>() { new { entity.TypeID, entity.WFInstanceTypeId, OperationState, WFInstanceTypeID, TaskID } } };
            }
            else
            {
                return new FetchResult() { IsSuccess = true, Msg = "新增服务成功。" };
            }
            
        }
    }
}
