<%@ Page Language="C#" Inherits="EventList" %>
<%@ Register TagPrefix="uc" TagName="PageSelector" Src="PageSelector.ascx" %>
<%@ Register TagPrefix="uc" TagName="DateTimeControl" Src="DateTimeControl.ascx" %>
<%@ Register TagPrefix="alrovel" Namespace="Alrovel" Assembly="Alrovel" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title><%= Resources.Resources.PageSelector_NavigateToEventList %></title>
    <style type="text/css">
        .UnsortedImage { display: none; }
        .SortAscImage, .SortDescImage { width: 0; height: 0; border: 5px solid transparent; }
        .SortAscImage { border-bottom-color: black; }
        .SortDescImage { border-top-color: black; }
    </style>
</head>
<body>
    <form id="form1" runat="server">
        <uc:PageSelector ID="PageSelector1" runat="server" SelectedMode="Events" />
        <div class="Toolbar">
            <asp:Label ID="Label3" runat="server" Text="Компьютер:" />
            <asp:DropDownList ID="DropDownList1" runat="server" DataTextField="Name" DataValueField="Guid" />
            <asp:Label ID="Label1" runat="server" Text="С:" />
            <uc:DateTimeControl ID="DateTimeLeft" runat="server" />
            <asp:Label ID="Label2" runat="server" Text="По:" />
            <uc:DateTimeControl ID="DateTimeRight" runat="server" />
            <asp:Label ID="Label4" runat="server" Text="Тип события:" />
            <asp:DropDownList ID="EventTypeFilterList" runat="server" DataTextField="Name" DataValueField="Value" />
            <asp:Button ID="ApplyButton" runat="server" Text="Применить" OnClick="ButtonApply_Click" />
        </div>
        <asp:HiddenField ID="RequestIdField" runat="server" />
        <asp:HiddenField ID="OldRequestIdField" runat="server" />
        <asp:HiddenField ID="RecordsCountField" runat="server" />
        <asp:ListView ID="ListView1" runat="server" DataSourceID="ObjectDataSource1" OnDataBound="ListView1_DataBound">
            <LayoutTemplate>
                <asp:Label ID="ErrorLable" runat="server" CssClass="Error" />
                <table class="EventList">
                    <tr>
                        <th><asp:LinkButton runat="server" CommandName="MySort" CommandArgument="SortByNumber" OnCommand="OnCommand">№</asp:LinkButton>
                            <asp:Image ID="SortByNumberImage" runat="server" ImageUrl="../pics/trans.gif" CssClass="UnsortedImage" /></th>
                        <th><asp:LinkButton runat="server" CommandName="MySort" CommandArgument="SortByType" OnCommand="OnCommand"><%= Resources.Resources.EventList_aspx_LayoutTemplate_EventType %></asp:LinkButton>
                            <asp:Image ID="SortByEventTypeImage" runat="server" ImageUrl="../pics/trans.gif" CssClass="UnsortedImage" /></th>
                        <th><asp:LinkButton runat="server" CommandName="MySort" CommandArgument="SortByDate" OnCommand="OnCommand"><%= Resources.Resources.EventList_aspx_LayoutTemplate_Date %></asp:LinkButton>
                            <asp:Image ID="SortByDateImage" runat="server" ImageUrl="../pics/trans.gif" CssClass="UnsortedImage" /></th>
                        <th><asp:LinkButton runat="server" CommandName="MySort" CommandArgument="SortByDescription" OnCommand="OnCommand"><%= Resources.Resources.EventList_aspx_LayoutTemplate_Desc %></asp:LinkButton>
                            <asp:Image ID="SortByDescriptionImage" runat="server" ImageUrl="../pics/trans.gif" CssClass="UnsortedImage" /></th>
                    </tr>
                    <tr id="itemPlaceholder" runat="server" />
                </table>
                <alrovel:PostBackDataPager ID="DataPager1" runat="server" OnInit="DataPager1_OnInit">
                    <Fields>
                        <alrovel:PostBackTemplatePagerField OnPagerCommand="TemplatePagerField_OnPagerCommand">
                            <PagerTemplate>
                                <asp:LinkButton runat="server" CommandName="First"><%= Resources.Resources.EventList_FirstPageText %></asp:LinkButton>
                                <asp:LinkButton ID="PrevButton" runat="server" CommandName="Prev" Text="&lt;&lt;" />
                                <asp:Repeater ID="repFooter" runat="server" OnItemCommand="repFooter_ItemCommand">
                                    <ItemTemplate>
                                        <asp:LinkButton runat="server" CommandName="ChangePage" CommandArgument='<%# Eval("Number") %>' Text='<%# Eval("Text") %>' ForeColor='<%# (System.Drawing.Color)Eval("Color") %>' />
                                    </ItemTemplate>
                                </asp:Repeater>
                                <asp:LinkButton ID="NextButton" runat="server" CommandName="Next" Text="&gt;&gt;" />
                                <asp:LinkButton runat="server" CommandName="Last"><%= Resources.Resources.EventList_LastPageText %></asp:LinkButton>
                            </PagerTemplate>
                        </alrovel:PostBackTemplatePagerField>
                    </Fields>
                </alrovel:PostBackDataPager>
            </LayoutTemplate>
            <ItemTemplate>
                <tr class="EventRecord">
                    <td><%# Eval("ID") %></td>
                    <td><%# Eval("EventType") %></td>
                    <td><%# Eval("Date") %></td>
                    <td><%# Eval("Description") %></td>
                </tr>
            </ItemTemplate>
            <EmptyDataTemplate>
                <asp:Label ID="ErrorLable" runat="server" CssClass="Error" />
                <p class="EmptyList"><%= Resources.Resources.EventsList_EmptyList %></p>
            </EmptyDataTemplate>
        </asp:ListView>
        <alrovel:PostBackObjectDataSource ID="ObjectDataSource1" runat="server" TypeName="SimpleBusinesObject" SelectMethod="Select" SelectCountMethod="SelectCount" EnablePaging="true">
            <SelectParameters>
                <asp:ControlParameter Name="allRecordsCountValue" ControlID="RecordsCountField" PropertyName="Value" />
                <asp:ControlParameter Name="requestIdValue" ControlID="RequestIdField" PropertyName="Value" />
                <asp:ProfileParameter Name="userName" PropertyName="UserName" />
                <asp:SessionParameter Name="password" SessionField="Password" />
                <asp:Parameter Name="webService" />
            </SelectParameters>
        </alrovel:PostBackObjectDataSource>
    </form>
</body>
</html>
