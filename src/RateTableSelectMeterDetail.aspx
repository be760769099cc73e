<%@ Page Language="C#" Inherits="Welririx.Resources.RateTable.RateTableSelectMeterDetail" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Select Meter Sizes</title></head>
<body>
<form id="Form1" runat="server">
  <w:GroupArea ID="gaNodeInfo" runat="server">
    <w:CheckBox ID="cbShowExpired" runat="server" Text="Show expired" ClickRule="OnClickShowExpired" />
    <w:CheckBox ID="cbShowFuture" runat="server" Text="Show future" ClickRule="OnClickShowFuture" />
    <w:Grid ID="gdNodeInfo" runat="server" SelectMode="Multi" />
  </w:GroupArea>
  <w:NavigationBar ID="nbNodeInfo" runat="server">
    <w:Button ID="btnAddMeterSize" runat="server" Text="Add Meter Size" Rule="OnClickAddMeterSize" />
    <w:Button ID="btnSave" runat="server" Text="Save" Rule="DefaultSelectRule" />
    <w:Button ID="btnRefresh" runat="server" Text="Refresh" Rule="DefaultLoadRule" />
    <w:Button ID="btnClose" runat="server" Text="Close" Rule="DefaultCloseRule" />
  </w:NavigationBar>
</form>
</body>
</html>
