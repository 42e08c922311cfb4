<%@ Page Language="C#" Inherits="Login" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title><%= Resources.Resources.Login_aspx_LoginButtonCaption %></title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Login ID="Login2" runat="server" OnAuthenticate="Login2_Authenticate1" OnLoggedIn="Login2_LoggedIn1" OnLoginError="Login2_LoginError1">
            <LayoutTemplate>
                <asp:Panel ID="FailurePanel" runat="server"><asp:Literal ID="ErrorLiteral" runat="server" /></asp:Panel>
                <p><%= Resources.Resources.Login_aspx_LoginLabel %> <asp:TextBox ID="UserName" runat="server" /></p>
                <p><%= Resources.Resources.Login_aspx_PasswordLabel %> <asp:TextBox ID="Password" runat="server" TextMode="Password" /></p>
                <p><asp:CheckBox ID="RememberMe" runat="server" /> <%= Resources.Resources.Login_aspx_LogonAutomaticallyCheckBoxText %></p>
                <asp:Button ID="LoginButton" runat="server" CommandName="Login" Text="OK" />
            </LayoutTemplate>
        </asp:Login>
    </form>
    <script type="text/javascript">
        document.getElementById('<%= FailurePanelId %>').style.display = '<%= FailMessageExist ? "block" : "none" %>';
    </script>
</body>
</html>
