/*
 * Creates, updates and removes IIS web sites, their virtual directories, ISAPI filters, wildcard
 * script maps and SSL settings through System.DirectoryServices entries of the IIS metabase. Sites
 * are IIsWebServer children of the server root, named by a numeric ID and shown to users through
 * ServerComment; each has a "root" IIsWebVirtualDir child under which further virtual directories
 * are added. Site and virtual directory Create and Update validate first, write server-level
 * properties, then hand the directory entry to VdirConfig, which sets path, application, auth,
 * default document, script map, app pool, expiry and folder ACL settings and commits. Most name
 * and binding comparisons lower-case both sides.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices;

using System.IO;
using System.Security.AccessControl;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace ZalvoLio.IISComponent
{
	public sealed class WebSiteManager : WebObjectBase
	{
		#region site

		/// <summary>
		/// Create Site
		/// </summary>
		/// <param name="site">site content</param>
		public int Create(WebSiteInfo site)
		{
			// All four checks run before anything is written, so a refused site leaves the
			// metabase unchanged.
			if (string.IsNullOrEmpty(site.Name))
			{
				throw new IISOperationException(ConstDef.Site_Name_Create_IsEmpty);
			}

			if (SiteNameIsExist(site.Name))
			{
				throw new IISOperationException(ConstDef.Site_Name_Create_IsUsed);
			}

			if (string.IsNullOrEmpty(site.RootPath))
			{
				throw new IISOperationException(ConstDef.Site_RootPath_Create_IsEmpty);
			}

			if (!ValidateSiteBindInfo(site))
			{
				throw new IISOperationException(ConstDef.Site_BindInfo_Create_IsUsed);
			}

			int siteID = GetNewSiteID();
			DirectoryEntry serverRoot = GetDirectoryEntry(GetServerRootPathString());
			// The new IIsWebServer is named by the random ID from GetNewSiteID and committed under
			// the server root before its own properties are set and committed.
			DirectoryEntry rsServerRoot = serverRoot.Children.Add(siteID.ToString(), "IIsWebServer");
			serverRoot.CommitChanges();

			rsServerRoot.Properties["ServerComment"].Value = site.Name;
			// ServerBindings take the form ip:port:host; an empty or null IP or host leaves that
			// part blank, e.g. HostIp "", HostPort 80, HostName "" gives ":80:".
			rsServerRoot.Properties["ServerBindings"].Value = string.Format("{0}:{1}:{2}", site.HostIp, site.HostPort, site.HostName);
			rsServerRoot.Properties["AllowKeepAlive"].Value = (site.KeepHttpConnectionEnable ? 1 : 0);
			rsServerRoot.Properties["ConnectionTimeout"].Value = site.KeepHttpConnectionTime;
			rsServerRoot.Properties["LogType"].Value = (site.LogEnable ? 1 : 0);

			rsServerRoot.Properties["ServerAutoStart"].Value = 1;
			rsServerRoot.Properties["ServerState"].Value = 2;
			rsServerRoot.Properties["Win32Error"].Value = 0;

			rsServerRoot.CommitChanges();

			DirectoryEntry rootObject = rsServerRoot.Children.Add("root", "IIsWebVirtualDir");
			rootObject.CommitChanges();
			// ID must be set before VdirConfig, which builds AppRoot "/LM/W3SVC/{ID}/Root" from
			// it.
			site.ID = siteID;
			VdirConfig(site, rootObject);
			if (site.SSLEnable)
			{
				// vDirName is null, so SSL flags go on the site root; SSLEnable runs its own
				// checks and can throw after the site already exists.
				SSLEnable(siteID, null, new SSLConfigInfo()
				{
					CertPath = site.SSLConfigInfo.CertPath,
					CertPwd = site.SSLConfigInfo.CertPwd,
					Enforce128BitEncryption = site.SSLConfigInfo.Enforce128BitEncryption,
					EnforceSSL = site.SSLConfigInfo.EnforceSSL,
					SSLPort = site.SSLConfigInfo.SSLPort,
					HostName = site.HostName,
					HostIP = site.HostIp
				});
			}

			return siteID;
		}


		/// <summary>
		/// Update Site
		/// </summary>
		/// <param name="site">site content</param>
		public void Update(WebSiteInfo site)
		{
			DirectoryEntry rsServerRoot = GetDirectoryEntry(GetSitePathString(site.ID));
			if (rsServerRoot != null)
			{
				// An empty site.Name keeps the stored ServerComment, and the uniqueness check runs
				// only when the name changes, skipping this site's own ID.
				string siteName = rsServerRoot.Properties["ServerComment"].Value.ToString();
				if (string.IsNullOrEmpty(site.Name))
				{
					site.Name = siteName;
				}

				if (siteName.ToLower() != site.Name.ToLower() && SiteNameIsExist(site.Name, site.ID))
				{
					throw new IISOperationException(ConstDef.Site_Name_Update_IsUsed);
				}

				if (string.IsNullOrEmpty(site.RootPath))
				{
					throw new IISOperationException(ConstDef.Site_RootPath_Update_IsEmpty);
				}

				// The binding check excludes this site, so re-saving its unchanged binding passes.
				if (!ValidateSiteBindInfo(site, site.ID))
				{
					throw new IISOperationException(ConstDef.Site_BindInfo_Update_IsUsed);
				}

				rsServerRoot.Properties["ServerComment"].Value = site.Name;
				rsServerRoot.Properties["ServerBindings"].Value = string.Format("{0}:{1}:{2}", site.HostIp, site.HostPort, site.HostName);
				rsServerRoot.Properties["AllowKeepAlive"].Value = (site.KeepHttpConnectionEnable ? 1 : 0);
				rsServerRoot.Properties["ConnectionTimeout"].Value = site.KeepHttpConnectionTime;
				rsServerRoot.Properties["LogType"].Value = (site.LogEnable ? 1 : 0);

				rsServerRoot.CommitChanges();

				// The site's root virtual directory gets the same VdirConfig treatment as in
				// Create.
				VdirConfig(site, GetDirectoryEntry(GetSiteRootPathString(site.ID)));
			}
		}

		/// <summary>
		/// remove site
		/// </summary>
		/// <param name="siteName">site name</param>
		public void Remove(string siteName)
		{
			DirectoryEntry serverRoot = GetDirectoryEntry(GetServerRootPathString());

			if (serverRoot != null)
			{
				// Only the first IIsWebServer whose ServerComment matches, ignoring case, is
				// deleted with all its children; no match does nothing.
				foreach (DirectoryEntry entry in serverRoot.Children)
				{
					if (entry.SchemaClassName == "IIsWebServer" &&
						entry.Properties["ServerComment"].Value.ToString().ToLower() == siteName.ToLower()
						)
					{
						entry.DeleteTree();
						break;
					}
				}
			}
		}

		/// <summary>
		/// remove site
		/// </summary>
		/// <param name="siteID">site id</param>
		public void Remove(int siteID)
		{
			DirectoryEntry rsServerRoot = GetDirectoryEntry(GetSitePathString(siteID));
			if (rsServerRoot != null)
			{
				// DeleteTree removes the site entry together with every child under it.
				rsServerRoot.DeleteTree();
			}
		}

		/// <summary>
		/// valid site bind info, whether exists or not
		/// </summary>
		/// <param name="site">site content</param>
		public bool ValidateSiteBindInfo(WebSiteInfo site)
		{
			DirectoryEntry serverRoot = GetDirectoryEntry(GetServerRootPathString());
			if (serverRoot != null)
			{
				// Lower-cased so "IP:80:Host" and "ip:80:host" are equal; ToStringOrDefault turns
				// an unset binding into "", which never equals val because val always holds two
				// colons.
				string val = string.Format("{0}:{1}:{2}", site.HostIp, site.HostPort, site.HostName).ToLower();
				foreach (DirectoryEntry rs in serverRoot.Children)
				{
					// A binding is refused when either the plain or the secure binding matches
					// the "ip:port:host" value.
					if (rs.SchemaClassName == "IIsWebServer" &&
						(ToStringOrDefault(rs.Properties["ServerBindings"].Value, string.Empty).ToLower() == val ||
						ToStringOrDefault(rs.Properties["SecureBindings"].Value, string.Empty).ToLower() == val)
						)
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// valid site bind info, whether exists or not
		/// </summary>
		/// <param name="site">site content</param>
		/// <param name="excludeSiteID">site id to skip</param>
		public bool ValidateSiteBindInfo(WebSiteInfo site, int excludeSiteID)
		{
			DirectoryEntry serverRoot = GetDirectoryEntry(GetServerRootPathString());
			if (serverRoot != null)
			{
				string val = string.Format("{0}:{1}:{2}", site.HostIp, site.HostPort, site.HostName).ToLower();
				foreach (DirectoryEntry rs in serverRoot.Children)
				{
					// Same test as the one-argument overload, but the site whose entry name equals
					// excludeSiteID is skipped.
					if (rs.SchemaClassName == "IIsWebServer" &&
						(ToStringOrDefault(rs.Properties["ServerBindings"].Value, string.Empty).ToLower() == val ||
						ToStringOrDefault(rs.Properties["SecureBindings"].Value, string.Empty).ToLower() == val) &&
						rs.Name != excludeSiteID.ToString()
						)
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// valid site whether exists or not
		/// </summary>
		/// <param name="name">site name</param>
		public bool SiteNameIsExist(string name)
		{
			DirectoryEntry serverRoot = GetDirectoryEntry(GetServerRootPathString());
			if (serverRoot != null)
			{
				foreach (DirectoryEntry rs in serverRoot.Children)
				{
					// ServerComment holds the site name; the comparison ignores case, so "Shop"
					// and "shop" collide.
					if (rs.SchemaClassName == "IIsWebServer" &&
						rs.Properties["ServerComment"].Value.ToString().ToLower() == name.ToLower()
						)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// valid site whether exists or not
		/// </summary>
		/// <param name="name">site name</param>
		/// <param name="excludeSiteID">site id to skip</param>
		public bool SiteNameIsExist(string name, int excludeSiteID)
		{
			DirectoryEntry serverRoot = GetDirectoryEntry(GetServerRootPathString());
			if (serverRoot != null)
			{
				foreach (DirectoryEntry rs in serverRoot.Children)
				{
					// rs.Name is the numeric site ID, so excludeSiteID lets Update keep its own
					// name.
					if (rs.SchemaClassName == "IIsWebServer"
						&& rs.Name != excludeSiteID.ToString()
						&& rs.Properties["ServerComment"].Value.ToString().ToLower() == name.ToLower()
						)
					{
						return true;
					}
				}
			}
			return false;
		}
		#endregion


		#region virtual dir
		/// <summary>
		/// Create virtual dir
		/// </summary>
		/// <param name="dir">virtual dir content</param>
		public int Create(WebVirtualDirectoryInfo dir)
		{
			// dir.ID is the site ID; the virtual directory is added under that site's root entry.
			DirectoryEntry root = GetDirectoryEntry(GetSiteRootPathString(dir.ID));
			if (root != null)
			{
				if (string.IsNullOrEmpty(dir.Name))
				{
					throw new IISOperationException(ConstDef.VDIRName_Create_IsEmpty);
				}
				if (string.IsNullOrEmpty(dir.RootPath))
				{
					throw new IISOperationException(ConstDef.VDIRRootPath_Create_IsEmpty);
				}
				if (VirtualDirectoryNameIsExist(dir.ID, dir.Name))
				{
					throw new IISOperationException(ConstDef.VDIRName_Create_IsUsed);
				}

				// The child is named after dir.Name and committed on the parent before VdirConfig
				// writes its settings.
				DirectoryEntry vdirObj = root.Children.Add(dir.Name, "IIsWebVirtualDir");
				root.CommitChanges();
				VdirConfig(dir, vdirObj);
				// Returns -1 whether or not the directory was made; a null site root skips all
				// checks and writes.
				return -1;
			}
			return -1;
		}

		/// <summary>
		/// Update virtual dir
		/// </summary>
		/// <param name="dir">virtual dir content</param>
		public void Update(WebVirtualDirectoryInfo dir)
		{
			// Nothing happens when the addressed virtual directory isn't found.
			DirectoryEntry vdir = GetDirectoryEntry(GetVirtualDirectoryPathString(dir.ID, dir.Name));
			if (vdir != null)
			{
				VdirConfig(dir, vdir);
			}
		}

		/// <summary>
		/// remove virtual dir
		/// </summary>
		/// <param name="siteID">site id</param>
		/// <param name="vDirName">virtual directory name</param>
		public void Remove(int siteID, string vDirName)
		{
			DirectoryEntry rsServerRoot = GetDirectoryEntry(GetSiteRootPathString(siteID));
			if (rsServerRoot != null)
			{
				DirectoryEntry removeObj = null;
				// The match is kept and removed after the loop, so Children isn't changed while it
				// is enumerated; only direct children of the site root are searched.
				foreach (DirectoryEntry rs in rsServerRoot.Children)
				{
					if (rs.SchemaClassName == "IIsWebVirtualDir" && rs.Name.ToLower() == vDirName.ToLower())
					{
						removeObj = rs;
						break;
					}
				}
				if (removeObj != null)
				{
					rsServerRoot.Children.Remove(removeObj);
				}
			}
		}

		/// <summary>
		/// valid virtual dir whether exists or not
		/// </summary>
		/// <param name="siteID">site id</param>
		/// <param name="vDirName">virtual dir name</param>
		public bool VirtualDirectoryNameIsExist(int siteID, string vDirName)
		{
			DirectoryEntry rsServerRoot = GetDirectoryEntry(GetSiteRootPathString(siteID));
			if (rsServerRoot != null)
			{
				foreach (DirectoryEntry rs in rsServerRoot.Children)
				{
					if (rs.SchemaClassName == "IIsWebVirtualDir" && rs.Name.ToLower() == vDirName.ToLower())
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Get virtual directory root path
		/// </summary>
		/// <param name="siteID">site id</param>
		/// <param name="vDirName">virtual dir name</param>
		public string GetVirtualDirectoryRootPath(int siteID, string vDirName)
		{
			DirectoryEntry rsServerRoot = GetDirectoryEntry(GetSiteRootPathString(siteID));
			if (rsServerRoot != null)
			{
				foreach (DirectoryEntry rs in rsServerRoot.Children)
				{
					if (rs.SchemaClassName == "IIsWebVirtualDir"
						&& rs.Name.ToLower() == vDirName.ToLower()
						)
					{
						// Returns the Path property, or "" when it is unset or when the site or
						// directory isn't found.
						return ToStringOrDefault(rs.Properties["Path"].Value, string.Empty);
					}
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Rename virtual directory name
		/// </summary>
		/// <param name="siteID">site id</param>
		/// <param name="vDirName">virtual directory name</param>
		/// <param name="newVDirName">new virtual directory name</param>
		public void RenameVirtualDirectoryName(int siteID, string vDirName, string newVDirName)
		{
			DirectoryEntry rsServerRoot = GetDirectoryEntry(GetSiteRootPathString(siteID));
			if (rsServerRoot != null)
			{
				foreach (DirectoryEntry rs in rsServerRoot.Children)
				{
					if (rs.SchemaClassName == "IIsWebVirtualDir"
						&& rs.Name.ToLower() == vDirName.ToLower())
					{
						// Renames only the first case-insensitive match; a missing name does
						// nothing.
						rs.Rename(newVDirName);
						rs.CommitChanges();
						break;
					}
				}
			}
		}

		/// <summary>
		/// Shared by site and virtual directory create and update: every setting is written to d
		/// and committed once at the end, so nothing is saved if an exception escapes earlier.
		/// </summary>
		private void VdirConfig(WebSiteBaseInfo dir, DirectoryEntry d)
		{
			if (dir == null || d == null)
			{
				return;
			}

			d.Properties["Path"].Value = dir.RootPath;
			d.Properties["AppFriendlyName"].Value = dir.Name + " App";
			// IsVirtualDirectory picks the AppRoot form: site ID 7 with name "docs" gives
			// "/LM/W3SVC/7/Root/docs", a site root gives "/LM/W3SVC/7/Root".
			if (dir.IsVirtualDirectory)
			{
				d.Properties["AppRoot"].Value = "/LM/W3SVC/" + dir.ID + "/Root/" + dir.Name;
			}
			else
			{
				d.Properties["AppRoot"].Value = "/LM/W3SVC/" + dir.ID + "/Root";
			}

			d.Properties["AuthFlags"].Value = (int)dir.AuthFlags;
			d.Properties["AccessFlags"].Value = (int)dir.AccessFlags;
			d.Properties["DirBrowseFlags"].Value = (int)dir.DirBrowseFlags;
			d.Properties["ContentIndexed"].Value = (dir.IndexEnable ? 1 : 0);
			// DontLog is the inverse of LogEnable: LogEnable true writes 0.
			d.Properties["DontLog"].Value = (dir.LogEnable ? 0 : 1);

			//assign default document
			if (dir.DefaultDoc != null && dir.DefaultDoc.Count > 0)
			{
				// Documents are joined with commas and the trailing one dropped: ["index.htm",
				// "default.aspx"] becomes "index.htm,default.aspx"; a null or empty list leaves
				// DefaultDoc as it was.
				StringBuilder sb = new StringBuilder(512);
				foreach (string di in dir.DefaultDoc)
				{
					sb.AppendFormat("{0},", di);
				}
				d.Properties["DefaultDoc"].Value = sb.Remove(sb.Length - 1, 1).ToString();
			}

			//assign asp.net version
			if (dir.DotNetVersion == DotNetVersion.V1)
			{
				// Only V1, V2 and V4 write ScriptMaps; any other DotNetVersion leaves the existing
				// script maps in place.
				d.Properties["ScriptMaps"].Value = ConstDef.NET_11_SCRIPTMAPS;
			}
			else if (dir.DotNetVersion == DotNetVersion.V2)
			{
				d.Properties["ScriptMaps"].Value = ConstDef.NET_20_SCRIPTMAPS;
			}
			else if (dir.DotNetVersion == DotNetVersion.V4)
			{
				d.Properties["ScriptMaps"].Value = ConstDef.NET_40_SCRIPTMAPS;
			}

			AppPoolManager pool = new AppPoolManager();

			// The pool is created only when it is missing and auto-create is set, but AppPoolId is
			// written either way.
			if (!pool.IsExist(dir.AppPoolName) && dir.IsAutoCreateAppPool)
			{
				pool.Create(new AppPoolInfo()
				{
					Name = dir.AppPoolName
				});
			}
			d.Properties["AppPoolId"].Value = dir.AppPoolName;

			if (dir.ContentExpiresEnable)
			{
				// HttpExpires takes the expiry in seconds as hex after "D, 0x": ContentExpiresTime
				// 1 gives 86400 seconds, written "D, 0x15180".
				d.Properties["HttpExpires"].Value = "D, 0x" + (dir.ContentExpiresTime * 24 * 60 * 60).ToString("x");
			}

			if (dir.SiteRootFolderRight != null)
			{
				try
				{
					// ACL changes are tried only on an existing folder whose drive, taken as the
					// first character of RootPath, reports NTFS; any exception here is swallowed
					// so the metabase settings still get committed.
					if (Directory.Exists(dir.RootPath) && GetFileSystem(dir.RootPath.Substring(0, 1)) == "NTFS")
					{
						DirectoryInfo di = new DirectoryInfo(dir.RootPath);
						DirectorySecurity ds = di.GetAccessControl();
						ds.AddAccessRule(dir.SiteRootFolderRight);
						bool isAdd;
						ds.ModifyAccessRule(
							AccessControlModification.Add,
							dir.SiteRootFolderRight,
							out isAdd);

						// The changed DirectorySecurity reaches the folder only through this call.
						di.SetAccessControl(ds);
					}
				}
				catch { }
			}

			d.Properties["AppIsolated"].Value = 2;
			d.CommitChanges();
		}

		#endregion


		#region ISAPI Filters
		/// <summary>
		/// Add ISAPIFilters
		/// </summary>
		/// <param name="siteID">site id</param>
		/// <param name="filePath">ISAPIFilters file path</param>
		public void AddISAPIFilter(int siteID, string filePath)
		{
			if (string.IsNullOrEmpty(filePath))
			{
				throw new IISOperationException(ConstDef.ISAPIFilterPath_IsEmpty);
			}
			// The filter DLL must exist on disk before any metabase change is made.
			if (!File.Exists(filePath))
			{
				throw new IISOperationException(ConstDef.ISAPIFilterPath_NotFound);
			}
			DirectoryEntry filtersNode = null;

			// The site's "Filters" IIsFilters node is created on first use and committed so the
			// filter can be added beneath it.
			if (!FilterNodeIsExist(siteID))
			{
				DirectoryEntry siteNode = GetDirectoryEntry(GetSitePathString(siteID));
				filtersNode = siteNode.Children.Add("Filters", "IIsFilters");
				siteNode.CommitChanges();
			}
			else
			{
				filtersNode = GetDirectoryEntry(GetSiteFilterPathString(siteID));
			}

			string fltName = Path.GetFileName(filePath);

			// The filter entry takes the file name, e.g. c:\f\a.dll becomes "a.dll", the same name
			// FilterLoadOrder lists.
			DirectoryEntry fltObj = filtersNode.Children.Add(fltName, "IIsFilter");
			filtersNode.CommitChanges();

			fltObj.Properties["FilterPath"].Value = filePath;
			fltObj.Properties["FilterEnableCache"].Value = 1;
			fltObj.Properties["FilterFlags"].Value = 131136;
			fltObj.Properties["FilterState"].Value = 1;
			fltObj.CommitChanges();

			// FilterLoadOrder is a comma list with the new name last: "" becomes "a.dll", "a.dll"
			// becomes "a.dll,b.dll".
			string flt = ToStringOrDefault(filtersNode.Properties["FilterLoadOrder"].Value, string.Empty);
			if (string.IsNullOrEmpty(flt))
			{
				flt = fltName;
			}
			else
			{
				flt += ",";
				flt += fltName;
			}
			filtersNode.Properties["FilterLoadOrder"].Value = flt;
			filtersNode.CommitChanges();
		}

		/// <summary>
		/// Remove ISAPIFilters
		/// </summary>
		/// <param name="siteID">site id</param>
		/// <param name="filePath">ISASPIFilters file path</param>
		public void RemoveISAPIFilter(int siteID, string filePath)
		{
			// An empty path or a missing Filters node returns quietly, whereas AddISAPIFilter
			// throws.
			if (string.IsNullOrEmpty(filePath))
			{
				return;
			}

			if (!FilterNodeIsExist(siteID))
			{
				return;
			}

			DirectoryEntry filtersNode = GetDirectoryEntry(GetSiteFilterPathString(siteID));

			if (filtersNode != null)
			{
				DirectoryEntry removeObj = null;
				foreach (DirectoryEntry f in filtersNode.Children)
				{
					// Filters are matched by full FilterPath, ignoring case, not by entry name.
					if (f.SchemaClassName == "IIsFilter"
						&& f.Properties["FilterPath"].Value.ToString().ToLower() == filePath.ToLower()
						)
					{
						removeObj = f;
						break;
					}
				}

				if (removeObj != null)
				{
					string fltName = removeObj.Name;
					filtersNode.Children.Remove(removeObj);
					// The removed name is cut from the load order: "a.dll,b.dll,c.dll" minus b.dll
					// gives "a.dll,,c.dll", then ",," collapses to "a.dll,c.dll"; a list without a
					// comma held only this filter, so the property is cleared.
					string loadFlt = filtersNode.Properties["FilterLoadOrder"].Value.ToString();
					if (loadFlt.IndexOf(",") != -1)
					{
						if (loadFlt.StartsWith(",")) loadFlt = loadFlt.Substring(1);
						if (loadFlt.EndsWith(",")) loadFlt = loadFlt.Substring(0, loadFlt.Length - 1);
						loadFlt = loadFlt.Replace(fltName, "").Replace(",,", ",").Trim(',');
						filtersNode.Properties["FilterLoadOrder"].Value = loadFlt;
					}
					else
					{
						filtersNode.Properties["FilterLoadOrder"].Value = null;
					}
					filtersNode.CommitChanges();
				}
			}
		}

		/// <summary>
		/// True when the site has a child named "filters", in any case, of class IIsFilters; false
		/// when the site entry is null.
		/// </summary>
		private bool FilterNodeIsExist(int siteID)
		{
			DirectoryEntry siteNode = GetDirectoryEntry(GetSitePathString(siteID));
			if (siteNode != null)
			{
				foreach (DirectoryEntry n in siteNode.Children)
				{
					if (n.Name.ToLower() == "filters" && n.SchemaClassName == "IIsFilters")
					{
						return true;
					}
				}
			}
			return false;
		}
		#endregion


		#region FileType ScriptMap
		/// <summary>
		/// Add filter for wildcard
		/// </summary>
		/// <param name="siteID">site id</param>
		/// <param name="vDirName">virtual directory name</param>
		/// <param name="filePath">filter file path</param>
		/// <param name="checkFileExist">check file whether exists or not</param>
		public void AddWildcardMapFilter(int siteID, string vDirName, string filePath, bool checkFileExist)
		{
			// Throws before touching the metabase when the path is empty or the file is missing;
			// an empty vDirName targets the site root instead of a virtual directory.
			if (string.IsNullOrEmpty(filePath))
			{
				throw new IISOperationException(ConstDef.WildcardMapFilterPath_IsEmpty);
			}
			if (!File.Exists(filePath))
			{
				throw new IISOperationException(ConstDef.WildcardMapFilterPath_NotFound);
			}

			DirectoryEntry root = string.IsNullOrEmpty(vDirName) ? GetDirectoryEntry(GetSiteRootPathString(siteID)) : GetDirectoryEntry(GetVirtualDirectoryPathString(siteID, vDirName));

			if (root != null)
			{
				object[] vobj = (object[])root.Properties["ScriptMaps"].Value;
				// Existing maps are copied into an array a slot longer and the wildcard map goes
				// last, e.g. "*,c:\w.dll,4,GET,POST,HEAD" when checkFileExist is true, with 0 in
				// place of 4 otherwise.
				object[] sm = new object[vobj.Length + 1];
				vobj.CopyTo(sm, 0);
				if (checkFileExist)
					sm[sm.Length - 1] = "*," + filePath + ",4,GET,POST,HEAD";
				else
					sm[sm.Length - 1] = "*," + filePath + ",0,GET,POST,HEAD";

				root.Properties["ScriptMaps"].Value = sm;
				root.CommitChanges();
			}
		}

		/// <summary>
		/// Remove filter for wildcard
		/// </summary>
		/// <param name="siteID">site id</param>
		/// <param name="vDirName">virtual directory name</param>
		/// <param name="filePath">filter file path</param>
		public void RemoveWildcardMapFilter(int siteID, string vDirName, string filePath)
		{
			DirectoryEntry root = string.IsNullOrEmpty(vDirName) ? GetDirectoryEntry(GetSiteRootPathString(siteID)) : GetDirectoryEntry(GetVirtualDirectoryPathString(siteID, vDirName));
			if (root != null)
			{
				object[] vobj = (object[])root.Properties["ScriptMaps"].Value;
				ArrayList list = new ArrayList();
				// Every map starting with "*," plus filePath is dropped; the others keep their
				// order.
				string compareVal = "*," + filePath;
				for (int i = 0, l = vobj.Length; i < l; ++i)
				{
					if (!vobj[i].ToString().StartsWith(compareVal))
					{
						list.Add(vobj[i]);
					}
				}

				root.Properties["ScriptMaps"].Value = list.ToArray();
				root.CommitChanges();
			}
		}
		#endregion


		#region SSL
		/// <summary>
		/// enalbe ssl
		/// </summary>
		/// <param name="siteID">site id</param>
		/// <param name="vDirName">virtual directory name</param>
		/// <param name="sslConfig">sslconfig</param>
		public void SSLEnable(int siteID, string vDirName, SSLConfigInfo sslConfig)
		{
			// The path, existence and secure-binding checks and the certificate import all run
			// before any write; an import failure is logged and rethrown as
			// SSLinfo_Cert_ImportFailed.
			if (string.IsNullOrEmpty(sslConfig.CertPath))
			{
				throw new IISOperationException(ConstDef.SSLinfo_CertPath_IsEmpty);
			}
			if (!File.Exists(sslConfig.CertPath))
			{
				throw new IISOperationException(ConstDef.SSLinfo_CertPath_NotFound);
			}

			if (!ValidateSSLBindInfo(sslConfig))
			{
				throw new IISOperationException(ConstDef.SSLinfo_BindInfo_IsUsed);
			}

			X509Certificate2 cert = null;
			try
			{
				cert = Util.ImportServerCert(sslConfig.CertPath, sslConfig.CertPwd);
			}
			catch (Exception ex)
			{
				IISOperationLog.Instance.Add(ex);
				throw new IISOperationException(ConstDef.SSLinfo_Cert_ImportFailed);
			}

			if (cert != null)
			{
				DirectoryEntry siteNode = GetDirectoryEntry(GetSitePathString(siteID));

				// SecureBindings uses the same ip:port:host form as ServerBindings, with SSLPort
				// as the port.
				siteNode.Properties["SecureBindings"].Value = string.Format("{0}:{1}:{2}", sslConfig.HostIP, sslConfig.SSLPort, sslConfig.HostName);
				siteNode.Properties["SSLStoreName"].Value = "MY";
				PropertyValueCollection sslCertHash = siteNode.Properties["SSLCertHash"];
				// Cleared first so only this certificate's thumbprint, converted by
				// Util.ConvertThumbprintToStringArray, remains.
				sslCertHash.Clear();
				sslCertHash.Add(Util.ConvertThumbprintToStringArray(cert.Thumbprint));
				siteNode.CommitChanges();

				// The access flags go on the site root when vDirName is empty, else on the named
				// virtual directory.
				siteNode = string.IsNullOrEmpty(vDirName) ? GetDirectoryEntry(GetSiteRootPathString(siteID)) : GetDirectoryEntry(GetVirtualDirectoryPathString(siteID, vDirName));
				if (sslConfig.EnforceSSL)
				{
					siteNode.Properties["AccessSSLFlags"].Value = 8;//require SSL
				}
				// When both flags are set, 264 is written last and wins; when neither is set,
				// AccessSSLFlags keeps its old value.
				if (sslConfig.Enforce128BitEncryption)
				{
					siteNode.Properties["AccessSSLFlags"].Value = 264;//require SSL with 128 bit encryption
				}
				siteNode.CommitChanges();
			}
		}

		/// <summary>
		/// disable ssl
		/// </summary>
		/// <param name="siteID">site id</param>
		/// <param name="vDirName">virtual directory name</param>
		public void SSLDisable(int siteID, string vDirName)
		{
			DirectoryEntry siteNode = GetDirectoryEntry(GetSitePathString(siteID));

			// Clears the site-level binding, store and hash, then resets AccessSSLFlags to 0 on
			// the site root or the named virtual directory; nothing is checked first.
			siteNode.Properties["SecureBindings"].Value = null;
			siteNode.Properties["SSLStoreName"].Value = null;
			siteNode.Properties["SSLCertHash"].Value = null;
			siteNode.CommitChanges();

			siteNode = string.IsNullOrEmpty(vDirName) ? GetDirectoryEntry(GetSiteRootPathString(siteID)) : GetDirectoryEntry(GetVirtualDirectoryPathString(siteID, vDirName));
			siteNode.Properties["AccessSSLFlags"].Value = 0;
			siteNode.CommitChanges();
		}

		/// <summary>
		/// valid ssl bind info, whether exists or not
		/// </summary>
		/// <param name="sslConfig">ssl bind info</param>
		public bool ValidateSSLBindInfo(SSLConfigInfo sslConfig)
		{
			DirectoryEntry serverRoot = GetDirectoryEntry(GetServerRootPathString());
			string val = string.Format("{0}:{1}:{2}", sslConfig.HostIP, sslConfig.SSLPort, sslConfig.HostName);
			// Only SecureBindings are compared here, ignoring case; a match on any site returns
			// false.
			foreach (DirectoryEntry rs in serverRoot.Children)
			{
				if (rs.SchemaClassName == "IIsWebServer" && ToStringOrDefault(rs.Properties["SecureBindings"].Value, string.Empty).ToLower() == val.ToLower())
				{
					return false;
				}
			}
			return true;
		}
		#endregion


		public int GetNewSiteID()
		{
			List<int> ids = new List<int>();
			DirectoryEntry serverRoot = GetDirectoryEntry(GetServerRootPathString());
			if (serverRoot != null)
			{
				foreach (DirectoryEntry rs in serverRoot.Children)
				{
					if (rs.SchemaClassName == "IIsWebServer")
					{
						// Site entry names are numeric IDs; they are collected so GetRandomNum can
						// avoid them.
						ids.Add(Convert.ToInt32(rs.Name));
					}
				}
			}
			return GetRandomNum(ids);
		}

		/// <summary>
		/// generate site index
		/// </summary>
		/// <param name="exclude">exist sites</param>
		private int GetRandomNum(IList<int> exclude)
		{
			// Draws a non-negative int from a Random seeded by the current ticks, and calls itself
			// again while the value is already taken.
			int val = new Random((int)DateTime.Now.Ticks).Next();
			if (!exclude.Contains(val))
			{
				return val;
			}
			return GetRandomNum(exclude);
		}

		/// <summary>
		/// Turns an unset metabase value (null) into fallback so callers can safely call ToLower on
		/// the result.
		/// </summary>
		private string ToStringOrDefault(object v, string fallback)
		{
			if (v == null)
			{
				return fallback;
			}
			return v.ToString();
		}

		public List<WebSiteInfo> GetSiteList()
		{
			List<WebSiteInfo> rs = new List<WebSiteInfo>();
			string siteVdir = "";
			int siteID = -1;
			DirectoryEntry serverRoot = GetDirectoryEntry(GetServerRootPathString());

			foreach (DirectoryEntry site in serverRoot.Children)
			{
				if (site.SchemaClassName != "IIsWebServer")
				{
					continue;
				}
				// The root path is read from the site's child named "root".
				siteID = Convert.ToInt32(site.Name);
				foreach (DirectoryEntry dir in site.Children)
				{
					if (dir.Name.ToLower() == "root")
					{
						siteVdir = ToStringOrDefault(dir.Properties["Path"].Value, string.Empty);
						break;
					}
				}

				PropertyValueCollection property = site.Properties["ServerBindings"];
				int port = -1;
				string ip = "";
				// The first ServerBindings value is split on ':', so ":8080:host" gives ip "" and
				// port 8080; a site with no bindings is listed with ip "" and port -1.
				if (property.Count > 0)
				{
					string[] v = property[0].ToString().Split(':');
					ip = v[0];
					port = Convert.ToInt32(v[1]);
				}
				// Only ID, root path, IP, port and name are filled; host name and other settings
				// are not read back.
				rs.Add(new WebSiteInfo()
				{
					ID = siteID,
					RootPath = siteVdir,
					HostIp = ip,
					HostPort = port,
					Name = ToStringOrDefault(site.Properties["ServerComment"].Value, string.Empty)
				});
			}
			return rs;
		}


		public List<WebVirtualDirectoryInfo> GetVirtualDirectoryList(string sitename)
		{
			List<WebVirtualDirectoryInfo> rs = new List<WebVirtualDirectoryInfo>();
			DirectoryEntry serverRoot = GetDirectoryEntry(GetServerRootPathString());
			if (serverRoot != null)
			{
				foreach (DirectoryEntry site in serverRoot.Children)
				{
					// Uses the first site whose name matches, ignoring case, and lists only the
					// IIsWebVirtualDir children directly under its root; an unknown name returns
					// an empty list.
					if (site.SchemaClassName == "IIsWebServer"
						&& ToStringOrDefault(site.Properties["ServerComment"].Value, string.Empty).ToLower() == sitename.ToLower()
						)
					{
						foreach (DirectoryEntry dir in site.Children)
						{
							if (dir.Name.ToLower() == "root")
							{
								foreach (DirectoryEntry vsubdir in dir.Children)
								{
									if (vsubdir.SchemaClassName == "IIsWebVirtualDir")
									{
										rs.Add(new WebVirtualDirectoryInfo()
										{
											Name = vsubdir.Name,
											RootPath = ToStringOrDefault(vsubdir.Properties["Path"].Value, string.Empty)
										});
									}
								}
								break;
							}
						}
						break;
					}
				}
			}
			return rs;
		}

	}
}
