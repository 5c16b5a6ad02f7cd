/*
 * Looks up the user whose EmployeeId equals the token's id. It builds a fresh text-query wrapper
 * that keeps the caller's EntityType and hands it to DbContext.Execute.
 */
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Map
{
  class Login : FetchBase 
  {
    public override FetchResult Execute(CmdWrapper wrapper)
    {
      /// 检验用户

      CmdWrapper wp = new CmdWrapper ();

      wp.FetchType = FetchType.Fetch;
      wp.CmdType = CmdType.Text;
      wp.EntityType = wrapper.EntityType;
      // Department and branch names come from two joins on tx_Department; the branch is the
      // department row named by d.BranchId. IsLeave is true when the user holds any role flagged
      // isadmin.
      wp.Text = " SELECT c.Id,c.EmployeeId,c.Name,c.Password,c.DepartmentId,c.IsLogin, d.name AS DepartmentName,d.BranchId,e.Name AS BranchName, CASE (SELECT COUNT(*) FROM TX_RoleUser a,TX_Role b WHERE a.roleid=b.id AND b.isadmin=1 AND a.userId=c.id)  WHEN 0 THEN CAST(0 AS BIT) ELSE CAST(1 AS BIT) END AS IsLeave FROM TX_User c LEFT JOIN tx_Department d ON c.DepartmentId=d.Id  LEFT JOIN  tx_Department e ON e.Id=d.BranchId  WHERE  EmployeeId=@Id ";
      
      wp.Parameters = new List<DbParam>();
      wp.Parameters.Add(CmdHelper.CreateParam("@id", wrapper.Token.Id, ZalvoLio.Mobile.Model.DataType.String, ParamDirection.Input, 1));
      
      return DbContext.Execute(wp);
    }
  }
}
