<%@ Page Language="C#" Inherits="UserCommands" %>
<%@ Register TagPrefix="uc" TagName="PageSelector" Src="PageSelector.ascx" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title><%= Resources.Resources.PageSelector_NavigateToCommands %></title>
    <style type="text/css">
        @media (min-width: 700px) { .PortraitCommands { display: none; } }
        @media (max-width: 699px) { .LandscapeCommands { display: none; } }
    </style>
</head>
<body>
    <form id="form1" runat="server">
        <uc:PageSelector ID="PageSelector1" runat="server" SelectedMode="UserCommands" />
        <asp:Label ID="Label1" runat="server" Text="Команды пользователя" />
        <asp:Label ID="ErrorLabel" runat="server" CssClass="Error" />
        <asp:Table ID="Table1" runat="server" CssClass="LandscapeCommands" />
        <asp:Table ID="Table2" runat="server" CssClass="PortraitCommands" />
        <asp:Label ID="Label2" runat="server" Text="Отправленные команды" />
        <div id="CommandHistoryList"></div>
    </form>
    <script type="text/javascript">
        // Sends a user command through SourceCommandHandler and lists it with the status text, or
        // with the error the handler answers.
        var commandHistory = {
            addCommand: function (guid, name, statusText) {
                var line = document.createElement('div');
                document.getElementById('CommandHistoryList').appendChild(line);
                var request = new XMLHttpRequest();
                request.open('GET', 'SourceCommandHandler.ashx?usercommand=' + encodeURIComponent(guid) + '&t=' + new Date().getTime());
                request.onload = function () {
                    var error = request.responseText.indexOf('Error:') === 0;
                    line.textContent = name + ': ' + (error ? request.responseText.substring(6) : statusText);
                };
                request.send();
            }
        };
    </script>
</body>
</html>
