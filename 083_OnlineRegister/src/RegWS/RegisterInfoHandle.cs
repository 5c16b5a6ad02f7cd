namespace OnlineRegister.RegWS {
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.Data;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="RegisterInfoHandleSoap", Namespace="http://registry.example/")]
    public class RegisterInfoHandle : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback GetRequestOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSNRequestOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetNewRequestOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetAllMsgOperationCompleted;
        
        private System.Threading.SendOrPostCallback SendResultInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback SendRegisterInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetActiveCodeOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetRequestByProductTypeOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetNewRequestByProductTypeOperationCompleted;
        
        private System.Threading.SendOrPostCallback SendResultInfoCommonOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetRequestInfoByCardNoOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetActiveCodeByDogOperationCompleted;
        
        private System.Threading.SendOrPostCallback SendRegisterInfo_CommonOperationCompleted;
        
        private System.Threading.SendOrPostCallback SendRegisterInfo_CommonForSoftOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetCommonSubmitInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetCommonFaildInfoOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        

        public RegisterInfoHandle() {
            this.Url = global::OnlineRegister.Properties.Settings.Default.RegInfo_RegWS_RegisterInfoHandle;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public event GetRequestCompletedEventHandler GetRequestCompleted;
        
        public event GetSNRequestCompletedEventHandler GetSNRequestCompleted;
        
        public event GetNewRequestCompletedEventHandler GetNewRequestCompleted;
        
        public event GetAllMsgCompletedEventHandler GetAllMsgCompleted;
        
        public event SendResultInfoCompletedEventHandler SendResultInfoCompleted;
        
        public event SendRegisterInfoCompletedEventHandler SendRegisterInfoCompleted;
        
        public event GetActiveCodeCompletedEventHandler GetActiveCodeCompleted;
        
        public event GetRequestByProductTypeCompletedEventHandler GetRequestByProductTypeCompleted;
        
        public event GetNewRequestByProductTypeCompletedEventHandler GetNewRequestByProductTypeCompleted;
        
        public event SendResultInfoCommonCompletedEventHandler SendResultInfoCommonCompleted;
        
        public event GetRequestInfoByCardNoCompletedEventHandler GetRequestInfoByCardNoCompleted;
        
        public event GetActiveCodeByDogCompletedEventHandler GetActiveCodeByDogCompleted;
        
        public event SendRegisterInfo_CommonCompletedEventHandler SendRegisterInfo_CommonCompleted;
        
        public event SendRegisterInfo_CommonForSoftCompletedEventHandler SendRegisterInfo_CommonForSoftCompleted;
        
        public event GetCommonSubmitInfoCompletedEventHandler GetCommonSubmitInfoCompleted;
        
        public event GetCommonFaildInfoCompletedEventHandler GetCommonFaildInfoCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://registry.example/GetRequest", RequestNamespace="http://registry.example/", ResponseNamespace="http://registry.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetRequest(int isHandle) {
            object[] results = this.Invoke("GetRequest", new object[] {
                        isHandle});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void GetRequestAsync(int isHandle) {
            this.GetRequestAsync(isHandle, null);
        }
        
        public void GetRequestAsync(int isHandle, object userState) {
            if ((this.GetRequestOperationCompleted == null)) {
                this.GetRequestOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetRequestOperationCompleted);
            }
            this.InvokeAsync("GetRequest", new object[] {
                        isHandle}, this.GetRequestOperationCompleted, userState);
        }
        
        private void OnGetRequestOperationCompleted(object arg) {
            if ((this.GetRequestCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetRequestCompleted(this, new GetRequestCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://registry.example/GetSNRequest", RequestNamespace="http://registry.example/", ResponseNamespace="http://registry.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetSNRequest(string SN, int isHandle) {
            object[] results = this.Invoke("GetSNRequest", new object[] {
                        SN,
                        isHandle});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void GetSNRequestAsync(string SN, int isHandle) {
            this.GetSNRequestAsync(SN, isHandle, null);
        }
        
        public void GetSNRequestAsync(string SN, int isHandle, object userState) {
            if ((this.GetSNRequestOperationCompleted == null)) {
                this.GetSNRequestOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSNRequestOperationCompleted);
            }
            this.InvokeAsync("GetSNRequest", new object[] {
                        SN,
                        isHandle}, this.GetSNRequestOperationCompleted, userState);
        }
        
        private void OnGetSNRequestOperationCompleted(object arg) {
            if ((this.GetSNRequestCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetSNRequestCompleted(this, new GetSNRequestCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://registry.example/GetNewRequest", RequestNamespace="http://registry.example/", ResponseNamespace="http://registry.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetNewRequest(out string ErrMsg) {
            object[] results = this.Invoke("GetNewRequest", new object[0]);
            ErrMsg = ((string)(results[1]));
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void GetNewRequestAsync() {
            this.GetNewRequestAsync(null);
        }
        
        public void GetNewRequestAsync(object userState) {
            if ((this.GetNewRequestOperationCompleted == null)) {
                this.GetNewRequestOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetNewRequestOperationCompleted);
            }
            this.InvokeAsync("GetNewRequest", new object[0], this.GetNewRequestOperationCompleted, userState);
        }
        
        private void OnGetNewRequestOperationCompleted(object arg) {
            if ((this.GetNewRequestCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetNewRequestCompleted(this, new GetNewRequestCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://registry.example/GetAllMsg", RequestNamespace="http://registry.example/", ResponseNamespace="http://registry.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetAllMsg(System.DateTime startdate, System.DateTime enddate) {
            object[] results = this.Invoke("GetAllMsg", new object[] {
                        startdate,
                        enddate});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void GetAllMsgAsync(System.DateTime startdate, System.DateTime enddate) {
            this.GetAllMsgAsync(startdate, enddate, null);
        }
        
        public void GetAllMsgAsync(System.DateTime startdate, System.DateTime enddate, object userState) {
            if ((this.GetAllMsgOperationCompleted == null)) {
                this.GetAllMsgOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAllMsgOperationCompleted);
            }
            this.InvokeAsync("GetAllMsg", new object[] {
                        startdate,
                        enddate}, this.GetAllMsgOperationCompleted, userState);
        }
        
        private void OnGetAllMsgOperationCompleted(object arg) {
            if ((this.GetAllMsgCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetAllMsgCompleted(this, new GetAllMsgCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://registry.example/SendResultInfo", RequestNamespace="http://registry.example/", ResponseNamespace="http://registry.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool SendResultInfo(int id, string CardNo, string SN, string ActiveCode, int isOK, out string ErrMsg) {
            object[] results = this.Invoke("SendResultInfo", new object[] {
                        id,
                        CardNo,
                        SN,
                        ActiveCode,
                        isOK});
            ErrMsg = ((string)(results[1]));
            return ((bool)(results[0]));
        }
        
        public void SendResultInfoAsync(int id, string CardNo, string SN, string ActiveCode, int isOK) {
            this.SendResultInfoAsync(id, CardNo, SN, ActiveCode, isOK, null);
        }
        
        public void SendResultInfoAsync(int id, string CardNo, string SN, string ActiveCode, int isOK, object userState) {
            if ((this.SendResultInfoOperationCompleted == null)) {
                this.SendResultInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSendResultInfoOperationCompleted);
            }
            this.InvokeAsync("SendResultInfo", new object[] {
                        id,
                        CardNo,
                        SN,
                        ActiveCode,
                        isOK}, this.SendResultInfoOperationCompleted, userState);
        }
        
        private void OnSendResultInfoOperationCompleted(object arg) {
            if ((this.SendResultInfoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SendResultInfoCompleted(this, new SendResultInfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://registry.example/SendRegisterInfo", RequestNamespace="http://registry.example/", ResponseNamespace="http://registry.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int SendRegisterInfo(string CardNo, string SN, string Client, string Address, string MainProduct, string Proxyer, string Price, string Linkman, string Tel, string Mobile, string Email, string CpuID, string BuyTime, out string ErrMsg) {
            object[] results = this.Invoke("SendRegisterInfo", new object[] {
                        CardNo,
                        SN,
                        Client,
                        Address,
                        MainProduct,
                        Proxyer,
                        Price,
                        Linkman,
                        Tel,
                        Mobile,
                        Email,
                        CpuID,
                        BuyTime});
            ErrMsg = ((string)(results[1]));
            return ((int)(results[0]));
        }
        
        public void SendRegisterInfoAsync(string CardNo, string SN, string Client, string Address, string MainProduct, string Proxyer, string Price, string Linkman, string Tel, string Mobile, string Email, string CpuID, string BuyTime) {
            this.SendRegisterInfoAsync(CardNo, SN, Client, Address, MainProduct, Proxyer, Price, Linkman, Tel, Mobile, Email, CpuID, BuyTime, null);
        }
        
        public void SendRegisterInfoAsync(string CardNo, string SN, string Client, string Address, string MainProduct, string Proxyer, string Price, string Linkman, string Tel, string Mobile, string Email, string CpuID, string BuyTime, object userState) {
            if ((this.SendRegisterInfoOperationCompleted == null)) {
                this.SendRegisterInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSendRegisterInfoOperationCompleted);
            }
            this.InvokeAsync("SendRegisterInfo", new object[] {
                        CardNo,
                        SN,
                        Client,
                        Address,
                        MainProduct,
                        Proxyer,
                        Price,
                        Linkman,
                        Tel,
                        Mobile,
                        Email,
                        CpuID,
                        BuyTime}, this.SendRegisterInfoOperationCompleted, userState);
        }
        
        private void OnSendRegisterInfoOperationCompleted(object arg) {
            if ((this.SendRegisterInfoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SendRegisterInfoCompleted(this, new SendRegisterInfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://registry.example/GetActiveCode", RequestNamespace="http://registry.example/", ResponseNamespace="http://registry.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int GetActiveCode(string SN, out string ErrMsg) {
            object[] results = this.Invoke("GetActiveCode", new object[] {
                        SN});
            ErrMsg = ((string)(results[1]));
            return ((int)(results[0]));
        }
        
        public void GetActiveCodeAsync(string SN) {
            this.GetActiveCodeAsync(SN, null);
        }
        
        public void GetActiveCodeAsync(string SN, object userState) {
            if ((this.GetActiveCodeOperationCompleted == null)) {
                this.GetActiveCodeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetActiveCodeOperationCompleted);
            }
            this.InvokeAsync("GetActiveCode", new object[] {
                        SN}, this.GetActiveCodeOperationCompleted, userState);
        }
        
        private void OnGetActiveCodeOperationCompleted(object arg) {
            if ((this.GetActiveCodeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetActiveCodeCompleted(this, new GetActiveCodeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://registry.example/GetRequestByProductType", RequestNamespace="http://registry.example/", ResponseNamespace="http://registry.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetRequestByProductType(int isHandle) {
            object[] results = this.Invoke("GetRequestByProductType", new object[] {
                        isHandle});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void GetRequestByProductTypeAsync(int isHandle) {
            this.GetRequestByProductTypeAsync(isHandle, null);
        }
        
        public void GetRequestByProductTypeAsync(int isHandle, object userState) {
            if ((this.GetRequestByProductTypeOperationCompleted == null)) {
                this.GetRequestByProductTypeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetRequestByProductTypeOperationCompleted);
            }
            this.InvokeAsync("GetRequestByProductType", new object[] {
                        isHandle}, this.GetRequestByProductTypeOperationCompleted, userState);
        }
        
        private void OnGetRequestByProductTypeOperationCompleted(object arg) {
            if ((this.GetRequestByProductTypeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetRequestByProductTypeCompleted(this, new GetRequestByProductTypeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://registry.example/GetNewRequestByProductType", RequestNamespace="http://registry.example/", ResponseNamespace="http://registry.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetNewRequestByProductType(out string ErrMsg) {
            object[] results = this.Invoke("GetNewRequestByProductType", new object[0]);
            ErrMsg = ((string)(results[1]));
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void GetNewRequestByProductTypeAsync() {
            this.GetNewRequestByProductTypeAsync(null);
        }
        
        public void GetNewRequestByProductTypeAsync(object userState) {
            if ((this.GetNewRequestByProductTypeOperationCompleted == null)) {
                this.GetNewRequestByProductTypeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetNewRequestByProductTypeOperationCompleted);
            }
            this.InvokeAsync("GetNewRequestByProductType", new object[0], this.GetNewRequestByProductTypeOperationCompleted, userState);
        }
        
        private void OnGetNewRequestByProductTypeOperationCompleted(object arg) {
            if ((this.GetNewRequestByProductTypeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetNewRequestByProductTypeCompleted(this, new GetNewRequestByProductTypeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://registry.example/SendResultInfoCommon", RequestNamespace="http://registry.example/", ResponseNamespace="http://registry.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool SendResultInfoCommon(int id, string CardNo, string DogNo, string ActiveCode, int isOK, out string ErrMsg) {
            object[] results = this.Invoke("SendResultInfoCommon", new object[] {
                        id,
                        CardNo,
                        DogNo,
                        ActiveCode,
                        isOK});
            ErrMsg = ((string)(results[1]));
            return ((bool)(results[0]));
        }
        
        public void SendResultInfoCommonAsync(int id, string CardNo, string DogNo, string ActiveCode, int isOK) {
            this.SendResultInfoCommonAsync(id, CardNo, DogNo, ActiveCode, isOK, null);
        }
        
        public void SendResultInfoCommonAsync(int id, string CardNo, string DogNo, string ActiveCode, int isOK, object userState) {
            if ((this.SendResultInfoCommonOperationCompleted == null)) {
                this.SendResultInfoCommonOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSendResultInfoCommonOperationCompleted);
            }
            this.InvokeAsync("SendResultInfoCommon", new object[] {
                        id,
                        CardNo,
                        DogNo,
                        ActiveCode,
                        isOK}, this.SendResultInfoCommonOperationCompleted, userState);
        }
        
        private void OnSendResultInfoCommonOperationCompleted(object arg) {
            if ((this.SendResultInfoCommonCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SendResultInfoCommonCompleted(this, new SendResultInfoCommonCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://registry.example/GetRequestInfoByCardNo", RequestNamespace="http://registry.example/", ResponseNamespace="http://registry.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetRequestInfoByCardNo(string cardNo, string DogNo, int isHandle) {
            object[] results = this.Invoke("GetRequestInfoByCardNo", new object[] {
                        cardNo,
                        DogNo,
                        isHandle});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void GetRequestInfoByCardNoAsync(string cardNo, string DogNo, int isHandle) {
            this.GetRequestInfoByCardNoAsync(cardNo, DogNo, isHandle, null);
        }
        
        public void GetRequestInfoByCardNoAsync(string cardNo, string DogNo, int isHandle, object userState) {
            if ((this.GetRequestInfoByCardNoOperationCompleted == null)) {
                this.GetRequestInfoByCardNoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetRequestInfoByCardNoOperationCompleted);
            }
            this.InvokeAsync("GetRequestInfoByCardNo", new object[] {
                        cardNo,
                        DogNo,
                        isHandle}, this.GetRequestInfoByCardNoOperationCompleted, userState);
        }
        
        private void OnGetRequestInfoByCardNoOperationCompleted(object arg) {
            if ((this.GetRequestInfoByCardNoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetRequestInfoByCardNoCompleted(this, new GetRequestInfoByCardNoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://registry.example/GetActiveCodeByDog", RequestNamespace="http://registry.example/", ResponseNamespace="http://registry.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int GetActiveCodeByDog(string dogNo, out string ErrMsg) {
            object[] results = this.Invoke("GetActiveCodeByDog", new object[] {
                        dogNo});
            ErrMsg = ((string)(results[1]));
            return ((int)(results[0]));
        }
        
        public void GetActiveCodeByDogAsync(string dogNo) {
            this.GetActiveCodeByDogAsync(dogNo, null);
        }
        
        public void GetActiveCodeByDogAsync(string dogNo, object userState) {
            if ((this.GetActiveCodeByDogOperationCompleted == null)) {
                this.GetActiveCodeByDogOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetActiveCodeByDogOperationCompleted);
            }
            this.InvokeAsync("GetActiveCodeByDog", new object[] {
                        dogNo}, this.GetActiveCodeByDogOperationCompleted, userState);
        }
        
        private void OnGetActiveCodeByDogOperationCompleted(object arg) {
            if ((this.GetActiveCodeByDogCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetActiveCodeByDogCompleted(this, new GetActiveCodeByDogCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://registry.example/SendRegisterInfo_Common", RequestNamespace="http://registry.example/", ResponseNamespace="http://registry.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int SendRegisterInfo_Common(string CompanyName, string Address, string PostCode, string Industry, string Area, string Hompage, string DutyName, string DutyTel, string DutyEmail, string DutyMobile, string FaName, string FaTel, string FaEmail, string FaMobile, string DogNo, int OpCount, string Agent, System.DateTime BuyTime, double BuyPrice, string Linkman, string CompanyTel, string CardNo, out string ErrMsg) {
            object[] results = this.Invoke("SendRegisterInfo_Common", new object[] {
                        CompanyName,
                        Address,
                        PostCode,
                        Industry,
                        Area,
                        Hompage,
                        DutyName,
                        DutyTel,
                        DutyEmail,
                        DutyMobile,
                        FaName,
                        FaTel,
                        FaEmail,
                        FaMobile,
                        DogNo,
                        OpCount,
                        Agent,
                        BuyTime,
                        BuyPrice,
                        Linkman,
                        CompanyTel,
                        CardNo});
            ErrMsg = ((string)(results[1]));
            return ((int)(results[0]));
        }
        
        public void SendRegisterInfo_CommonAsync(string CompanyName, string Address, string PostCode, string Industry, string Area, string Hompage, string DutyName, string DutyTel, string DutyEmail, string DutyMobile, string FaName, string FaTel, string FaEmail, string FaMobile, string DogNo, int OpCount, string Agent, System.DateTime BuyTime, double BuyPrice, string Linkman, string CompanyTel, string CardNo) {
            this.SendRegisterInfo_CommonAsync(CompanyName, Address, PostCode, Industry, Area, Hompage, DutyName, DutyTel, DutyEmail, DutyMobile, FaName, FaTel, FaEmail, FaMobile, DogNo, OpCount, Agent, BuyTime, BuyPrice, Linkman, CompanyTel, CardNo, null);
        }
        
        public void SendRegisterInfo_CommonAsync(string CompanyName, string Address, string PostCode, string Industry, string Area, string Hompage, string DutyName, string DutyTel, string DutyEmail, string DutyMobile, string FaName, string FaTel, string FaEmail, string FaMobile, string DogNo, int OpCount, string Agent, System.DateTime BuyTime, double BuyPrice, string Linkman, string CompanyTel, string CardNo, object userState) {
            if ((this.SendRegisterInfo_CommonOperationCompleted == null)) {
                this.SendRegisterInfo_CommonOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSendRegisterInfo_CommonOperationCompleted);
            }
            this.InvokeAsync("SendRegisterInfo_Common", new object[] {
                        CompanyName,
                        Address,
                        PostCode,
                        Industry,
                        Area,
                        Hompage,
                        DutyName,
                        DutyTel,
                        DutyEmail,
                        DutyMobile,
                        FaName,
                        FaTel,
                        FaEmail,
                        FaMobile,
                        DogNo,
                        OpCount,
                        Agent,
                        BuyTime,
                        BuyPrice,
                        Linkman,
                        CompanyTel,
                        CardNo}, this.SendRegisterInfo_CommonOperationCompleted, userState);
        }
        
        private void OnSendRegisterInfo_CommonOperationCompleted(object arg) {
            if ((this.SendRegisterInfo_CommonCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SendRegisterInfo_CommonCompleted(this, new SendRegisterInfo_CommonCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://registry.example/SendRegisterInfo_CommonForSoft", RequestNamespace="http://registry.example/", ResponseNamespace="http://registry.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int SendRegisterInfo_CommonForSoft(string CompanyName, string Address, string PostCode, string Industry, string Area, string Hompage, string DutyName, string DutyTel, string DutyEmail, string DutyMobile, string FaName, string FaTel, string FaEmail, string FaMobile, string DogNo, int OpCount, string Agent, System.DateTime BuyTime, double BuyPrice, string Linkman, string CompanyTel, string CardNo, string handwareInfo, string authFileInfo, out string ErrMsg) {
            object[] results = this.Invoke("SendRegisterInfo_CommonForSoft", new object[] {
                        CompanyName,
                        Address,
                        PostCode,
                        Industry,
                        Area,
                        Hompage,
                        DutyName,
                        DutyTel,
                        DutyEmail,
                        DutyMobile,
                        FaName,
                        FaTel,
                        FaEmail,
                        FaMobile,
                        DogNo,
                        OpCount,
                        Agent,
                        BuyTime,
                        BuyPrice,
                        Linkman,
                        CompanyTel,
                        CardNo,
                        handwareInfo,
                        authFileInfo});
            ErrMsg = ((string)(results[1]));
            return ((int)(results[0]));
        }
        
        public void SendRegisterInfo_CommonForSoftAsync(string CompanyName, string Address, string PostCode, string Industry, string Area, string Hompage, string DutyName, string DutyTel, string DutyEmail, string DutyMobile, string FaName, string FaTel, string FaEmail, string FaMobile, string DogNo, int OpCount, string Agent, System.DateTime BuyTime, double BuyPrice, string Linkman, string CompanyTel, string CardNo, string handwareInfo, string authFileInfo) {
            this.SendRegisterInfo_CommonForSoftAsync(CompanyName, Address, PostCode, Industry, Area, Hompage, DutyName, DutyTel, DutyEmail, DutyMobile, FaName, FaTel, FaEmail, FaMobile, DogNo, OpCount, Agent, BuyTime, BuyPrice, Linkman, CompanyTel, CardNo, handwareInfo, authFileInfo, null);
        }
        
        public void SendRegisterInfo_CommonForSoftAsync(string CompanyName, string Address, string PostCode, string Industry, string Area, string Hompage, string DutyName, string DutyTel, string DutyEmail, string DutyMobile, string FaName, string FaTel, string FaEmail, string FaMobile, string DogNo, int OpCount, string Agent, System.DateTime BuyTime, double BuyPrice, string Linkman, string CompanyTel, string CardNo, string handwareInfo, string authFileInfo, object userState) {
            if ((this.SendRegisterInfo_CommonForSoftOperationCompleted == null)) {
                this.SendRegisterInfo_CommonForSoftOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSendRegisterInfo_CommonForSoftOperationCompleted);
            }
            this.InvokeAsync("SendRegisterInfo_CommonForSoft", new object[] {
                        CompanyName,
                        Address,
                        PostCode,
                        Industry,
                        Area,
                        Hompage,
                        DutyName,
                        DutyTel,
                        DutyEmail,
                        DutyMobile,
                        FaName,
                        FaTel,
                        FaEmail,
                        FaMobile,
                        DogNo,
                        OpCount,
                        Agent,
                        BuyTime,
                        BuyPrice,
                        Linkman,
                        CompanyTel,
                        CardNo,
                        handwareInfo,
                        authFileInfo}, this.SendRegisterInfo_CommonForSoftOperationCompleted, userState);
        }
        
        private void OnSendRegisterInfo_CommonForSoftOperationCompleted(object arg) {
            if ((this.SendRegisterInfo_CommonForSoftCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SendRegisterInfo_CommonForSoftCompleted(this, new SendRegisterInfo_CommonForSoftCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://registry.example/GetCommonSubmitInfo", RequestNamespace="http://registry.example/", ResponseNamespace="http://registry.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetCommonSubmitInfo(System.DateTime startdate, System.DateTime enddate, int type) {
            object[] results = this.Invoke("GetCommonSubmitInfo", new object[] {
                        startdate,
                        enddate,
                        type});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void GetCommonSubmitInfoAsync(System.DateTime startdate, System.DateTime enddate, int type) {
            this.GetCommonSubmitInfoAsync(startdate, enddate, type, null);
        }
        
        public void GetCommonSubmitInfoAsync(System.DateTime startdate, System.DateTime enddate, int type, object userState) {
            if ((this.GetCommonSubmitInfoOperationCompleted == null)) {
                this.GetCommonSubmitInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetCommonSubmitInfoOperationCompleted);
            }
            this.InvokeAsync("GetCommonSubmitInfo", new object[] {
                        startdate,
                        enddate,
                        type}, this.GetCommonSubmitInfoOperationCompleted, userState);
        }
        
        private void OnGetCommonSubmitInfoOperationCompleted(object arg) {
            if ((this.GetCommonSubmitInfoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetCommonSubmitInfoCompleted(this, new GetCommonSubmitInfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://registry.example/GetCommonFaildInfo", RequestNamespace="http://registry.example/", ResponseNamespace="http://registry.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetCommonFaildInfo(System.DateTime startdate, System.DateTime enddate) {
            object[] results = this.Invoke("GetCommonFaildInfo", new object[] {
                        startdate,
                        enddate});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public void GetCommonFaildInfoAsync(System.DateTime startdate, System.DateTime enddate) {
            this.GetCommonFaildInfoAsync(startdate, enddate, null);
        }
        
        public void GetCommonFaildInfoAsync(System.DateTime startdate, System.DateTime enddate, object userState) {
            if ((this.GetCommonFaildInfoOperationCompleted == null)) {
                this.GetCommonFaildInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetCommonFaildInfoOperationCompleted);
            }
            this.InvokeAsync("GetCommonFaildInfo", new object[] {
                        startdate,
                        enddate}, this.GetCommonFaildInfoOperationCompleted, userState);
        }
        
        private void OnGetCommonFaildInfoOperationCompleted(object arg) {
            if ((this.GetCommonFaildInfoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetCommonFaildInfoCompleted(this, new GetCommonFaildInfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
}
