<%@ Control Language="C#" Inherits="VideoGridControl" %>
<div id="VideoControlSlot" runat="server" class="VideoGrid"></div>
<script type="text/javascript">
    var videoGridNames = {
        qualities: { Low: '<%= Resources.Resources.QualityType_Low %>', AboveLow: '<%= Resources.Resources.QualityType_AboveLow %>', Medium: '<%= Resources.Resources.QualityType_Medium %>',
            AboveMedium: '<%= Resources.Resources.QualityType_AboveMedium %>', High: '<%= Resources.Resources.QualityType_High %>', Best: '<%= Resources.Resources.QualityType_Best %>' },
        fps: { 1: '<%= Resources.Resources.FPS_1 %>', 3: '<%= Resources.Resources.FPS_3 %>', 6: '<%= Resources.Resources.FPS_6 %>', 12: '<%= Resources.Resources.FPS_12 %>', 25: '<%= Resources.Resources.FPS_25 %>' },
        select: '<%= Resources.Resources.SelectCameraTitle %>'
    };
</script>
