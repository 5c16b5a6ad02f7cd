/*
 * Gets a new global number by calling the cp_GetGlobalNo stored procedure, which has one string
 * output parameter. The number is returned in Tag, with IsSuccess set.
 */
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace ZalvoLio.Mobile.Map
{
  class FetchId : FetchBase
  {
    public override FetchResult Execute(CmdWrapper wrapper)
    {
      FetchResult result = new FetchResult();
      Database db = DbHelper.CreateDatabase();

      using (var conn = db.CreateConnection())
      {
        if (conn.State != ConnectionState.Open)
        {
          conn.Open();
        }

        DbCommand cmd = db.GetStoredProcCommand("cp_GetGlobalNo");
        db.AddOutParameter(cmd, "@GlobalNo", DbType.String, 100);
        db.ExecuteNonQuery(cmd);
        DbParameter dbParam = cmd.Parameters["@GlobalNo"];
        // The as-cast keeps only strings, so a database null in the output becomes a null Tag.
        result.Tag = dbParam.Value as string;

        result.IsSuccess = true;

        conn.Close();
      }

      return result;
    }
  }
}
