/*
 * Passes customer map settings through to a single InterunitMapManageDAL. That DAL is created once
 * per manager instance and shared by all three methods. Only SetMapName screens its input, and
 * none of the methods catch exceptions, so DAL errors reach the caller unwrapped.
 */
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.DAL;

namespace ZalvoLio.BLL
{
    public class InterunitMapManager : CrmBllBase
    {
        private InterunitMapManageDAL DAL;

        public InterunitMapManager()
        {
            DAL = new InterunitMapManageDAL();
        }

        /// <summary>
        /// 更新地图设置
        /// </summary>
        /// <param name="interunit"></param>
        /// <param name="mapName"></param>
        public void SetMapName(string interunit, string mapName)
        {
            // If either the interunit or the map name is null, empty or whitespace, the call
            // quietly does nothing.
            if (!string.IsNullOrWhiteSpace(interunit) && !string.IsNullOrWhiteSpace(mapName))
            {
                DAL.SetMapName(interunit, mapName);
            }
        }

        /// <summary>
        /// 获取客户定位信息
        /// </summary>
        /// <param name="interunit"></param>
        /// <returns></returns>
        public DataRow GetMap(string interunit)
        {
            // Whatever DataRow the DAL returns is handed back, with no check on interunit.
            return DAL.SelectMap(interunit);
        }

        /// <summary>
        /// 删除客户定位信息
        /// </summary>
        /// <param name="interunit"></param>
        public void RemoveMap(string interunit)
        {
            DAL.DeleteMap(interunit);
        }
    }
}
