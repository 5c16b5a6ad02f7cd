/*
 * Reads serial number records from an ERP data layer and turns each DataTable row into a
 * SerialNumberInfo, picking the query from the product type. For the Glorious type, at most 30
 * rows are kept, and TotalCount is 31 when more than 30 rows came back and 0 otherwise. The Grasp8
 * and Grasp3 types return every row with TotalCount 0. A database check is passed straight through
 * to the same data access class.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.ERP.Plugin;
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.Common;

namespace ZalvoLio.PubBusiness.ERP
{
    public partial class SerialNumberQuery : ZalvoLio.Common.CrmBllBase, IERPDataQuery
    {
        #region 构造函数

        public SerialNumberQuery(LoginUserInfo m_LoginUserInfo)
            : base(m_LoginUserInfo)
        {

        }

        #endregion

        /// <summary>
        /// 获取串号析查询
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public ListAndTotalCount<ZalvoLio.ERP.Model.SerialNumberInfo> GetSerialNumberList(ZalvoLio.Model.SerialNumberFilter filter, GraspProductType type)
        {

            try
            {
                // A null filter returns null rather than an empty list, so callers must check for
                // null.
                if (filter == null)
                {
                    return null;
                }
                ListAndTotalCount<ZalvoLio.ERP.Model.SerialNumberInfo> temp = new ListAndTotalCount<ZalvoLio.ERP.Model.SerialNumberInfo>();
                DataTable dt = new DataTable();
                if (type == GraspProductType.GraspGlorious)
                {
                    dt = new SerialNumberQueryDAL().GetSerialNumberGlorious(filter);
					temp.List = new List<ZalvoLio.ERP.Model.SerialNumberInfo>();
					// Example: 45 rows keeps rows 0 to 29 and sets TotalCount to 31, while exactly
					// 30 rows goes to the else branch, keeps all 30 and sets TotalCount to 0.
					if (dt.Rows.Count > 30)
					{
						for (int i = 0; i < 30; i++)
						{
							temp.List.Add(new ZalvoLio.ERP.Model.SerialNumberInfo(dt.Rows[i], type));
						}
						temp.TotalCount = 31;
					}
					else
					{
						foreach (DataRow dr in dt.Rows)
						{
							temp.List.Add(new ZalvoLio.ERP.Model.SerialNumberInfo(dr, type));
						}

						temp.TotalCount = 0;
					}

					return temp;
                }
                else if(type == GraspProductType.Grasp8) {
                    // Grasp8 and Grasp3 run the same query and the same mapping, and only the type
                    // given to each SerialNumberInfo differs.
                    dt = new SerialNumberQueryDAL().GetSerialNumberV3ORA8(filter);
                    temp.List = new List<ZalvoLio.ERP.Model.SerialNumberInfo>();
                    temp.TotalCount = 0;
                    foreach (DataRow dr in dt.Rows)
                    {
                        temp.List.Add(new ZalvoLio.ERP.Model.SerialNumberInfo(dr, type));
                    }

                    return temp;
                }
                else if(type == GraspProductType.Grasp3) {
                    dt = new SerialNumberQueryDAL().GetSerialNumberV3ORA8(filter);
                    temp.List = new List<ZalvoLio.ERP.Model.SerialNumberInfo>();
                    temp.TotalCount = 0;
                    foreach (DataRow dr in dt.Rows)
                    {
                        temp.List.Add(new ZalvoLio.ERP.Model.SerialNumberInfo(dr, type));
                    }
                    return temp;
                }
                // Any other product type returns null.
                return null;
            }
            catch (Exception ex)
            {
                // The full exception text is logged, but the rethrown ProgramException carries
                // only the message, so the original stack trace is not in it.
                base.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 查询K8的版本信息
        /// </summary>
        /// <returns></returns>
        public bool ProductVerIsOK()
        {
            // No try or catch here, so errors from the data layer reach the caller unlogged.
            return new SerialNumberQueryDAL().IsRightDb();
        }

        /// <summary>
        /// 获取往来单位名称
        /// </summary>
        /// <param name="interunitName"></param>
        /// <returns></returns>
        public string GetInterunitTypeIdByName(string interunitName)
        {
            return "";
        }
    }


}
