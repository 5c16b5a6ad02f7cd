/*
 * Attachment permission validators for meetings and meeting rooms. Meet lets admins, the meeting's
 * creator or its principal make changes, which is the same rule as the Meet case of
 * HasCoRelationEdit, and it caches the answer per instance. MeetRoom depends only on the
 * meeting-room manager special right, and both allow anyone to view.
 */
using System;
using System.Web;
using ZalvoLio.Common.Interface;
using ZalvoLio.Business.OA;
using ZalvoLio.Common.Web;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.RightManage;

namespace ZalvoLio.CoAnnexRightValidator
{
    public class Meet : ICoAnnexRightValidator
    {
        /// <summary>
        /// Holds the first answer; later calls reuse it whatever id they pass.
        /// </summary>
        private bool? _re;
        private bool _getRe(string coMainObjectId)
        {
            // The id must parse as an Int32, or Convert.ToInt32 throws.
            MeetInfo meetInfo = new MeetManager(WebCurrentUserInfo.CurrentUserInfo).GetDetail(Convert.ToInt32(coMainObjectId));
            return (WebCurrentUserInfo.CurrentUserInfo.IsAdmin || meetInfo.CreateTypeID == WebCurrentUserInfo.CurrentUserInfo.TypeID || meetInfo.PrincipalTypeID == WebCurrentUserInfo.CurrentUserInfo.TypeID);
        }

        public bool canAdd(string coMainObjectId)
        {

            if (!_re.HasValue)
                _re = _getRe(coMainObjectId);
            return _re.Value;
        }

        public bool canEdit(string coMainObjectId)
        {
            if (!_re.HasValue)
                _re = _getRe(coMainObjectId);
            return _re.Value;
        }

        public bool canRemove(string coMainObjectId)
        {
            return canEdit(coMainObjectId);
        }

        public bool canView(string coMainObjectId)
        {
            return true;
        }
    }

    public class MeetRoom : ICoAnnexRightValidator
    {
        private bool _hasEditCoRelation;

        public MeetRoom()
        {
            // Read once at construction; add, edit and remove all return this value.
            _hasEditCoRelation = new RightManager(WebCurrentUserInfo.CurrentUserInfo).GetSpecialRight(
                RightModuleSpecialType.MeetRoomManager) == SpecialRightType.AllowSpecialRight;
        }

        public bool canAdd(string coMainObjectId)
        {
            return _hasEditCoRelation;
        }

        public bool canEdit(string coMainObjectId)
        {
            return _hasEditCoRelation;
        }

        public bool canRemove(string coMainObjectId)
        {
            return canEdit(coMainObjectId);
        }

        public bool canView(string coMainObjectId)
        {
            return true;
        }
    }
}
