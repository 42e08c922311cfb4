/*
 * Hooks the ASP.NET application and session lifecycle events; only unhandled errors and session
 * ends do any work, and each of them forces a garbage collection.
 */
namespace ASP
{
    public class global_asax : System.Web.HttpApplication
    {
        private void Application_Start(object sender, System.EventArgs e)
        {
        }

        private void Application_End(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// The error is not cleared here, so ASP.NET's normal error handling still follows.
        /// </summary>
        private void Application_Error(object sender, System.EventArgs e)
        {
            System.GC.Collect();
        }

        private void Session_Start(object sender, System.EventArgs e)
        {
        }

        private void Session_End(object sender, System.EventArgs e)

        {
            System.GC.Collect();
        }
    }
}
