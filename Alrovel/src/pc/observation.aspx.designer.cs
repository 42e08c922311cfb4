public partial class Observation
{
    protected global::System.Web.UI.HtmlControls.HtmlHead Head1;

    protected global::System.Web.UI.WebControls.HiddenField ObservationProfile;

    protected global::PageSelector PageSelector1;

    protected global::VideoGridControl VideoGridControl1;

    protected global::System.Web.UI.WebControls.Button CaptureButton;

    protected global::System.Web.UI.WebControls.Button AutoFocus;

    protected global::System.Web.UI.WebControls.Button AutoFocusDisabled;

    protected global::System.Web.UI.WebControls.Label ActionTypeLabel;

    protected global::System.Web.UI.WebControls.DropDownList ModeDropDownList0;

    protected global::System.Web.UI.WebControls.Label PresetNumberLabel;

    protected global::System.Web.UI.WebControls.DropDownList PresetEditTextBox0;

    protected global::System.Web.UI.WebControls.Button StartButton0;

    protected global::System.Web.UI.WebControls.Button StopButton0;

    protected global::System.Web.UI.WebControls.Button StartButtonDisabled0;

    protected global::System.Web.UI.WebControls.Button StopButtonDisabled0;

    protected global::System.Web.UI.WebControls.Label Label1;

    protected global::System.Web.UI.WebControls.Label QualityOptionLabel;

    protected global::System.Web.UI.WebControls.DropDownList QualityCombobox;

    protected global::System.Web.UI.WebControls.Label RateLimitationLabel;

    protected global::System.Web.UI.WebControls.DropDownList FpsCombobox;

    protected global::System.Web.UI.WebControls.Button ButtonApply0;

    protected global::System.Web.UI.WebControls.DropDownList PresetEditTextBox1;

    protected global::System.Web.UI.WebControls.DropDownList PresetEditTextBox2;

    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
