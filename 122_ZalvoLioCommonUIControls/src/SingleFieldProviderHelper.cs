/*
 * Emits a hidden input for one field of a record whose type and ID are fixed at construction,
 * tagged singleFieldProvider with the show type as an integer.
 */
using System;
using System.Web.Mvc;
using ZalvoLio.Model;

namespace ZalvoLio.Common.UIControls
{
    public class SingleFieldProviderHelper
    {
        private CrmBizObjectType _resType;
        private string _resID;


        public SingleFieldProviderHelper(CrmBizObjectType resType, string resID)
        {
            _resType = resType;
            _resID = resID;
        }


        public string BuildHtml(string filedName, FormFieldShowType showtype)
        {
            if (!string.IsNullOrWhiteSpace(filedName))
                return string.Format("<input type=\"hidden\" id=\"{0}-{1}-{2}\" value=\"{1}\" showtype=\"{3}\"  flag=\"singleFieldProvider\" />", _resType, filedName, _resID, Convert.ToInt32(showtype));
            return null;
        }


    }
}
