using System;
using System.ServiceModel;
using System.Data;
namespace ZalvoLio.Frame.Const
{
    /// <summary>
    /// 产品授权服务，新的，客户端直接使用构架dll对客户端进行授权和进行对产品有效维护；
    /// 授权激活方法，是通过先购买产品的序列号，然后通过序列号和客户信息以及MAC地址 去 先注册产品成为临时用户期为15天
    /// 的用户，这时的状态是没有经过激活的试用用户，产品可以继续完整使用15天，当客户购买一个注册码后（从一个商品网
    /// 站上购买，是可选择离客户端地理位置最近的服务器或最快的服务器），客户提交注册码和序列号到服务器，再进行验证
    /// 注册码是否合法，然后确认授权状态，同时把该注册码注册信息返回给客户端，然后客户端再保存相关授权信息文件以及
    /// 注册信息文件，这时客户端时不会再去联网验证授权的，序列号是和注册码绑定在一起的，也就是说授权状态是永久生
    /// 有效的，并且可以把注册码存到公司的加密硬件中，这种永久授权客户不过买到加密锁也就是序列号，也可以进行永久授权！
    /// </summary>
    [ServiceContract]
    public interface IProductValidateService
    {
        /// <summary>
        /// 产品授权验证
        /// </summary>
        /// <param name="clientMAC">客户端本机MAC地址，多个MAC地址以逗号','分隔</param>
        /// <returns>
        /// 1.大于0：返回值为客户端会话KEY
        /// 客户端处理如下：
        /// 根据返回值生成授权信息文件存到本地，下次下载授权码根据本地授权信息进行授权；
        /// 同时检查试用安装时间，如果试用安装时间超过15天，强制到官方网站
        /// 购买产品进行验证授权；
        /// 2.小于0：表示验证失败；
        /// -1：发生未知错误；
        /// -2：发生与本机MAC地址不配，不属于该机的授权信息；
        /// -3：未注册试用企业信息，未生成试用授权信息
        /// </returns>
        [OperationContract]
        DogInfo2 ProdctValidate(string clientMAC, string authinfo,string AppTag);

        /// <summary>
        /// 加密狗的授权
        /// 加密狗的授权和网络客户端的授权完全不同，客户端先把加密狗的信息注册给服务器；
        /// 然后服务器会绑定离它最近的电脑的机器码提供授权，这样就不怕加密狗在同一地区复制的情况了
        /// 只要一个加密狗复制了，其他的加密狗和它的地理位置距离过近的话，就会发生授权质询，这样就杜绝用户的复制行为了
        /// </summary>
        [OperationContract]
        DogInfo2 HardDogProdctValidate(string DogNo, string ActiveCode,string AppTag);

        /// <summary>
        /// 提交注册信息
        /// </summary>
        [OperationContract]
        int ProductRegister(ProductRegisterInfo model, out string ErrMsg);

        /// <summary>
        /// 通过加密锁获取注册结果，客户端会实时监控，但是通过授权文件进行授权的客户端，需要定时刷新客户端授权文件（通过提交序列号实现）；
        /// </summary>
        [OperationContract]
        HardDogRegisterResult GetHardDogRegisterResultDogNo(string dogNo);

        /// <summary>
        /// 加密狗是否已经读取了
        /// （0没有读取授权号，1已经读取了授权号）
        /// </summary>
        [OperationContract]
        void HardDogHasWritedReg(string dogNo,int isRead);

        /// <summary>
        /// 通过狗号获取狗号为DogNo的注册请求并且该注册请求已经被处理
        /// </summary>
        [OperationContract]
        DataSet GetRegisterRequestByDogNo(string DogNo, int isHandle);

        /// <summary>
        /// 获取注册请求
        /// </summary>
        [OperationContract]
        DataSet GetRegisterRequestByIsHandle(int isHandle);

        /// <summary>
        /// 获取最新的注册请求
        /// </summary>
        [OperationContract]
        DataSet GetNewRegisterRequest(out string ErrMsg);

        /// <summary>
        /// 审核注册请求
        /// </summary>
        [OperationContract]
        bool AuditProductRegist(int id,string ActiveCode,int isOK,int isSoft,out string ErrMsg);

        /// <summary>
        /// 获取注册成功的请求
        /// </summary>
        [OperationContract]
        DataSet GetRegisterSuccessRequest(DateTime startdate, DateTime enddate, int type);

        /// <summary>
        /// 获取注册失败的注册请求
        /// </summary>
        [OperationContract]
        DataSet GetRegisterFailRequest(DateTime startdate, DateTime enddate);
    }
}
