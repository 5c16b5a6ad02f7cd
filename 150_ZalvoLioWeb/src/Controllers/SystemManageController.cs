/*
 * Handles the signed-in user's personal settings: it renders the profile page with feature flags
 * and the employee record, and accepts profile edits, password changes, configuration updates,
 * photo uploads and column-width resets. Every action works on the current user's TypeID from
 * CurrentUserInfo rather than an id sent in the request. POST actions catch exceptions and return
 * them through CrmJson, while the GET page redirects to an error page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Newtonsoft.Json;
using ZalvoLio.BLL;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using System.Web;
using ZalvoLio.Web.Models;
using ZalvoLio.ProductModules;

namespace ZalvoLio.Web.Controllers
{
	public partial class SystemManageController : CrmBaseController
	{
		private TemplateManager tm;

		#region 个人成长

		[HttpGet]
		public ActionResult UserConfigIndex()
		{
			try
			{
				// The user's permitted modules are fetched once; each flag below is a membership
				// test on this set.
				HashSet<SoftWareMoudle> modules = ModuleValidateManager.Instance.ModulesOfHasRight(this.CurrentUserInfo.TypeID);

				ViewBag.InterunitEnabled = modules.Contains(SoftWareMoudle.InterunitCustomer);
				ViewBag.SalesTaskEnabled = modules.Contains(SoftWareMoudle.SalesTaskKanban);
				ViewBag.ScheduleEnabled = modules.Contains(SoftWareMoudle.SalesTask);
				ViewBag.TaskEnabled = modules.Contains(SoftWareMoudle.WorkTask);
				ViewBag.ServiceEnabled = modules.Contains(SoftWareMoudle.Service);
				ViewBag.FeeEnabled = modules.Contains(SoftWareMoudle.Expense);
				ViewBag.BBSEnabled = modules.Contains(SoftWareMoudle.BBS);
				ViewBag.ActivityEnabled = modules.Contains(SoftWareMoudle.Activity);
				ViewBag.ContractEnabled = modules.Contains(SoftWareMoudle.Contract);
				ViewBag.PriceEnabled = modules.Contains(SoftWareMoudle.OfferPrice);
				ViewBag.WorkFlowEnabled = modules.Contains(SoftWareMoudle.WorkFlow);

				ViewBag.UserDisplayField = new PersonalManager().GetEmployeeFieldDisplayName();
				ViewBag.UserConfig = UserHelper.CurrentUserConfigInfo;
				ViewBag.AnnexConfig = ConfigBuilder.Create<AnnexConfigInfo>(true);
				ViewBag.EmployeeConfig = ConfigBuilder.Create<EmployeeConfigInfo>(true);
				// Photos are found by the same keys UploadFile stamps on new annexes: the Employee
				// object type and the current user's TypeID.
				ViewBag.EmployeePhoto = new AnnexManager().GetList(new AnnexFilter()
				{
					CobjectType = CrmBizObjectType.Employee,
					CobjectTypeID = this.CurrentUserInfo.TypeID
				});

				var myInfo = new EmployeeManager().GetEmployeeInfoByTypeId(this.CurrentUserInfo.TypeID);

				return View(myInfo);
			}
			catch (Exception ex)
			{
				return RedirectToErrorPage(ex.ToString());
			}


		}

		[CrmHandleError]
		[HttpPost]
		[ValidateInput(false)]
		public ActionResult UserConfigEdit(EmployeeBaseModel model, Boolean canEditSelf)
		{
			try
			{
				if (ModelState.IsValid)
				{
					// The stored record is reloaded and only chosen fields are copied onto it, so
					// fields not posted keep their saved values.
					var oldInfo = new EmployeeManager().GetEmployeeInfoByTypeId(this.CurrentUserInfo.TypeID);

					// When canEditSelf is false, only the three free-text fields after this block
					// change.
					if (canEditSelf)
					{
						oldInfo.Gender = model.Gender;
						oldInfo.Birthday = model.Birthday;
						// Any posted IsSL value, whatever it is, stores 0; a missing value stores
						// 1.
						oldInfo.IsSL = model.IsSL.HasValue ? 0 : 1;
						oldInfo.Duty = model.Duty;
						oldInfo.Field2 = model.Field2;
						oldInfo.Email = model.Email;
						oldInfo.Telephone = model.Telephone;
						oldInfo.Fax = model.Fax;
						oldInfo.Field1 = model.Field1;
						oldInfo.MobilePhone = model.MobilePhone;
					}

					oldInfo.Description = model.Description;
					oldInfo.Improvement = model.Improvement;
					oldInfo.WorkDescription = model.WorkDescription;

					new EmployeeManager().EmployeeEdit(oldInfo);
				}
				else
				{
					ThrowModelError(ModelState);
				}
				return CrmJson("OK");
			}
			catch (Exception ex)
			{
				return CrmJson(ex);
			}
		}

		[CrmHandleError]
		[HttpPost]
		public ActionResult PasswordEdit(string OldPassword, string Password)
		{
			try
			{
				new UserManager().UpdateLoginPassword(OldPassword, Password, this.CurrentUserInfo.TypeID);

				return CrmJson("OK");
			}
			catch (Exception ex)
			{
				return CrmJson(ex);
			}
		}

		#endregion

		#region 后台配置
		[CrmHandleError]
		[HttpPost]
		public ActionResult UpdateConfig(UserConfigInfo config)
		{
			try
			{
				// The posted UserTypeID is overwritten, so the config is always saved for the
				// current user.
				config.UserTypeID = this.CurrentUserInfo.TypeID;
				// A null or empty item list is stored as an empty string, not null.
				config.DesktopAutoFreshItmes = String.IsNullOrEmpty(config.DesktopAutoFreshItmes) ? "" : config.DesktopAutoFreshItmes;
				config.CustomerListPageSize = config.CustomerListPageSize;
				config.SaleDocumentaryListPageSize = config.SaleDocumentaryListPageSize;
				PersonalManager.UpdateConfig(config);

				return CrmJson("OK");
			}
			catch (Exception ex)
			{
				return CrmJson(ex);
			}
		}
		#endregion

		#region 员工照片
		[CrmHandleError]
		[HttpPost]
		public ActionResult UploadFile(string photoInfo)
		{
			try
			{
				// The as cast yields null if the result is not a List<AnnexInfo>. A null or empty
				// list skips saving and returns an empty path.
				List<AnnexInfo> fileList = JsonConvert.DeserializeObject(photoInfo, typeof(List<AnnexInfo>)) as List<AnnexInfo>;

				string filePath = string.Empty;
				if (fileList != null && fileList.Count > 0)
				{
					fileList.ForEach(item =>
					{
						item.CoObject = CrmBizObjectType.Employee;
						// The chained assignment gives both the owner id and the creator id the
						// current user's TypeID.
						item.CoObjectTypeID = item.CreatorTypeID = this.CurrentUserInfo.TypeID;
					});
					new AnnexManager().Add(fileList);
					// Only the first file's path is returned, even when several files are saved.
					filePath = fileList[0].FilePath;
				}

				return CrmJson(filePath);
			}
			catch (Exception ex)
			{
				return CrmJson(ex);
			}
		}
		#endregion

		#region 系统设置
		[CrmHandleError]
		[HttpPost]
		public CrmJsonResult ClearCustomColumnWidthCfg()
		{
			try
			{
				// Column-width settings are cleared only for the current user, and true is
				// returned on success.
				new PersonalManager().ClearCustomColumnWidthCfg(this.CurrentUserInfo.TypeID);
				return this.CrmJson(true);
			}
			catch (Exception ex)
			{
				return this.CrmJson(ex);
			}
		}
		#endregion
	}
}
