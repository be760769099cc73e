<%@ Page Language="C#" Inherits="Welririx.Resources.RateTable.RateTableSelectDetail" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Select Rate Table Details</title></head>
<body>
<form id="frmRateTableSelectDetail" runat="server">
  <w:GroupArea ID="gaNodeInfo" runat="server">
    <w:Grid ID="gdNodeInfo" runat="server" SelectMode="Multi" />
  </w:GroupArea>
  <w:NavigationBar ID="nbNodeInfo" runat="server">
    <w:Button ID="button1" runat="server" Text="Save" Rule="DefaultSelectRule" />
    <w:Button ID="button2" runat="server" Text="Refresh" Rule="DefaultLoadRule" />
    <w:Button ID="button3" runat="server" Text="Close" Rule="DefaultCloseRule" />
  </w:NavigationBar>
</form>
</body>
</html>
