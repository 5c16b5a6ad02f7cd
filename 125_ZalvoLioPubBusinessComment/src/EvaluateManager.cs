/*
 * Exposes evaluation operations through one shared EvaluateManager that owns an EvaluateDAL and a
 * CrmLogger. AddEvaluate validates the model before the DAL toggles the evaluation. The read
 * methods pass straight through to the DAL, and GetEvaluateView also turns the returned rows into
 * EvaluateInfo objects. Every public method repeats the DAL's exception mapping:
 * CrmCustomException passes through, and anything else is logged here and rewrapped as
 * ProgramException.
 */
using ZalvoLio.BaseClass;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using System;
using System.Collections.Generic;
using System.Data;

namespace ZalvoLio.PubBusiness.Comment
{
    /// <summary>
    /// 评价管理器
    /// </summary>
    public sealed class EvaluateManager
    {
        /// <summary>
        /// The constructor is private, so the only way in is Instance; both collaborators are
        /// created once here and kept for the life of the singleton.
        /// </summary>
        private EvaluateManager() {
            _logger = new CrmLogger();
            _dal = new EvaluateDAL();
        }
        private CrmLogger _logger;
        
        protected CrmLogger Logger
        {
            get { return _logger; }
        }

        /// <summary>
        /// This field is set at most once, inside the lock below, and s_lock serves only that
        /// purpose.
        /// </summary>
        private static EvaluateManager _instance;
        private static object s_lock = new object();
        /// <summary>
        /// 评价管理器唯一实例
        /// </summary>
        public static EvaluateManager Instance
        {
            get
            {
                // The outer test skips the lock once the instance exists, and the inner test stops
                // a thread that waited on the lock from building a second one.
                if (_instance == null)
                {
                    lock (s_lock)
                    {
                        if (_instance == null)
                        {
                            EvaluateManager instance = new EvaluateManager();
                            // Interlocked.Exchange publishes the new object with a full fence, so
                            // threads reading _instance outside the lock see a fully constructed
                            // instance.
                            System.Threading.Interlocked.Exchange<EvaluateManager>(ref _instance, instance);
                        }
                    }
                }
                return _instance;
            }
        }

        #region dal代理

        private EvaluateDAL _dal;

        

        #endregion

        /// <summary>
        /// 校验数据
        /// </summary>
        /// <param name="o"></param>
        private void ValidateModel(EvaluateInfo o)
        {
            // A null model raises ArgumentNullException, which the general catch in AddEvaluate
            // turns into a ProgramException.
            if (o == null)
            {
                throw new ArgumentNullException("o");
            }

            // Only CoObject and CoObjectTypeID are checked; a missing EvaluateType or CreateTypeID
            // passes validation and reaches the DAL.
            if (!o.CoObject.HasValue)
            {
                throw new BusinessException("关联对象类型不能为空。", null, -1);
            }

            // Whitespace-only IDs are rejected as well as null or empty ones.
            if (string.IsNullOrWhiteSpace(o.CoObjectTypeID))
            {
                throw new BusinessException("关联对象ID不能为空。", null, -1);
            }
        }


        /// <summary>
        /// 添加评价
        /// </summary>       
        public void AddEvaluate(EvaluateInfo o)
        {

            try
            {
                ValidateModel(o);
                // The DAL writes the refreshed praise count, praiser names and poor count back
                // into o, so callers read the results from the object they passed in.
                _dal.InsertEvaluate(o);
            }
            catch (CrmCustomException e)
            {
                throw e;
            }
            catch (Exception error)
            {
                Logger.Write(error);
                throw new ProgramException(error.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据登录编号、对象类型、对象编号查询出员工对对象的评价情况
        /// </summary>
        public void GetEmployeeEvaluate(CrmBizObjectType bizType, string objTypeId, string emTypeId, out bool praise, out bool poor)
        {
            try
            {
                _dal.SelectEmployeeEvaluate(bizType, objTypeId, emTypeId, out praise, out poor);
            }
            catch (CrmCustomException e)
            {
                throw e;
            }
            catch (Exception error)
            {
                Logger.Write(error);
                throw new ProgramException(error.Message, null, -1);
            }
        }
        /// <summary>
        /// 根据对象类型，对象编号得出对象的好评差评一共有多少
        /// </summary>
        public void GetEvaluateCount(CrmBizObjectType bizType, string objTypeId, out int praise, out int poor)
        {
            try
            {
                _dal.SelectEvaluateCount(bizType, objTypeId, out praise, out poor);
            }
            catch (CrmCustomException e)
            {
                throw e;
            }
            catch (Exception error)
            {
                Logger.Write(error);
                throw new ProgramException(error.Message, null, -1);
            }
        }
        /// <summary>
        /// 根据对象类型，评价类型，对象编号返回谁写了评价
        /// </summary>
        /// <param name="bizType"></param>
        /// <param name="evType"></param>
        /// <param name="objTypeId"></param>
        /// <returns></returns>
        public ListAndTotalCount<EvaluateInfo> GetEvaluateView(CrmBizObjectType bizType, EvaluateType evType, string objTypeId)
        {
            try
            {
                // Each row, including the joined CreateName column, is handed to the
                // EvaluateInfo(DataRow) constructor.
                DataTable table = _dal.SelectEvaluateView(bizType, evType, objTypeId);
                List<EvaluateInfo> ls = new List<EvaluateInfo>();
                foreach (DataRow row in table.Rows)
                {
                    ls.Add(new EvaluateInfo(row));
                }
                // TotalCount is simply the number of rows fetched, equal to the list size, with no
                // paging; for example, 5 praise rows give TotalCount 5 and five items.
                return new ListAndTotalCount<EvaluateInfo>() { TotalCount = table != null ? table.Rows.Count : 0, List = ls };
            }
            catch (CrmCustomException e)
            {
                throw e;
            }
            catch (Exception error)
            {
                Logger.Write(error);
                throw new ProgramException(error.Message, null, -1);
            }
        
        }

    }
}
