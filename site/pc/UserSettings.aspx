<%@ Page Language="C#" Inherits="UserSettings" %>
<%@ Register TagPrefix="uc" TagName="PageSelector" Src="PageSelector.ascx" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title><%= Resources.Resources.Userprofile_aspx_SettingsTitle %></title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="OverwriteSettingsField" runat="server" Value="true" />
        <asp:HiddenField ID="HiddenField1" runat="server" />
        <uc:PageSelector ID="PageSelector1" runat="server" SelectedMode="Setup" />
        <h3><asp:Label ID="TitleLabel" runat="server" Text="Настройки пользователя" /></h3>
        <p><asp:Label ID="StartPageLabel" runat="server" Text="Стартовая страница:" />
            <asp:RadioButtonList ID="ModeFirstRadioButtonList" runat="server">
                <asp:ListItem Value="Translation" Text="Наблюдение" />
                <asp:ListItem Value="Replay" Text="Воспроизведение" />
                <asp:ListItem Value="UserCommands" Text="Команды пользователя" />
                <asp:ListItem Value="Events" Text="Журнал событий" />
                <asp:ListItem Value="LastSelected" Text="Последняя открытая страница" />
            </asp:RadioButtonList></p>
        <p><asp:Label ID="ELRowCountTitle" runat="server" Text="Количество строк журнала на странице:" />
            <asp:DropDownList ID="ELRowCountList" runat="server">
                <asp:ListItem>10</asp:ListItem>
                <asp:ListItem>15</asp:ListItem>
                <asp:ListItem>20</asp:ListItem>
                <asp:ListItem>30</asp:ListItem>
                <asp:ListItem>50</asp:ListItem>
            </asp:DropDownList></p>
        <p><asp:CheckBox ID="UseIndividualSettingsCheckBox" runat="server" onclick="isDirty = true;" ToolTip="Настройки сохраняются только для этого компьютера" />
            <asp:Label ID="Label1" runat="server" Text="Использовать индивидуальный профиль" /></p>
        <p><asp:Label ID="DesignLabel" runat="server" Text="Оформление:" />
            <asp:DropDownList ID="DesignSelectorDropDownList" runat="server">
                <asp:ListItem Value="Auto" Text="Автоматически" />
                <asp:ListItem Value="Pc" Text="Компьютер" />
                <asp:ListItem Value="Mobile" Text="Мобильное устройство" />
            </asp:DropDownList></p>
        <p><asp:CheckBox ID="IsCameraTitleVisibleCheckBox" runat="server" onclick="isDirty = true;" />
            <asp:Label ID="Label2" runat="server" Text="Показывать название видеокамеры" /></p>
        <asp:Button ID="DefaultsButton" runat="server" Text="По умолчанию" OnClientClick="setDefaults(); return false;" />
        <asp:Button ID="SaveButton" runat="server" Text="Сохранить" OnClick="SaveButton_Click" />
    </form>
    <script type="text/javascript">
        var isDirty = false;

        // Puts the settings a new profile starts with into the form; Save keeps them.
        function setDefaults() {
            document.getElementById('ModeFirstRadioButtonList_0').checked = true;
            document.getElementById('ELRowCountList').value = '15';
            document.getElementById('DesignSelectorDropDownList').value = 'Auto';
            document.getElementById('UseIndividualSettingsCheckBox').checked = true;
            document.getElementById('IsCameraTitleVisibleCheckBox').checked = true;
            isDirty = true;
        }

        // Leaving for another page with unsaved changes asks whether to save them: either way the
        // form is posted with the answer and the page to go to next.
        addEvent(document, 'click', function (event) {
            var link = event.target.closest('.PageSelector a[href$=".aspx"]');
            if (!link || !isDirty) return;
            event.preventDefault();
            document.getElementById('OverwriteSettingsField').value = String(confirm('<%= Resources.Resources.Userprofile_js_SavePrompt %>'));
            document.getElementById('HiddenField1').value = link.getAttribute('href');
            document.getElementById('SaveButton').click();
        });
    </script>
</body>
</html>
