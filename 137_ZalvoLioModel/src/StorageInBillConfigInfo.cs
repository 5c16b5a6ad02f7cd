/*
 * Keeps two on/off SMS switches for storage-in bills and mirrors each change into the base class's
 * config entries as "Yes" or "No". The parameterless constructor creates empty entries for both
 * names. The dictionary constructor hands the config to the base and then reads both values back
 * through Init. Every write goes through the setters, which keeps each field and its entry in
 * step.
 */
using System.Collections.Concurrent;

namespace ZalvoLio.Model
{
	public class StorageInBillConfigInfo : ConfigBaseInfo
	{
		private bool _storageInBillSignSMS;
		private bool _storageInBillRecSMS;

		public bool StorageInBillSignSMS
		{
			get { return _storageInBillSignSMS; }
			set {
				_storageInBillSignSMS = value;
				UpdateConfigDicts("StorageInBillSignSMS",value?"Yes":"No");
			}
		}

		public bool StorageInBillRecSMS
		{
			get { return _storageInBillRecSMS; }
			set
			{
				_storageInBillRecSMS = value;
				UpdateConfigDicts("StorageInBillRecSMS", value ? "Yes" : "No");
			}
		}

		public override string[] GetParameterNames()
		{
			return new string[] { "StorageInBillSignSMS", "StorageInBillRecSMS" };
		}

		public override void Init(ConcurrentDictionary<string, ConfigItemInfo> config)
		{
			base.Init(config);
			if (config != null)
			{
				// Case is ignored, so "YES" and "yes" both give true. Any other text, or a missing
				// key, gives false.
				if (config.ContainsKey("StorageInBillSignSMS"))
					this.StorageInBillSignSMS = config["StorageInBillSignSMS"].Value.ToLower() == "yes";
				else StorageInBillSignSMS = false;
				if (config.ContainsKey("StorageInBillRecSMS"))
					this.StorageInBillRecSMS = config["StorageInBillRecSMS"].Value.ToLower() == "yes";
				else StorageInBillRecSMS = false;
			}
		}

		public StorageInBillConfigInfo()
		{
			InitEmptyConfigList(GetParameterNames());
		}

		public StorageInBillConfigInfo(ConcurrentDictionary<string, ConfigItemInfo> config)
			: base(config)
		{
			Init(config);
		}
	}
}
