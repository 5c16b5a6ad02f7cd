/*
 * Builds the Enterprise Library database for the configured database type and connection string.
 * It throws a BusinessException with code -1 when that string is empty or whitespace.
 */
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Frame.Db;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.Mobile.Map
{
  public static class DbHelper
  {
    public static Database CreateDatabase(string name = "")
    {
      string conn = Configuration.Instance.Setting.DBConfigInfo.ConStr;
      if (string.IsNullOrWhiteSpace(conn)) 
	{
	  throw new BusinessException(UILang.Base.CONNSTRING_ISEMPTY, null, -1);
	}
      return DbFactory.CreateDatabaseInstance(Configuration.Instance.Setting.DBConfigInfo.CurrDbType, conn);
    }
  }
}
