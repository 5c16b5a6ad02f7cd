/*
 * Each public method packs its arguments in declaration order into an object array, calls Invoke
 * with the operation name, and casts the first element of the reply to string. The constructor
 * sets Url from settings, so every instance targets the configured address. Each call is
 * synchronous and blocks until the reply arrives or Invoke throws. The class holds no state of its
 * own beyond what SoapHttpClientProtocol keeps, such as Url.
 */
namespace ZalvoLio.Frame.DefaultSMS.SDK {
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Web.Services;
    using System.Web.Services.Protocols;

    /// <summary>
    /// SOAP client of the default SMS gateway's web service (SMSService.asmx). Its address is the
    /// setting ZalvoLio_Frame_SendSMSSDK_cn_com_zalvoliosms_SMSService (Properties.Settings), so a
    /// configuration can point it elsewhere. Every operation answers with a string holding a
    /// &lt;Response Code="..." Msg="..." .../&gt; element (Code "0" = success), except
    /// GetAllKeywordsOfContent, which answers with the sensitive words found in the content.
    /// The service's WSDL is not in the files: the XML namespace is ASP.NET's default
    /// (http://tempuri.org/) and the parameter names are the callers' ones.
    /// </summary>
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [WebServiceBinding(Name = "SMSServiceSoap", Namespace = "http://tempuri.org/")]
    public class SMSService : SoapHttpClientProtocol {

        public SMSService() {
            // The setting is read at construction, so a changed setting affects only instances
            // created afterwards.
            this.Url = global::ZalvoLio.Frame.DefaultSMS.Properties.Settings.Default.ZalvoLio_Frame_SendSMSSDK_cn_com_zalvoliosms_SMSService;
        }

        /// <summary>
        /// Document/literal wrapped style: the request element is named after the operation, and
        /// each parameter becomes a child element with the C# parameter's name, so renaming a
        /// parameter changes the XML the service receives.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/SendMsg", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string SendMsg(string Account, string Password, string destMobile, string msgText) {
            // Invoke matches arguments by position, so the array order must follow the parameter
            // list; results[0] is the operation's return value.
            object[] results = this.Invoke("SendMsg", new object[] { Account, Password, destMobile, msgText });
            return ((string)(results[0]));
        }

        /// <summary>
        /// Takes only account and password, in that order.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/GetSingleAccountForVB", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string GetSingleAccountForVB(string Account, string Password) {
            object[] results = this.Invoke("GetSingleAccountForVB", new object[] { Account, Password });
            return ((string)(results[0]));
        }

        /// <summary>
        /// The seven values are sent as seven elements in this order.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/RegisterAccount", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string RegisterAccount(string Account, string Password, string Contact, string Email, string Company, string Phone, string Mobile) {
            object[] results = this.Invoke("RegisterAccount", new object[] { Account, Password, Contact, Email, Company, Phone, Mobile });
            return ((string)(results[0]));
        }

        /// <summary>
        /// The two old-prefixed values come first, followed by the seven account fields in the same
        /// order as RegisterAccount.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/UpdateAccount", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string UpdateAccount(string oldAccount, string oldPassword, string Account, string Password, string Contact, string Email, string Company, string Phone, string Mobile) {
            object[] results = this.Invoke("UpdateAccount", new object[] { oldAccount, oldPassword, Account, Password, Contact, Email, Company, Phone, Mobile });
            return ((string)(results[0]));
        }

        /// <summary>
        /// Same argument pair as GetSingleAccountForVB, under a different operation name.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/VerifyAccount", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string VerifyAccount(string Account, string Password) {
            object[] results = this.Invoke("VerifyAccount", new object[] { Account, Password });
            return ((string)(results[0]));
        }

        /// <summary>
        /// Sends the account alone, with no password.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/GetBalance", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string GetBalance(string Account) {
            object[] results = this.Invoke("GetBalance", new object[] { Account });
            return ((string)(results[0]));
        }

        /// <summary>
        /// Sends the account followed by SN.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/Charge", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string Charge(string Account, string SN) {
            object[] results = this.Invoke("Charge", new object[] { Account, SN });
            return ((string)(results[0]));
        }

        /// <summary>
        /// The two passwords are sent in the order old, then new.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/ChangePWd", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string ChangePWd(string Account, string oldPassword, string newPassword) {
            object[] results = this.Invoke("ChangePWd", new object[] { Account, oldPassword, newPassword });
            return ((string)(results[0]));
        }

        /// <summary>
        /// Sends the content alone, with no account.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/GetAllKeywordsOfContent", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string GetAllKeywordsOfContent(string content) {
            object[] results = this.Invoke("GetAllKeywordsOfContent", new object[] { content });
            return ((string)(results[0]));
        }
    }
}
