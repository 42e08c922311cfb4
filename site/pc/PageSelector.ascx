<%@ Control Language="C#" Inherits="PageSelector" %>
<div class="PageSelector">
    <a href="observation.aspx"><%= Resources.Resources.PageSelector_NavigateToObservation %></a>
    <a href="Replay.aspx"><%= Resources.Resources.PageSelector_NavigateToPlayback %></a>
    <a href="UserCommands.aspx"><%= Resources.Resources.PageSelector_NavigateToCommands %></a>
    <a href="EventList.aspx"><%= Resources.Resources.PageSelector_NavigateToEventList %></a>
    <a href="UserSettings.aspx"><%= Resources.Resources.PageSelector_NavigateToUserSettings %></a>
    <asp:LinkButton ID="LogoutButton" runat="server" OnClick="LogoutButton_Click"><%= Resources.Resources.PageSelector_Logout %></asp:LinkButton>
</div>
