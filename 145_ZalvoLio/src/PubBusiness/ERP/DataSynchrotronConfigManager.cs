/*
 * Keeps the table that maps CRM type ids to ERP node type ids for each synchronised object, and
 * queues sync jobs for it. Every database call goes through the DAL instance created in the
 * constructor. SaveAndAddJob first writes the mapping row (an update if one exists, otherwise an
 * insert) and then queues a job stamped with the current user's TypeID. AddSingleInterunit and
 * AddSingleProduct read an existing mapping, reject the Generic product type, and queue a job.
 * Custom exceptions pass through unchanged; any other error is logged and rethrown as
 * ProgramException.
 */
using System;
using ZalvoLio.Common;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.Model;
using ZalvoLio.ERP.Model;

namespace ZalvoLio.PubBusiness.ERP
{
    /// <summary>
    /// Business layer over DataSynchrotronConfigManagerDAL; the LoginUserInfo given to the base
    /// constructor is what supplies CurrentUserInfo.TypeID for every queued job.
    /// </summary>
    public class DataSynchrotronConfigManager : CrmBllBase
    {
        /// <summary>
        /// Created once per manager in the constructor, so every method of an instance shares the
        /// same DAL object.
        /// </summary>
        private DataSynchrotronConfigManagerDAL DAL = null;

        public DataSynchrotronConfigManager(LoginUserInfo m_LoginUserInfo)
            : base(m_LoginUserInfo)
        {
            DAL = new DataSynchrotronConfigManagerDAL(); ;
        }

        /// <summary>
        /// Returns the ERP node type id mapped to leftValue for this object and direction, or an
        /// empty string when nothing is mapped. The direction defaults to 0, the CRM-keyed side.
        /// </summary>
        public string GetRightValue(SynchronType obj, string leftValue, int direction = 0)
        {
            try
            {
                // The int direction becomes a string here and is parsed back to Int32 in the DAL.
                // Node id and dep are passed empty because SelectCRMStyle filters only on
                // crmtypeid, object and direction.
                var dt = DAL.SelectCRMStyle(direction.ToString(), leftValue, "", obj.ToString().ToLower(), "");
                // If several rows match, only the first one returned is used.
                return dt.Rows.Count > 0 ? dt.Rows[0]["erpnodetypeid"].ToString() : "";
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                // Custom exceptions are rethrown without logging, so they keep their type and
                // message for the caller.
                throw ex;
            }
            catch (Exception ex)
            {
                // Any other failure is logged with the unknown-error text and replaced by a
                // ProgramException that carries only the message. Callers therefore see one
                // exception type for all unexpected errors.
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Upserts one mapping row and then queues a sync job for it. The direction string must
        /// parse as an integer, because the DAL converts it with Convert.ToInt32.
        /// </summary>
        public void SaveAndAddJob(string direction, string styleTypeId, string nodeTypeId, SynchronType obj, string dep, GraspProductType graspProduct, int isSyncVip = 0)
        {
            try
            {
                // The object key is the enum name in lower case, so SynchronType.Employee is
                // stored and matched as "employee".
                var objStr = obj.ToString().ToLower();

                // Only the exact string "0" takes the CRM-keyed branch; "1", "00" or " 0" all go
                // to the ERP-keyed branch.
                if (direction.Equals("0"))
                {
                    if (DAL.SelectCRMStyle(direction, styleTypeId, nodeTypeId, objStr, dep).Rows.Count > 0)
                    {
                        // The update matches on crmtypeid and object only, so it rewrites every
                        // row of that pair whatever its direction.
                        DAL.UpdateCRMStyle(styleTypeId, nodeTypeId, objStr, dep);
                    }
                    else
                    {
                        DAL.Insert(direction, styleTypeId, nodeTypeId, objStr, dep);
                    }
                }
                else
                {
                    // In this branch the existing row is found by the ERP node id instead of the
                    // CRM type id.
                    if (DAL.SelectERPStyle(direction, styleTypeId, nodeTypeId, objStr, dep).Rows.Count > 0)
                    {
                        DAL.UpdateERPStyle(styleTypeId, nodeTypeId, objStr, dep);
                    }
                    else
                    {
                        DAL.Insert(direction, styleTypeId, nodeTypeId, objStr, dep);
                    }
                }
                // Jobs for Department and Employee are flagged as temporary tasks; all other
                // object types queue with false.
                bool isTempTask = false;
                if (obj == SynchronType.Department || obj == SynchronType.Employee)
                {
                    isTempTask = true;
                }

                // The job is queued only after the mapping write has succeeded. Its version flag
                // comes from GetProductVersionFlag, which throws for product types it does not
                // list.
                DAL.InsertJob(this.CurrentUserInfo.TypeID, direction, styleTypeId, nodeTypeId, objStr, dep, GetProductVersionFlag(graspProduct), isSyncVip, isTempTask);

            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Queues a direction-0 job for one interunit under the object key "ISingle". The node id
        /// and dep come from the mapping of that interunit's style.
        /// </summary>
        public void AddSingleInterunit(string typeId)
        {
            try
            {
                string nodetypeId;
                string dep;
                // Throws a BusinessException when the interunit's style has no 'interunit'
                // mapping, so no job is queued in that case.
                CheckInterunitConfig(typeId, out nodetypeId, out dep);
                SystemConfigInfo systemInfo = SystemConfigManager.Create<SystemConfigInfo>(true);
                // Rejects the Generic product type before the version string is read.
                JudgeErpProduct(systemInfo.GraspProductType);

                DAL.InsertJob(this.CurrentUserInfo.TypeID, "0", typeId, nodetypeId, "ISingle", dep, GetGraspTypeStr()
                    , 0,true);
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Same flow as AddSingleInterunit, but it reads the commodity mapping and queues under the
        /// object key "CSingle".
        /// </summary>
        public void AddSingleProduct(string typeId)
        {
            try
            {
                string nodetypeId;
                string dep;
                CheckProductConfig(typeId, out nodetypeId, out dep);
                SystemConfigInfo systemInfo = SystemConfigManager.Create<SystemConfigInfo>(true);
                JudgeErpProduct(systemInfo.GraspProductType);

                DAL.InsertJob(this.CurrentUserInfo.TypeID, "0", typeId, nodetypeId, "CSingle", dep, GetGraspTypeStr(),
                    0,true);

            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Maps the configured product type to its short job flag, for example AST to "CM" and KIS
        /// to "QP". It reads the system configuration on each call, and an unlisted type gives ""
        /// instead of throwing.
        /// </summary>
        public string GetGraspTypeStr()
        {
            SystemConfigInfo systemInfo = SystemConfigManager.Create<SystemConfigInfo>(true);
            var miniType = "";
            switch (systemInfo.GraspProductType)
            {
                case GraspProductType.V3:
                    miniType = "V3";
                    break;
                case GraspProductType.A8:
                    miniType = "A8";
                    break;
                case GraspProductType.AST:
                    miniType = "CM";
                    break;
                case GraspProductType.HH:
                    miniType = "HH";
                    break;
                case GraspProductType.GM:
                    miniType = "GM";
                    break;
                case GraspProductType.KIS:
                    miniType = "QP";
                    break;
                case GraspProductType.K3:
                    miniType = "K3";
                    break;
                case GraspProductType.U6:
                    miniType = "U6";
                    break;
                default:
                    miniType = "";
                    break;

            }
            return miniType;
        }

        /// <summary>
        /// Fills nodetypeId and dep from the first commodity mapping row, or throws
        /// ERP_NOT_CONFIG_NODE when none exists. The crmTypeId is passed to the DAL, but the DAL
        /// query does not bind it.
        /// </summary>
        public void CheckProductConfig(string crmTypeId, out string nodetypeId, out string dep)
        {
            try
            {
                var prodConfig = DAL.SelectProductConfig(crmTypeId);

                if (prodConfig.Rows.Count > 0)
                {
                    nodetypeId = prodConfig.Rows[0]["erpnodetypeid"].ToString();
                    dep = prodConfig.Rows[0]["dep"].ToString();
                }
                else
                {
                    throw new Common.Exception.BusinessException(Common.Resources.UILang.SystemManage.ERP_NOT_CONFIG_NODE);
                }
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// Fills nodetypeId and dep from the first mapping row reached through the interunit's
        /// style, or throws ERP_NOT_CONFIG_NODE when that join returns no row.
        /// </summary>
        public void CheckInterunitConfig(string crmTypeId, out string nodetypeId, out string dep)
        {
            try
            {
                var interunitConfig = DAL.SelectInterunitConfig(crmTypeId);

                if (interunitConfig.Rows.Count > 0)
                {
                    nodetypeId = interunitConfig.Rows[0]["erpnodetypeid"].ToString();
                    dep = interunitConfig.Rows[0]["dep"].ToString();
                }
                else
                {
                    throw new Common.Exception.BusinessException(Common.Resources.UILang.SystemManage.ERP_NOT_CONFIG_NODE);
                }
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// Deletes every mapping row whose object column equals obj, across all directions.
        /// </summary>
        public void Remove(string obj)
        {
            try
            {
                DAL.Delete(obj);
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns the same codes as GetGraspTypeStr, but an unlisted type (Generic, for example)
        /// raises a BusinessException instead of returning an empty flag.
        /// </summary>
        private string GetProductVersionFlag(GraspProductType productType)
        {
            try
            {
                switch (productType)
                {
                    case GraspProductType.V3:
                        return "V3";
                    case GraspProductType.A8:
                        return "A8";
                    case GraspProductType.AST:
                        return "CM";
                    case GraspProductType.HH:
                        return "HH";
                    case GraspProductType.GM:
                        return "GM";
                    case GraspProductType.KIS:
                        return "QP";
                    case GraspProductType.K3:
                        return "K3";
                    case GraspProductType.U6:
                        return "U6";
                    default:
                        throw new Common.Exception.BusinessException("该版本不能同步");

                }

            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Throws ERP_NOT_SOPORT for Generic only; every other product type passes.
        /// </summary>
        private void JudgeErpProduct(GraspProductType productType)
        {
            try
            {
                if (productType == GraspProductType.Generic)
                {
                    throw new Common.Exception.BusinessException(Common.Resources.UILang.SystemManage.ERP_NOT_SOPORT);
                }
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }

        }

    }
}
