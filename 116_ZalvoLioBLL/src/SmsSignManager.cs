using ZalvoLio.DAL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// 短信签名业务处理类
    /// </summary>
    public class SmsSignManager : CrmBllBase
    {
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="EmployeeTypeID"></param>
        /// <param name="signName"></param>
        public void Save(string EmployeeTypeID, string signName)
        {
            // A new DAL is built per call; this class holds no state between Save and GetName.
            new SmsSignManagerDAL().Insert(EmployeeTypeID, signName);
        }

        /// <summary>
        /// 获取短信签名
        /// </summary>
        /// <param name="EmployeeTypeID"></param>
        /// <returns></returns>
        public string GetName(string EmployeeTypeID)
        {
            // Whatever the DAL returns when the employee has no signature is passed back
            // unchanged.
            return new SmsSignManagerDAL().SelectSignName(EmployeeTypeID);
        }
    }
}
