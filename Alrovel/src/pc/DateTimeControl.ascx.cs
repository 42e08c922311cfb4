/*
 * Pairs a read-only text box holding a date and time with a client-side calendar popup. On each
 * load the control fills hour, minute and second drop-downs and selects the current value. It
 * points the buttons at methods of a per-instance script object and registers calendar.js plus two
 * inline script blocks. The text box text is the only store for SelectedTime: the getter parses it
 * with the current culture and the setter writes it in "G" format. The script object's name is
 * built from ClientID, so each instance on a page gets its own variable.
 */
using System;
using System.Linq; 
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Globalization;
using System.Threading;
using System.ComponentModel;
using Alrovel;

public class DateTimeControl : System.Web.UI.UserControl
{
    protected TextBox TextBoxDateTime;
    protected HyperLink HyperLink1;
    protected HyperLink ShowCalendarButton;
    protected HtmlTable table2;
    protected Label Label1;
    protected Label Label2;
    protected DropDownList HoursList0;
    protected DropDownList MinList0;
    protected DropDownList SecList0;
    protected Button SetCurrentTimeButton0;
    protected Button OkButton0;
    protected Button CancelButton0;
    protected Label Label3;
    protected Label Label4;
    protected Label Label5;
    protected DropDownList HoursList1;
    protected DropDownList MinList1;
    protected DropDownList SecList1;
    protected Button SetCurrentTimeButton1;
    protected Button OkButton1;
    protected Button CancelButton1;
    protected Panel Panel1;

    protected ProfileCommon Profile
    {
        get
        {
            return (ProfileCommon)Context.Profile;
        }
    }


    protected ASP.global_asax ApplicationInstance
    {
        get
        {
            return (ASP.global_asax)Context.ApplicationInstance;
        }
    }
    /// <summary>
    /// Высота элемента
    /// </summary>
    [Browsable(true)]
    public Unit Height
    {
        get
        {
            return this.TextBoxDateTime.Height;
        }
        set
        {
            // The text box gets the value minus 6 in the same unit type, while the button always
            // gets a pixel style. For example, 30px gives a 24px text box and a 30px button.
            this.TextBoxDateTime.Height = new Unit(value.Value - 6, value.Type);
            this.ShowCalendarButton.Attributes.Add("style", "height:" + value.Value.ToString() + "px");
        }
    }

    /// <summary>
    /// Показывать календарь при нажатии на строку ввода. Если false - то календарь показывается только при нажатии на кнопку. 
    /// </summary>
    public bool ShowCalendarOnEditBoxClicked{get; set;}

    protected void Page_Load(object sender, EventArgs e)
    {
        CultureInfo myCult = Thread.CurrentThread.CurrentCulture;
            
        // Short date plus long time, the same pattern the "G" format in the SelectedTime setter
        // produces, so the client can write text the server can parse back.
        string timeFormat = myCult.DateTimeFormat.ShortDatePattern + ' ' + myCult.DateTimeFormat.LongTimePattern;
 
        // Users cannot type into the box; only the calendar script changes its value.
        TextBoxDateTime.Attributes.Add("readonly", "readonly");

        // An empty box means no value yet, and the SelectedTime getter would throw parsing an
        // empty string, so it is seeded with the current time first.
        if (TextBoxDateTime.Text.Length == 0)
        {
            SelectedTime = DateTime.Now;
        }
     

        // Items kept in view state from an earlier load are not added again.
        for (int i = HoursList0.Items.Count; i < 24; i++)
        {
            this.HoursList0.Items.Add(i.ToString());
            this.HoursList1.Items.Add(i.ToString());
        }

        // The minute count also stands in for the second lists, which are filled in the same loop
        // and so always have the same length.
        for (int i = MinList0.Items.Count; i < 60; i++)
        {
            
            this.MinList0.Items.Add(i.ToString());
            this.MinList1.Items.Add(i.ToString());
            this.SecList0.Items.Add(i.ToString());
            this.SecList1.Items.Add(i.ToString());
        }

        // Items were added as 0..23 and 0..59 in order, so each index equals its value; for
        // example, 14:05:09 selects indices 14, 5 and 9.
        HoursList0.SelectedIndex = SelectedTime.Hour;
        HoursList1.SelectedIndex = SelectedTime.Hour;
        MinList0.SelectedIndex = SelectedTime.Minute;
        MinList1.SelectedIndex = SelectedTime.Minute;
        SecList0.SelectedIndex = SelectedTime.Second;
        SecList1.SelectedIndex = SelectedTime.Second;
        
        string componentId = this.ClientID + "_Data";

        this.ShowCalendarButton.NavigateUrl = "javascript:" + componentId + ".show();";
        this.SetCurrentTimeButton0.OnClientClick = "javascript:" + componentId + ".setCurrentTime(); return false;";
        this.SetCurrentTimeButton1.OnClientClick = "javascript:" + componentId + ".setCurrentTime(); return false;";

        // Only when this is set does the link around the text box also open the calendar.
        if (ShowCalendarOnEditBoxClicked)
        {
            HyperLink1.NavigateUrl = "javascript:" + componentId + ".show();";
        }
        
        // Returning false stops these server buttons from posting back, so OK and Cancel are
        // handled entirely in the browser.
        this.OkButton0.OnClientClick = "javascript:" + componentId + ".okClick(); return false;";
        this.OkButton1.OnClientClick = "javascript:" + componentId + ".okClick(); return false;";
        this.CancelButton0.OnClientClick = "javascript:" + componentId + ".cancelClick(); return false;";
        this.CancelButton1.OnClientClick = "javascript:" + componentId + ".cancelClick(); return false;";

        string Year = SelectedTime.Year.ToString();
        // JavaScript Date months are zero-based, so March (3) is passed as 2.
        string Month = (SelectedTime.Month - 1).ToString();
        string Day = SelectedTime.Day.ToString();
        string Hour = SelectedTime.Hour.ToString();
        string Minute = SelectedTime.Minute.ToString();
        string Second = SelectedTime.Second.ToString();
        // The include is registered once per page for this type, so all instances share one copy
        // of calendar.js.
        if (this.Page.ClientScript.IsClientScriptIncludeRegistered(this.GetType(), "someScript3") == false)
        {
            this.Page.ClientScript.RegisterClientScriptInclude(
            this.GetType(), "someScript3",
            this.ResolveClientUrl("calendar.js"));
        }

        System.Globalization.DateTimeFormatInfo thisCulture = Thread.CurrentThread.CurrentCulture.DateTimeFormat;

        // Aggregate joins the names with "', '" and drops empty entries; .NET month-name arrays
        // have 13 slots, so a trailing empty one is skipped, giving ['January', ..., 'December'].
        string monthNames = "['" + thisCulture.MonthNames.Aggregate((current, next) => current + (!string.IsNullOrEmpty(next) ? "', '" + next : "")) + "']";
        string daysOfWeek = "['" + thisCulture.AbbreviatedDayNames.Aggregate((current, next) => current + (!string.IsNullOrEmpty(next) ? "', '" + next : "")) + "']";
        // date and newDate start equal; the script object is given the client IDs of the text box,
        // panel and button so it can find them.
        string script = "<script type='text/javascript'>" +
                            "    var " + componentId + " = new DateTimeItem();" +
                            componentId + ".date = new Date(" + Year + "," + Month + "," + Day + "," + Hour + "," + Minute + "," + Second + ");" +
                            componentId + ".newDate = new Date(" + Year + "," + Month + "," + Day + "," + Hour + "," + Minute + "," + Second + ");" +
                            componentId + ".Dim = 'ДнейВМесяце';" +
                            componentId + ".monthNames = "+monthNames+";" +
                            componentId + ".DaysOfWeek = "+daysOfWeek+";" +
                            componentId + ".controlId = '" + this.ClientID + "';"+
                            componentId + ".textFieldId = '"+ TextBoxDateTime.ClientID + "';"+
                            componentId + ".panelId = '"+Panel1.ClientID+"';"+
                            componentId + ".imageButtonId = '"+ShowCalendarButton.ClientID+"';" +
                            componentId + ".timeFormat = '" + timeFormat + "';" +
                            componentId + ".isLandscapeOrientation = false;" +
                            componentId + ".onClose = null;" +
                        "</script>";

        // The key includes ClientID so each instance registers its own block instead of the first
        // one hiding the rest.
        this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "someScript_" + this.ClientID, script);


        // The popup is cancelled on orientation change where supported, otherwise on resize.
        // Document clicks go to checkCalendarClosed.
        string script2 = "<script type='text/javascript'>" +
                            "if (null != window.orientation) {addEvent(window, 'orientationchange', function() { " + componentId + ".cancelClick(); });}" +
                            " else {addEvent(window, 'resize', function() { " + componentId + ".cancelClick(); });}" +
                            " addEvent(document, 'click', function(event) { " + componentId + ".checkCalendarClosed(event); });" +
                         "</script>";

        this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "someScript2_" + this.ClientID, script2);
    }

    /// <summary>
    /// The getter throws if the text is not a date the current culture can parse.
    /// </summary>
    public DateTime SelectedTime
    {
        get
        {
            string stime = this.TextBoxDateTime.Text;
            _lastSelectedTime = DateTime.Parse(stime);
            return _lastSelectedTime;
        }
        
        set
        {
            this._lastSelectedTime = value;
            TextBoxDateTime.Text = _lastSelectedTime.ToString("G");
        }
    }
    /// <summary>
    /// Holds the last value parsed by the getter or assigned through the setter.
    /// </summary>
    private DateTime _lastSelectedTime;
}
