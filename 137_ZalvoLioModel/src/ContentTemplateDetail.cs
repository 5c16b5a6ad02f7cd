using System;
using System.Data;

namespace ZalvoLio.Model
{
  [Serializable]
  public class ContentTemplateDetail : ContentTemplateInfo
  {
    public string Content { get; set; }
    public ContentTemplateDetail()
      : base()
    {

    }
    public ContentTemplateDetail(DataRow row) : base(row) {
			// A null row leaves Content unset, as the base constructor allows.
			if (row != null) {
				Content = row["content"].ToString();
			}
		}
  }
}
