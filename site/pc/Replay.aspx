<%@ Page Language="C#" Inherits="Replay" EnableEventValidation="false" ValidateRequest="false" %>
<%@ Register TagPrefix="uc" TagName="PageSelector" Src="PageSelector.ascx" %>
<%@ Register TagPrefix="uc" TagName="VideoGridControl" Src="VideoGridControl.ascx" %>
<%@ Register TagPrefix="uc" TagName="DateTimeControl" Src="DateTimeControl.ascx" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title><%= Resources.Resources.PageSelector_NavigateToPlayback %></title>
    <script type="text/javascript" src="../ClientSideCode/VideoGrid.js"></script>
</head>
<body>
    <form id="form2" runat="server">
        <asp:HiddenField ID="ReplayProfile" runat="server" />
        <uc:PageSelector ID="PageSelector1" runat="server" SelectedMode="Replay" ShowSourceSelectorButton="true" ShowQualityButton="true" />
        <uc:VideoGridControl ID="VideoGridControl1" runat="server" />
        <div class="Toolbar RightToolbar">
            <uc:DateTimeControl ID="DateTimeControl12" runat="server" />
            <asp:Button ID="RightGoButton" runat="server" Text="Перейти" OnClientClick="return replayGo(this);" />
            <img id="Img1" runat="server" alt="&lt;&lt;" />
            <img id="PlayButtonRightToolbarImage" runat="server" alt="&gt;" title="Воспроизвести" onclick="videoGrid.replayCommand('start');" />
            <img id="StopButtonRightToolbarImage" runat="server" alt="||" title="Пауза" onclick="videoGrid.replayCommand('stop');" />
            <img id="Img2" runat="server" alt="&gt;&gt;" />
            <asp:Label ID="Label7" runat="server" Text="Качество" />
            <asp:Label ID="Label1" runat="server" Text="Качество:" />
            <asp:DropDownList ID="QualityRightToolbarCombobox" runat="server" CssClass="QualityList" />
            <asp:Label ID="Label2" runat="server" Text="Кадров/с:" />
            <asp:DropDownList ID="FpsRightToolbarCombobox" runat="server" CssClass="FpsList" />
            <asp:Button ID="Button2" runat="server" Text="Применить" OnClientClick="videoGrid.applyQuality(this); return false;" />
        </div>
        <div class="Toolbar PortraitFooterToolbar">
            <img id="Img9" runat="server" alt="&lt;&lt;" />
            <img id="PlayButtonPortraitFooterToolbarImage" runat="server" alt="&gt;" title="Воспроизвести" onclick="videoGrid.replayCommand('start');" />
            <img id="StopButtonPortraitFooterToolbarImage" runat="server" alt="||" title="Пауза" onclick="videoGrid.replayCommand('stop');" />
            <img id="Img12" runat="server" alt="&gt;&gt;" />
            <asp:Label ID="Label6" runat="server" Text="Время:" />
            <uc:DateTimeControl ID="DateTimeControl2" runat="server" />
            <asp:Button ID="PortraitFooterGoButton" runat="server" Text="Перейти" OnClientClick="return replayGo(this);" />
            <asp:Label ID="QualityOptionLabel" runat="server" Text="Качество:" />
            <asp:DropDownList ID="QualityPortraitFooterToolbarCombobox" runat="server" CssClass="QualityList" />
            <asp:Label ID="RateLimitationLabel" runat="server" Text="Кадров/с:" />
            <asp:DropDownList ID="FpsPortraitFooterToolbarCombobox" runat="server" CssClass="FpsList" />
            <asp:Button ID="ButtonApply0" runat="server" Text="Применить" OnClientClick="videoGrid.applyQuality(this); return false;" />
        </div>
        <div class="Toolbar FooterToolbar">
            <img id="Img4" runat="server" alt="&lt;&lt;" />
            <img id="PlayButtonFooterToolbarImage" runat="server" alt="&gt;" title="Воспроизвести" onclick="videoGrid.replayCommand('start');" />
            <img id="StopButtonFooterToolbarImage" runat="server" alt="||" title="Пауза" onclick="videoGrid.replayCommand('stop');" />
            <img id="Img7" runat="server" alt="&gt;&gt;" />
            <asp:Label ID="Label5" runat="server" Text="Время:" />
            <uc:DateTimeControl ID="DateTimeControl1" runat="server" />
            <asp:Button ID="GoButton" runat="server" Text="Перейти" OnClientClick="return replayGo(this);" />
            <asp:Label ID="Label3" runat="server" Text="Качество:" />
            <asp:DropDownList ID="QualityFooterToolbarCombobox" runat="server" CssClass="QualityList" />
            <asp:Label ID="Label4" runat="server" Text="Кадров/с:" />
            <asp:DropDownList ID="FpsFooterToolbarCombobox" runat="server" CssClass="FpsList" />
            <asp:Button ID="Button1" runat="server" Text="Применить" OnClientClick="videoGrid.applyQuality(this); return false;" />
        </div>
        <script type="text/javascript">
            videoGridNames.replayTime = '<%= DateTimeControl1.SelectedTime %>';
            videoGrid = new VideoGrid(document.getElementById('<%= ReplayProfile.ClientID %>').value, '', true, <%= IsCameraTitleVisible ? "true" : "false" %>, videoGridNames);
            // Moves the replay to the time of the date-time control beside the button.
            function replayGo(button) {
                videoGrid.replayCommand('stop', button.parentNode.getElementsByTagName('input')[0].value);
                return false;
            }
        </script>
    </form>
</body>
</html>
