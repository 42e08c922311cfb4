/*
 * Page-level user control that turns its server-side display and enable flags into global
 * JavaScript variables on every load, makes sure a shared client script is included once per page,
 * and forwards its logout button click to page code as its own Logout event.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Alrovel;
using System.Web.UI.WebControls;

public partial class PageSelector : System.Web.UI.UserControl
{
    /// <summary>
    /// Casts the request profile to the generated ProfileCommon type; a profile of another type
    /// throws InvalidCastException on access.
    /// </summary>
    protected ProfileCommon Profile
    {
        get { return (ProfileCommon)Context.Profile; }
    }

    protected ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax)Context.ApplicationInstance; }
    }

    /// <value>Use js hendlers or page postback</value>
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.DefaultValue(false)]
    [System.ComponentModel.Description("Использовать обработчик на клиентсокой стороне (javascript)")]
    public bool UseClientHandler { get; set; }

    protected void Page_Load(object sender, EventArgs e)
    {
        // C# renders bool values as "True"/"False", so the script lowercases each and compares it
        // to 'true'. SelectedMode is written as its integer value and read back with parseInt. The
        // resource tooltips are inserted between single quotes as they stand. All variables are
        // declared with var at the top level, so they become page globals.
        string script = "<script type='text/javascript'> " +
            "var showGridModesBotton = (new String('" + ShowGridModesBotton + "')).toLowerCase() === 'true'; " +
            "var showSourceSelectorButton = (new String('" + ShowSourceSelectorButton + "')).toLowerCase() === 'true'; " +
            "var showQualityButton = (new String('" + ShowQualityButton + "')).toLowerCase() === 'true'; " +
            "var startPage = parseInt('" + (int)SelectedMode + "'); " +
            "var isEnabledPageButton = (new String('" + IsEnabledPageButton + "')).toLowerCase() === 'true'; " +
            "var isEnabledModeButton = (new String('" + IsEnabledModeButton + "')).toLowerCase() === 'true'; " +
            "var isEnabledSourceButton = (new String('" + IsEnabledSourceButton + "')).toLowerCase() === 'true'; " +
            "var isEnabledQualityPanelButton = (new String('" + IsEnabledQualityPanelButton + "')).toLowerCase() === 'true'; " +
            "var isActivatedSourceButton = (new String('" + IsActivatedSourceButton + "')).toLowerCase() === 'true'; " +
            "var isEnabledShowToolbarsButton = (new String('" + IsEnabledShowToolbarsButton + "')).toLowerCase() === 'true'; " +
            "var collapseTooltip = new String('" + Resources.Resources.PageSelector_Collapse + "'); " +
            "var expandTooltip = new String('" + Resources.Resources.PageSelector_Expand + "');" +
            "</script>";
        // The key includes ClientID, so each control instance registers its own block instead of
        // being merged with another instance's.
        Page.ClientScript.RegisterClientScriptBlock(GetType(), "PageSelectorScript_" + this.ClientID, script);
        // The check and the registration both use the page type and the same key, so the include
        // is emitted once even when several of these controls sit on one page. The relative path
        // is resolved from the page's URL.
        if (!Page.ClientScript.IsClientScriptIncludeRegistered(Page.GetType(), "CommonJsUtils.js"))
        {
            Page.ClientScript.RegisterClientScriptInclude(Page.GetType(), "CommonJsUtils.js", "../ClientSideCode/CommonJsUtils.js");
        }
    }

    /// <value>Показывать кнопки видов</value>
    public bool ShowGridModesBotton { get; set; }

    /// <value>Показывать кнопку выбора источника</value>
    public bool ShowSourceSelectorButton { get; set; }

    /// <value>Показывать кнопку качества</value>
    public bool ShowQualityButton { get; set; }

    /// <value>Доступна ли радактирование режимов отображения и переход</value>
    public bool IsEnabledPageButton { get; set; }

    /// <value>Доступны ли режимы</value>
    public bool IsEnabledModeButton { get; set; }

    /// <value>Доступен ли выбор источника</value>
    public bool IsEnabledSourceButton { get; set; }

    /// <value>Включен ли режим "Много источников"</value>
    public bool IsActivatedSourceButton { get; set; }

    /// <value>Открыта ли панель телеметрии</value>
    public bool IsEnabledTelemetryPanelButton { get; set; }

    /// <value>Доступна ли любые изменения качесва</value>
    public bool IsEnabledQualityPanelButton { get; set; }

    /// <value>Доступно ли открытие панелей вывода</value>
    public bool IsEnabledShowToolbarsButton { get; set; }

    /// <value>Выбранный режим отображения</value>
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.DefaultValue(Alrovel.Pages.Unknown)]
    public Alrovel.Pages SelectedMode { get; set; }

    public event EventHandler Logout;

    /// <summary>
    /// Re-raises the click with this control as sender, so handlers see the selector rather than
    /// the inner button.
    /// </summary>
    protected void LogoutButton_Click(object sender, EventArgs e)
    {
        // Without subscribers the event field is null; the check keeps the click from throwing.
        if (Logout != null)
        {
            Logout(this, e);
        }
    }
}
