/*
 * Prepares the ViewBag for a task view of one period type: a label, the target date with the dates
 * one period before and after it for stepping, the title, type and creator, and a dialog flag.
 */
using System;
using System.Web.Mvc;
using ZalvoLio.Frame;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Web.Controllers
{
	public partial class PersonalTaskController : MyTaskBaseController
	{
		private void SetParamDefaultValue(TaskType taskType, DateTime targetDate, string targetCreator)
		{
			ViewBag.targetDate = targetDate;
			// A taskType outside these cases leaves TaskTypeName and both neighbour dates unset.
			switch (taskType)
			{
				case TaskType.Year:
					ViewBag.TaskTypeName = "年";
					ViewBag.NexttargetDate = targetDate.AddYears(1);
					ViewBag.LasttargetDate = targetDate.AddYears(-1);
					break;
				case TaskType.Quarter:
					ViewBag.TaskTypeName = "季";
					// AddMonths clamps the day, so a 31st moved into a 30-day month lands on the
					// 30th.
					ViewBag.NexttargetDate = targetDate.AddMonths(3);
					ViewBag.LasttargetDate = targetDate.AddMonths(-3);
					break;
				case TaskType.Month:
					ViewBag.TaskTypeName = "月";
					ViewBag.NexttargetDate = targetDate.AddMonths(1);
					ViewBag.LasttargetDate = targetDate.AddMonths(-1);
					break;
				case TaskType.Week:
					ViewBag.TaskTypeName = "周";
					ViewBag.NexttargetDate = targetDate.AddDays(7);
					ViewBag.LasttargetDate = targetDate.AddDays(-7);
					break;
				case TaskType.Day:
					ViewBag.TaskTypeName = "日";
					ViewBag.NexttargetDate = targetDate.AddDays(1);
					ViewBag.LasttargetDate = targetDate.AddDays(-1);
					break;
				case TaskType.OtherTask:

					ViewBag.TaskTypeName = "事件";
					// Both neighbours equal targetDate, so stepping either way stays on the same
					// date.
					ViewBag.NexttargetDate = targetDate;
					ViewBag.LasttargetDate = targetDate;
					break;
			}
			
			ViewBag.TaskTitle = EnumNameConvert.GetNamedEnumItemDisplayName(taskType);
			ViewBag.TaskType = taskType;
			ViewBag.TaskCreator = targetCreator;
			// True when the request holds a non-blank dlgUID value from the query string, form,
			// cookies or server variables.
			ViewBag.InDiag = !string.IsNullOrWhiteSpace(Request["dlgUID"]);
		}
	}
}
