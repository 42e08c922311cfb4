/*
 * Exposes strings from the embedded resources named "Resources.Resources" as static read-only
 * properties, so callers write Resources.Resources.Login_aspx_LoginLabel instead of passing key
 * strings by hand. All properties share one lazily created ResourceManager and one optional
 * culture field. The first property read builds the manager. Each later read reuses it and calls
 * GetString with the property's own key and the stored culture. Setting Culture changes the
 * language of every later read from any caller, while leaving it null lets each read follow the
 * calling thread's CurrentUICulture; no call order is required, because the manager is created on
 * demand.
 */
namespace Resources {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы внести изменения, отредактируйте файл .ResX и перезапустите ResGen с параметром
    // /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        /// <summary>
        /// Holds the single ResourceManager shared by every property getter. It stays null until
        /// the first read of ResourceManager, and nothing in this class assigns it again
        /// afterwards.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// The culture passed to every GetString call. It stays null unless Culture is set, and a
        /// null culture makes the manager use the current thread's CurrentUICulture at each lookup.
        /// Being static, one value applies to all callers and all threads at once.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        /// The constructor is internal and empty because every member is static and no instance is
        /// needed. Code outside the assembly cannot create one. The attribute only silences an
        /// analysis warning that this constructor is never called.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            // Building the manager is deferred to the first read of this property, so merely
            // touching the class or setting Culture loads no resources.
            get {
                // ReferenceEquals tests the reference against null directly, without going through
                // any overloaded equality operator. The check and the assignment take no lock, so
                // two threads making the first read together may each build a manager. Both are
                // built from the same name and assembly, and the field keeps whichever was stored
                // last.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the manifest resource name the .resx compiles to,
                    // namespace plus file name. When probing, the manager appends the culture and
                    // ".resources": for culture ru, it looks for
                    // "Resources.Resources.ru.resources" in the ru satellite assembly. If the
                    // neutral resources are not found in this class's assembly, lookups throw
                    // MissingManifestResourceException instead of returning a value.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Resources.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                // Later reads return the same instance. The manager caches each culture's loaded
                // resource set, so repeated lookups do not re-read the assembly.
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            // Returns whatever was last assigned, or null if nothing has been. Null here does not
            // mean the invariant culture; it means each lookup uses the calling thread's
            // CurrentUICulture.
            get {
                return resourceCulture;
            }
            // Assigning affects every property read that follows, in every thread, since all
            // getters pass resourceCulture to GetString; there is no per-thread or per-request
            // override here. Assigning null goes back to CurrentUICulture. For example, after
            // Culture = new CultureInfo("ru-RU"), OkButtonTitle searches the ru-RU resources, then
            // ru, then the neutral resources in the main assembly, and returns the first value
            // found for its key.
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        /// Every property below follows one pattern: a getter with no cache of its own calls
        /// GetString with a key equal to the property name and with the shared culture. GetString
        /// returns null when no resource set on the fallback chain holds the key, so a missing key
        /// gives the caller null, not an exception.
        /// </summary>
        public static string ApplyButtonTitle {
            get {
                // The string literal, not the property name, selects the resource. Matching is
                // case-sensitive by default, so "applyButtonTitle" would not find this entry, and
                // renaming the property alone leaves the lookup unchanged.
                return ResourceManager.GetString("ApplyButtonTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// A culture that lacks this key does not by itself produce null. The lookup falls back to
        /// the parent and then the neutral resources, and null comes back only if the neutral set
        /// lacks the key too.
        /// </summary>
        public static string CancelButtonTitle {
            get {
                return ResourceManager.GetString("CancelButtonTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// Nothing is cached per property: each read repeats the key search in the manager's cached
        /// resource set. A caller that needs the same text many times can keep the returned string.
        /// </summary>
        public static string CaptureCameraText {
            get {
                return ResourceManager.GetString("CaptureCameraText", resourceCulture);
            }
        }
        
        /// <summary>
        /// This key contains "ascx" while the next three DateTimeControl keys contain "aspx". Each
        /// is a separate entry, and each property reads exactly the spelling shown.
        /// </summary>
        public static string DateTimeControl_ascx_DateSelectTooltip {
            get {
                return ResourceManager.GetString("DateTimeControl_ascx_DateSelectTooltip", resourceCulture);
            }
        }
        
        public static string DateTimeControl_aspx_Hours {
            get {
                return ResourceManager.GetString("DateTimeControl_aspx_Hours", resourceCulture);
            }
        }
        
        public static string DateTimeControl_aspx_Minutes {
            get {
                return ResourceManager.GetString("DateTimeControl_aspx_Minutes", resourceCulture);
            }
        }
        
        public static string DateTimeControl_aspx_Seconds {
            get {
                return ResourceManager.GetString("DateTimeControl_aspx_Seconds", resourceCulture);
            }
        }
        
        public static string DesignSelectorDropDownList_AutoOption {
            get {
                return ResourceManager.GetString("DesignSelectorDropDownList_AutoOption", resourceCulture);
            }
        }
        
        public static string DesignSelectorDropDownList_MobileOption {
            get {
                return ResourceManager.GetString("DesignSelectorDropDownList_MobileOption", resourceCulture);
            }
        }
        
        public static string DesignSelectorDropDownList_PcOption {
            get {
                return ResourceManager.GetString("DesignSelectorDropDownList_PcOption", resourceCulture);
            }
        }
        
        /// <summary>
        /// The "_js_" keys are read through the same server-side property as every other key. The
        /// value is returned exactly as stored, and no escaping for any script or markup context
        /// happens here.
        /// </summary>
        public static string Dummy_js_CameraDoesNotSupportPtzMessage {
            get {
                return ResourceManager.GetString("Dummy_js_CameraDoesNotSupportPtzMessage", resourceCulture);
            }
        }
        
        public static string Dummy_js_PtzAccessDeniedMessage {
            get {
                return ResourceManager.GetString("Dummy_js_PtzAccessDeniedMessage", resourceCulture);
            }
        }
        
        public static string EventColumnHeader {
            get {
                return ResourceManager.GetString("EventColumnHeader", resourceCulture);
            }
        }
        
        public static string EventList_AllEventTypes {
            get {
                return ResourceManager.GetString("EventList_AllEventTypes", resourceCulture);
            }
        }
        
        public static string EventList_aspx_EventType {
            get {
                return ResourceManager.GetString("EventList_aspx_EventType", resourceCulture);
            }
        }
        
        public static string EventList_aspx_FilterComputer {
            get {
                return ResourceManager.GetString("EventList_aspx_FilterComputer", resourceCulture);
            }
        }
        
        public static string EventList_aspx_FilterDateFrom {
            get {
                return ResourceManager.GetString("EventList_aspx_FilterDateFrom", resourceCulture);
            }
        }
        
        public static string EventList_aspx_FilterDateTo {
            get {
                return ResourceManager.GetString("EventList_aspx_FilterDateTo", resourceCulture);
            }
        }
        
        public static string EventList_aspx_LayoutTemplate_Date {
            get {
                return ResourceManager.GetString("EventList_aspx_LayoutTemplate_Date", resourceCulture);
            }
        }
        
        public static string EventList_aspx_LayoutTemplate_Desc {
            get {
                return ResourceManager.GetString("EventList_aspx_LayoutTemplate_Desc", resourceCulture);
            }
        }
        
        public static string EventList_aspx_LayoutTemplate_EventType {
            get {
                return ResourceManager.GetString("EventList_aspx_LayoutTemplate_EventType", resourceCulture);
            }
        }
        
        /// <summary>
        /// The text comes back raw. If the stored value holds format placeholders, filling them is
        /// left to the caller, since no String.Format call happens in this class.
        /// </summary>
        public static string EventList_aspx_TimeFilterNotCorrect {
            get {
                return ResourceManager.GetString("EventList_aspx_TimeFilterNotCorrect", resourceCulture);
            }
        }
        
        public static string EventList_FirstPageText {
            get {
                return ResourceManager.GetString("EventList_FirstPageText", resourceCulture);
            }
        }
        
        public static string EventList_LastPageText {
            get {
                return ResourceManager.GetString("EventList_LastPageText", resourceCulture);
            }
        }
        
        /// <summary>
        /// This key begins with "EventsList_", while the neighbouring keys begin with "EventList_".
        /// They differ only by that letter, and the property reads exactly the spelling shown.
        /// </summary>
        public static string EventsList_EmptyList {
            get {
                return ResourceManager.GetString("EventsList_EmptyList", resourceCulture);
            }
        }
        
        /// <summary>
        /// The FPS_ properties are declared in plain string order of their keys, which puts FPS_12
        /// and FPS_25 before FPS_3. Declaration order has no effect on lookup.
        /// </summary>
        public static string FPS_1 {
            get {
                return ResourceManager.GetString("FPS_1", resourceCulture);
            }
        }
        
        public static string FPS_12 {
            get {
                return ResourceManager.GetString("FPS_12", resourceCulture);
            }
        }
        
        public static string FPS_25 {
            get {
                return ResourceManager.GetString("FPS_25", resourceCulture);
            }
        }
        
        public static string FPS_3 {
            get {
                return ResourceManager.GetString("FPS_3", resourceCulture);
            }
        }
        
        public static string FPS_6 {
            get {
                return ResourceManager.GetString("FPS_6", resourceCulture);
            }
        }
        
        public static string Login_aspx_EventsOption {
            get {
                return ResourceManager.GetString("Login_aspx_EventsOption", resourceCulture);
            }
        }
        
        public static string Login_aspx_LoginButtonCaption {
            get {
                return ResourceManager.GetString("Login_aspx_LoginButtonCaption", resourceCulture);
            }
        }
        
        public static string Login_aspx_LoginLabel {
            get {
                return ResourceManager.GetString("Login_aspx_LoginLabel", resourceCulture);
            }
        }
        
        public static string Login_aspx_LogonAutomaticallyCheckBoxText {
            get {
                return ResourceManager.GetString("Login_aspx_LogonAutomaticallyCheckBoxText", resourceCulture);
            }
        }
        
        public static string Login_aspx_PasswordLabel {
            get {
                return ResourceManager.GetString("Login_aspx_PasswordLabel", resourceCulture);
            }
        }
        
        public static string Login_aspx_ReplayOption {
            get {
                return ResourceManager.GetString("Login_aspx_ReplayOption", resourceCulture);
            }
        }
        
        public static string Login_aspx_SurveillanceOption {
            get {
                return ResourceManager.GetString("Login_aspx_SurveillanceOption", resourceCulture);
            }
        }
        
        public static string Login_aspx_UserCommandsOption {
            get {
                return ResourceManager.GetString("Login_aspx_UserCommandsOption", resourceCulture);
            }
        }
        
        public static string Login_AuthSuccessful {
            get {
                return ResourceManager.GetString("Login_AuthSuccessful", resourceCulture);
            }
        }
        
        public static string Login_cs_WrongPasswordError {
            get {
                return ResourceManager.GetString("Login_cs_WrongPasswordError", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key is used with the spelling shown. Changing it here without changing the .resx
        /// entry makes GetString return null for this property.
        /// </summary>
        public static string Login_FramesFolderDidntFound {
            get {
                return ResourceManager.GetString("Login_FramesFolderDidntFound", resourceCulture);
            }
        }
        
        public static string Login_IncompatibleBrowser {
            get {
                return ResourceManager.GetString("Login_IncompatibleBrowser", resourceCulture);
            }
        }
        
        public static string Login_IncompatibleMobileBrowser {
            get {
                return ResourceManager.GetString("Login_IncompatibleMobileBrowser", resourceCulture);
            }
        }
        
        /// <summary>
        /// Like every property here, the value is resolved at the moment of each read. If Culture
        /// changes between two reads, the second read comes back in the new language.
        /// </summary>
        public static string Login_js_CookiesDisabedMessage {
            get {
                return ResourceManager.GetString("Login_js_CookiesDisabedMessage", resourceCulture);
            }
        }
        
        public static string NetworkErrorMessage {
            get {
                return ResourceManager.GetString("NetworkErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// NoCameras and NoCamerasWithRecords are two distinct keys. One being a prefix of the
        /// other does not matter, because GetString matches whole keys only.
        /// </summary>
        public static string NoCameras {
            get {
                return ResourceManager.GetString("NoCameras", resourceCulture);
            }
        }
        
        public static string NoCamerasWithRecords {
            get {
                return ResourceManager.GetString("NoCamerasWithRecords", resourceCulture);
            }
        }
        
        public static string NoTelemetryTooltip {
            get {
                return ResourceManager.GetString("NoTelemetryTooltip", resourceCulture);
            }
        }
        
        public static string NowButtonTitle {
            get {
                return ResourceManager.GetString("NowButtonTitle", resourceCulture);
            }
        }
        
        public static string Observation_aspx_ActionTypeLabel {
            get {
                return ResourceManager.GetString("Observation_aspx_ActionTypeLabel", resourceCulture);
            }
        }
        
        public static string Observation_aspx_ApplyButtonCaption {
            get {
                return ResourceManager.GetString("Observation_aspx_ApplyButtonCaption", resourceCulture);
            }
        }
        
        public static string Observation_aspx_ErrorMessage {
            get {
                return ResourceManager.GetString("Observation_aspx_ErrorMessage", resourceCulture);
            }
        }
        
        public static string Observation_aspx_PatrolOption {
            get {
                return ResourceManager.GetString("Observation_aspx_PatrolOption", resourceCulture);
            }
        }
        
        public static string Observation_aspx_PresetNumberLabel {
            get {
                return ResourceManager.GetString("Observation_aspx_PresetNumberLabel", resourceCulture);
            }
        }
        
        /// <summary>
        /// This is a separate entry from Observation_aspx_PresetNumberLabel. A culture may supply
        /// one without the other, and each one falls back on its own to the parent or neutral
        /// resources.
        /// </summary>
        public static string Observation_aspx_PresetNumberMobileLabel {
            get {
                return ResourceManager.GetString("Observation_aspx_PresetNumberMobileLabel", resourceCulture);
            }
        }
        
        public static string Observation_aspx_PresetOption {
            get {
                return ResourceManager.GetString("Observation_aspx_PresetOption", resourceCulture);
            }
        }
        
        public static string Observation_aspx_QualityOption {
            get {
                return ResourceManager.GetString("Observation_aspx_QualityOption", resourceCulture);
            }
        }
        
        public static string Observation_aspx_RateLimitationLabel {
            get {
                return ResourceManager.GetString("Observation_aspx_RateLimitationLabel", resourceCulture);
            }
        }
        
        public static string Observation_aspx_WaitingMessage {
            get {
                return ResourceManager.GetString("Observation_aspx_WaitingMessage", resourceCulture);
            }
        }
        
        public static string Observation_js_CapturePtzDeviceFirstMessage {
            get {
                return ResourceManager.GetString("Observation_js_CapturePtzDeviceFirstMessage", resourceCulture);
            }
        }
        
        public static string Observation_js_NoConnectionMessage {
            get {
                return ResourceManager.GetString("Observation_js_NoConnectionMessage", resourceCulture);
            }
        }
        
        public static string Observation_js_PtzControlTimeoutMessage {
            get {
                return ResourceManager.GetString("Observation_js_PtzControlTimeoutMessage", resourceCulture);
            }
        }
        
        public static string Observation_js_PtzDeviceInaccessalbeMessage {
            get {
                return ResourceManager.GetString("Observation_js_PtzDeviceInaccessalbeMessage", resourceCulture);
            }
        }
        
        public static string Observation_js_PtzDeviceIsAccessalbeMessage {
            get {
                return ResourceManager.GetString("Observation_js_PtzDeviceIsAccessalbeMessage", resourceCulture);
            }
        }
        
        public static string Observation_js_WaitingForReplyMessage {
            get {
                return ResourceManager.GetString("Observation_js_WaitingForReplyMessage", resourceCulture);
            }
        }
        
        public static string Observation_UserLoggedOut {
            get {
                return ResourceManager.GetString("Observation_UserLoggedOut", resourceCulture);
            }
        }
        
        public static string OkButtonTitle {
            get {
                return ResourceManager.GetString("OkButtonTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// PageSelector_ has paired entries such as Collapse/Expand and HideToolbars/ShowToolbars.
        /// Each string is fetched on its own, so if one member of a pair lacks a translation, the
        /// pair can be shown in two languages.
        /// </summary>
        public static string PageSelector_ChooseMode {
            get {
                return ResourceManager.GetString("PageSelector_ChooseMode", resourceCulture);
            }
        }
        
        public static string PageSelector_ChoosePage {
            get {
                return ResourceManager.GetString("PageSelector_ChoosePage", resourceCulture);
            }
        }
        
        public static string PageSelector_Collapse {
            get {
                return ResourceManager.GetString("PageSelector_Collapse", resourceCulture);
            }
        }
        
        public static string PageSelector_Expand {
            get {
                return ResourceManager.GetString("PageSelector_Expand", resourceCulture);
            }
        }
        
        public static string PageSelector_HideToolbars {
            get {
                return ResourceManager.GetString("PageSelector_HideToolbars", resourceCulture);
            }
        }
        
        public static string PageSelector_Logout {
            get {
                return ResourceManager.GetString("PageSelector_Logout", resourceCulture);
            }
        }
        
        public static string PageSelector_ModeQuality {
            get {
                return ResourceManager.GetString("PageSelector_ModeQuality", resourceCulture);
            }
        }
        
        public static string PageSelector_NavigateToCommands {
            get {
                return ResourceManager.GetString("PageSelector_NavigateToCommands", resourceCulture);
            }
        }
        
        public static string PageSelector_NavigateToEventList {
            get {
                return ResourceManager.GetString("PageSelector_NavigateToEventList", resourceCulture);
            }
        }
        
        public static string PageSelector_NavigateToObservation {
            get {
                return ResourceManager.GetString("PageSelector_NavigateToObservation", resourceCulture);
            }
        }
        
        public static string PageSelector_NavigateToPlayback {
            get {
                return ResourceManager.GetString("PageSelector_NavigateToPlayback", resourceCulture);
            }
        }
        
        public static string PageSelector_NavigateToUserSettings {
            get {
                return ResourceManager.GetString("PageSelector_NavigateToUserSettings", resourceCulture);
            }
        }
        
        public static string PageSelector_ShowToolbars {
            get {
                return ResourceManager.GetString("PageSelector_ShowToolbars", resourceCulture);
            }
        }
        
        /// <summary>
        /// The QualityType_ properties are declared in string order of their keys (AboveLow,
        /// AboveMedium, Best, High, Low, Medium). That order says nothing about the values
        /// themselves.
        /// </summary>
        public static string QualityType_AboveLow {
            get {
                return ResourceManager.GetString("QualityType_AboveLow", resourceCulture);
            }
        }
        
        public static string QualityType_AboveMedium {
            get {
                return ResourceManager.GetString("QualityType_AboveMedium", resourceCulture);
            }
        }
        
        public static string QualityType_Best {
            get {
                return ResourceManager.GetString("QualityType_Best", resourceCulture);
            }
        }
        
        public static string QualityType_High {
            get {
                return ResourceManager.GetString("QualityType_High", resourceCulture);
            }
        }
        
        public static string QualityType_Low {
            get {
                return ResourceManager.GetString("QualityType_Low", resourceCulture);
            }
        }
        
        public static string QualityType_Medium {
            get {
                return ResourceManager.GetString("QualityType_Medium", resourceCulture);
            }
        }
        
        public static string Replay_CommandQueueLengthTitle {
            get {
                return ResourceManager.GetString("Replay_CommandQueueLengthTitle", resourceCulture);
            }
        }
        
        public static string Replay_GotoButton {
            get {
                return ResourceManager.GetString("Replay_GotoButton", resourceCulture);
            }
        }
        
        public static string Replay_GotoButtonTooltip {
            get {
                return ResourceManager.GetString("Replay_GotoButtonTooltip", resourceCulture);
            }
        }
        
        public static string Replay_NextFragmentButtonTooltip {
            get {
                return ResourceManager.GetString("Replay_NextFragmentButtonTooltip", resourceCulture);
            }
        }
        
        public static string Replay_PauseButtonTooltip {
            get {
                return ResourceManager.GetString("Replay_PauseButtonTooltip", resourceCulture);
            }
        }
        
        public static string Replay_PlayButtonTooltip {
            get {
                return ResourceManager.GetString("Replay_PlayButtonTooltip", resourceCulture);
            }
        }
        
        public static string Replay_PreviousFragmentButtonTooltip {
            get {
                return ResourceManager.GetString("Replay_PreviousFragmentButtonTooltip", resourceCulture);
            }
        }
        
        public static string ResultColumnHeader {
            get {
                return ResourceManager.GetString("ResultColumnHeader", resourceCulture);
            }
        }
        
        public static string SaveFrameTooltip {
            get {
                return ResourceManager.GetString("SaveFrameTooltip", resourceCulture);
            }
        }
        
        public static string SelectCameraTitle {
            get {
                return ResourceManager.GetString("SelectCameraTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// SelectCameraTitle, SelectCameraTitle1 and SelectCameraTitle2 are three independent
        /// lookups. The digit is part of the key, and no indexing or fallback from one to another
        /// takes place.
        /// </summary>
        public static string SelectCameraTitle1 {
            get {
                return ResourceManager.GetString("SelectCameraTitle1", resourceCulture);
            }
        }
        
        public static string SelectCameraTitle2 {
            get {
                return ResourceManager.GetString("SelectCameraTitle2", resourceCulture);
            }
        }
        
        public static string SelectSources {
            get {
                return ResourceManager.GetString("SelectSources", resourceCulture);
            }
        }
        
        public static string SelectSourceTooltip {
            get {
                return ResourceManager.GetString("SelectSourceTooltip", resourceCulture);
            }
        }
        
        public static string StartButtonText {
            get {
                return ResourceManager.GetString("StartButtonText", resourceCulture);
            }
        }
        
        public static string StopButtonText {
            get {
                return ResourceManager.GetString("StopButtonText", resourceCulture);
            }
        }
        
        public static string SwitchOffTooltip {
            get {
                return ResourceManager.GetString("SwitchOffTooltip", resourceCulture);
            }
        }
        
        public static string TelemetryTooltip {
            get {
                return ResourceManager.GetString("TelemetryTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        /// The returned string is the same for every caller under a given culture. Nothing
        /// user-specific or command-specific is inserted here.
        /// </summary>
        public static string UserCommands_aspx_StatusMessageCommandSent {
            get {
                return ResourceManager.GetString("UserCommands_aspx_StatusMessageCommandSent", resourceCulture);
            }
        }
        
        public static string UserCommands_EmptyList {
            get {
                return ResourceManager.GetString("UserCommands_EmptyList", resourceCulture);
            }
        }
        
        /// <summary>
        /// Keys starting with "Userprofile_" and "UserSettings_" differ in case as well as in text.
        /// Because matching is case-sensitive, each must be spelled exactly as here.
        /// </summary>
        public static string Userprofile_aspx_IsChangesLost {
            get {
                return ResourceManager.GetString("Userprofile_aspx_IsChangesLost", resourceCulture);
            }
        }
        
        public static string Userprofile_aspx_LastModeOption {
            get {
                return ResourceManager.GetString("Userprofile_aspx_LastModeOption", resourceCulture);
            }
        }
        
        public static string Userprofile_aspx_SettingsTitle {
            get {
                return ResourceManager.GetString("Userprofile_aspx_SettingsTitle", resourceCulture);
            }
        }
        
        public static string Userprofile_js_SavePrompt {
            get {
                return ResourceManager.GetString("Userprofile_js_SavePrompt", resourceCulture);
            }
        }
        
        public static string UserSettings_aspx_RowCount {
            get {
                return ResourceManager.GetString("UserSettings_aspx_RowCount", resourceCulture);
            }
        }
        
        public static string UserSettings_ChangeGenericToIndividual {
            get {
                return ResourceManager.GetString("UserSettings_ChangeGenericToIndividual", resourceCulture);
            }
        }
        
        public static string UserSettings_ChangeIndividualToGeneric {
            get {
                return ResourceManager.GetString("UserSettings_ChangeIndividualToGeneric", resourceCulture);
            }
        }
        
        public static string UserSettings_DefaultButtonText {
            get {
                return ResourceManager.GetString("UserSettings_DefaultButtonText", resourceCulture);
            }
        }
        
        public static string UserSettings_DesignLabel {
            get {
                return ResourceManager.GetString("UserSettings_DesignLabel", resourceCulture);
            }
        }
        
        public static string UserSettings_SaveButtonText {
            get {
                return ResourceManager.GetString("UserSettings_SaveButtonText", resourceCulture);
            }
        }
        
        public static string UserSettings_ShowCameraName {
            get {
                return ResourceManager.GetString("UserSettings_ShowCameraName", resourceCulture);
            }
        }
        
        public static string UserSettings_StartPageLabel {
            get {
                return ResourceManager.GetString("UserSettings_StartPageLabel", resourceCulture);
            }
        }
        
        public static string UserSettings_UseIndividualProfile {
            get {
                return ResourceManager.GetString("UserSettings_UseIndividualProfile", resourceCulture);
            }
        }
        
        /// <summary>
        /// A key added to the .resx gets no property here until this class is regenerated. It can
        /// still be read directly through ResourceManager.GetString together with Culture, which
        /// gives the same fallback behaviour as these getters.
        /// </summary>
        public static string UserSettings_UseIndividualProfile_Tooltip {
            get {
                return ResourceManager.GetString("UserSettings_UseIndividualProfile_Tooltip", resourceCulture);
            }
        }
    }
}
