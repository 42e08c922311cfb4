<%@ Control Language="C#" Inherits="DateTimeControl" %>
<span class="DateTimeControl">
    <asp:HyperLink ID="HyperLink1" runat="server"><asp:TextBox ID="TextBoxDateTime" runat="server" /></asp:HyperLink>
    <asp:HyperLink ID="ShowCalendarButton" runat="server" ToolTip="Выбрать дату">...</asp:HyperLink>
    <asp:Panel ID="Panel1" runat="server" CssClass="CalendarPanel" style="display: none; position: absolute; background: white; border: 1px solid gray; padding: 4px;">
        <table id="table2" runat="server"><tr><td></td></tr></table>
        <div>
            <asp:Label ID="Label1" runat="server" Text="Часы:" /> <asp:DropDownList ID="HoursList0" runat="server" />
            <asp:Label ID="Label2" runat="server" Text="Минуты:" /> <asp:DropDownList ID="MinList0" runat="server" />
            <asp:DropDownList ID="SecList0" runat="server" />
            <asp:Button ID="SetCurrentTimeButton0" runat="server" Text="Сейчас" />
            <asp:Button ID="OkButton0" runat="server" Text="OK" />
            <asp:Button ID="CancelButton0" runat="server" Text="Отмена" />
        </div>
        <div style="display: none;">
            <asp:Label ID="Label3" runat="server" Text="Часы:" /> <asp:DropDownList ID="HoursList1" runat="server" />
            <asp:Label ID="Label4" runat="server" Text="Минуты:" /> <asp:DropDownList ID="MinList1" runat="server" />
            <asp:Label ID="Label5" runat="server" Text="Секунды:" /> <asp:DropDownList ID="SecList1" runat="server" />
            <asp:Button ID="SetCurrentTimeButton1" runat="server" Text="Сейчас" />
            <asp:Button ID="OkButton1" runat="server" Text="OK" />
            <asp:Button ID="CancelButton1" runat="server" Text="Отмена" />
        </div>
    </asp:Panel>
</span>
