/*
 * Edits the IIS metabase list "WebSvcExtRestrictionList" held on the server root entry, where each
 * item is a comma-separated string whose first field is the enabled flag and whose fifth is the
 * display name. The changing methods read the whole list with InvokeGet, alter it in memory, then
 * write the array back and commit. Add appends an item, Enable and Disable flip the first
 * character, and Remove filters items by display name. IsExist and GetName search items by file
 * path substring.
 */
using System.Collections;

namespace ZalvoLio.IISComponent
{
	public sealed class WebServiceExtManager : WebObjectBase
	{
		public void Add(string displayName, string shortName, string filePath, bool allowDeleteByUI, bool isEnable)
		{
			var de = GetDirectoryEntry(GetServerRootPathString());
			if (de != null)
			{
				var val = (object[])de.InvokeGet("WebSvcExtRestrictionList");
				// Arrays can't grow, so the list is copied into one a slot longer and the new item
				// goes last.
				var nv = new object[val.Length + 1];
				val.CopyTo(nv, 0);
				// Field order is enabled flag, file path, UI-delete flag, short name, display
				// name; e.g. Add("My Ext", "MYX", @"c:\x.dll", true, false) yields
				// "0,c:\x.dll,1,MYX,My Ext".
				nv[nv.Length - 1] = string.Format("{0},{1},{2},{3},{4}", (isEnable ? 1 : 0), filePath, (allowDeleteByUI ? 1 : 0), shortName, displayName);
				de.Properties["WebSvcExtRestrictionList"].Value = nv;
				de.CommitChanges();
			}
		}

		public void Enable(string keywords)
		{
			var de = GetDirectoryEntry(GetServerRootPathString());

			if (de != null)
			{
				var val = (object[])de.InvokeGet("WebSvcExtRestrictionList");

				string value = "";
				string[] arr = null;

				for (int i = 0, l = val.Length; i < l; ++i)
				{
					value = val[i].ToString();

					arr = value.Split(',');
					// Matches when the display name contains keywords, so one call can enable
					// several items; the first character is the flag, so "0,c:\x.dll,1,MYX,My Ext"
					// becomes "1,c:\x.dll,1,MYX,My Ext".
					if (arr.Length >= 5 && arr[4].IndexOf(keywords) != -1)
					{
						val[i] = "1" + value.Substring(1);
					}
				}

				de.Properties["WebSvcExtRestrictionList"].Value = val;
				de.CommitChanges();
			}
		}

		public void Disable(string keywords)
		{
			var de = GetDirectoryEntry(GetServerRootPathString());

			if (de != null)
			{
				var val = (object[])de.InvokeGet("WebSvcExtRestrictionList");
				string value = "";

				for (int i = 0, l = val.Length; i < l; ++i)
				{
					value = val[i].ToString();
					string[] arr = value.Split(',');
					// As in Enable, an entry with fewer than five fields, such as the wildcard
					// "0,*.dll", has no display name and is left as it is.
					if (arr.Length >= 5 && arr[4].IndexOf(keywords) != -1)
					{
						// Mirror of Enable: the leading flag becomes 0 and the rest of the string
						// is kept.
						val[i] = "0" + value.Substring(1);
					}
				}
				de.Properties["WebSvcExtRestrictionList"].Value = val;
				de.CommitChanges();
			}
		}

		public void Remove(string keywords)
		{
			var de = GetDirectoryEntry(GetServerRootPathString());
			if (de != null)
			{
				var val = (object[])de.InvokeGet("WebSvcExtRestrictionList");

				var newValue = new ArrayList();
				for (int i = 0, l = val.Length; i < l; ++i)
				{
					// Keeps the entries without a display name and those whose display name does not
					// contain the keyword.
					string[] arr = val[i].ToString().Split(',');
					if (arr.Length < 5 || arr[4].IndexOf(keywords) == -1)
					{
						newValue.Add(val[i]);
					}
				}
				// ToArray gives an object[] of the kept items, the same shape InvokeGet returned.
				de.Properties["WebSvcExtRestrictionList"].Value = newValue.ToArray();
				de.CommitChanges();
			}
		}

		public bool IsExist(string filePath)
		{
			var de = GetDirectoryEntry(GetServerRootPathString());
			if (de != null)
			{
				var val = (object[])de.InvokeGet("WebSvcExtRestrictionList");
				foreach (object v in val)
				{
					// A substring match over the whole item string, so the path may match inside
					// any field.
					if (v.ToString().IndexOf(filePath) != -1)
					{
						return true;
					}
				}
			}
			return false;
		}

		public string GetName(string filePath)
		{
			var de = GetDirectoryEntry(GetServerRootPathString());
			if (de != null)
			{
				var val = (object[])de.InvokeGet("WebSvcExtRestrictionList");
				foreach (object v in val)
				{
					if (v.ToString().IndexOf(filePath) != -1)
					{
						// Returns the fifth field, the display name, of the first matching item;
						// "" when nothing matches or the root entry is null.
						return v.ToString().Split(',')[4];
					}
				}
			}
			return "";
		}
	}
}
