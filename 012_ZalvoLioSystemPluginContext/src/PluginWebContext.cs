/*
 * Gives plugin code one shared entry point to the logged-in user, the SMS channel and several CRM
 * business managers. The single instance is created lazily under a lock and then reused by every
 * caller. Each property reads its value again on every access instead of storing it. The four
 * manager properties build a new manager bound to CurrUser on each read.
 */
using ZalvoLio.Model;
using ZalvoLio.Common.Web;
using ZalvoLio.SMSService;
using ZalvoLio.Frame.SMSService;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.SystemInterfaces;
using ZalvoLio.PubBusiness.CommonBusiness;

namespace ZalvoLio.SystemPluginContext
{
	/// <summary>
	/// 插件上下文,这个类不需要再主程序修改
	/// </summary>
	public class PluginWebContext
    {
        #region 单件实现

        /// <summary>
        /// Written only inside the lock; once set it never changes, so the unlocked read in
        /// Instance can return it directly.
        /// </summary>
        private static PluginWebContext _instance;
       
        private PluginWebContext() {
           
        }

        public static PluginWebContext Instance
        {
            get
            {
                // Fast path: after the first creation, readers skip the lock entirely.
                if (_instance != null)
                    return _instance;
                lock (s_lock)
                {
                    // Second check inside the lock, so two threads that both passed the first
                    // check still produce just one instance.
                    if (_instance == null)
                    {
                        PluginWebContext context = new PluginWebContext();
                        // Interlocked.Exchange stores the reference atomically with a full fence,
                        // so a thread on the unlocked fast path sees a fully constructed object.
                        System.Threading.Interlocked.Exchange(ref _instance, context);
                    }
                }
                return _instance;
            }
        }

        #endregion


        #region 属性

        /// <summary>
        /// 获取当前登录用户
        /// </summary>
        public LoginUserInfo CurrUser
        {
            get
            {
                // Nothing is cached here; each read returns whatever
                // WebCurrentUserInfo.CurrentUserInfo yields at that moment.
                return WebCurrentUserInfo.CurrentUserInfo;
            }
        }

        /// <summary>
        /// 获取当前短信通道
        /// </summary>
        public ISMSService SMSService 
        {
            get
            {
                return Provider.Instance.SMS;
            }
        }

        #region CRM核心业务接口

        /// <summary>
        /// 表单业务接口
        /// </summary>
        public IFormManager FormManagerService
        {
            get
            {
                // Each get creates a new manager holding the user read at that instant, so two
                // reads give two distinct objects.
                return new ZalvoLio.PubBusiness.Template.FormManage(this.CurrUser);
            }
        }

        /// <summary>
        /// 字段操作接口
        /// </summary>
        public ITemplateField TemplateFieldService
        {
            get
            {
                return new ZalvoLio.PubBusiness.Template.TemplateFieldManager(this.CurrUser);
            }
        }

        /// <summary>
        /// 系统模板业务操作接口
        /// </summary>
        public CRMSystemTemplateManager TemplateMgrService
        {
            get
            {
                return new ZalvoLio.PubBusiness.Template.CRMSystemTemplateManager(this.CurrUser);
            }
        }

        /// <summary>
        /// 附件接口
        /// </summary>
        public AnnexManager AnnexService
        {
            get
            {
                return new ZalvoLio.PubBusiness.CommonBusiness.AnnexManager(this.CurrUser);
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Static field initializers run at type initialization, before Instance can execute, so
        /// the lock object already exists even though it is declared last.
        /// </summary>
        private static object s_lock = new object();

         
    }
}
