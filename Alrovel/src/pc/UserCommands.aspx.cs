/*
 * For signed-in users only, the page turns off caching, records itself as the last visited mode in
 * the user's sub-profile, and gets the user's command list from a WCF service. The call passes the
 * session ID and the credentials stored in the profile, and the list is sorted by Order. Each
 * command becomes a button that is drawn twice: once in a two-column grid in Table1 and once in a
 * single column in Table2. Clicking a button only runs client script that hands the command's
 * GUID, encoded name and a status message to commandHistory.addCommand. Service errors appear in
 * ErrorLabel, and logout closes the service session before signing out.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Generic;
using System.ServiceModel;
using Alrovel;
using Alrovel.Service;

public class UserCommands : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected HtmlHead Head1;
    protected PageSelector PageSelector1;
    protected Table Table1;
    protected Table Table2;
    protected Label ErrorLabel;
    protected Label Label1;
    protected Label Label2;
    protected HtmlForm form1;

    private SubProfile _userSubProfile;

    protected new ProfileCommon Profile
    {
        get { return (ProfileCommon) Context.Profile; }
    }

    protected new ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax) Context.ApplicationInstance; }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // A past expiry date, together with no-cache and no-store, stops browsers and proxies from
        // reusing a stored copy of this page.
        Response.Cache.SetExpires(DateTime.UtcNow.AddDays(-1));
        Response.Cache.SetValidUntilExpires(false);
        Response.Cache.SetRevalidation(HttpCacheRevalidation.AllCaches);
        Response.Cache.SetCacheability(HttpCacheability.NoCache);
        Response.Cache.SetNoStore();

        // Response.Redirect(string) ends the request, so the code below never runs for anonymous
        // users.
        if (!User.Identity.IsAuthenticated)
            Response.Redirect("../../");

        _userSubProfile = SubProfileUtils.GetSubProfile(this.Profile, this.Request);
        _userSubProfile.ModeLast = Pages.UserCommands;

        // The page object is rebuilt on every request, so the handler has to be attached again on
        // each load.
        PageSelector1.Logout += PageSelector1_Logout;

        List<UserCommandInfo> commands = new List<UserCommandInfo>();

        try
        {
            using (AlrovelWcfServiceClient service = new AlrovelWcfServiceClient())
            {
                string userName = Profile.UserName;
                string password = Profile.Password;
                // Sorting by Order fixes the button sequence in both tables.
                commands = service.GetUserCommandList(HttpContext.Current.Session.SessionID, userName, password).OrderBy(item => item.Order).ToList();
            }

            // Clearing the label on success lets the check below tell a failed call apart from an
            // empty list.
            ErrorLabel.Text = string.Empty;
        }
        catch (TimeoutException ex)
        {
            ErrorLabel.Text = ex.Message;
        }
        catch (FaultException<AlrovelServiceOperationException> ex)
        {
            // The typed fault must be caught before plain FaultException, which it derives from;
            // its Detail carries the service's own message.
            ErrorLabel.Text = ex.Detail.Message;
        }
        catch (FaultException ex)
        {
            ErrorLabel.Text = ex.Message;
        }
        catch (Exception)
        {
            ErrorLabel.Text = Resources.Resources.Observation_js_NoConnectionMessage;
        }

        // The empty-list message appears only when the call succeeded. After an error, commands
        // stays empty, so both loops draw nothing.
        if (string.IsNullOrEmpty(ErrorLabel.Text) && commands.Count == 0)
        {
            ErrorLabel.Text = Resources.Resources.UserCommands_EmptyList;
            return;
        }

        int index = 0;
        TableRow row = null;
        foreach (UserCommandInfo command in commands)
        {
            Button newButton = new Button();
            newButton.Text = command.Name;
            newButton.Width = 300;
            newButton.EnableViewState = false;
            newButton.UseSubmitBehavior = false;
            newButton.CausesValidation = false;
            newButton.CssClass = "ButtonStyle";
            // Format "B" wraps the GUID in braces. The name is JavaScript-encoded so quotes in it
            // cannot break the string literal. The final "return false" cancels the postback that
            // UseSubmitBehavior=false would otherwise start.
            newButton.OnClientClick =
                string.Concat("commandHistory.addCommand('", command.Guid.ToString("B"), "', '", HttpUtility.JavaScriptStringEncode(newButton.Text), "','",
                              Resources.Resources.UserCommands_aspx_StatusMessageCommandSent, "'); return false;");

            TableCell cell = new TableCell();
            cell.Controls.Add(newButton);

            // Even indexes start a new Table1 row, and odd ones join the row opened by the item
            // before them. For example, with 5 commands, indexes 0, 2 and 4 open rows, 1 and 3
            // fill second cells, and the last row holds one cell. Indexes 0 and 1 form the first
            // row and get the larger top padding.
            if (index % 2 == 0)
            {
                if (index == 0)
                    cell.Attributes.Add("style", "padding-right: 20px; padding-top: 25px;");
                else
                    cell.Attributes.Add("style", "padding-right: 20px; padding-top: 5px;");

                row = new TableRow();
                row.Cells.Add(cell);
                Table1.Rows.Add(row);
            }
            else
            {
                if (index == 1)
                    cell.Attributes.Add("style", "padding-left: 20px; padding-top: 25px;");
                else
                    cell.Attributes.Add("style", "padding-left: 20px; padding-top: 5px;");

                // Here row is always set, because every odd index comes after an even one that
                // created the row.
                row.Cells.Add(cell);
            }
            index++;
        }

        // A control belongs to only one parent, so this single-column layout needs new button
        // instances, each in its own row.
        foreach (UserCommandInfo command in commands)
        {
            Button newButton = new Button();
            newButton.Text = command.Name;
            newButton.Width = 300;
            newButton.EnableViewState = false;
            newButton.UseSubmitBehavior = false;
            newButton.CausesValidation = false;
            newButton.CssClass = "ButtonStyle";
            newButton.OnClientClick =
                string.Concat("commandHistory.addCommand('", command.Guid.ToString("B"), "', '", HttpUtility.JavaScriptStringEncode(newButton.Text), "','",
                              Resources.Resources.UserCommands_aspx_StatusMessageCommandSent, "'); return false;");

            TableCell cell = new TableCell();
            cell.Attributes.Add("style", "padding-top: 20px;");
            cell.Controls.Add(newButton);

            TableRow row2 = new TableRow();
            row2.Cells.Add(cell);
            Table2.Rows.Add(row2);
        }
    }

    private void PageSelector1_Logout(object sender, EventArgs e)
    {
        // Errors from closing the session are ignored so that sign-out still happens.
        try
        {
            using (AlrovelWcfServiceClient service = new AlrovelWcfServiceClient())
            {
                string userName = Profile.UserName;
                string password = Profile.Password;
                service.CloseSession(HttpContext.Current.Session.SessionID, userName, password);
            }
        }
        catch (Exception)
        {
        }

        Session.Abandon();
        FormsAuthentication.SignOut();
        Response.Redirect(FormsAuthentication.DefaultUrl);
    }
}
