/*
 * Exposes system-wide settings as typed properties over a string config dictionary. The settings
 * cover company details, indexing, export limits, the JXC link, RTX and IM servers, a countdown,
 * WeiXin and upgrade options. Each setter normalizes the value, keeps it in a private field and
 * passes its text form to UpdateConfigDicts under a fixed key. Init loads every key through those
 * setters and supplies a default when a key is missing or blank. The boolean encodings differ by
 * key ("Yes"/"No", "1"/"0" or "true"/"false"), so each read must match how its setter writes.
 */
using System;
using ZalvoLio.Common;
using System.Collections.Concurrent;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model {
	[Serializable]
	public sealed class SystemConfigInfo : ConfigBaseInfo {
		// Fields
		private string _corpName;
		private string _corpAddress;
		private string _corpWebSiteHome;
		private string _corpPhone;
		private string _corpFax;
		private string _post;
		private GraspProductType _graspProductType;
		private FirstBuildFullIndexState _firstBuildFullIndexState;
		private bool _adminAccountIsBindIp;
		private string _adminAccountIPBindAddress;
		private bool _fullIndexEnable;
		private bool _limitLoginIP;
		private bool _IsAutoConvertPic;

		/// <summary>
		/// Stays null until a parseable CountdownDate is loaded or a value is assigned.
		/// </summary>
		private DateTime? _countdownTime;
		private string _countdownTitle;
		private bool _countdownEnabled;
		private int _allowExportMaxPageCount;
		private bool _isLinkJXC;
		private bool _defaultLinkJXC;
		private string _linkJXC;
		private bool _imShowHeadPic;
		private bool _enabledRTX;
		private string _rTXServerAddress;
		/// <summary>
		/// Nullable so that an unset port is written as an empty string and read back as null
		/// instead of a number.
		/// </summary>
		private short? _rTXThirdPartyPort;
		private int? _rTXSDKServicePort;
    private int? _maxMessageKeepDate;
    private CrmMsgReceiveMethod _msgReceiveMethod;
    private bool _repeatLogin;
    private int _IMMobilePort;
    private int _IMPcPort;
    private string _ImSeverAddress;
    private bool _EnableImServer;
    private bool _IsAuto;
    private string _AutoTime;
    private bool _EnabledWeiXin;
    private string _WeiXinQrCode;
    private bool _AutoUpGrade;
    private string _AutoUpGradeNotifier;
    private bool _EnabledWeiXinIM;
    /// <summary>
    /// Written as "1" or "0". Init treats only the exact text "1" as true.
    /// </summary>
    public bool AutoUpGrade
    {
      get { return _AutoUpGrade; }
      set
      {
        _AutoUpGrade = value;
        UpdateConfigDicts("AutoUpGrade", (value) ? "1" : "0");
      }
    }
    public string AutoUpGradeNotifier
    {
      get { return _AutoUpGradeNotifier; }
      set
      {
        _AutoUpGradeNotifier = value;
        UpdateConfigDicts("AutoUpGradeNotifier", value);
      }
    }
    public bool EnabledWeiXin
    {
      get { return _EnabledWeiXin; }
      set
      {
        _EnabledWeiXin = value;
        UpdateConfigDicts("EnabledWeiXin", (value) ? "1" : "0");
      }
    }
    public string WeiXinQrCode
    {
      get { return _WeiXinQrCode; }
      set
      {
        _WeiXinQrCode = value;
        UpdateConfigDicts("WeiXinQrCode", value);
      }
    }
    public bool IsAuto
    {
      get { return _IsAuto; }
      set
      {
        _IsAuto = value;
        UpdateConfigDicts("IsAuto", (value) ? "1" : "0");
      }
    }
    /// <summary>
    /// The value is trimmed before storing, so " x " is kept and written as "x"; null or empty
    /// passes through unchanged.
    /// </summary>
    public string AutoTime
    {
      get { return _AutoTime; }
      set
      {
        _AutoTime = Trim(value);
        UpdateConfigDicts("AutoTime", _AutoTime);
      }
    }
    public bool EnableImServer
    {
      get { return _EnableImServer; }
      set
      {
        _EnableImServer = value;
        UpdateConfigDicts("EnableImServer", value ? "1" : "0");
      }
    }

    public string ImSeverAddress
    {
      get { return _ImSeverAddress; }
      set
      {
        _ImSeverAddress = value;
        UpdateConfigDicts("ImSeverAddress", value);
      }
    }

    public int IMMobilePort
    {
      get { return _IMMobilePort; }
      set
      {
        _IMMobilePort = value;
        UpdateConfigDicts("IMMobilePort", value.ToString());
      }
    }

    public int IMPcPort
    {
      get { return _IMPcPort; }
      set
      {
        _IMPcPort = value;
        UpdateConfigDicts("IMPcPort", value.ToString());
      }
    }

    /// <summary>
    /// bool.ToString gives "True" or "False", lowered here to "true" or "false". Init reads it with
    /// Convert.ToBoolean, which ignores case but throws FormatException on any other text.
    /// </summary>
    public bool RepeatLogin
    {
      get { return _repeatLogin; }
      set
      {
        _repeatLogin = value;
        UpdateConfigDicts("RepeatLogin", value.ToString().ToLower());
      }
    }

    /// <summary>
    /// The enum is written as its integer text, so a member with value 1 is stored as "1". Init
    /// casts the stored integer back and uses 0 when the entry is missing or blank.
    /// </summary>
    public CrmMsgReceiveMethod MsgReceiveMethod
    {
      get { return _msgReceiveMethod; }
      set
      {
        UpdateConfigDicts("MsgReceiveMethod", Convert.ToInt32(value).ToString());
        _msgReceiveMethod = value;
      }
    }

    /// <summary>
    /// A null value keeps the field null but writes "7" to the dictionary. This matches the 7 that
    /// Init uses for a missing or blank entry.
    /// </summary>
    public int? MaxMessageKeepDate
    {
      get
      {
        return _maxMessageKeepDate;
      }
      set
      {
        _maxMessageKeepDate = value;
        UpdateConfigDicts("MaxMessageKeepDate", (value.HasValue ? value.Value : 7).ToString());
      }
    }

    /// <summary>
    /// Returns null or empty input unchanged, because calling Trim on null would throw
    /// NullReferenceException. Otherwise it strips surrounding whitespace.
    /// </summary>
    private string Trim(string s) {
			if (string.IsNullOrEmpty(s)) {
				return s;
			}
			return s.Trim();
		}

		/// <summary>
		/// Written as "Yes" or "No". Init lowers the stored text and compares it to "yes", so "YES"
		/// or "yes" reads as true and any other text as false.
		/// </summary>
		public bool IsLinkJXC {
			get {
				return _isLinkJXC;
			}
			set {
				_isLinkJXC = value;
				UpdateConfigDicts("IsLinkJXC", value ? "Yes" : "No");
			}
		}

		public bool DefaultLinkJXC {
			get {
				return _defaultLinkJXC;
			}
			set {
				_defaultLinkJXC = value;
				UpdateConfigDicts("DefaultLinkJXC", value ? "Yes" : "No");
			}
		}

		public string LinkJXC {
			get {
				return _linkJXC;
			}
			set {
				_linkJXC = Trim(value);
				UpdateConfigDicts("LinkJXC", _linkJXC);
			}
		}


		/// <summary>
		/// The config key is CompanyName, not the property name. The company and admin-IP string
		/// setters all trim before storing, so Init's own Trim call is repeated harmlessly.
		/// </summary>
		public string CorpName {
			get { return _corpName; }
			set {
				_corpName = this.Trim(value);
				this.UpdateConfigDicts("CompanyName", _corpName);
			}
		}
		public string CorpAddress {
			get { return _corpAddress; }
			set {
				_corpAddress = this.Trim(value);
				this.UpdateConfigDicts("CompanyAddress", _corpAddress);
			}
		}
		public string CorpPhone {
			get { return _corpPhone; }
			set {
				_corpPhone = this.Trim(value);
				this.UpdateConfigDicts("CompanyTel", _corpPhone);
			}
		}
		public string CorpFax {
			get { return _corpFax; }
			set {
				_corpFax = this.Trim(value);
				this.UpdateConfigDicts("CompanyFax", _corpFax);
			}
		}
		public string CorpWebSiteHome {
			get { return _corpWebSiteHome; }
			set {
				_corpWebSiteHome = this.Trim(value);
				this.UpdateConfigDicts("CompanyHome", _corpWebSiteHome);
			}
		}
		public string Post {
			get { return _post; }
			set {
				_post = this.Trim(value);
				this.UpdateConfigDicts("CompanyPostCode", _post);
			}
		}
		/// <summary>
		/// Stored under LinkGraspJXC as the enum's integer text.
		/// </summary>
		public GraspProductType GraspProductType {
			get { return _graspProductType; }
			set {
				_graspProductType = value;
				UpdateConfigDicts("LinkGraspJXC", Convert.ToInt32(value).ToString());
			}
		}

		public bool AdminAccountIsBindIp {
			get { return _adminAccountIsBindIp; }
			set {
				_adminAccountIsBindIp = value;
				this.UpdateConfigDicts("IsAdminIPConfig", value ? "Yes" : "No");
			}
		}
		public string AdminAccountIPBindAddress {
			get { return _adminAccountIPBindAddress; }
			set {
				_adminAccountIPBindAddress = this.Trim(value);
				this.UpdateConfigDicts("AdminIPConfig", _adminAccountIPBindAddress);
			}
		}
		/// <summary>
		/// The flag uses the key CountdownDateStar, the title uses Countdown and the time uses
		/// CountdownDate. The three keys differ from one another and from the property names.
		/// </summary>
		public bool CountdownEnabled {
			get { return _countdownEnabled; }
			set {
				_countdownEnabled = value;
				UpdateConfigDicts("CountdownDateStar", value ? "Yes" : "No");

			}
		}
		public string CountdownTitle {
			get { return _countdownTitle; }
			set {
				_countdownTitle = this.Trim(value);
				UpdateConfigDicts("Countdown", _countdownTitle);
			}
		}
		/// <summary>
		/// Only a non-null value is written, so assigning null clears the field but leaves the
		/// previous CountdownDate entry as it was. The text comes from ToString in the current
		/// culture, and Init parses it back with DateTime.TryParse.
		/// </summary>
		public DateTime? CountdownTime {
			get { return _countdownTime; }
			set {
				_countdownTime = value;
				if (value.HasValue) {
				UpdateConfigDicts("CountdownDate", value.ToString());
				}
			}
		}
		public bool LimitLoginIP {
			get { return _limitLoginIP; }
			set {
				this._limitLoginIP = value;
				this.UpdateConfigDicts("OnlineOnlyOneIPAddress", value ? "Yes" : "No");
			}
		}
		public bool FullIndexEnable {
			get { return _fullIndexEnable; }
			set {
				_fullIndexEnable = value;
				this.UpdateConfigDicts("FullIndexEnable", this._fullIndexEnable ? "Yes" : "No");
			}
		}

		public bool IsAutoConvertPic {
			get { return _IsAutoConvertPic; }
			set {
				_IsAutoConvertPic = value;
				this.UpdateConfigDicts("IsAutoConvertPic", this._IsAutoConvertPic ? "Yes" : "No");
			}
		}

		public FirstBuildFullIndexState FirstBuildFullIndexState {
			get { return _firstBuildFullIndexState; }
			set {
				_firstBuildFullIndexState = value;
				UpdateConfigDicts("FirstBuildFullIndexState", Convert.ToInt32(value).ToString());
			}
		}

		public int AllowExportMaxPageCount {
			get {
				return _allowExportMaxPageCount;
			}
			set {
				_allowExportMaxPageCount = value;
				UpdateConfigDicts("AllowExportMaxPageCount", value.ToString());
			}
		}

		/// <summary>
		/// Convert.ToInt32 on a bool gives 1 or 0, so this writes "1" or "0". Init reads any text
		/// other than "0" as true and defaults to true when the key is absent.
		/// </summary>
		public bool ImShowHeadPic {
			get {
				return _imShowHeadPic;
			}
			set {
				_imShowHeadPic = value;
				UpdateConfigDicts("ImShowHeadPic", Convert.ToInt32(value).ToString());
			}
		}
		public bool EnabledRTX {
			get {
				return _enabledRTX;
			}
			set {
				_enabledRTX = value;
				UpdateConfigDicts("EnabledRTX", Convert.ToInt32(value).ToString());
			}
		}

		/// <summary>
		/// Stored as given, without trimming, unlike the company fields.
		/// </summary>
		public string RTXServerAddress {
			get {
				return _rTXServerAddress;
			}
			set {
				_rTXServerAddress = value;
				UpdateConfigDicts("RTXServerAddress", value);
			}
		}

		/// <summary>
		/// Null is written as an empty string, which Init turns back into null.
		/// </summary>
		public short? RTXThirdPartyPort {
			get {
				return _rTXThirdPartyPort;
			}
			set {
				_rTXThirdPartyPort = value;
				UpdateConfigDicts("RTXThirdPartyPort", value.HasValue ? value.ToString() : string.Empty);
			}
		}

		public int? RTXSDKServicePort {
			get {
				return _rTXSDKServicePort;
			}
			set {
				_rTXSDKServicePort = value;
				UpdateConfigDicts("RTXSDKServicePort", value.HasValue ? value.ToString() : string.Empty);
			}
		}

    public bool EnabledWeiXinIM
    {
      get { return _EnabledWeiXinIM; }
      set
      {
        _EnabledWeiXinIM = value;
        UpdateConfigDicts("EnabledWeiXinIM", (value) ? "1" : "0");
      }
    }

    /// <summary>
    /// The parameterless constructor passes this list to InitEmptyConfigList. Every key that a
    /// setter in this class writes appears in it.
    /// </summary>
    public override string[] GetParameterNames() {
			return new string[] { 
				"CompanyName", "CompanyAddress", "CompanyTel", "CompanyFax", "CompanyHome", "CompanyPostCode",
				"LinkGraspJXC", "AdminIPConfig",
				"Countdown", "CountdownDate", "IsAdminIPConfig", "CountdownDateStar", "OnlineOnlyOneIPAddress",
				"SoftwareStyle","FullIndexEnable","IsAutoConvertPic", "FirstBuildFullIndexState", "AllowExportMaxPageCount",
				"IsLinkJXC","DefaultLinkJXC", "LinkJXC",
				"ImShowHeadPic",
				"EnabledRTX","RTXServerAddress","RTXThirdPartyPort","RTXSDKServicePort",
        "MaxMessageKeepDate","MsgReceiveMethod","RepeatLogin",
        "IMMobilePort","IMPcPort","ImSeverAddress","EnableImServer","IsAuto",
        "AutoTime","EnabledWeiXin","WeiXinQrCode","AutoUpGrade","AutoUpGradeNotifier",
        "EnabledWeiXinIM"
			};
		}
    /// <summary>
    /// 初始化的一个方法
    /// </summary>
    /// <param name="config"></param>
    public override void Init(ConcurrentDictionary<string, ConfigItemInfo> config) {
			// Each assignment below goes through a setter, so loading also writes every value back
			// through UpdateConfigDicts in normalized form. Keys that are absent receive their
			// defaults.
			base.Init(config);
			if (config != null) {

				IsLinkJXC = config.ContainsKey("IsLinkJXC") ? config["IsLinkJXC"].Value.ToLower() == "yes" : false;
				DefaultLinkJXC = config.ContainsKey("DefaultLinkJXC") ? config["DefaultLinkJXC"].Value.ToLower() == "yes" : false;
				// A missing key gives an empty string rather than null, for this and the other
				// string settings.
				LinkJXC = config.ContainsKey("LinkJXC") ? (this.Trim(config["LinkJXC"].Value)) : string.Empty;

				CorpName = config.ContainsKey("CompanyName") ? (this.Trim(config["CompanyName"].Value)) : string.Empty;
				CorpAddress = config.ContainsKey("CompanyAddress") ? (this.Trim(config["CompanyAddress"].Value)) : string.Empty;
				CorpPhone = config.ContainsKey("CompanyTel") ? (this.Trim(config["CompanyTel"].Value)) : string.Empty;
				CorpFax = config.ContainsKey("CompanyFax") ? (this.Trim(config["CompanyFax"].Value)) : string.Empty;
				Post = config.ContainsKey("CompanyPostCode") ? (this.Trim(config["CompanyPostCode"].Value)) : string.Empty;
				CorpWebSiteHome = config.ContainsKey("CompanyHome") ? (this.Trim(config["CompanyHome"].Value)) : string.Empty;
				FullIndexEnable = config.ContainsKey("FullIndexEnable") ? config["FullIndexEnable"].Value.ToLower() == "yes" : false;
				IsAutoConvertPic = config.ContainsKey("IsAutoConvertPic") ? config["IsAutoConvertPic"].Value.ToLower() == "yes" : false;

				CountdownTitle = config.ContainsKey("Countdown") ? this.Trim(config["Countdown"].Value) : string.Empty;
				CountdownEnabled = config.ContainsKey("CountdownDateStar") ? config["CountdownDateStar"].Value.ToLower() == "yes" : false;
				LimitLoginIP = config.ContainsKey("OnlineOnlyOneIPAddress") ? config["OnlineOnlyOneIPAddress"].Value.ToLower() == "yes" : false;
				AdminAccountIsBindIp = config.ContainsKey("IsAdminIPConfig") ? config["IsAdminIPConfig"].Value.ToLower() == "yes" : false;
				AdminAccountIPBindAddress = config.ContainsKey("AdminIPConfig") ? this.Trim(config["AdminIPConfig"].Value) : string.Empty;

				// Convert.ToInt32 throws FormatException on non-numeric text. Only a missing or
				// whitespace value falls back to 0, and the cast accepts any integer, even one the
				// enum does not name.
				GraspProductType = config.ContainsKey("LinkGraspJXC") && !string.IsNullOrWhiteSpace(config["LinkGraspJXC"].Value) ? (GraspProductType)Convert.ToInt32(config["LinkGraspJXC"].Value) : 0;
				// A missing or blank entry gives FirstBuildFullIndexState.NotBuild instead of the
				// raw 0 used for GraspProductType.
				FirstBuildFullIndexState = config.ContainsKey("FirstBuildFullIndexState") && !string.IsNullOrWhiteSpace(config["FirstBuildFullIndexState"].Value) ? (FirstBuildFullIndexState)Convert.ToInt32(config["FirstBuildFullIndexState"].Value) : FirstBuildFullIndexState.NotBuild;

				// Defaults to 100 when the key is missing or its value is blank.
				AllowExportMaxPageCount = config.ContainsKey("AllowExportMaxPageCount") && !string.IsNullOrWhiteSpace(config["AllowExportMaxPageCount"].Value) ? Convert.ToInt32(config["AllowExportMaxPageCount"].Value) : 100;
				// Unlike most flags, an absent key means enabled. Any stored text other than "0"
				// also reads as true, so "1", "yes" and even "" all count as on.
				ImShowHeadPic = config.ContainsKey("ImShowHeadPic") ? config["ImShowHeadPic"].Value != "0" : true;
				// Any text other than "0" reads as true, but an absent key gives false, the
				// opposite default to ImShowHeadPic.
				EnabledRTX = config.ContainsKey("EnabledRTX") ? config["EnabledRTX"].Value != "0" : false;
				RTXServerAddress = config.ContainsKey("RTXServerAddress") ? config["RTXServerAddress"].Value : "127.0.0.1";
				// Convert.ToInt16 throws OverflowException above 32767, so a stored "40000" fails
				// here. A blank value or a missing key gives null.
				RTXThirdPartyPort = config.ContainsKey("RTXThirdPartyPort") ? string.IsNullOrWhiteSpace(config["RTXThirdPartyPort"].Value) ? (short?)null : Convert.ToInt16(config["RTXThirdPartyPort"].Value) : (short?)null;
				RTXSDKServicePort = config.ContainsKey("RTXSDKServicePort") ? string.IsNullOrWhiteSpace(config["RTXSDKServicePort"].Value) ? (int?)null : Convert.ToInt32(config["RTXSDKServicePort"].Value) : (int?)null;
        // Both a missing key and a blank value give 7, the same number the setter writes for null.
        MaxMessageKeepDate = config.ContainsKey("MaxMessageKeepDate") ? string.IsNullOrWhiteSpace(config["MaxMessageKeepDate"].Value) ? 7 : Convert.ToInt32(config["MaxMessageKeepDate"].Value) : 7;
        // The setter writes "true" or "false", which Convert.ToBoolean accepts in any case. Other
        // text such as "1" or "yes" throws FormatException.
        RepeatLogin = config.ContainsKey("RepeatLogin") ? Convert.ToBoolean(config["RepeatLogin"].Value) : false;
        // The integer is chosen first and the cast applied afterwards, so a missing or blank entry
        // becomes (CrmMsgReceiveMethod)0.
        MsgReceiveMethod = (CrmMsgReceiveMethod)(config.ContainsKey("MsgReceiveMethod") && !string.IsNullOrWhiteSpace(config["MsgReceiveMethod"].Value) ? Convert.ToInt32(config["MsgReceiveMethod"].Value) : 0);

        DateTime outTime;
				// An unparseable or missing date skips the setter. The field then keeps its
				// earlier value, which is null on a fresh object, and the dictionary entry is not
				// rewritten.
				if (config.ContainsKey("CountdownDate") && DateTime.TryParse(config["CountdownDate"].Value,out outTime)) {
          CountdownTime = outTime;
				}

        int outNum;
        // TryParse makes malformed text fall back to the default instead of throwing, unlike the
        // Convert calls above. For example, "abc" gives 9001 here and 9002 for IMPcPort.
        if (config.ContainsKey("IMMobilePort") && int.TryParse(config["IMMobilePort"].Value, out outNum))
        {
          IMMobilePort = outNum;
        }
        else
        {
          IMMobilePort = 9001;
        }

        if (config.ContainsKey("IMPcPort") && int.TryParse(config["IMPcPort"].Value, out outNum))
        {
          IMPcPort = outNum;
        }
        else
        {
          IMPcPort = 9002;
        }

        ImSeverAddress = config.ContainsKey("ImSeverAddress") ? config["ImSeverAddress"].Value : string.Empty;
        // Only the exact text "1" is true, so "yes" or "true" read as false. The same rule holds
        // for IsAuto, EnabledWeiXin, AutoUpGrade and EnabledWeiXinIM.
        EnableImServer = config.ContainsKey("EnableImServer") && config["EnableImServer"].Value == "1";
        IsAuto = config.ContainsKey("IsAuto") && config["IsAuto"].Value == "1";
        // The text is trimmed here and again in the setter; a missing key stores an empty string.
        AutoTime = config.ContainsKey("AutoTime") ? this.Trim(config["AutoTime"].Value) : string.Empty;
        EnabledWeiXin = config.ContainsKey("EnabledWeiXin") && config["EnabledWeiXin"].Value == "1";
        WeiXinQrCode = config.ContainsKey("WeiXinQrCode") ? config["WeiXinQrCode"].Value : string.Empty;
        AutoUpGrade = config.ContainsKey("AutoUpGrade") && config["AutoUpGrade"].Value == "1";
        AutoUpGradeNotifier = config.ContainsKey("AutoUpGradeNotifier") ? config["AutoUpGradeNotifier"].Value : string.Empty;
        EnabledWeiXinIM = config.ContainsKey("EnabledWeiXinIM") && config["EnabledWeiXinIM"].Value == "1";
      }
    }

    /// <summary>
    /// Leaves every field at its type default and only seeds empty entries for the parameter names.
    /// Init is not run, so defaults such as 9001 or 100 are not applied.
    /// </summary>
    public SystemConfigInfo() {
			this.InitEmptyConfigList(this.GetParameterNames());
		}

		/// <summary>
		/// Hands the dictionary to the base and then runs Init. The typed properties and their
		/// defaults are therefore filled only on this path.
		/// </summary>
		public SystemConfigInfo(ConcurrentDictionary<string, ConfigItemInfo> config)
			: base(config) {
			Init(config);
		}
	}
}
