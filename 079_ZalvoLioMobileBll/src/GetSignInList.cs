/*
 * Returns sign-ins for the mobile client. Named parameters from the command are read into a
 * SignInFilter, and SignInManager fetches the matching records. Each record is flattened into a
 * mobile SignInInfo with formatted dates, zeros for missing numbers, and interunits as TypeID and
 * name pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Mobile.Map;
using Newtonsoft.Json;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Mobile.Model;
using ZalvoLio.Mobile.Model.Domain;
using ZalvoLio.Business.MyTask;

namespace ZalvoLio.Mobile.Bll
{
	public class GetSignInList:BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            var cmd = JsonConvert.DeserializeObject<CmdLight>(cmdJson);

            string creator = MobileParametersHandle.ReadString(cmd.Parameters, "Creator");
            DateTime? begindate = MobileParametersHandle.ReadDateTime(cmd.Parameters, "BeginDate");
            DateTime? enddate = MobileParametersHandle.ReadDateTime(cmd.Parameters, "EndDate");
            string department = MobileParametersHandle.ReadString(cmd.Parameters, "Department");
            // The date and int readers give nullable values; apart from range and order below,
            // they go into the filter exactly as read.
            int? usergroup = MobileParametersHandle.ReadInt(cmd.Parameters, "UserGroup");

            string keywords = MobileParametersHandle.ReadString(cmd.Parameters, "Keywords");

            string signInRange = MobileParametersHandle.ReadString(cmd.Parameters, "SignInRange");
            // A missing order becomes 0 and is passed to the filter as a string, so no Order
            // parameter gives SortOrder "0".
            int? order = MobileParametersHandle.ReadInt(cmd.Parameters,"Order");
            if (order == null)
            {
                order = 0;
            }

            var filter = new SignInFilter { Creator = creator, BeginDate = begindate, EndDate = enddate, Department = department };
            filter.Keywords = keywords;
            // A missing range means all sign-ins. Otherwise the text is converted to an int and
            // cast to the enum, so "2" becomes enum value 2. Convert.ToInt32 throws a
            // FormatException on non-numeric text.
            filter.SignInRange = signInRange==null ? SignInRageType.All : (SignInRageType)Convert.ToInt32(signInRange);
            filter.UserGroup = usergroup;
            filter.SortOrder = order.ToString();

            var entities = new SignInManager(base.CurrentUser).GetSignInList(filter);

            FetchResult re = new FetchResult();
            re.IsSuccess = true;
            re.Entities = new List<object>();
            foreach (var entity in entities)
            {
                // Nullable coordinates and counts fall back to 0, so the mobile model always gets
                // a number; for example, a null SupportAmount is sent as 0.
                re.Entities.Add(new Model.SignInInfo()
                {
                    Address = entity.Address,
                    CreateDate = entity.CreateDate.ToCommonFormat(),
                    Creator = entity.Creator,
                    CreatorName = entity.CreatorName,
                    Description = entity.Description,
                    HeadPhoto = entity.HeadPhoto,
                    ID = entity.ID,
                    Latitude = entity.Latitude ?? 0,
                    ReplyAmount = entity.ReplyAmount ?? 0,
                    SupportAmount = entity.SupportAmount ?? 0,
                    SupportID = entity.SupportID ?? 0,
                    TypeID = entity.TypeID,
                    Longitude = entity.Longitude??0,
                    ObjectType = (int)entity.ObjectType,
                    Annexs = entity.AnnexList,
                    InterunitList = entity.InterunitList.Select(b => new KeyValuePair<string, string>(b.TypeID, b.Name)).ToList()
                });
            }

            return re;
        }
    }
}
