/*
 * Renders a tree list entirely as client script. CreateChildControls builds JavaScript that
 * constructs a TreeListControl from the control's settings, adds one column per TreeColumn and a
 * fixed root node. When an onCreateRootNode handler supplies a DataRow, it also adds a data-backed
 * root node. If onClientGetNode resolves to an AJAX method during Load, a client class is emitted
 * that forwards getTreeNode calls to it. Render only registers a script that passes the tree
 * object to document.write.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Text;
using ZalvoLio.Frame.AjaxPro;

namespace ZalvoLio.Component.Tree
{		
	/// <summary>
	/// Tree 的摘要说明。
	/// </summary>
	[Designer(typeof(ZalvoLio.Component.Tree.Design.TreeControlDesigner))]
	[ParseChildren(true, "Columns")]
	[PersistChildren(false)]
	public class TreeControl : System.Web.UI.WebControls.WebControl
	{
		private TreeColumns cols;
		
		#region 注册属性
		private string m_iconPath = String.Empty;		
		private string m_AjaxCall = String.Empty;
		private string m_TreeID	= string.Empty;
		private string m_ObjectID = string.Empty;
		private string m_ObjectType = string.Empty;
		private string m_onCheckBoxClick = string.Empty;
		private string m_userID = string.Empty;
		private bool m_ShowCheckBox = true;
		private string m_Flag;

		[Description("自定义标识"),Category("自定义类别")]
		public bool ShowCheckBox
		{
			get { return m_ShowCheckBox;}
			set { m_ShowCheckBox = value; }
		}
		
		[Description("自定义标识"),Category("自定义类别")]
		public string Flag
		{
			get { return m_Flag; }
			set { m_Flag = value; }
		}
		
		[Description("控件用到图形的相对路径"),Category("自定义类别")]
		public string IconPath
		{
			get { return m_iconPath; }
			// Adds a trailing slash if one is missing: "images" becomes "images/", and an empty
			// string becomes "/".
			set 
			{ 
				m_iconPath = value;
				if(!m_iconPath.EndsWith("/"))
				{
					m_iconPath += "/";
				}
			}
		}
		[Category("自定义类别")]
		public string ObjectID
		{
			get { return m_ObjectID; }
			set { m_ObjectID = value; }
		}
		[Category("自定义类别")]
		public string ObjectType
		{
			get { return m_ObjectType; }
			set { m_ObjectType = value; }
		}
		[Description("当客户端Checkbox显示时，CheckBox单击时调用的事件如click(this)，如果CheckBox不显示则表示节点或叶子被单击时调用"),Category("自定义类别")]
		public string onCheckBoxClick
		{
			get { return m_onCheckBoxClick; }
			set { m_onCheckBoxClick = value; }
		}

		[Description("列编辑")
		,MergableProperty(false)
		,PersistenceMode(PersistenceMode.InnerDefaultProperty)
		,DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		,Category("自定义类别")]
		public TreeColumns Columns
		{
			get { return cols; }
		}
		[Description("登陆用户标识"),Category("自定义类别")]
		public string userID
		{
			get { return m_userID; }
			set { m_userID = value; }
		}

		/// <summary>
		/// Clearing the flag makes ASP.NET call CreateChildControls again on the next
		/// EnsureChildControls, rebuilding the script with the current columns.
		/// </summary>
		internal void ReCreateChildrenControl()
		{
			ChildControlsCreated = false;
		}
		#endregion

		#region 构造元素
		public TreeControl():base()
		{
			// The collection gets this control as its owner, so its change hooks can reset the
			// child controls.
			cols = new TreeColumns(this);
		}
		#endregion

		#region 声明并定义客户端事件
		[Description("创建树根节点")]
		public event ZalvoLio.Component.Tree.CreateRootNodeHandler onCreateRootNode;
		[Description("客户端动态创建子节点时触发")]
		public event ZalvoLio.Component.Tree.GetNodeForClientHandler onClientGetNode;
		#endregion	   

		#region 事件打开
		private void Page_Load(object sender, System.EventArgs e)
		{
			ClientMethod ajaxMethodInfo = ClientMethod.FromDelegate(onClientGetNode);
			if(ajaxMethodInfo != null)
			{
				Utility.RegisterTypeForAjax(onClientGetNode.Target.GetType(), this.Page);
				// Joins the handler target's full type name and the method name, for example
				// "Ns.Page1.GetNode", into the client call path that the bridge script uses.
				m_AjaxCall = onClientGetNode.Target.GetType().FullName + "." + ajaxMethodInfo.MethodName;
			}
		}
		#endregion

		#region 构造
		protected override void OnInit(System.EventArgs e)
		{
			this.Load+=new EventHandler(Page_Load);
			base.OnInit(e);
		}

		protected override void CreateChildControls()
		{
			base.CreateChildControls();	
			
			//Ajax Call
			if (!String.IsNullOrEmpty(m_AjaxCall))
			{
				StringBuilder ajaxDelScript = new StringBuilder();
				ajaxDelScript.Append("<script type=\"text/javascript\">");
				// The generated constructor binds getTreeNode onto TreeListControl's prototype.
				// The startup script below creates one instance, so the binding happens on page
				// load.
				ajaxDelScript.Append("var "  + this.ClientID + " = function(){TreeListControl.prototype.getTreeNode=this.getTreeNode.bind(this);};");
				// Arguments arrive as UserID, TreeID, Flag, NodeID, NodeKey, ObjectID, ObjectType.
				// They are reordered to match GetNodeForClientHandler, and __treecallback is
				// appended last.
				ajaxDelScript.Append(this.ClientID + ".prototype ={getTreeNode:function(UserID,TreeID,Flag,NodeID,NodeKey,ObjectID,ObjectType){"+
					m_AjaxCall +"(UserID,TreeID,Flag,ObjectID,ObjectType,NodeID,NodeKey,__treecallback);}}");
				ajaxDelScript.Append("</script>");
				Page.ClientScript.RegisterClientScriptBlock(typeof(TreeControl), this.ClientID + "_Ajax", ajaxDelScript.ToString());				
				Page.ClientScript.RegisterStartupScript(typeof(TreeControl), this.ClientID + "_Ini","<script type=\"text/javascript\">var x = new " + this.ClientID + "();</script>");				
			}

			//控件输出
			m_TreeID = this.ClientID + "Tree";
			// m_TreeID names the global JavaScript variable that Render later writes, for example
			// "tc1Tree" for ClientID "tc1".
			StringBuilder callScript = new StringBuilder();
			callScript.Append("<script type='text/javascript'>");
			callScript.Append("var " + m_TreeID + " = new TreeListControl('" + JsEncode(userID) + "','" + JsEncode(IconPath) + "','" + JsEncode(Flag) + "','" + JsEncode(ObjectID) + "','" + JsEncode(ObjectType) + "','" + JsEncode(onCheckBoxClick) + "',false,false," + ShowCheckBox.ToString().ToLower() + ");\n");				
			//列
			for(int i=0;i<Columns.Count;i++)
			{
				// Booleans go through ToLower because .NET prints True and False, which are not
				// JavaScript literals.
				callScript.Append(m_TreeID + ".addColumn(new TreeListControlColumn(" +  Columns[i].ColWidth.ToString() + ",'" +  JsEncode(Columns[i].Caption) + "'," + Columns[i].ClickDisabled.ToString().ToLower()  + ",'" + JsEncode(Columns[i].DataField) + "'));\n");
			}
			//根
			callScript.Append(m_TreeID + ".add(new TreeListControlNode(true,false,'',false");
			// The fixed root node gets the same literal caption in every column; two columns yield
			// ,'根节点','根节点'.
			for(int i=0;i<Columns.Count;i++)
			{
				callScript.Append(",");
				callScript.Append("'根节点'");
			}
			callScript.Append("));\n");
			// Only Flag is set before the event is raised. If the handler leaves Data null, no
			// second root node is added.
			if(this.onCreateRootNode != null)
			{
				CreateRootNodeEventArgs args = new ZalvoLio.Component.Tree.CreateRootNodeEventArgs();
				args.Flag = this.Flag;
				onCreateRootNode(this,args);
				if(args.Data != null)
				{
					callScript.Append(m_TreeID + ".add(new TreeListControlNode(true," + args.isDyMode.ToString().ToLower() + ",'" + JsEncode(args.Key) + "'," + args.isChecked.ToString().ToLower());
					for(int i=0;i<Columns.Count;i++)
					{
						callScript.Append(",");
						// Each cell reads the DataRow column named by DataField, so every column's
						// DataField must exist in that row.
						callScript.Append("'" +  JsEncode(args.Data[Columns[i].DataField].ToString()) + "'");
					}
					callScript.Append("));\n");
				}
			}
			callScript.Append("</script>");
			Page.ClientScript.RegisterClientScriptBlock(typeof(TreeControl),this.ClientID + "_CreateRoot",callScript.ToString());			
		}

		private static string JsEncode(string value)
		{
			if (value == null)
			{
				return String.Empty;
			}
			StringBuilder sb = new StringBuilder(value.Length);
			foreach (char c in value)
			{
				if (c == '\'' || c == '"' || c == '\\' || c == '<' || c == '>' || c == '&' || c < ' ' || c == '\u2028' || c == '\u2029')
				{
					sb.AppendFormat("\\u{0:x4}", (int)c);
				}
				else
				{
					sb.Append(c);
				}
			}
			return sb.ToString();
		}

		protected override void Render(HtmlTextWriter output) 
		{	
			// Uses the m_TreeID that CreateChildControls assigns. base.Render is not called, so
			// the control emits no HTML tag of its own.
			Page.ClientScript.RegisterStartupScript(typeof(TreeControl), this.ClientID + "_Render", "<script type=\"text/javascript\">document.write(" + m_TreeID + ");</script>");			
		}
		#endregion	
	}
}
