/*
 * Stores ERP data-synchronisation settings and queues sync jobs. SaveAndAddJob updates the
 * existing config row or inserts a new one for a direction, then queues a job tagged with a
 * product version string. AddSingleInterunit and AddSingleProduct take the ERP node and dep values
 * from an existing config row for a CRM type. They then reject the base product and queue a
 * single-object job with direction "0". The installed product type comes from SystemConfigInfo
 * through ConfigBuilder. Errors follow one pattern: CrmCustomException types are rethrown, and
 * anything else is logged and replaced by a ProgramException.
 */
using System;
using System.Data;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.BLL
{
    public class DataSynchrotronConfigManager : CrmBllBase
    {
        /// <summary>
        /// The obj enum is stored under its lowercased member name, so a member named Foo becomes
        /// "foo". The upsert runs before the job is queued. GetProductVersionFlag is evaluated only
        /// at the InsertJob call, so for an unsupported product the config row is already written
        /// when its BusinessException is raised.
        /// </summary>
        public void SaveAndAddJob(string direction, string styleTypeId, string nodeTypeId, SynchronType obj, string dep, GraspProductType graspProduct)
        {
            try
            {
                string objvalue = obj.ToString().ToLower();
                DataSynchrotronConfigManagerDAL datasynchrotronConfig = new DataSynchrotronConfigManagerDAL();

                // Direction "0" checks for an existing row with the CRM-style select and any other
                // direction uses the ERP-style one. The two update calls take no direction
                // argument, while Insert does.
                if (direction.Equals("0"))
                {
                    if (datasynchrotronConfig.SelectCRMStyle(direction, styleTypeId, nodeTypeId, objvalue, dep).Rows.Count > 0)
                    {
                        datasynchrotronConfig.UpdateCRMStyle(styleTypeId, nodeTypeId, objvalue, dep);
                    }
                    else
                    {
                        datasynchrotronConfig.Insert(direction, styleTypeId, nodeTypeId, objvalue, dep);
                    }
                }
                else
                {
                    if (datasynchrotronConfig.SelectERPStyle(direction, styleTypeId, nodeTypeId, objvalue, dep).Rows.Count > 0)
                    {
                        datasynchrotronConfig.UpdateERPStyle(styleTypeId, nodeTypeId, objvalue, dep);
                    }
                    else
                    {
                        datasynchrotronConfig.Insert(direction, styleTypeId, nodeTypeId, objvalue, dep);
                    }
                }
                // A job is queued on both branches, whether the row was updated or newly inserted.
                datasynchrotronConfig.InsertJob(direction, styleTypeId, nodeTypeId, objvalue, dep, GetProductVersionFlag(graspProduct));

            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {

                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 添加一个单个对象的同步，如：客户、商品、性别
        /// </summary>
        /// <param name="typeId"></param>
        public void AddSingleInterunit(string typeId)
        {
            try
            {
                // Fills nodetypeId and dep from the first matching interunit config row. If the
                // type has no row, ERP_NOT_CONFIG_NODE is thrown before the product check and
                // before any job is queued.
                string nodetypeId;
                string dep;
                this.CheckInterunitConfig(typeId, out nodetypeId, out dep);

                // Runs before the job insert, so the base product (ECMTBase) never reaches
                // GetGraspTypeStr on this path.
                this.JudgeErpProduct(ConfigBuilder.Create<SystemConfigInfo>(true).GraspProductType);

                DataSynchrotronConfigManagerDAL datasynchrotronConfig = new DataSynchrotronConfigManagerDAL();
                // "ISingle" tags the job as a single interunit sync. Direction is fixed at "0".
                datasynchrotronConfig.InsertJob("0", typeId, nodetypeId, "ISingle", dep, GetGraspTypeStr());

            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {

                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Mirrors AddSingleInterunit, but looks the type up in the product config and tags the job
        /// "CSingle".
        /// </summary>
        public void AddSingleProduct(string typeId)
        {
            try
            {
                string nodetypeId;
                string dep;
                this.CheckProductConfig(typeId, out nodetypeId, out dep);

                this.JudgeErpProduct(ConfigBuilder.Create<SystemConfigInfo>(true).GraspProductType);


                DataSynchrotronConfigManagerDAL datasynchrotronConfig = new DataSynchrotronConfigManagerDAL();
                datasynchrotronConfig.InsertJob("0", typeId, nodetypeId, "CSingle", dep, GetGraspTypeStr());

            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {

                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns the name of the configured product type: the six ERP products map to their own
        /// names, and ECMTBase or any value not listed yields an empty string. It reads the
        /// configuration again on each call instead of taking a parameter.
        /// </summary>
        public string GetGraspTypeStr()
        {
            string returnValue = "";
            switch (ConfigBuilder.Create<SystemConfigInfo>(true).GraspProductType)
            {
                case GraspProductType.ECTA8:
                    returnValue = "ECTA8";
                    break;
                case GraspProductType.ECTV3:
                    returnValue = "ECTV3";
                    break;
                case GraspProductType.ECTCMSQ:
                    returnValue = "ECTCMSQ";
                    break;
                case GraspProductType.ECTHH:
                    returnValue = "ECTHH";
                    break;
                case GraspProductType.ECTGM:
                    returnValue = "ECTGM";
                    break;
                case GraspProductType.ECTK3:
                    returnValue = "ECTK3";
                    break;
                case GraspProductType.ECMTBase:
                    returnValue = "";
                    break;            
            }
            return returnValue;
        }

        /// <summary>
        /// Only the first matching row is used, reading its erpnodetypeid and dep columns. With no
        /// rows it throws ERP_NOT_CONFIG_NODE, so the out values are assigned only on success.
        /// </summary>
        public void CheckProductConfig(string crmTypeId, out string nodetypeId, out string dep)
        {
            try
            {
                DataSynchrotronConfigManagerDAL datasynchrotronConfig = new DataSynchrotronConfigManagerDAL();

                DataTable dtConfig = datasynchrotronConfig.SelectProductConfig(crmTypeId);
                if (dtConfig.Rows.Count > 0)
                {
                    nodetypeId = dtConfig.Rows[0]["erpnodetypeid"].ToString();
                    dep = dtConfig.Rows[0]["dep"].ToString();
                }
                else
                {
                    throw new BusinessException(SystemManage.ERP_NOT_CONFIG_NODE);
                }
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {

                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Same lookup as CheckProductConfig, but against the interunit config; the first row
        /// supplies erpnodetypeid and dep, and no rows raises ERP_NOT_CONFIG_NODE.
        /// </summary>
        public void CheckInterunitConfig(string crmTypeId, out string nodetypeId, out string dep)
        {
            try
            {
                DataSynchrotronConfigManagerDAL datasynchrotronConfig = new DataSynchrotronConfigManagerDAL();

                DataTable dtConfig = datasynchrotronConfig.SelectInterunitConfig(crmTypeId);
                if (dtConfig.Rows.Count > 0)
                {
                    nodetypeId = dtConfig.Rows[0]["erpnodetypeid"].ToString();
                    dep = dtConfig.Rows[0]["dep"].ToString();
                }
                else
                {
                    throw new BusinessException(SystemManage.ERP_NOT_CONFIG_NODE);
                }
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {

                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Deletes config through the DAL using obj exactly as given, with no lowercasing here.
        /// </summary>
        public void Remove(string obj)
        {
            try
            {
                DataSynchrotronConfigManagerDAL datasynchrotronConfig = new DataSynchrotronConfigManagerDAL();
                datasynchrotronConfig.Delete(obj);
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 数据同步忙里获取存储过程的版本判断
        /// </summary>
        /// <param name="productType"></param>
        /// <returns></returns>
        private string GetProductVersionFlag(GraspProductType productType)
        {
            // Gives the same six names as GetGraspTypeStr for the same product types. Any other
            // value, ECMTBase included, raises a BusinessException instead of returning an empty
            // string.
            try
            {
                if (productType == GraspProductType.ECTA8)
                    return "ECTA8";
                else if (productType == GraspProductType.ECTV3)
                    return "ECTV3";
                else if (productType == GraspProductType.ECTCMSQ)
                    return "ECTCMSQ";
                else if (productType == GraspProductType.ECTHH)
                    return "ECTHH";
                else if (productType == GraspProductType.ECTGM)
                    return "ECTGM";
                else if (productType == GraspProductType.ECTK3)
                    return "ECTK3";
                else
                    throw new BusinessException("该版本不能同步");
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }

            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 判断产品类型，是否ERP，不是的话提示，不能操作
        /// </summary>
        private void JudgeErpProduct(GraspProductType productType)
        {
            // Only ECMTBase is rejected, with ERP_NOT_SOPORT; every other product type returns
            // without effect.
            try
            {
                if (productType == GraspProductType.ECMTBase)
                {
                    throw (new BusinessException(SystemManage.ERP_NOT_SOPORT));
                }
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }

            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
