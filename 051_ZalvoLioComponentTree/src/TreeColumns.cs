/*
 * Holds an ordered list of TreeColumn objects without duplicates, owned by a TreeControl. Every
 * insert, replace, clear and remove marks the owner's child controls for rebuilding, so the
 * emitted client script picks up the new columns. The parameterless constructor leaves the owner
 * null.
 */
using System;
using System.Collections;
using System.Drawing.Design;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace ZalvoLio.Component.Tree
{
	/// <summary>
	/// TreeColumns 的摘要说明。
	/// </summary>
	[Editor(typeof(ZalvoLio.Component.Tree.Design.TreeColumnsEditor),typeof(UITypeEditor))]
	public class TreeColumns: CollectionBase
	{ 
		private TreeControl _Parent;		

		public TreeColumns():base()
		{
			_Parent = null;
		}

		public TreeColumns(TreeControl parent):base()
		{
			_Parent = parent;
		}

		/// <summary>
		/// Runs before the item is stored, but it only clears a flag. The rebuild therefore happens
		/// later and sees the updated list.
		/// </summary>
		protected override void OnInsert(int index,object value)
		{
			base.OnInsert (index,value);
			_Parent.ReCreateChildrenControl();
		}

		protected override void OnSet(int index , object oldValue ,object newValue)
		{
			base.OnSet (index,oldValue,newValue);
			_Parent.ReCreateChildrenControl();
		}

		protected override void OnClear()
		{
			base.OnClear ();
			_Parent.ReCreateChildrenControl();
		}

		protected override void OnRemove(int index , object value)
		{
			base.OnRemove (index,value);
			_Parent.ReCreateChildrenControl();
		}

		public int Add(TreeColumn item)
		{			
			// Duplicates, judged by Equals, are ignored and reported as -1 instead of an index;
			// for example, adding the same column twice leaves Count at 1.
			if(!Contains(item))
			{
				return(List.Add(item));
			}
			return -1;			
		} 

		public void AddAt(int index , TreeColumn item)
		{
			// A duplicate is skipped silently, with no return value to signal it.
			if(!Contains(item))
			{
				List.Insert(index,item);
			}
		} 
 
		public bool Contains(TreeColumn item)
		{
			return List.Contains(item);
		} 

		public int IndexOf(TreeColumn item)
		{
			return List.IndexOf(item);
		} 

		public void Remove(TreeColumn item)
		{
			List.Remove(item);
		}
			
		//索引器
		public TreeColumn this[int index]
		{
			get 
			{ 
				return (TreeColumn)List[index]; 
			}
		} 
	}
}
