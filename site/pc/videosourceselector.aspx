<%@ Page Language="C#" Inherits="VideoSourceSelector" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title><%= Resources.Resources.SelectSources %></title>
</head>
<body>
    <form id="form1" runat="server">
        <a href="javascript:history.back()"><img id="VideoSourceSelector_CloseButton" runat="server" alt="×" /></a>
        <%= Resources.Resources.SelectCameraTitle %>
        <asp:HiddenField ID="ComputersCount" runat="server" />
        <table id="ErrorTable" runat="server"><tr><td><asp:Label ID="ErrorMessage" runat="server" /></td></tr></table>
        <asp:Table ID="ContentTable" runat="server" Width="100%" />
    </form>
    <script type="text/javascript">
        // Shows or hides the cameras of a computer.
        function expandItem(itemNumber) {
            var expanded = document.getElementById('expandedStateField_' + itemNumber);
            var show = expanded.value !== 'true';
            expanded.value = String(show);
            document.getElementById('ComputerBody_' + itemNumber).style.display = show ? '' : 'none';
            document.getElementById('expandButton_' + itemNumber).style.display = show ? 'none' : 'inline';
            document.getElementById('collapseButton_' + itemNumber).style.display = show ? 'inline' : 'none';
        }

        // Puts the chosen camera into the window that the page opening the selector asked for,
        // and goes back to that page.
        function onCellClick(itemNumber, selectSourceWithRecords) {
            var sourceId = document.getElementById('sourceData_' + itemNumber).value;
            if (!sourceId) return;
            var query = new URLSearchParams(location.search);
            var request = new XMLHttpRequest();
            request.open('GET', 'SourceListCommandHandler.ashx?command=addsource&sourceId=' + encodeURIComponent(sourceId) +
                '&isReplay=' + (selectSourceWithRecords === 'True') + '&listName=' + query.get('listName') + '&windowNumber=' + query.get('windowNumber'));
            request.onload = function () {
                if (request.responseText.indexOf('Error:') === 0) alert(request.responseText.substring(6));
                else location.href = selectSourceWithRecords === 'True' ? 'Replay.aspx' : 'observation.aspx';
            };
            request.send();
        }
    </script>
</body>
</html>
