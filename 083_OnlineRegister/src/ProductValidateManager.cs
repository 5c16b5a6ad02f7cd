/*
 * Wraps a WCF client for the product validation and registration service, with one forwarding
 * method per service operation. The constructor opens the client, and every method closes it in a
 * finally block, so each instance serves a single call. Instance() hands out a new, freshly opened
 * manager each time. Results, out parameters and exceptions from the service reach the caller
 * unchanged, after the close has run.
 */
using System;
using System.Data;
using System.ServiceModel;
using ZalvoLio.Frame.Common;
using ZalvoLio.Frame.Const;

namespace OnlineRegister
{
    public class ProductValidateManager
    {
        /// <summary>
        /// Set once, in the constructor. After any method returns or throws, this client is left
        /// closed.
        /// </summary>
        WCFClient<IProductValidateService> client;
        public ProductValidateManager()
        {
            client = ProductValidateServiceUti.GetProductValidateService();
            client.Open();

        }

        /// <summary>
        /// Builds a new manager on every call, so each call opens a new client. Nothing is cached
        /// or shared between callers.
        /// </summary>
        public static ProductValidateManager Instance()
        {
            return new ProductValidateManager();
        }

        /// <summary>
        /// 产品验证
        /// </summary>
        /// <param name="clientMAC"></param>
        /// <param name="authinfo"></param>
        /// <returns></returns>
        public DogInfo2 ProdctValidate(String clientMAC, string authinfo)
        {
            try
            {

                // The service operation takes a third argument; this wrapper always passes an
                // empty string for it.
                return client.ServiceContract.ProdctValidate(clientMAC, authinfo, "");
            }
            finally
            {
                // Runs whether the call succeeds or throws. The client is closed before the result
                // or exception leaves this method.
                client.Close();
            }

        }

        /// <summary>
        /// 获取申请注册信息列表
        /// </summary>
        /// <param name="isHandle">0待处理，1已处理</param>
        /// <returns></returns>
        public DataSet GetRegisterRequestByIsHandle(int isHandle)
        {
            try
            {

                // The isHandle value goes to the service as given; no check limits it to 0 or 1.
                return client.ServiceContract.GetRegisterRequestByIsHandle(isHandle);
            }
            finally
            {
                client.Close();
            }

        }

        /// <summary>
        /// 获取新的未处理申请注册信息列表
        /// </summary>
        /// <param name="ErrMsg"></param>
        /// <returns></returns>
        public DataSet GetNewRegisterRequest(out string ErrMsg)
        {
            try
            {

                // ErrMsg is assigned by the service call itself. If that call throws, the
                // exception propagates and ErrMsg gets no value from it.
                return client.ServiceContract.GetNewRegisterRequest(out ErrMsg);
            }
            finally
            {
                client.Close();
            }

        }

        /// <summary>
        /// 按照狗号获取申请注册信息列表
        /// </summary>
        /// <param name="isHandle">0待处理，1已处理</param>
        /// <returns></returns>
        public DataSet GetRegisterRequestByDogNo(string DogNo, int isHandle)
        {
            try
            {

                return client.ServiceContract.GetRegisterRequestByDogNo(DogNo, isHandle);
            }
            finally
            {
                client.Close();
            }

        }

        /// <summary>
        /// 按照狗号获取硬件产品注册信息
        /// </summary>
        /// <param name="dogNo"></param>
        /// <returns></returns>
        public HardDogRegisterResult GetHardDogRegisterResultDogNo(string dogNo)
        {
            try
            {

                return client.ServiceContract.GetHardDogRegisterResultDogNo(dogNo);
            }
            finally
            {
                client.Close();
            }

        }


        /// <summary>
        /// The returned int and ErrMsg both come straight from the service. This method adds no
        /// handling of its own.
        /// </summary>
        public int ProductRegister(ProductRegisterInfo model, out String ErrMsg)
        {
            try
            {

                return client.ServiceContract.ProductRegister(model, out ErrMsg);
            }
            finally
            {
                client.Close();
            }

        }


        /// <summary>
        /// 程序授权
        /// </summary>
        /// <param name="id">注册信息ID</param>
        /// <param name="DogNo">狗子编号</param>
        /// <param name="ActiveCode">授权激活码（传空）</param>
        /// <param name="isOK">是否已处理0未处理1已处理</param>
        /// <param name="isSoft">0不授权1授权</param>
        /// <param name="ErrMsg"></param>
        /// <returns></returns>
        public bool SendRegisterResultInfoToRegister(int id, string DogNo, string ActiveCode, int isOK, int isSoft, out string ErrMsg)
        {
            try
            {

                // Forwards to AuditProductRegist with id, ActiveCode, isOK and isSoft, in that
                // order.
                return client.ServiceContract.AuditProductRegist(id, ActiveCode, isOK, isSoft, out ErrMsg);
            }
            finally
            {
                client.Close();
            }
        }

        /// <summary>
        /// 获取注册成功记录
        /// </summary>
        /// <param name="startdate"></param>
        /// <param name="enddate"></param>
        /// <param name="type">1软注册2硬注册</param>
        /// <returns></returns>
        public DataSet GetRegisterSuccessRequest(DateTime startdate, DateTime enddate, int type)
        {
            try
            {

                // The date range and type go to the service unchanged; no check limits type to 1
                // or 2.
                return client.ServiceContract.GetRegisterSuccessRequest(startdate, enddate, type);
            }
            finally
            {
                client.Close();
            }

        }

        public DataSet GetRegisterFailRequest(DateTime startdate, DateTime enddate)
        {
            try
            {

                // Same pattern as the success query, but with no type filter.
                return client.ServiceContract.GetRegisterFailRequest(startdate, enddate);
            }
            finally
            {
                client.Close();
            }

        }

    }
}
