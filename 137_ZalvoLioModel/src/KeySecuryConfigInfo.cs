/*
 * Exposes four login and password settings as typed properties over a shared config dictionary.
 * Each setter keeps the typed value and passes its text form to UpdateConfigDicts under a fixed
 * key, which differs from the property name. Init fills every property from a loaded dictionary
 * through those setters and picks a default for any absent key. The parameterless constructor only
 * seeds entries for the names from GetParameterNames.
 */
using System;
using System.Collections.Concurrent;
namespace ZalvoLio.Model {
	[Serializable]
	public class KeySecuryConfigInfo : ConfigBaseInfo {
		private bool _LoginShowValidateCode;
		private bool _IsRegularEditPassword;
		private int _PasswordValidDayCount;
		private bool _LoginAutomaticLogout;

		public bool LoginShowValidateCode {
			get { return _LoginShowValidateCode; }
			set {
				_LoginShowValidateCode = value;
				UpdateConfigDicts("LoginValidateGif", _LoginShowValidateCode ? "Yes" : "No");
			}
		}
		public bool LoginAutomaticLogout {
			get { return _LoginAutomaticLogout; }
			set {
				_LoginAutomaticLogout = value;
				UpdateConfigDicts("LoginAutomaticLogout", _LoginAutomaticLogout ? "1" : "0");
			}
		}
		public bool IsRegularEditPassword {
			get { return _IsRegularEditPassword; }
			set {
				_IsRegularEditPassword = value;
				UpdateConfigDicts("IsUpdatePassword", _IsRegularEditPassword ? "Yes" : "No");
			}
		}
		public int PasswordValidDayCount {
			get { return _PasswordValidDayCount; }
			set {
				_PasswordValidDayCount = value;
				UpdateConfigDicts("PasswordDay", _PasswordValidDayCount.ToString());
			}
		}

		/// <summary>
		/// Names the four keys the setters write. This is the list the parameterless constructor
		/// passes to InitEmptyConfigList.
		/// </summary>
		public override string[] GetParameterNames() {
			return new string[] { "LoginValidateGif",
				"IsUpdatePassword","PasswordDay","LoginAutomaticLogout"
			};
		}
		/// <summary>
		/// Assigning through the properties rather than the fields writes each loaded value back in
		/// normalized form. For example, a stored "YES" under LoginValidateGif reads as true and is
		/// written back as "Yes".
		/// </summary>
		public override void Init(ConcurrentDictionary<string, ConfigItemInfo> config) {
			base.Init(config);
			if (config != null) {
				if (config.ContainsKey("PasswordDay")) {
					// Convert.ToInt32 throws FormatException on non-numeric text. An absent
					// PasswordDay key gives 356.
					PasswordValidDayCount = Convert.ToInt32(config["PasswordDay"].Value);
				} else {
					PasswordValidDayCount = 356;
				}

				
				if (config.ContainsKey("LoginAutomaticLogout")) {
					// This flag uses "1"/"0" with an exact comparison, while the two flags below
					// use "Yes"/"No", compared after ToLower.
					LoginAutomaticLogout = config["LoginAutomaticLogout"].Value == "1";
				}else {
					LoginAutomaticLogout = false;
				}
				if (config.ContainsKey("LoginValidateGif")) {
					LoginShowValidateCode = config["LoginValidateGif"].Value.ToLower() == "yes";
				} else {
					LoginShowValidateCode = false;
				}
				if (config.ContainsKey("IsUpdatePassword")) {
					IsRegularEditPassword = config["IsUpdatePassword"].Value.ToLower() == "yes";
				} else {
					IsRegularEditPassword = false;
				}

			}
		}

		public KeySecuryConfigInfo() {
			this.InitEmptyConfigList(this.GetParameterNames());
		}

		public KeySecuryConfigInfo(ConcurrentDictionary<string, ConfigItemInfo> config)
			: base(config) {
			Init(config);
		}
	}
}
