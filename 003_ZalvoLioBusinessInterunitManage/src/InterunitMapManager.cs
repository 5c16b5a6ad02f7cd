/*
 * Business-layer wrapper that creates its own InterunitMapManageDAL per instance and forwards map
 * calls to it, filtering only the write path for blank input.
 */
using ZalvoLio.Model;
using System.Data;

namespace ZalvoLio.Business.InterunitManage
{
    public class InterunitMapManager : ZalvoLio.Common.CrmBllBase
    {
        private InterunitMapManageDAL DAL;

        public InterunitMapManager(LoginUserInfo user)
            : base(user)
        {
            DAL = new InterunitMapManageDAL();
        }
        public void SetMapName(string interunit, string mapName)
        {
            // A null, empty or whitespace-only key or name turns the call into a silent no-op:
            // nothing is written and no exception is raised.
            if (!string.IsNullOrWhiteSpace(interunit) && !string.IsNullOrWhiteSpace(mapName))
            {
                DAL.SetMapName(interunit, mapName);
            }
        }
        public DataRow GetMap(string interunit)
        {
            // No blank check happens here; null is returned when no map row exists.
            return DAL.SelectMap(interunit);
        }

        public void RemoveMap(string interunit)
        {
            DAL.DeleteMap(interunit);
        }
    }
}
