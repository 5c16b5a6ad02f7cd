/*
 * Data access behind LBSManager.NearObject. It runs spCRM_NearObject with the current employee's
 * TypeID, the filter's coordinates and address, the target object type and a keyword, and returns
 * the first result set. Errors are handled as in the other data-access classes: CrmCustomException
 * passes through, and database or other failures are logged and rethrown as ProgramException with
 * code -1.
 */
using System;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;

namespace ZalvoLio.PubBusiness.CommonBusiness
{
    internal class LBSManagerDAL : CrmDalBase
    {
        public DataTable NearObject(string curUserTypeId, ObjectAddressInfoFilter filter)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_NearObject"))
                {
                    DbInstance.AddInParameter(cmd, "@CurEmployeeTypeId", DbType.String, curUserTypeId);
                    // The position and address are read through the filter's GpsInfo form, and
                    // both coordinates are bound as DbType.Single.
                    DbInstance.AddInParameter(cmd, "@Longitude", DbType.Single, ((GpsInfo)filter).Longitude);
                    DbInstance.AddInParameter(cmd, "@Latitude", DbType.Single, ((GpsInfo)filter).Latitude);
                    DbInstance.AddInParameter(cmd, "@Address", DbType.String, ((GpsInfo)filter).Address);
                    // The destination type is converted with CrmBizObjectTypeDBMap.ToDBString, not
                    // with ToString as InspectManagerDAL does with object types, so the procedure
                    // receives the mapped database code.
                    DbInstance.AddInParameter(cmd, "@DestObjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(filter.DestObjectType));
                    DbInstance.AddInParameter(cmd, "@KeyWord", DbType.String, filter.KeyWord);

                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }

            catch (DbException ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
