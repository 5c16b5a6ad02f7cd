/*
 * Exposes a four-level region hierarchy, Region1 through Region4, by handing each request to a new
 * RegionManagerDAL instance and then converting or checking what comes back. The read methods turn
 * each DataRow of the returned DataTable into a model object. They fetch either the children of a
 * parent id or the rows for one id at a given level number. The write methods check the name for
 * add and edit, then turn negative result codes from the data layer into BusinessException
 * messages. Every public method follows one error pattern: CrmCustomException is rethrown
 * unchanged, and the other caught exceptions are logged and rewrapped as ProgramException.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using static ZalvoLio.Common.Resources.UILang;
using UILang = ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.PubBusiness.CommonBusiness
{
    /// <summary>
    /// 省市区管理
    /// </summary>
    public class RegionManager : CrmBllBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public RegionManager(LoginUserInfo m_LoginUserInfo)
            : base(m_LoginUserInfo)
        { }


        /// <summary>
        /// 获取公共的国家列表 Region1
        /// </summary>
        /// <returns>数据集</returns>
        public List<Region1> GetRegion1List(bool moreCountry)
        {
            // The try covers the whole body, so a failure in either the DAL call or a row
            // constructor goes through the two catch clauses below.
            try
            {
                // Created before the query, so the method returns an empty list, never null, when
                // the table is null or has no rows.
                List<Region1> region1List = new List<Region1>();
                // moreCountry is passed straight to the data layer; this method does not interpret
                // it.
                System.Data.DataTable DataTab = new RegionManagerDAL().SelectRegion1List(moreCountry);
                if (DataTab != null && DataTab.Rows.Count > 0)
                {
                    foreach (System.Data.DataRow rowItem in DataTab.Rows)
                    {
                        // Each row is mapped by the Region1 constructor, so the list order follows
                        // the row order in the table.
                        region1List.Add(new Region1(rowItem));
                    }
                }
                return region1List;
            }
            catch (CrmCustomException ex)
            {
                // A bare throw rethrows the custom exception with its original stack trace, so
                // domain errors reach the caller unwrapped.
                throw;
            }
            catch (Exception ex)
            {
                // Uses the static Enterprise Library logger, whereas the write methods below go
                // through this.Logger; the full exception, stack included, is written after the
                // unknown-error text.
                Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // Only the message is carried into ProgramException; the inner exception and its
                // stack survive only in the log.
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 获取公共的省份列表 Region2
        /// </summary>
        /// <returns>数据集</returns>
        public List<Region2> GetRegion2List(int parentId)
        {
            try
            {
                List<Region2> region2List = new List<Region2>();
                // parentId is handed to the DAL unchanged; whatever rows come back are mapped in
                // order, and zero rows give an empty list.
                System.Data.DataTable DataTab = new RegionManagerDAL().SelectRegion2List(parentId);
                if (DataTab != null && DataTab.Rows.Count > 0)
                {
                    foreach (System.Data.DataRow rowItem in DataTab.Rows)
                    {
                        region2List.Add(new Region2(rowItem));
                    }
                }
                return region2List;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 获取公共的城市列表 Region3
        /// </summary>
        /// <returns>数据集</returns>
        public List<Region3> GetRegion3List(int parentId)
        {
            try
            {
                List<Region3> region3List = new List<Region3>();
                // Same pattern one level down: parentId goes to the DAL as is, and each returned
                // row becomes a Region3.
                System.Data.DataTable DataTab = new RegionManagerDAL().SelectRegion3List(parentId);
                if (DataTab != null && DataTab.Rows.Count > 0)
                {
                    foreach (System.Data.DataRow rowItem in DataTab.Rows)
                    {
                        region3List.Add(new Region3(rowItem));
                    }
                }
                return region3List;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 获取公共的区县列表 Region4
        /// </summary>
        /// <returns>数据集</returns>
        public List<Region4> GetRegion4List(int parentId)
        {
            try
            {
                List<Region4> region4List = new List<Region4>();
                // Same pattern for the fourth level, with each returned row mapped by the Region4
                // constructor.
                System.Data.DataTable DataTab = new RegionManagerDAL().SelectRegion4List(parentId);
                if (DataTab != null && DataTab.Rows.Count > 0)
                {
                    foreach (System.Data.DataRow rowItem in DataTab.Rows)
                    {
                        region4List.Add(new Region4(rowItem));
                    }
                }
                return region4List;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 通过ID获取公共的国家列表 Region1
        /// </summary>
        /// <returns>数据集</returns>
        public List<Region1> GetRegion1ByIdList(int id)
        {
            try
            {
                List<Region1> region1List = new List<Region1>();
                // The first argument is the level number: 1 here, and 2, 3 and 4 in the methods
                // below, so one DAL query serves all four levels. For example,
                // GetRegion1ByIdList(5) calls GetRegionById(1, 5) and maps each returned row to a
                // Region1.
                System.Data.DataTable DataTab = new RegionManagerDAL().GetRegionById(1, id);
                if (DataTab != null && DataTab.Rows.Count > 0)
                {
                    foreach (System.Data.DataRow rowItem in DataTab.Rows)
                    {
                        // The result is a list even though the lookup is by id, so callers must
                        // handle zero rows or several rows.
                        region1List.Add(new Region1(rowItem));
                    }
                }
                return region1List;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 通过ID获取公共的省份列表 Region2
        /// </summary>
        /// <returns>数据集</returns>
        public List<Region2> GetRegion2ByIdList(int id)
        {
            try
            {
                List<Region2> region2List = new List<Region2>();
                // Level 2 is passed with the id, and the rows are mapped with the Region2
                // constructor.
                System.Data.DataTable DataTab = new RegionManagerDAL().GetRegionById(2, id);
                if (DataTab != null && DataTab.Rows.Count > 0)
                {
                    foreach (System.Data.DataRow rowItem in DataTab.Rows)
                    {
                        region2List.Add(new Region2(rowItem));
                    }
                }
                return region2List;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 通过ID获取公共的城市列表 Region3
        /// </summary>
        /// <returns>数据集</returns>
        public List<Region3> GetRegion3ByIdList(int id)
        {
            try
            {
                List<Region3> region3List = new List<Region3>();
                // Level 3 with the id; the rows become Region3 objects.
                System.Data.DataTable DataTab = new RegionManagerDAL().GetRegionById(3, id);
                if (DataTab != null && DataTab.Rows.Count > 0)
                {
                    foreach (System.Data.DataRow rowItem in DataTab.Rows)
                    {
                        region3List.Add(new Region3(rowItem));
                    }
                }
                return region3List;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 通过ID获取公共的区县列表 Region4
        /// </summary>
        /// <returns>数据集</returns>
        public List<Region4> GetRegion4ByIdList(int id)
        {
            try
            {
                List<Region4> region4List = new List<Region4>();
                // Level 4 with the id; the rows become Region4 objects.
                System.Data.DataTable DataTab = new RegionManagerDAL().GetRegionById(4, id);
                if (DataTab != null && DataTab.Rows.Count > 0)
                {
                    foreach (System.Data.DataRow rowItem in DataTab.Rows)
                    {
                        region4List.Add(new Region4(rowItem));
                    }
                }
                return region4List;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }



        #region 增删改

        /// <summary>
        /// 增加/修改/删除 国家列表 Region1
        /// </summary>
        /// <param name="type">操作类型 1,增加，2修改，3删除</param>
        public int AddOrEditOrDel1(Region1 region1, int type)
        {
            try
            {
                // The name check applies only to add (1) and edit (2); delete (3) and any other
                // type value go to the DAL without it.
                if (type == 1 || type == 2)
                {
                    // IsNullOrWhiteSpace rejects null, empty and blank names such as three spaces.
                    // A null region1 instead fails on the property read with
                    // NullReferenceException, which the general catch logs and wraps.
                    if (string.IsNullOrWhiteSpace(region1.text))
                    {
                        // This BusinessException leaves unchanged only if it derives from
                        // CrmCustomException; otherwise the general clause below logs it and wraps
                        // its message in ProgramException.
                        throw new BusinessException("国家名称不能为空。");
                    }
                }

                RegionManagerDAL regionManagerDAL = new RegionManagerDAL();
                // The DAL result also serves as the status: the negative codes in the switch mean
                // failure, and any other value is returned to the caller as is.
                int result = regionManagerDAL.InsertOrUpdateOrDeleteRegion1(region1, type);
                // There is no default case, so an unlisted code, negative or not, falls through
                // and is returned.
                switch (result)
                {
                    case -1000://无法操作
                        throw new BusinessException("参数错误。");
                    case -1:
                        throw new BusinessException("国家名称已存在。");
                    // The messages tie -1111 to the protected country that cannot be deleted and
                    // -111 to a node that still has children.
                    case -1111:
                        throw new BusinessException("选择中的国家（中国）不能删除。");
                    case -111:
                        throw new BusinessException("选中国家名称下还有子节点，不能删除。");
                }

                return result;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Write methods log through the inherited Logger property rather than the static
                // logger used by the reads.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 增加/修改/删除 省份列表 Region2
        /// </summary>
        /// <param name="type">操作类型 1,增加，2修改，3删除</param>
        public int AddOrEditOrDel2(Region2 region2, int type)
        {
            try
            {
                if (type == 1 || type == 2)
                {
                    if (string.IsNullOrWhiteSpace(region2.text))
                    {
                        throw new BusinessException("省名称不能为空。");
                    }
                }

                RegionManagerDAL regionManagerDAL = new RegionManagerDAL();
                // The region2 object and the type go to the DAL unchanged once the name check has
                // passed.
                int result = regionManagerDAL.InsertOrUpdateOrDeleteRegion2(region2, type);
                // Compared with Region1, this level adds -10000 for a missing parent and has no
                // -1111 code.
                switch (result)
                {
                    case -10000://无父级
                        throw new BusinessException("必须选择父级名称。");
                    case -1000://无法操作
                        throw new BusinessException("参数错误。");
                    case -1:
                        throw new BusinessException("省名称已存在。");
                    case -111:
                        throw new BusinessException("选中省名称下还有子节点，不能删除。");
                }

                return result;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 增加/修改/删除 城市列表 Region3
        /// </summary>
        /// <param name="type">操作类型 1,增加，2修改，3删除</param>
        public int AddOrEditOrDel3(Region3 region3, int type, int levelParent)
        {
            try
            {
                if (type == 1 || type == 2)
                {
                    if (string.IsNullOrWhiteSpace(region3.text))
                    {
                        throw new BusinessException("城市名称不能为空。");
                    }
                }

                RegionManagerDAL regionManagerDAL = new RegionManagerDAL();
                // levelParent is passed to the DAL unchanged; this method does not read it.
                int result = regionManagerDAL.InsertOrUpdateOrDeleteRegion3(region3, type, levelParent);
                // These codes are the same four as at level 2, with city-specific messages.
                switch (result)
                {
                    case -10000://无父级
                        throw new BusinessException("必须选择父级名称。");
                    case -1000://无法操作
                        throw new BusinessException("参数错误。");
                    case -1:
                        throw new BusinessException("城市名称已存在。");
                    case -111:
                        throw new BusinessException("选中城市名称下还有子节点，不能删除。");
                }

                return result;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 增加/修改/删除 区(县)列表 Region4
        /// </summary>
        /// <param name="type">操作类型 1,增加，2修改，3删除</param>
        public int AddOrEditOrDel4(Region4 region4, int type, int levelParent)
        {
            try
            {
                if (type == 1 || type == 2)
                {
                    if (string.IsNullOrWhiteSpace(region4.text))
                    {
                        throw new BusinessException("区（县）名称不能为空。");
                    }
                }

                RegionManagerDAL regionManagerDAL = new RegionManagerDAL();
                // levelParent is again only forwarded to the DAL.
                int result = regionManagerDAL.InsertOrUpdateOrDeleteRegion4(region4, type, levelParent);
                // Only three codes are mapped here; unlike levels 2 and 3 there is no -111 case,
                // so that value would be returned as a normal result.
                switch (result)
                {
                    case -10000://无父级
                        throw new BusinessException("必须选择父级名称。");
                    case -1000://无法操作
                        throw new BusinessException("参数错误。");
                    case -1:
                        throw new BusinessException("区（县）名称已存在。");
                }

                return result;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion



        /// <summary>
        /// 各级别地区排序
        /// </summary>
        /// <param name="lst">含SortNo的排序后lst</param>
        public void SetRegionSort(List<int> lst, int level)
        {
            try
            {
                // Levels 1 to 4 each pick their table below; any other level keeps this initial
                // value when it reaches the DAL.
                string strTabName = "";
                switch (level)
                {
                    // For example, level 3 selects dbo.CRM_Region3, and lst is then handed to the
                    // DAL with that name.
                    case 1:
                        strTabName = "dbo.CRM_Region1";
                        break;
                    case 2:
                        strTabName = "dbo.CRM_Region2";
                        break;
                    case 3:
                        strTabName = "dbo.CRM_Region3";
                        break;
                    case 4:
                        strTabName = "dbo.CRM_Region4";
                        break;
                    default:
                        break;
                }
                // lst is passed in the order given; this method neither sorts nor checks it, and
                // an empty list is passed on as well.
                new RegionManagerDAL().UpdateRegionSort(lst, strTabName);
            }
            catch (CrmCustomException cce)
            {
                // Custom exceptions pass through unchanged, as in the other methods.
                throw;
            }
            catch (DbException dbe)
            {
                // Besides the custom type, only DbException is caught here, so any other exception
                // leaves this method without being logged or wrapped. The log entry uses the
                // data-access message rather than the unknown-error one.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));
                throw new ProgramException(dbe.Message);
            }
        }


        /// <summary>
        /// 设置为默认项并置于第一位
        /// </summary>
        /// <param name="level">区域级别</param>
        /// <param name="thisID">当前被设置的项主键</param>
        /// <param name="parentID">为被设置项的父级ID</param>
        public void SetDefault(int level, int thisID, int parentID)
        {
            try
            {
                // All three arguments go to the DAL unchanged; this method does not check that
                // level is between 1 and 4 or that thisID belongs under parentID.
                new RegionManagerDAL().SetDefault(level, thisID, parentID);
            }
            catch (CrmCustomException cce)
            {
                throw;
            }
            catch (DbException dbe)
            {
                // Same narrow catch as SetRegionSort: only database errors are logged and wrapped.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));
                throw new ProgramException(dbe.Message);
            }
        }


        /// <summary>
        /// 清除级别的默认项，设置为系统默认项
        /// </summary>
        public void SetDefaultClear()
        {
            try
            {
                // The call takes no arguments, so nothing here limits the clearing to a level or
                // an id.
                new RegionManagerDAL().SetDefaultClear();
            }
            catch (CrmCustomException cce)
            {
                throw;
            }
            catch (DbException dbe)
            {
                // Exception types other than the two caught here propagate as they are.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));
                throw new ProgramException(dbe.Message);
            }
        }
    }
}
