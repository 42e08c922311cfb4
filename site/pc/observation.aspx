<%@ Page Language="C#" Inherits="Observation" EnableEventValidation="false" ValidateRequest="false" %>
<%@ Register TagPrefix="uc" TagName="PageSelector" Src="PageSelector.ascx" %>
<%@ Register TagPrefix="uc" TagName="VideoGridControl" Src="VideoGridControl.ascx" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title><%= Resources.Resources.PageSelector_NavigateToObservation %></title>
    <script type="text/javascript" src="../ClientSideCode/VideoGrid.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="ObservationProfile" runat="server" />
        <uc:PageSelector ID="PageSelector1" runat="server" SelectedMode="Translation" ShowGridModesBotton="true" ShowSourceSelectorButton="true" ShowQualityButton="true" />
        <uc:VideoGridControl ID="VideoGridControl1" runat="server" />
        <div class="Toolbar">
            <asp:Button ID="CaptureButton" runat="server" Text="Захватить камеру" OnClientClick="return false;" />
            <asp:Button ID="AutoFocus" runat="server" Text="Автофокус" OnClientClick="return false;" />
            <asp:Button ID="AutoFocusDisabled" runat="server" Text="Автофокус" Enabled="false" />
            <asp:Label ID="ActionTypeLabel" runat="server" Text="Действие:" />
            <asp:DropDownList ID="ModeDropDownList0" runat="server">
                <asp:ListItem Value="0" Text="Позиция" />
                <asp:ListItem Value="1" Text="Патрулирование" />
            </asp:DropDownList>
            <asp:Label ID="PresetNumberLabel" runat="server" Text="Номер позиции:" />
            <asp:DropDownList ID="PresetEditTextBox0" runat="server" />
            <asp:DropDownList ID="PresetEditTextBox1" runat="server" />
            <asp:DropDownList ID="PresetEditTextBox2" runat="server" />
            <asp:Button ID="StartButton0" runat="server" Text="Старт" OnClientClick="return false;" />
            <asp:Button ID="StopButton0" runat="server" Text="Стоп" OnClientClick="return false;" />
            <asp:Button ID="StartButtonDisabled0" runat="server" Text="Старт" Enabled="false" />
            <asp:Button ID="StopButtonDisabled0" runat="server" Text="Стоп" Enabled="false" />
        </div>
        <div class="Toolbar">
            <asp:Label ID="Label1" runat="server" Text="Качество" />
            <asp:Label ID="QualityOptionLabel" runat="server" Text="Качество:" />
            <asp:DropDownList ID="QualityCombobox" runat="server" CssClass="QualityList" />
            <asp:Label ID="RateLimitationLabel" runat="server" Text="Ограничение частоты кадров:" />
            <asp:DropDownList ID="FpsCombobox" runat="server" CssClass="FpsList" />
            <asp:Button ID="ButtonApply0" runat="server" Text="Применить" OnClientClick="videoGrid.applyQuality(this); return false;" />
        </div>
        <script type="text/javascript">
            videoGrid = new VideoGrid(document.getElementById('<%= ObservationProfile.ClientID %>').value, '<%= SelectedListName %>', false, <%= IsCameraTitleVisible ? "true" : "false" %>, videoGridNames);
        </script>
    </form>
</body>
</html>
