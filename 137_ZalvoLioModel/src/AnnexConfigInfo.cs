/*
 * Holds the attachment upload settings, a maximum size and a list of allowed extensions, as typed
 * properties kept in step with the base class's key/value config dictionary. Each property setter
 * writes its value back through UpdateConfigDicts. When Init reads a dictionary, it fills the
 * fields and refreshes the stored entries in the same pass. Keys missing from the dictionary get
 * built-in defaults, which are recorded through the same call.
 */
using System;
using System.Collections.Concurrent;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 附件设置
    /// </summary>
    [Serializable]
    public class AnnexConfigInfo : ConfigBaseInfo
    {

        #region Constructor
        public AnnexConfigInfo()
        {
            InitEmptyConfigList(GetParameterNames());
        }

        public AnnexConfigInfo(ConcurrentDictionary<string, ConfigItemInfo> config)
            : base(config)
        {
            this.Init(config);
        }
        #endregion

        private long _UploadFileMaxSize;//附件超大

        private string _UploadFileExtType;//附件允许上传类型
        private string Trim(string s)
        {
            // Null and empty strings are returned unchanged, so the UploadFileExtType setter
            // accepts null without throwing.
            if (string.IsNullOrEmpty(s)) return s;
            else return s.Trim();
        }
        /// <summary>
        /// 附件超大
        /// </summary>
        public long UploadFileMaxSize
        {
            get { return _UploadFileMaxSize; }
            set
            {
                _UploadFileMaxSize = value;
                UpdateConfigDicts("UploadFileMaxSize", _UploadFileMaxSize.ToString());
            }
        }

        /// <summary>
        /// 附件允许上传类型
        /// </summary>
        public string UploadFileExtType
        {
            get { return _UploadFileExtType; }
            set
            {
                _UploadFileExtType = Trim(value);
                UpdateConfigDicts("UploadFileExtType", _UploadFileExtType);
            }
        }

        /// <summary>
        /// 如果为空，自动初始化
        /// </summary>
        /// <param name="config"></param>
        /// <param name="key"></param>
        /// <param name="def">默认值</param>
        /// <returns></returns>
        private string IsNull(ConcurrentDictionary<string, ConfigItemInfo> config, string key, string def)
        {
            if (config.ContainsKey(key))
            {
                // A stored value is trimmed at both ends only; spaces inside the text are kept.
                return Trim(config[key].Value);
            }
            else
            {
                // A missing key gets its default written back into the dictionary, so later reads
                // find it.
                UpdateConfigDicts(key, def);
                return def;
            }
        }

        public override string[] GetParameterNames()
        {

            return new string[]{
                "UploadFileMaxSize",
                "UploadFileExtType"
            };
        }

        public override void Init(ConcurrentDictionary<string, ConfigItemInfo> config)
        {
            base.Init(config);
            if (config != null)
            {
                // The default 10485760 equals 10 × 1024 × 1024. Convert.ToInt64 throws
                // FormatException on non-numeric stored text and returns 0 for a null value.
                this.UploadFileMaxSize = Convert.ToInt64(IsNull(config, "UploadFileMaxSize", "10485760"));
                // Only the ends of this default are trimmed, so the space before "xls" stays part
                // of that entry.
                this.UploadFileExtType = IsNull(config, "UploadFileExtType", "gif,png,jpge,jpg,bmp,rar,zip,7z, xls,mpp,ppt,doc,xlsx,docx,pptx,swf,flv,psd");
            }
        }
    }
}
