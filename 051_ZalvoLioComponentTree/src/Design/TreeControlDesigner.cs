/*
 * Drives TreeControl at design time. A context-menu verb appends a default column. The preview
 * renders one table row with a cell per column, or a placeholder when there are no columns or
 * rendering throws. Adding a column is wrapped in change notifications and followed by a
 * child-control reset and a preview refresh.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace ZalvoLio.Component.Tree.Design
{
	/// <summary>
	/// TreeControlDesigner 的摘要说明。
	/// </summary>
	public class TreeControlDesigner : ControlDesigner
	{
		public TreeControlDesigner():base()
		{
				
				
		}
		
		//设定TreeControl 右键设计菜单
		public override DesignerVerbCollection Verbs
		{
			get
			{
				DesignerVerb[] verbs = new DesignerVerb[]
										{
											new DesignerVerb("添加新列",new EventHandler(OnAddColumn))
										};
				return new DesignerVerbCollection(verbs);
			}
		}
		
		//处理添加列操作
		public void OnAddColumn(object sender,EventArgs e)
		{
			TreeControl ctrl = this.Component as TreeControl;
			PropertyDescriptor prop = getPropertyDescriptor(ctrl,"Columns");
			if(prop != null)
			{				
				// Announcing the change before touching Columns, and confirming it afterwards,
				// lets the designer host record the edit for persistence and undo.
				RaiseComponentChanging(prop);
				TreeColumn newcol = new TreeColumn();
				newcol.Caption = "新加列";
				newcol.Width = 100;				
				ctrl.Columns.Add(newcol);
				
				RaiseComponentChanged(prop,null,null);
				ctrl.ReCreateChildrenControl();
				UpdateDesignTimeHtml();
			}
		}

		private PropertyDescriptor getPropertyDescriptor(object obj,string propName)
		{
			PropertyDescriptorCollection props = TypeDescriptor.GetProperties(obj);
			if(props != null)
			{
				// Searches linearly for an exact, case-sensitive name and returns null when there
				// is no match, in which case OnAddColumn does nothing.
				foreach(PropertyDescriptor prop in props)
				{
					if(prop.Name == propName)
					{
						return prop;
					}
				}
			}
			return null;
		}
		//重载 输出设计时HTML
		public override string GetDesignTimeHtml()
		{
			try
			{
				TreeControl ctrl = this.Component as TreeControl;
				if(ctrl.Columns.Count == 0)
				{
					return CreatePlaceHolderDesignTimeHtml("请添加列...");
				}

				//输出
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				sb.Append("<table border=1 cellpading=0 cellspacing=0><tr>");
				for(int i=0;i<ctrl.Columns.Count;i++)
				{
					sb.Append("<td width='"+ctrl.Columns[i].Width+"'>&nbsp;" + ctrl.Columns[i].Caption + "</td>");
				}
				sb.Append("</tr></table>");

				return sb.ToString();
			}
			catch (Exception ex)
			{
				// Any exception, for example from a null Component, becomes a placeholder that
				// shows the message instead of breaking the design surface.
				return GetErrorDesignTimeHtml(ex);
			}
		}

		protected override string GetErrorDesignTimeHtml(Exception e)
		{
			string message = String.Format("{0}{1}{2}","显示控件发生错误：","<B>",e.Message);
			return CreatePlaceHolderDesignTimeHtml(message);
		}
	}
}
