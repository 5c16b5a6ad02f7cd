/*
 * Serves the GET actions behind the tabs of a business object's detail panel: related discussion
 * topics, tasks, call logs, forms, one form's detail, and ERP data for a trading partner. Most
 * actions follow the same order: set permission flags in ViewBag, run ParameterCheck on the object
 * id, call SetViewBag with paging values, then pass a DataTable from a DAL query to the view as
 * its model. Every action catches any exception and redirects to the error page with its message.
 */
using System;
using System.IO;
using System.Web.Mvc;
using System.Web.UI;
using System.Data;

using ZalvoLio.BLL;
using ZalvoLio.Frame;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using ZalvoLio.DAL;
using ZalvoLio.OA;

namespace ZalvoLio.Web.Controllers
{
public partial class CommonController : CrmBaseController
{
#region 显示子对象
	/// <summary>
	/// Obj详细面板：关联业务
	/// </summary>
	/// <param name="mainObjectType">对象类型</param>
	/// <param name="mainObjectId">对象主键</param>
	[HttpGet]
	public ActionResult CoBBS(CrmBizObjectType mainObjectType, string mainObjectId)
	{
		try
		{
			//权限
			ViewBag.CanEdit = false;
			ViewBag.IsAdmin = CurrentUserInfo.IsAdmin;
			if (mainObjectType == CrmBizObjectType.Meet)
			{
				// IsAdmin comes from ViewBag, which is dynamic, so it is tested as a bool at run
				// time. Admins can always edit a meeting.
				if (ViewBag.IsAdmin)
					ViewBag.CanEdit = true;
				else
				{
					string userId = CurrentUserInfo.TypeID;
					// This runs before ParameterCheck, so a non-numeric id makes Convert.ToInt32
					// throw here, and the catch sends the request to the error page.
					MeetInfo info = (new MeetManager()).GetDetail(Convert.ToInt32(mainObjectId));
					// Non-admins can edit only a meeting they created or are the principal of.
					ViewBag.CanEdit = info.CreateTypeID == userId || info.PrincipalTypeID == userId;
				}
			}
			//参数检查
			ParameterCheck(mainObjectId);
			
			// The topic list is not paged, so page 1, size 30 and a null total are passed.
			SetViewBag(mainObjectType, mainObjectId, 1, 30, null);
			DataTable dtResult = (new BBsTopicManagerDAL()).SelectCoTopicList(mainObjectType, mainObjectId);
			return View(dtResult);
		}
		catch(Exception ex)
		{
			return RedirectToErrorPage(ex.Message);
		}
	}

	/// <summary>
	/// Obj详细面板：任务
	/// </summary>
	/// <param name="mainObjectType">对象类型</param>
	/// <param name="mainObjectId">对象主键</param>
	[HttpGet]
	public ActionResult CoMyTask(CrmBizObjectType mainObjectType, string mainObjectId, 
											int pageIndex = 1, int pageSize = 20)
	{
		try
		{
			////////权限处理////////
			//得到对象类的操作权限摘要mainOpTypeId，查阅权限视图模式mainViewType
			GetCoObjectRight(RightModuleOpType.Create, RightModuleViewType.MyPart, mainObjectType, mainObjectId);

			//参数检查
			ParameterCheck(mainObjectId);
            DataTable dtResult = (new MyTaskManageDAL()).SelectCoMyTaskList(mainObjectType, mainObjectId, 0, pageIndex, pageSize);
            // Each returned row carries the total in its RowCount column, so the first row is
            // read; for example, 45 matching tasks at size 20 give RowCount 45 on every row. A
            // null or empty table gives 0.
            SetViewBag(mainObjectType, mainObjectId, pageIndex, pageSize,
                (dtResult != null && dtResult.Rows.Count > 0) ? dtResult.Rows[0]["RowCount"] : 0);
			return View(dtResult);
		}
		catch(Exception ex)
		{
			return RedirectToErrorPage(ex.Message);
		}
	}
	
	/// <summary>
	/// Obj详细面板：通话记录
	/// </summary>
	/// <param name="mainObjectType">对象类型</param>
	/// <param name="mainObjectId">对象主键</param>
	[HttpGet]
	public ActionResult CoCallLog(CrmBizObjectType mainObjectType, string mainObjectId)
	{
		try
		{
			//权限
			ViewBag.hasDelCoRelation = HasCoRelationEdit(new RightManager(), mainObjectType, mainObjectId);

			//参数检查
			ParameterCheck(mainObjectId);
			SetViewBag(mainObjectType, mainObjectId, 1, 30, null);
			// Receiver and phone are left empty, and the time window runs from ten years ago up to
			// now, so call records in that span are listed.
			var filter = new InterunitCallerFilter() { 
				Receiver = string.Empty, Telphone = string.Empty, 
				CallMaxTime = DateTime.Now, CallMinTime=System.DateTime.Now.AddYears(-10) };
			return View( (new InterunitAnalyzeManageDAL()).SelectCoCallerList(mainObjectId, filter) );
		}
		catch(Exception ex)
		{
			return RedirectToErrorPage(ex.Message);
		}
	}
	
	/// <summary>
	/// Obj详细面板：表单
	/// </summary>
	/// <param name="mainObjectType">对象类型</param>
	/// <param name="mainObjectId">对象主键</param>
	[HttpGet]
	public ActionResult CoForm(CrmBizObjectType mainObjectType, string mainObjectId,
											int pageIndex = 1, int pageSize = 20)
	{
		try
		{
			// The same HasCoRelationEdit check as in CoCallLog, but stored under hasAddCobject.
			ViewBag.hasAddCobject = HasCoRelationEdit(new RightManager(), mainObjectType, mainObjectId);
			ViewBag.CurUserID = CurrentUserInfo.TypeID;
			//参数检查
			ParameterCheck(mainObjectId);
			DataTable dtResult = (new FormManagerDAL()).SelectCoFormList(mainObjectType, mainObjectId, 0, pageIndex, pageSize);
            SetViewBag(mainObjectType, mainObjectId, pageIndex, pageSize,
                (dtResult != null && dtResult.Rows.Count > 0) ? dtResult.Rows[0]["RowCount"] : 0);
			return View(dtResult);
		}
		catch(Exception ex)
		{
			return RedirectToErrorPage(ex.Message);
		}
	}
	/// <summary>
	/// Obj详细面板：表单详细信息
	/// </summary>
	/// <param name="id">对象主键</param>
	[HttpGet]
	public ActionResult CoFormDetail(int id)
	{
		try
		{
            CoFormInfo info = (new FormManage()).GetCoFormInfo(id);
			// Page is the default; the switch overrides it by the form's linked object type, and
			// any type not listed keeps Page.
			ViewBag.FormDataType = FormDataType.Page;
			switch (info.CoObject)
			{
				case CrmBizObjectType.Approve:
					ViewBag.FormDataType = FormDataType.WorkLeave;
					break;
				case CrmBizObjectType.Client:
					ViewBag.FormDataType = FormDataType.Contract;
					break;
				// A form with no linked object (None) is shown as a flow form.
				case CrmBizObjectType.None:
					ViewBag.FormDataType = FormDataType.Flow;
					break;
				case CrmBizObjectType.BBS:
					ViewBag.FormDataType = FormDataType.BBS;
					break;
				case CrmBizObjectType.Task:
					ViewBag.FormDataType = FormDataType.Task;
					break;
				default:
					break;
			}
			ViewBag.UserTypeID = CurrentUserInfo.TypeID;
			return View(info);
		}
		catch(Exception ex)
		{
			return RedirectToErrorPage(ex.Message);
		}
	}

	/// <summary>
	/// Obj详细面板：A8
	/// </summary>
	/// <param name="mainObjectType">对象类型</param>
	/// <param name="mainObjectId">对象主键</param>
	[HttpGet]
	public ActionResult CoErp(CrmBizObjectType mainObjectType, string mainObjectId)
	{
		try
		{
			//参数检查
			ParameterCheck(mainObjectId);
			SetViewBag(mainObjectType, mainObjectId, 1, 30, null);
			ZalvoLio.Model.GraspProductType _GraspProductType;
			// The product type comes from the system configuration and decides which ERP data
			// manager is used below.
			_GraspProductType = ZalvoLio.BLL.ConfigBuilder.Create<ZalvoLio.Model.SystemConfigInfo>(true).GraspProductType;

			InterunitManager intBll = new InterunitManager();
			ZalvoLio.Model.InterunitInfo model = intBll.GetInterunitInfo(mainObjectId);

			// A non-empty MapName on the mapping row replaces the partner's own name when querying
			// the ERP.
			DataRow drMap = new InterunitMapManager().GetMap(mainObjectId);
			if (drMap != null && !string.IsNullOrEmpty(drMap["MapName"].ToString()))
			{
				model.Name = drMap["MapName"].ToString();
			}
			// With no name to look up, the view is returned without any ERP query.
			if (string.IsNullOrEmpty(model.Name))
			{
				return View();
			}

            // Each branch creates the manager for one product type and passes it, with the name,
            // to GetDataByInterunit. A type not in the chain skips the lookup and still returns
            // the view.
            ZalvoLio.BLL.IERPDataManager _IERPDataManager;
			//获得产品类型，显示一个界面
			if (_GraspProductType == ZalvoLio.Model.GraspProductType.V3)
			{
				_IERPDataManager = new ZalvoLio.BLL.V3DataManager();
				GetDataByInterunit(model.Name, _IERPDataManager);
			}
			else if (_GraspProductType == ZalvoLio.Model.GraspProductType.A8)
			{
				_IERPDataManager = new ZalvoLio.BLL.A8DataManager();
				GetDataByInterunit(model.Name, _IERPDataManager);
			}
			else if (_GraspProductType == ZalvoLio.Model.GraspProductType.CM)
			{
				_IERPDataManager = new ZalvoLio.BLL.RENMETRADataManager();
				GetDataByInterunit(model.Name, _IERPDataManager);
			}
			else if (_GraspProductType == ZalvoLio.Model.GraspProductType.GM)
			{
				_IERPDataManager = new ZalvoLio.BLL.GMDataManager(); 
				GetDataByInterunit(model.Name, _IERPDataManager);
			}
			else if (_GraspProductType == ZalvoLio.Model.GraspProductType.K3)
			{
				_IERPDataManager = new ZalvoLio.BLL.K3DataManager();
				GetDataByInterunit(model.Name, _IERPDataManager);
			}
			else if (_GraspProductType == ZalvoLio.Model.GraspProductType.HH)
			{
				_IERPDataManager = new ZalvoLio.BLL.HHDataManager(); 
				GetDataByInterunit(model.Name, _IERPDataManager);
			}
			
			return View();
		}
		catch(Exception ex)
		{
			return RedirectToErrorPage(ex.Message);
		}
	}
	
	/// <summary>
	/// Obj详细面板：ERP产品信息
	/// </summary>
	/// <param name="btypeId">往来单位主键</param>
	[HttpGet]
	public ActionResult CoErpCourse(string btypeId)
	{
		try
		{
			// The id is only handed to the view; nothing is checked or loaded here.
			ViewBag.btypeId = btypeId;
			return View();
		}
		catch(Exception ex)
		{
			return RedirectToErrorPage(ex.Message);
		}
	}
#endregion

}
}
