using System;
using System.Web;

namespace Base
{
    /// <summary>
    /// The base of the application's pages: a request with no signed-in employee goes to the sign-in page.
    /// </summary>
    public class BasePage : System.Web.UI.Page
    {
        public void CheckPages(int pageType)
        {
            if (Session["EmpAutoId"] == null)
            {
                Response.Redirect("~/stubs/SignIn.aspx?ReturnUrl=" + HttpUtility.UrlEncode(Request.RawUrl), true);
            }
        }

        protected virtual void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
