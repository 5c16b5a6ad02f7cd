namespace ZalvoLio.Web.Controllers
{
    public partial class CustomerManageController : CustomerManageBaseController
    {
    }
}
