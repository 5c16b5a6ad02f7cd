/*
 * Serves the notepad page and the JSON calls behind it. A list view, filtered by keywords, feeds
 * an edit form that is loaded or pre-filled by the GET Operation action and saved by the POST one.
 * NotepadInfo.ID drives both Operation actions: a null ID means a new note, so the form must post
 * the existing ID back for a save to update rather than insert. Page actions report failures
 * through RedirectToErrorPage, while JSON actions return them through CrmJson.
 */
using System;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.BLL;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.ProductModules;
using ZalvoLio.Frame.Const;

namespace ZalvoLio.Web.Controllers
{
    public class NotepadController : CrmBaseController
    {
        [HttpGet]
        public ActionResult Index()
        {
            try
            {
                // ViewBag.EnableSchedule is true only when the RC_Moudle module is valid for the
                // current user's type.
                ViewBag.EnableSchedule = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.RC_Moudle, this.CurrentUserInfo.TypeID);
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [HttpPost, CrmHandleError]
        public ActionResult DataList(string keywords)
        {
            try
            {
                return CrmJson(new NotepadManager().GetNotepadList(keywords));
            }
            catch (Exception ex)
            {
                // The exception goes back as a JSON result rather than an error-page redirect, so
                // the calling script receives it.
                return CrmJson(ex);
            }
        }

        [HttpGet]
        public ActionResult Operation(int? id, CrmBizObjectType? mainObjectType, string mainObjectId)
        {
            try
            {
                NotepadInfo o = null;
                if (id.HasValue)
                {
                    o = new NotepadManager().GetNotepad(id.Value) as NotepadInfo;
                }
                else
                {
                    // A new note starts with a null ID, linked to the caller's main object type
                    // and ID, with Important and IsDone both false.
                    o = new NotepadInfo()
                    {
                        ID = null,
                        Object = mainObjectType,
                        ObjectTypeID = mainObjectId,
                        Important = false,
                        IsDone = false
                    };
                }
                return View(o);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [HttpPost, CrmHandleError]
        public ActionResult Operation(NotepadInfo o)
        {
            try
            {
                // The presence of an ID is the only test between edit and add, so a posted form
                // without its ID creates a duplicate note.
                if (o.ID.HasValue)
                {
                    new NotepadManager().Edit(o);
                }
                else
                {
                    // Add returns the new key, and it is written back so the JSON reply hands the
                    // client the ID for later edits.
                    o.ID = new NotepadManager().Add(o);
                }
                return CrmJson(o.ID);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
    }
}
