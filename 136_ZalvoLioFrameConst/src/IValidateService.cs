using System.ServiceModel;

namespace ZalvoLio.Frame.Const
{
    /// <summary>
    /// 产品授权服务，旧的，客户端先下载授权码，通过授权码验证
    /// 授权码验证方式存在盗版隐患：市面上很多商家盗版LandeNo软件，
    /// 再把破解软件漏洞后的授权码，出售给其他商家；
    /// 现在的授权方式，客户端先联网通过Mac地址下载授权码，该授权码是和注册码形成绑定的，
    /// 客户端就是通过授权码和注册码同时验证，再也不存在客户端先启动验证下载授权码；
    /// 该方式存在LandeNo客户不能断网使用，不过同时可以强制客户购买合法产品；
    /// </summary>
    [ServiceContract]
    public interface IValidateService
    {
        /// <summary>
        /// 客户请求产品试用
        /// </summary>
        /// <param name="clientMAC">客户端本机MAC地址，多个MAC地址以逗号','分隔</param>
        /// <returns>
        /// 1.大于0=表示注册成功，返回值为客户端会话KEY，
        /// 客户端根据此KEY生成授权信息文件保存到本地路径'C:\autogrant.sip'
        /// 下次下载授权码再根据本地授权信息文件进行授权
        /// 
        /// 2.小于0表示注册失败，
        /// -1--发生异常
        /// -2--发生MAC地址错误
        /// -3--发生产品未开放注册
        /// -4--产品已试用完毕
        /// -5--重复注册
        /// -6--已经安装了正式版
        /// -7--安装该版本，本机安装了相同产品，但版本不符
        /// </returns>
        [OperationContract]
        string ProductRegist(string clientMAC, string authinfo);

        /// <summary>
        /// 请求验证
        /// </summary>
        /// <param name="clientMAC">客户端本机MAC地址，多个MAC地址以逗号','分隔</param>
        /// <returns>
        /// 1.大于0：返回值为客户端会话KEY
        /// 客户端处理如下：
        /// 根据返回值生成授权信息文件存到本地，下次下载授权码根据本地授权信息进行授权；
        /// 同时检查试用安装时间，如果试用安装时间超过15天，强制到官方网站购买产品进行验证授权；
        /// 2.小于0：表示验证失败；
        /// -1：发生未知错误；
        /// -2：发生与本机MAC地址不配，不属于该机的授权信息；
        /// -3：未注册试用企业信息，未生成试用授权信息
        /// </returns>
        [OperationContract]
        DogInfo ProdctValidate(string clientMAC, string authinfo);

        /// <summary>
        /// 销售序列号是否可用
        /// </summary>
        /// <returns>
        /// 1.UseCount等于2，表示该序列号已经被使用，不可用；
        /// 2.如果大于2，表示该序列号可用然后，客户端根据此返回值，把序列号授权信息写入加密锁硬件中
        /// </returns>
        [OperationContract]
        int SerialCommodityValidate(string dogInfo);

        /// <summary>
        /// 硬加密锁客户端注册
        /// </summary>
        [OperationContract]
        int HardDogRegister(string DogNo);

        /// <summary>
        /// 插件授权
        /// </summary>
        [OperationContract]
        int PlugRegist(string plugId, string authCode,string clientMAC,bool overriedOldRegist);

        /// <summary>
        /// 插件授权监测
        /// </summary>
        [OperationContract]
        int PlugValidate(string plugId, string clientMAC,string AuthCode);
    }
}
