/*
 * Lists the employees the current user has saved as selectable task creators, newest first. It
 * queries CRM_MySelectCreator joined to active employees and returns the query result directly; an
 * exception becomes a failed FetchResult with its message.
 */
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ZalvoLio.Mobile.Bll
{
    public class GetDefaultTaskCreator:BllBase 
    {
        public override FetchResult Excute(string cmdJson)
        {
            try
            {
                CmdLight cmdObj=JsonConvert.DeserializeObject<CmdLight>(cmdJson);
                CmdWrapper cmd=CmdHelper.CommandText<LightEmployeeInfo>();
                cmd.Parameters=new List<DbParam>()
                {
                    CmdHelper.CreateParam("@EmployeeTypeID",this.CurrentUser.TypeID,DataType.String,ParamDirection.Input,1)
                };
                // Only selections whose employee is active are returned, ordered by selection ID
                // descending. The selected employee's type id is exposed as TypeID to fill
                // LightEmployeeInfo.
                cmd.Text=@"SELECT 
                                    s.ID, l.Name, s.SelectedTypeID as TypeID 
                                FROM 
                                    dbo.CRM_MySelectCreator s 
                                INNER JOIN  dbo.CRM_Employee l ON s.SelectedTypeID = l.TypeID 
                                    WHERE s.OwnerTypeID = @EmployeeTypeID  AND l.IsActive=1  ORDER BY s.ID DESC";
                return DbContext.Execute(cmd);
            }
            catch(Exception e)
            {
                return (new FetchResult() { 
                IsSuccess=false,
                Msg=e.Message
                });
            }
        }
    }
}
