/*
 * Customizes the design-time collection editor for TreeColumns. It titles the dialog, restyles its
 * property grid and creates only TreeColumn items. It also remembers the collection being edited,
 * so DestroyInstance can tell items in that list from the others.
 */
using System;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

namespace ZalvoLio.Component.Tree.Design
{
	/// <summary>
	/// TreeColumnsEditor 的摘要说明。
	/// </summary>
	public class TreeColumnsEditor : CollectionEditor
	{
		private object _EditValue = null;
		public TreeColumnsEditor(Type type):base(type)
		{
			
		}

		//编辑器列表界面格式
		protected override CollectionEditor.CollectionForm CreateCollectionForm()
		{			
			CollectionEditor.CollectionForm newForm = base.CreateCollectionForm();
			newForm.Text = "列编辑";
			InitializeForm(newForm);
			return newForm;
		}

		//重新初始化编辑窗体，以便修改缺省的属性窗体显示条件
		protected virtual void InitializeForm(CollectionEditor.CollectionForm form)
		{
			// Only the first PropertyGrid among the form's direct child controls is restyled;
			// nested controls are not searched.
			foreach (Control control in form.Controls)
			{
				if (control is PropertyGrid)
				{
					InitializePropertyGrid((PropertyGrid)control);
					break;
				}
			}
		}

		//初始化编辑器属性窗体格式，以便修改属性编辑器显示外观
		protected virtual void InitializePropertyGrid(PropertyGrid propGrid)
		{
			propGrid.BackColor = SystemColors.Control;
			propGrid.HelpVisible = true;
			propGrid.ToolbarVisible = true;
		}

		//向属性编辑器窗体中添加新成员
		protected override Type[] CreateNewItemTypes()
		{
			Type[] list = new Type[1];
			list[0] = typeof(TreeColumn);
			return list;
		} 

		//保留编辑值
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			_EditValue = value;
			return base.EditValue (context, provider, value);
		}

		//重载析构方法，以便重新生成临时元素删除控件
		protected override void DestroyInstance(object instance)
		{
			// Instances absent from the edited list are returned without being destroyed. Only
			// list members reach the base destruction, or every instance when the edited value is
			// not an IList.
			if ((_EditValue is IList) && (((IList)_EditValue).IndexOf(instance) < 0))
			{
				return;
			}
			base.DestroyInstance (instance);
		}
	}
}
