/*
 * Answers attachment permissions for two kinds of main object through the add, edit, remove and
 * view checks of ICoAnnexRightValidator. Car relies on one special right read at construction.
 * Interunit combines the shared HasCoRelationEdit check with operation-right bits and a share
 * lookup. Both read the current web user when they are built or called.
 */
using System.Web;
using ZalvoLio.Model;
using ZalvoLio.Common.Web;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.Business.InterunitManage;
using ZalvoLio.Business.Flow;
using ZalvoLio.Business.OA;
using ZalvoLio.Common.Interface;
using ZalvoLio.Web;

namespace ZalvoLio.CoAnnexRightValidator
{
    /// <summary>
    /// 车辆管理
    /// </summary>
    public class Car : ICoAnnexRightValidator
    {
        private bool _hasEditCoRelation;

        public Car()
        {
            // Evaluated once per instance; add, edit and remove all return this value, and anyone
            // may view.
            _hasEditCoRelation = new RightManager(WebCurrentUserInfo.CurrentUserInfo).GetSpecialRight(RightModuleSpecialType.CarManager) == SpecialRightType.AllowSpecialRight;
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

    /// <summary>
    /// 业务往来
    /// </summary>
    public class Interunit : ICoAnnexRightValidator
    {
        private OperationRightType opRight;
        private RightManager rm;
        public Interunit()
        {
            rm = new RightManager(WebCurrentUserInfo.CurrentUserInfo);
            // Read once for the interunit create module with an empty id, so this right applies to
            // the whole module rather than to one record.
            opRight = rm.GetOperationRight(RightModuleOpType.InterunitCreate, "");
        }

        /// <summary>
        /// Caches the first HasCoRelationEdit result; later calls reuse it whatever id they pass,
        /// so one instance should serve one main object.
        /// </summary>
        private bool? _re;
        private bool _getRe(string coMainObjectId) {
            return CoObjectHelper.HasCoRelationEdit(rm, CrmBizObjectType.Interunit, coMainObjectId);
        }

        public bool canAdd(string coMainObjectId)
        {
            // canAdd and canEdit share this same cached value.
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
            // Removing also needs the UpLoadDel bit of the operation right.
            return canEdit(coMainObjectId) && (((int)opRight & (int)OperationRightType.UpLoadDel) == (int)OperationRightType.UpLoadDel);
        }

        public bool canView(string coMainObjectId)
        {
            // The UpLoadView bit allows viewing; without it, viewing is allowed only if the record is
            // shared with the user.
            bool re = ((int)opRight & (int)OperationRightType.UpLoadView) == (int)OperationRightType.UpLoadView;
            if (!re)
            {
                InterunitManageDAL interunitManageDAL = new InterunitManageDAL();
                // The share lookup uses the Annex type and the current user's TypeID.
                re = interunitManageDAL.HasShareCoObject(coMainObjectId, CrmBizObjectType.Annex, WebCurrentUserInfo.CurrentUserInfo.TypeID);

            }
            return re;
        }
    }
}
