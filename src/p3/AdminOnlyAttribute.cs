using System.Web;
using System.Web.Mvc;

namespace p3
{
    /// <summary>Lets only the session that signed in as the administrator run the action; others go to the sign-in page.</summary>
    public class AdminOnlyAttribute : AuthorizeAttribute
    {
        protected override bool AuthorizeCore(HttpContextBase httpContext)
        {
            return httpContext.Session["Admin"] != null;
        }

        protected override void HandleUnauthorizedRequest(AuthorizationContext filterContext)
        {
            filterContext.Result = new RedirectResult("/Home/Index");
        }
    }
}
