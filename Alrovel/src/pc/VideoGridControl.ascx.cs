/*
 * Emits a client script block on page load that publishes the rendered client id of the
 * VideoControlSlot element as a global JavaScript variable, alongside a videoGrid global set to
 * null.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Alrovel;

public class VideoGridControl : System.Web.UI.UserControl
{
   protected ProfileCommon Profile
    {
        get { return (ProfileCommon)Context.Profile; }
    }
   protected ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax)Context.ApplicationInstance; }
    }

   protected void Page_Load(object sender, EventArgs e)
    {
        String csname1 = "VideoGridControlInitializers";


        // ClientID is used because the id rendered in the browser can carry naming-container
        // prefixes that the server-side field name lacks.
        string initScriptBlock = "<script type='text/javascript'>" +
            "     var videoControlSlotId = new String('" + this.VideoControlSlot.ClientID + "');" +
            "     var videoGrid = null;</script>";


        // The fixed key means that several instances of this control on one page emit the block
        // only once.
        if (!Page.ClientScript.IsClientScriptBlockRegistered(Page.GetType(), csname1))
            Page.ClientScript.RegisterClientScriptBlock(Page.GetType(), csname1,initScriptBlock);

    }
   protected HtmlGenericControl VideoControlSlot;
}
