/*
 * Sends a command wrapper to the FetchBase subclass chosen by its FetchType and returns that
 * subclass's result. The call goes through Excute, which first validates the wrapper and, for
 * server-side commands, generates the SQL before the subclass-specific Execute runs.
 */
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using ZalvoLio.Mobile.Model;
using ZalvoLio.Mobile.Model.Domain;
namespace ZalvoLio.Mobile.Map
{
    public class DbContext
    {
        public static FetchResult Execute(CmdWrapper cmd)
        {
            FetchBase f = null;
            switch (cmd.FetchType)
            {
                // FetchType.Excute maps to FetchExecute, which runs all of the listed commands in
                // one transaction.
                case FetchType.Excute://通用批量SQL查询
                    {
                        f = new FetchExecute();
                        break;  
                    }
                case FetchType.Fetch:
                    {
                        f = new Fetch(); 
                        break;  
                    }
                case FetchType.FetchId:
                    {
                        f = new FetchId();
                        break;
                    } 
                case FetchType.FetchLevelId:
                    {
                        f = new FetchLevelId();
                        break;
                    }
                case FetchType.FetchScalar:
                    {
                        f = new FetchScalar();
                        break;
                    }
                case FetchType.FetchSelf:
                    {
                        f = new FetchSelf();
                        break;
                    }
                case FetchType.Login:
                    {
                        f = new Login();
                        break;
                    }
                case FetchType.Save:
                    {
                        f = new Save();
                        break;
                    }
                case FetchType.Validate:
                    {
                        f = new FetchValidate();
                        break;
                    }
            }
            // When no case matches the FetchType, f stays null and the method returns null rather
            // than a failed FetchResult.
            return f != null ? f.Excute(cmd) : null;
        }
    }
}
