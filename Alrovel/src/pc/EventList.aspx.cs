/*
 * Shows an event journal for a chosen computer, time range and event type, read through a WCF
 * service client, and pages through it with a custom numbered footer. On the first GET, Page_Load
 * fills the computer and event-type lists from the service, restores the saved choices from the
 * user's sub-profile and calls UpdateJournal. UpdateJournal starts a journal request on the
 * service, polls for its record count, and keeps the request id and count in hidden fields across
 * postbacks. Apply and sort commands save the filters to the sub-profile, close the previous
 * request and start a new one. Service errors are collected in _errorMessage, which
 * ListView1_DataBound later writes into the list's error label; that handler also draws the sort
 * icons and the page buttons.
 */
using System;
using Alrovel;
using Alrovel.Service;
using System.Web.UI;
using System.ServiceModel;
using System.Linq;
using System.Web;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Web.Profile;
using System.Drawing;
using System.Threading;

public class EventList : Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// One numbered button in the pager footer: Number is the zero-based page index sent back as
    /// the command argument, Text is the one-based label, and Color marks the current page.
    /// </summary>
    public class PageItem
    {
        public int Text { get; set; }
        public int Number { get; set; }
        public Color Color { get; set; }
    }

    protected PageSelector PageSelector1;
    protected Label Label3;
    protected DropDownList DropDownList1;
    protected Label Label1;
    protected DateTimeControl DateTimeLeft;
    protected Label Label2;
    protected DateTimeControl DateTimeRight;
    protected Label Label4;
    protected DropDownList EventTypeFilterList;
    protected Button ApplyButton;
    protected ListView ListView1;
    protected ObjectDataSource ObjectDataSource1;
    protected HiddenField RequestIdField;
    protected HiddenField OldRequestIdField;
    protected HiddenField RecordsCountField;
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    /// <summary>
    /// Loaded in Page_Load, or earlier in DataPager1_OnInit if the pager initialises first; shared
    /// by all handlers for this request.
    /// </summary>
    private SubProfile _userSubProfile;

    protected new ProfileCommon Profile
    {
        get { return (ProfileCommon) Context.Profile; }
    }

    protected new ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax)Context.ApplicationInstance; }
    }

    /// <summary>
    /// Reads the page size from the sub-profile, so it needs _userSubProfile to be loaded first.
    /// </summary>
    public int RowsCount
    {
        get { return _userSubProfile.EventJournal.PageSize;}
    }

    /// <summary>
    /// Reset on every load and set by the first error caught in this request;
    /// ObjectDataSource1_Selected does not overwrite an earlier message.
    /// </summary>
    private string _errorMessage;

    protected void Page_Load(object sender, EventArgs e)
    {
        _errorMessage = String.Empty;

        // No Caching
        Response.Cache.SetExpires(DateTime.UtcNow.AddDays(-1));
        Response.Cache.SetValidUntilExpires(false);
        Response.Cache.SetRevalidation(HttpCacheRevalidation.AllCaches);
        Response.Cache.SetCacheability(HttpCacheability.NoCache);
        Response.Cache.SetNoStore();

        //Check for authenication
        if (!User.Identity.IsAuthenticated)
        {
            // Response.Redirect(string) ends the response, so an anonymous user never reaches the
            // service calls below.
            Response.Redirect("../../");
        }

        _userSubProfile = SubProfileUtils.GetSubProfile(Profile, Request);

        //Get Webpage mode/
        _userSubProfile.ModeLast = Pages.Events;
        // A profile with no sort order defaults to ascending by number, so the journal request and
        // the sort icons always have a column.
        if (_userSubProfile.EventJournal.SortType == ESortType.NoSorting)
        {
            _userSubProfile.EventJournal.IsAscending = true;
            _userSubProfile.EventJournal.SortType = ESortType.SortByNumber;
        }

        // Handlers attached in code are not kept across postbacks, so they are attached again on
        // every request.
        PageSelector1.Logout += PageSelector1_Logout;
        ObjectDataSource1.Selected += ObjectDataSource1_Selected;

        try
        {
            // The lists are filled only on the first GET; on postbacks they keep their items from
            // view state, and UpdateJournal is skipped, so paging reuses the request id kept in
            // RequestIdField.
            if (!IsPostBack)
            {
                List<ComputerInfo> computerList;
                List<EventTypesInfo> eventTypesList;

                using (AlrovelWcfServiceClient client = new AlrovelWcfServiceClient())
                {
                    string userName = Profile.UserName, password = Profile.Password;
                    computerList = client.GetComputerList(HttpContext.Current.Session.SessionID, userName, password).ToList();
                    eventTypesList = client.GetEventTypesList(HttpContext.Current.Session.SessionID, userName, password).OrderBy(item=>item.Name).ToList();
                }

                DropDownList1.DataSource = computerList;
                DropDownList1.DataBind();

                // Falls back to the first computer when the saved Guid is not in the list; an
                // empty list makes First throw, which the general catch turns into the
                // no-connection message.
                var curSelectedInfo = computerList.Where(item => item.Guid == _userSubProfile.EventJournal.SlectedComputerID).FirstOrDefault()
                                      ?? computerList.First();
                DropDownList1.SelectedIndex = computerList.IndexOf(curSelectedInfo);

                DateTimeLeft.SelectedTime = _userSubProfile.EventJournal.LeftTime;
                DateTimeRight.SelectedTime = _userSubProfile.EventJournal.RightTime;

                // The "all event types" entry is put at index 0 with Value 0 after sorting by
                // name, so a saved filter of 0 selects it and the list stays alphabetical below
                // it.
                eventTypesList.Insert(0, new EventTypesInfo
                                             {
                                                 Name = Resources.Resources.EventList_AllEventTypes,
                                                 Value = 0
                                             });

                EventTypeFilterList.DataSource = eventTypesList;
                EventTypeFilterList.DataBind();

                var curEventTypeSelected = eventTypesList.Where(item => item.Value == _userSubProfile.EventJournal.SelectedEventTypeFilter).FirstOrDefault()
                                      ?? eventTypesList.First();
                EventTypeFilterList.SelectedIndex = eventTypesList.IndexOf(curEventTypeSelected);

                UpdateJournal();
            }
        }
        catch (TimeoutException ex)
        {
            _errorMessage = ex.Message;
        }
        catch (FaultException<AlrovelServiceOperationException> ex)
        {
            // The typed fault is caught before plain FaultException because it derives from it, so
            // its detail message is shown instead of the generic fault text.
            _errorMessage = ex.Detail.Message;
        }
        catch (FaultException ex)
        {
            _errorMessage = ex.Message;
        }
        catch (Exception)
        {
            _errorMessage = Resources.Resources.Observation_js_NoConnectionMessage;
        }
    }

    /// <summary>
    /// Runs after the data source's select. The wrapped inner exception is checked for the
    /// service's typed fault, and the error is marked handled so the page renders with the message
    /// instead of failing.
    /// </summary>
    private void ObjectDataSource1_Selected(object sender, ObjectDataSourceStatusEventArgs e)
    {
        if (e.Exception != null)
        {
            if (string.IsNullOrEmpty(_errorMessage))
            {
                var faultException = e.Exception.InnerException as FaultException<AlrovelServiceOperationException>;
                _errorMessage = faultException != null ? faultException.Detail.Message : e.Exception.Message;
            }

            e.ExceptionHandled = true;
        }
    }

    /// <summary>
    /// Closes the service session as a best effort, then always ends the ASP.NET session and the
    /// forms login before redirecting.
    /// </summary>
    private void PageSelector1_Logout(object sender, EventArgs e)
    {
        try
        {
            using (AlrovelWcfServiceClient client = new AlrovelWcfServiceClient())
            {
                string userName = Profile.UserName, password = Profile.Password;
                client.CloseSession(HttpContext.Current.Session.SessionID, userName, password);
            }
        }
        catch (Exception)
        {
            //Do nothing
        }
        
        Session.Abandon();
        System.Web.Security.FormsAuthentication.SignOut();
        Response.Redirect(System.Web.Security.FormsAuthentication.DefaultUrl);
    }

    /// <summary>
    /// Saves the chosen filters to the sub-profile and starts a new journal request. A
    /// SelectedValue that is not a Guid or an unsigned number throws and ends in the general catch
    /// with the no-connection message.
    /// </summary>
    protected void ButtonApply_Click(object sender, EventArgs e)
    {
        try
        {
            _userSubProfile.EventJournal.LeftTime = DateTimeLeft.SelectedTime;
            _userSubProfile.EventJournal.RightTime = DateTimeRight.SelectedTime;
            _userSubProfile.EventJournal.SlectedComputerID = new Guid(DropDownList1.SelectedValue);

            _userSubProfile.EventJournal.SelectedEventTypeFilter = uint.Parse(EventTypeFilterList.SelectedValue);

            //Close old journal Request
            if (!string.IsNullOrEmpty(OldRequestIdField.Value))
            {
                try
                {
                    Guid id = new Guid(OldRequestIdField.Value);
                    using (AlrovelWcfServiceClient client = new AlrovelWcfServiceClient())
                    {
                        string userName = Profile.UserName, password = Profile.Password;
                        client.CloseJournalRequest(HttpContext.Current.Session.SessionID, id, userName, password);
                    }
                }
                catch (Exception)
                {
                    //Do nothing
                }
                OldRequestIdField.Value = string.Empty;
            }

            // The current request becomes the old one and RequestIdField is cleared, because
            // UpdateJournal only starts a request when that field is empty. Each request is closed
            // on the following Apply: Apply 1 creates A; Apply 2 moves A to the old field and
            // creates B; Apply 3 closes A, moves B and creates C.
            if (!string.IsNullOrEmpty(RequestIdField.Value))
            {
                OldRequestIdField.Value = RequestIdField.Value;
                RequestIdField.Value = string.Empty;
            }

            // Clears the count from the previous request in case UpdateJournal gives up without a
            // new one.
            RecordsCountField.Value = "0";
            UpdateJournal();
        }
        catch (TimeoutException ex)
        {
            _errorMessage = ex.Message;
        }
        catch (FaultException<AlrovelServiceOperationException> ex)
        {
            _errorMessage = ex.Detail.Message;
        }
        catch (FaultException ex)
        {
            _errorMessage = ex.Message;
        }
        catch (Exception)
        {
            _errorMessage = Resources.Resources.Observation_js_NoConnectionMessage;
        }
    }

    /// <summary>
    /// Starts a journal request only when RequestIdField is empty, then polls GetJournalCount until
    /// it returns a non-negative count. timeout starts at 100 and is decremented before each call,
    /// so there are at most 99 calls over about 10 seconds of 100 ms sleeps. A count that arrives
    /// on the last call leaves timeout at 1 and still counts as success.
    /// </summary>
    private void UpdateJournal()
    {
        if (String.IsNullOrEmpty(RequestIdField.Value))
        {
            // With no computer selected (SelectedIndex -1), Guid.Empty is sent.
            Guid computerId = DropDownList1.SelectedIndex >= 0 ? new Guid(DropDownList1.SelectedItem.Value) : Guid.Empty;
            uint eventTypeFilter = uint.Parse(EventTypeFilterList.SelectedValue);
            bool isAscending = _userSubProfile.EventJournal.IsAscending;
            ESortType sortType = _userSubProfile.EventJournal.SortType;

            const uint waitTimeout = 3600000; //Time out is 1 hour
            Guid requestId;

            int timeout = 100;
            int res = -1;

            using (AlrovelWcfServiceClient client = new AlrovelWcfServiceClient())
            {
                string userName = Profile.UserName, password = Profile.Password;
                requestId = client.GetJournal(HttpContext.Current.Session.SessionID, DateTimeLeft.SelectedTime, DateTimeRight.SelectedTime, 
                    computerId, eventTypeFilter, isAscending, sortType, waitTimeout, userName, password);

                while (res < 0)
                {
                    Thread.Sleep(100);
                    if (--timeout == 0)
                    {
                        break;
                    }
                    res = client.GetJournalCount(HttpContext.Current.Session.SessionID, requestId, userName, password);
                }
            }

            // timeout reaches 0 only when no non-negative count arrived; the id is then dropped so
            // the next Apply starts a fresh request.
            if (timeout != 0)
            {
                RecordsCountField.Value = res.ToString();
                // The "B" format wraps the Guid in braces; the Guid constructor in
                // ButtonApply_Click parses it back from OldRequestIdField.
                RequestIdField.Value = requestId.ToString("B");
            }
            else
            {
                RecordsCountField.Value = "0";
                RequestIdField.Value = string.Empty;
            }
        }
    }

    /// <summary>
    /// Runs during Init, which can come before Page_Load, so it loads the sub-profile itself when
    /// needed. A stored page size of 0 falls back to 30, and any exception leaves the pager's own
    /// size in place.
    /// </summary>
    protected void DataPager1_OnInit(object sender, EventArgs e)
    {
        try
        {
            var pagerControl = ListView1.FindControl("DataPager1") as DataPager;
            if (pagerControl != null)
            {
                if (_userSubProfile == null)
                {
                    _userSubProfile = SubProfileUtils.GetSubProfile(Profile, Request);
                }

                if (_userSubProfile.EventJournal.PageSize != 0)
                {
                    pagerControl.PageSize = _userSubProfile.EventJournal.PageSize;
                }
                else
                {
                    pagerControl.PageSize = 30;
                }
            }
        }
        catch (Exception)
        {
            //Do not set new size
        }
    }

    /// <summary>
    /// Number of page buttons shown per group: 1 when the request path contains "mobile", otherwise
    /// 10. The footer and the Next and Prev commands all group pages by this value.
    /// </summary>
    public int ButtonCount
    {
        get
        {
            if (Request.Path.Contains("mobile"))
            {
                return 1;
            }
            return 10;
        }
    }

    protected void ListView1_DataBound(object sender, EventArgs e)
    {
        if(!string.IsNullOrEmpty(_errorMessage))
        {
            // Controls[0] is the list's layout root, which holds the error label and the sort
            // images.
            var errorLabel = ListView1.Controls[0].FindControl("ErrorLable") as Label;
            if (errorLabel != null)
            {
                errorLabel.Text = _errorMessage;
            }
        }
        
        if(_userSubProfile.EventJournal.SortType != ESortType.NoSorting)
        {
            ShowSortButtons();
        }

        var dataPager = ((DataPager)ListView1.FindControl("DataPager1"));
        if (dataPager != null)
        {
            var footer = (Repeater)dataPager.Controls[0].FindControl("repFooter");
            var pages = new List<PageItem>();

            // Example: 95 rows with PageSize 30 give pageCount 4; StartRowIndex 60 gives ceil(2) =
            // 2, integer-divided by 10 and multiplied by 10 gives pageGroup 0; endItem 10 is
            // capped at 4, so pages 0 to 3 are listed and page 2 is highlighted.
            var pageCount = Math.Ceiling((double)dataPager.TotalRowCount / (double)dataPager.PageSize);
            var pageGroup = ((int)Math.Ceiling((double)dataPager.StartRowIndex / (double)dataPager.PageSize) / ButtonCount) * ButtonCount;

            var endItem = (double)(pageGroup + ButtonCount);

            if (endItem > pageCount)
            {
                endItem = pageCount;
            }

            for (var pageNumber = pageGroup; pageNumber < endItem; pageNumber++)
            {
                PageItem page = new PageItem
                {
                    Number = pageNumber,
                    Text = pageNumber + 1,
                    Color = Color.DarkGray
                };

                if(page.Number == dataPager.StartRowIndex / dataPager.PageSize)
                {
                    page.Color = Color.LightGray;
                }

                pages.Add(page);
            }

            var prevButton = (LinkButton)dataPager.Controls[0].FindControl("PrevButton");
            // Prev is hidden on the first group of pages.
            if (pageGroup == 0)
            {
                prevButton.Attributes.Add("style", "display: none");
            }
            var nextButton = (LinkButton)dataPager.Controls[0].FindControl("NextButton");
            // Next is hidden once pageGroup reaches the start of the last page's group. With 25
            // pages and ButtonCount 10 that start is (int)(24 / 10) * 10 = 20; with 4 pages or no
            // rows it is 0, so Next is hidden too.
            if (pageGroup >= (int)(((pageCount - 1) / ButtonCount)) * ButtonCount)
            {
                nextButton.Attributes.Add("style", "display: none");
            }

            footer.DataSource = pages;
            footer.DataBind();
        }
    }

    /// <summary>
    /// Returns CSS class names that the sort images use through CssClass, not image URLs.
    /// </summary>
    private string GetSortImageUrl(bool isDefault, bool isAscending)
    {
        if(isDefault)
        {
            return "UnsortedImage";
        }
        if(isAscending)
        {
            return "SortAscImage";
        }
        return "SortDescImage";
    }

    /// <summary>
    /// Resets every sort image except the named one to the unsorted class; images missing from the
    /// layout are skipped.
    /// </summary>
    private void ClearSortButtons(string exceptControlName)
    {
        string imageUrl = GetSortImageUrl(true, false);

        if (exceptControlName != "SortByNumberImage")
        {
            var img = (System.Web.UI.WebControls.Image)ListView1.Controls[0].FindControl("SortByNumberImage");
            if (img != null) { img.CssClass = imageUrl; }
        }
        if (exceptControlName != "SortByEventTypeImage")
        {
            var img = (System.Web.UI.WebControls.Image)ListView1.Controls[0].FindControl("SortByEventTypeImage");
            if (img != null){ img.CssClass = imageUrl;}
        }
        if (exceptControlName != "SortByDateImage")
        {
            var img = (System.Web.UI.WebControls.Image)ListView1.Controls[0].FindControl("SortByDateImage");
            if (img != null) { img.CssClass = imageUrl; }
        }
        if (exceptControlName != "SortByDescriptionImage")
        {
            var img = (System.Web.UI.WebControls.Image)ListView1.Controls[0].FindControl("SortByDescriptionImage");
            if (img != null) { img.CssClass = imageUrl; }
        }
    }
    
    /// <summary>
    /// Maps the saved sort type to its image, clears the others and sets the up or down class on
    /// that image. A sort type not listed leaves controlName empty, so every image is cleared.
    /// </summary>
    private void ShowSortButtons()
    {
        var curSortType = _userSubProfile.EventJournal.SortType;

        string controlName = string.Empty;
        switch (curSortType)
        {
            case ESortType.SortByNumber:
                controlName = "SortByNumberImage";
                break;
            case ESortType.SortByType:
                controlName = "SortByEventTypeImage";
                break;
            case ESortType.SortByDate:
                controlName = "SortByDateImage";
                break;
            case ESortType.SortByDescription:
                controlName = "SortByDescriptionImage";
                break;
        }

        ClearSortButtons(controlName);

        var imgControl = (System.Web.UI.WebControls.Image)ListView1.Controls[0].FindControl(controlName);
        if (imgControl != null)
        {
            imgControl.CssClass = GetSortImageUrl(false, _userSubProfile.EventJournal.IsAscending);
        }
    }

    /// <summary>
    /// Choosing a new column keeps the current direction; choosing the current column again flips
    /// between ascending and descending.
    /// </summary>
    private void SortBy(ESortType sortType)
    {
        bool sortByTheSameColumn = _userSubProfile.EventJournal.SortType == sortType;

        if (!sortByTheSameColumn)
        {
            _userSubProfile.EventJournal.SortType = sortType;
        }
        else
        {
            _userSubProfile.EventJournal.IsAscending = !_userSubProfile.EventJournal.IsAscending;
        }
    }

    /// <summary>
    /// Returns true for each of the four sortable columns, which tells OnCommand to reload; any
    /// other value leaves the profile unchanged.
    /// </summary>
    private bool OnSortCommand(ESortType sortType, bool showOnly)
    {
        switch (sortType)
        {
            case ESortType.SortByNumber:
                SortBy(sortType);
                return true;
            case ESortType.SortByType:
                SortBy(sortType);
                return true;
            case ESortType.SortByDate:
                SortBy(sortType);
                return true;
            case ESortType.SortByDescription:
                SortBy(sortType);
                return true;
        }
        return false;
    }

    public void OnCommand(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        bool reload = false;
        switch (e.CommandName)
        {
            case "MySort":     // "MySort" is the CommandName of the button that we wish to check for. 
                // The command argument must be the exact name of an ESortType member.
                var sortType = (ESortType)Enum.Parse(typeof(ESortType), (string)e.CommandArgument);
                reload = OnSortCommand(sortType, true);
                break;
            default:
                break;
        }

        // The reload goes through ButtonApply_Click, so the new sort reaches the service as a new
        // journal request built from the current filter controls.
        if (reload)
        {
            //Apply new mode
            ButtonApply_Click(sender, e);
        }
    }

    protected void TemplatePagerField_OnPagerCommand(object sender, DataPagerCommandEventArgs e)
    {
        switch (e.CommandName)
        {
            case "Next":
                // Jumps to the start of the next group of pages. Example with PageSize 10,
                // ButtonCount 10 and 250 rows: StartRowIndex 30 gives 130, rounded down to group
                // start 100; StartRowIndex 230 gives 330, which is past the end, so the start of
                // the group holding row 250 is used: 200.
                var nextRecordIndex = e.Item.Pager.StartRowIndex + e.Item.Pager.PageSize * ButtonCount;
                e.NewStartRowIndex = nextRecordIndex <= e.TotalRowCount
                                         ? nextRecordIndex / e.Item.Pager.PageSize / ButtonCount * ButtonCount * e.Item.Pager.PageSize
                                         : e.Item.Pager.TotalRowCount / e.Item.Pager.PageSize / ButtonCount *  ButtonCount * e.Item.Pager.PageSize ;
                e.NewMaximumRows = e.Item.Pager.MaximumRows;
                break;

            case "Prev":
                // Goes to the last page of the previous group. Example: StartRowIndex 130 with
                // PageSize 10 gives pageGroup 10 and start 90, which is page 10. From group 0 the
                // result, minus PageSize, is clamped to 0.
                var pageGroup = ((int)Math.Ceiling((double)e.Item.Pager.StartRowIndex / (double)e.Item.Pager.PageSize) / ButtonCount) * ButtonCount;

                var prevRecordIndex = (pageGroup - 1) * e.Item.Pager.PageSize;
                e.NewStartRowIndex = prevRecordIndex < 0 ? 0 : prevRecordIndex;
                e.NewMaximumRows = e.Item.Pager.MaximumRows;
                break;

            case "First":
                e.NewStartRowIndex = 0;
                e.NewMaximumRows = e.Item.Pager.MaximumRows;
                break;

            case "Last":
                // Start row of the last page, full or partial. Example: 95 rows with PageSize 30
                // gives 90, 90 rows give 60.
                e.NewStartRowIndex = (e.TotalRowCount - 1) - ((e.TotalRowCount - 1) % e.Item.Pager.PageSize);
                e.NewMaximumRows = e.Item.Pager.MaximumRows;
                break;
        }
    }

    /// <summary>
    /// The argument is the PageItem's zero-based Number, so page 3 with PageSize 30 starts at row
    /// 90; passing true makes the list bind the new page again.
    /// </summary>
    protected void repFooter_ItemCommand(object source, RepeaterCommandEventArgs e)
    {
        if (e.CommandName == "ChangePage")
        {
            var selectedPage = int.Parse((string)e.CommandArgument);
            var pager = (DataPager)ListView1.FindControl("DataPager1");

            pager.SetPageProperties(pager.PageSize*selectedPage, pager.PageSize, true);
        }
    }
}
