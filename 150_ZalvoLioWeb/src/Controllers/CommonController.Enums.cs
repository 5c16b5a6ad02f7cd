/*
 * Serves the shared CRM pages and JSON endpoints for sale task levels, product association,
 * printable customer letters and service slips, editing of enum items, dynamic option lists, and
 * the week ranges of a month. Each action builds its own managers or DAL objects per request, and
 * the only state they share is ViewBag for the view being rendered. Page actions send any
 * exception to RedirectToErrorPage. JSON actions catch exceptions and return them through CrmJson.
 * EnumOperation's GET fills the add/edit form, and its POST, SaveSortData and EnumRemove write
 * through an EnumManager built for the requested EnumType.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Web.Mvc;
using ZalvoLio.BLL;
using ZalvoLio.Common;
using ZalvoLio.DAL;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.Model;
using ZalvoLio.ProductModules;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using Newtonsoft.Json;
using EnumManager = ZalvoLio.PubBusiness.Dict.EnumManager;

#endregion

namespace ZalvoLio.Web.Controllers
{
	public partial class CommonController : CrmBaseController
	{
		/// <summary>
		/// 销售任务等级操作
		/// </summary>
		/// <returns></returns>
		[HttpGet]
		public ActionResult SaleTaskLevelOperation(string id)
		{
			try
			{
				// A null or whitespace id renders the view with no model and no ViewBag.ID; a
				// non-blank id loads that id's level list as the model.
				if (!string.IsNullOrWhiteSpace(id))
				{
					ViewBag.ID = id;
					var list = new SelectSaleTaskLevelManager().GetSaleTaskLevelList(id, null);
					return View(list);
				}
				return View();
			}
			catch (Exception ex)
			{
				return RedirectToErrorPage(ex.Message);
			}
		}

		/// <summary>
		/// 产品关联视图
		/// </summary>
		/// <param name="resourceType">扩展资源对象类型</param>
		/// <param name="resourceTypeId">扩展资源编码</param>
		/// <returns></returns>
		[CrmHandleError]
		[HttpGet]
		public ActionResult AssociatedProductIndex(string resourceType, string resourceTypeId)
		{
			try
			{
				ViewBag.ResourceType = resourceType;
				ViewBag.ResourceTypeId = resourceTypeId;
				return View();
			}
			catch (Exception ex)
			{
				return RedirectToErrorPage(ex.Message);
			}
		}

		/// <summary>
		/// 产品关联视图产品列表
		/// </summary>
		/// <param name="resourceType">扩展资源对象类型</param>
		/// <param name="resourceTypeId">扩展资源编码</param>
		/// <returns></returns>
		[CrmHandleError]
		[HttpGet]
		public CrmJsonResult AssociatedProductList(CrmBizObjectType resourceType, string resourceTypeId)
		{
			try
			{
				var list = new ListAndTotalCount<ProductInfo>();
				return CrmJson(list);
			}
			catch (Exception ex)
			{
				return CrmJson(ex);
			}
		}

		/// <summary>
		/// 产品关联视图的产品列表的产品移除
		/// </summary>
		/// <param name="resourceType">扩展资源对象类型</param>
		/// <param name="productIdsStr">删除的产品的逗号分隔的产品编码字符串</param>
		/// <returns></returns>
		[HttpPost]
		[CrmHandleError]
		public CrmJsonResult AssociatedProductRemove(string resourceType, string productIdsStr)
		{
			try
			{
				var productIdList = productIdsStr.Split(',').ToList();
				return CrmJson(new Box<bool>(true));
			}
			catch (Exception e)
			{
				return CrmJson(e);
			}
		}

		/// <summary>
		/// 打印客户信函
		/// </summary>
		/// <returns></returns>
		[HttpGet]
		public ActionResult Print_CustomerMail(string customerTypeId)
		{
			try
			{
				ViewBag.CompanyInfo = ConfigBuilder.Create<SystemConfigInfo>(true);
				// The same customerTypeId keys both the unit details and its linkman list, so a
				// print shows one unit with its own contacts.
				ViewBag.InterunitInfo = new InterunitManager().GetInterunitInfo(customerTypeId);
				ViewBag.LinkmanList = new LinkMananager().GetLinkManList(customerTypeId);
				return View();
			}
			catch (Exception ex)
			{
				return RedirectToErrorPage(ex.Message);
			}
		}

		/// <summary>
		/// 打印服务单
		/// </summary>
		/// <returns></returns>
		[HttpGet]
		public ActionResult Print_ServiceInfo(string serviceTypeId)
		{
			try
			{
				// Service details and products are both looked up by serviceTypeId, so a slip
				// lists only that service's products.
				ViewBag.ServiceTab = new ServiceManagerDAL().SelectServiceDetailsForPrint(serviceTypeId);
				ViewBag.Products = new ProductManagerDAL().SelectProductForPrint(serviceTypeId);

				return View();
			}
			catch (Exception ex)
			{
				return RedirectToErrorPage(ex.Message);
			}
		}

		/// <summary>
		/// 枚举管理
		/// </summary>
		/// <returns></returns>
		[HttpGet]
		public ActionResult EnumList(EnumType enumType)
		{
			try
			{
				// The view gets the enum type as its integer value, and EnumNameConvert supplies
				// the display title.
				ViewBag.enumType = (int)enumType;
				ViewBag.TypeName = EnumNameConvert.GetDynamicEnumTypeDisplayName(enumType);
				return View();
			}
			catch (Exception ex)
			{
				return RedirectToErrorPage(ex.Message);
			}
		}
		/// <summary>
		/// 枚举管理
		/// </summary>
		/// <returns></returns>
		/// 
		[CrmHandleError]
		[HttpGet]
		public ActionResult EnumDataList(EnumType enumType)
		{
			try
			{
				return CrmJson(new EnumManager(enumType).GetList());
			}
			catch (Exception ex)
			{
				return CrmJson(ex);
			}
		}
		[HttpPost]
		[CrmHandleError]
		public ActionResult PersonalGroupDataList(CommonPersonalGroupType t)
		{
			try
			{
				// Only the List part of the manager's result is serialized.
				return CrmJson(new CommonPersonalGroupManager().GetList(t).List);
			}
			catch (Exception ex)
			{
				return CrmJson(ex);
			}
		}
		/// <summary>
		/// 枚举项
		/// </summary>
		/// <returns></returns>
		[HttpGet]
		public ActionResult EnumOperation(string id, EnumType enumType)
		{
			try
			{
				// The edit branch fills Name, ID and Action "edit" from the stored item. The add
				// branch sets an empty Name and Action "add" and leaves ID unset. Both branches
				// pass Type as an integer.
				if (!string.IsNullOrEmpty(id))
				{
					id = StringExt.ReplaceSqlInjectChar(id);
					var item = new EnumManager(enumType).GetItem(id);
					ViewBag.Name = item.Name;
					ViewBag.ID = item.ID;
					ViewBag.Action = "edit";
					ViewBag.Type = (int)enumType;
				}
				else
				{
					ViewBag.Name = "";
					ViewBag.Action = "add";
					ViewBag.Type = (int)enumType;
				}
				return View();
			}
			catch (Exception ex)
			{
				return RedirectToErrorPage(ex.Message);
			}
		}

		/// <summary>
		/// 编辑枚举
		/// </summary>
		/// <param name="info"></param>
		/// <returns></returns>
		[HttpPost]
		[CrmHandleError]
		public ActionResult EnumOperation([Bind(Include = "ID,Name,Type")] EnumItemInfo<EnumType> info)
		{
			try
			{
				// Binding is limited to ID, Name and Type. When the model is valid, an empty ID
				// means a new item (Add) and any other ID edits that item. Anything thrown in
				// ThrowModelError lands in the catch below and is returned through CrmJson.
				if (ModelState.IsValid)
				{
					if (!string.IsNullOrEmpty(info.ID))
					{
						var enumm = new EnumManager(info.Type);
						enumm.Edit(info);
					}
					else
					{
						var enumm = new EnumManager(info.Type);
						enumm.Add(info);
					}
				}
				else
				{
					ThrowModelError(ModelState);
				}
				return CrmJson("OK");
			}
			catch (Exception e)
			{
				return CrmJson(e);
			}
		}

		/// <summary>
		/// The sortdata string goes unchanged to EnumManager.SaveSortData, which defines its
		/// format.
		/// </summary>
		[CrmHandleError]
		[HttpPost]
		public ActionResult SaveSortData(EnumType enumType, string sortdata)
		{
			try
			{
				var em = new EnumManager(enumType);
				em.SaveSortData(sortdata);
				return CrmJson("OK");
			}
			catch (Exception e)
			{
				return CrmJson(e);
			}
		}

		/// <summary>
		/// 删除枚举项
		/// </summary>
		/// <param name="enumType">枚举类型</param>
		/// <param name="ids">枚举编码</param>
		/// <returns></returns>
		[HttpPost]
		[CrmHandleError]
		public ActionResult EnumRemove(EnumType enumType, string ids)
		{
			try
			{
				// Split has no RemoveEmptyEntries, so empty pieces are kept. For example, "3,5,"
				// becomes the three ids "3", "5" and "", and all of them are passed to Remove.
				ids = StringExt.ReplaceSqlInjectChar(ids);
				string[] idList = ids.Split(',');
				List<string> ItemIDList = new List<string> { };
				foreach (string value in idList)
				{
					ItemIDList.Add(value);
				}
				var enumm = new EnumManager(enumType);
				enumm.Remove(ItemIDList, null);
				return CrmJson("OK");
			}
			catch (Exception e)
			{
				return CrmJson(e);
			}
		}

		[HttpGet]
		public ActionResult DynamicOptionList(CrmBizObjectType coObject, int BizObjectID, int? RowID, string fieldName)
		{
			try
			{
				// For any object type other than EnumType, the option values are loaded for that
				// object, row and field, then joined with commas. A missing RowID reads row 0.
				// EnumType gets a plain View().
				if (coObject != CrmBizObjectType.EnumType)
				{
					Dictionary<string, string> optionList = new DynamicOptionManager(coObject, BizObjectID, RowID.HasValue ? RowID.Value : 0, fieldName).GetList();
					return View(string.Join(",", optionList.Select(kv => kv.Value)));
				}
				return View();
			}
			catch (Exception ex)
			{
				return RedirectToErrorPage(ex.Message);
			}
		}

		[HttpPost]
		[CrmHandleError]
		public ActionResult DynamicOptionSave(CrmBizObjectType coObject, int BizObjectID, string fieldName, string list, int? rowID)
		{
			try
			{
				// Items are separated by semicolons, and empty entries are dropped. For example,
				// "a;;b;" saves ["a","b"], and a null or whitespace list saves an empty list.
				string[] itemList = string.IsNullOrWhiteSpace(list) ? new string[0] : list.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
				// A missing rowID is stored as row 0, the same row that DynamicOptionList reads
				// when no RowID is given.
				int rid = rowID.HasValue ? rowID.Value : 0;
				new DynamicOptionManager(coObject, BizObjectID, rid, fieldName).SetItems(itemList.ToList());
				return CrmJson("OK");
			}
			catch (Exception e)
			{
				return CrmJson(e);
			}
		}

		[CrmHandleError]
		[HttpGet]

		public ActionResult GetWeekRange(int year, int month)
		{

			try
			{
				// A month outside 1 to 12 makes this constructor throw, and the catch returns that
				// error as JSON.
				var mdate = new DateTime(year, month, 1);
				var range = mdate.WeekCount();
				var sb = new StringBuilder(512);
				// One object is written per week from 1 to WeekCount. The doubled braces in the
				// format string produce literal braces. The text reads 第n周(range) with n in
				// Chinese numerals, value holds n, and Range repeats the range.
				for (int n = 1; n <= range; n++)
				{
					var r = DateTimeExt.WeekDayRange(year, month, n);
					sb.AppendFormat("{{\"text\":\"第{0}周({1})\",\"value\":\"{2}\",\"Range\":\"{3}\"}}", n.NumberToChineseNumber(), r, n, r);

					// Commas go only between entries. A five-week month gives five objects with
					// four commas, and zero weeks gives "[]" once the brackets are added.
					if (n < range)
					{
						sb.Append(",");
					}
				}
				sb.Insert(0, "[");
				sb.Append("]");

				return CrmJson(sb.ToString());
			}
			catch (Exception ex)
			{
				return CrmJson(ex);
			}


		}
	}


}
