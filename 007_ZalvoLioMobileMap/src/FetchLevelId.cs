/*
 * Asks the pg_GetTreeId stored procedure for a tree id, passing the wrapper's DbId and DbTable as
 * inputs. The string output, declared with room for 1000 characters, is returned in Tag.
 */
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace ZalvoLio.Mobile.Map
{
  class FetchLevelId : FetchBase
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

        DbCommand cmd = db.GetStoredProcCommand("pg_GetTreeId");

        db.AddInParameter(cmd, "@id", DbType.String, wrapper.DbId);
        db.AddInParameter(cmd, "@table", DbType.String, wrapper.DbTable);

        db.AddOutParameter(cmd, "@resultId", DbType.String, 1000);

        db.ExecuteNonQuery(cmd);

        DbParameter paramResult = cmd.Parameters["@resultId"];

        // Tag is null when the procedure leaves @resultId as a database null, because the as-cast
        // only keeps strings.
        result.Tag = paramResult.Value as string;
        result.IsSuccess = true;

        conn.Close();
      }

      return result;
    }
  }
}
