namespace ASP
{
    /// <summary>
    /// The application class the pages' ApplicationInstance property names.
    /// </summary>
    public class global_asax : System.Web.HttpApplication
    {
    }
}
