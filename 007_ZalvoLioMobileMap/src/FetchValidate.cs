/*
 * Checks the token's id and password against tx_user. IsSuccess is set only when exactly one row
 * matches; without a token, the new result is returned unchanged.
 */
using System;
using System.Data;
using System.Data.Common;
using ZalvoLio.Mobile.Model;

namespace ZalvoLio.Mobile.Map
{
  class FetchValidate : FetchBase
  {
    public override FetchResult Execute(CmdWrapper wrapper)
    {
      FetchResult result = new FetchResult();

      if (wrapper.Token != null)
	{
	  Microsoft.Practices.EnterpriseLibrary.Data.Database db = DbHelper.CreateDatabase();

	  // Both values are passed as parameters rather than joined into the SQL text.
	  DbCommand cmd = db.GetSqlStringCommand("SELECT COUNT(*) FROM tx_user WHERE id=@id AND PassWord=@password ");
	  db.AddInParameter(cmd, "@id", DbType.String, wrapper.Token.Id);
	  db.AddInParameter(cmd, "@password", DbType.String, wrapper.Token.Password);

	  object obj = db.ExecuteScalar(cmd);
	  result.IsSuccess = (int)obj == 1;
	}

      return result;
    }
  }
}
