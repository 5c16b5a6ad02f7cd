/*
 * Records a check-in for the current user from a mobile request. The first entity's description,
 * address and coordinates are copied into a new sign-in model stamped with the user and the
 * current time. That model is saved along with the keys of any linked interunits, and any attached
 * annexes are then tagged with the saved record's ID and stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Mobile.Map;
using Newtonsoft.Json;
using ZalvoLio.Mobile.Model;
using ZalvoLio.Model;
using ZalvoLio.Business.MyTask;
using ZalvoLio.Mobile.Model.Domain;
using ZalvoLio.PubBusiness.CommonBusiness;
using System.ComponentModel;

namespace ZalvoLio.Mobile.Bll
{
	public class AddSignIn:BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            var entity = JsonConvert.DeserializeObject<CmdLight<Model.SignInInfo>>(cmdJson).Entities.FirstOrDefault();
            if (entity == null)
            {
                return new FetchResult() { IsSuccess = false, Msg = "参数错误。" };
            }

            var model = new ZalvoLio.Model.SignInInfo() { Creator =base.CurrentUser.TypeID, CreateDate = DateTime.Now, Description = entity.Description, Longitude = entity.Longitude, Latitude = entity.Latitude, Address = entity.Address };

            // Stays null when no interunits are sent, so AddSignIn receives null rather than an
            // empty list.
            List<string> interunitList = null;
            if (entity.InterunitList != null && entity.InterunitList.Count > 0)
            {
                interunitList = entity.InterunitList.Select((item, i) => { return item.Key; }).ToList();
            }
            
            new SignInManager(base.CurrentUser).AddSignIn(model, interunitList);

            if (entity.Annexs != null && entity.Annexs.Count > 0)
            {
                AnnexManager mgr = new AnnexManager(base.CurrentUser);
                // Each annex is bound to the sign-in through model.ID, which is read only after
                // AddSignIn has run. Each one is also stamped with the current user and upload
                // time.
                entity.Annexs.ForEach(item => { item.CreatorTypeID = base.CurrentUser.TypeID; item.CoObjectTypeID = model.ID.ToString(); item.CoObject = CrmBizObjectType.SignIn; item.UploadTime = DateTime.Now; });
                mgr.Add(entity.Annexs);
            }

            return new FetchResult() { IsSuccess = true, Msg = "签到成功。" };
        }
    }
}
