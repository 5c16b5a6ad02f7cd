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
			// row.Equals(null) is an instance call, so a null row throws before this check can
			// run.
			if (!row.Equals(null)) {
				Content = row["content"].ToString();
			}
		}
  }
}
