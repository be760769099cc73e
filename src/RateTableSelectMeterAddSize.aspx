<%@ Page Language="C#" Inherits="Welririx.Resources.RateTable.RateTableSelectMeterAddSize" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Add Meter Size</title></head>
<body>
<form id="form1" runat="server">
  <w:GroupArea ID="gaNodeInfo" runat="server">
    <w:EditBox ID="ebSize" runat="server" Label="Size" Required="true" LabelOffset="110" />
    <w:DropDownBox ID="ebCompType" runat="server" Label="Type" />
    <w:EditBox ID="ebEffectiveDate" runat="server" Label="Effective date" Required="true" LabelOffset="110" />
    <w:EditBox ID="ebExpire" runat="server" Label="Expiry date" Required="true" LabelOffset="110" />
  </w:GroupArea>
  <w:NavigationBar ID="nbNewMeterNodeInfo" runat="server">
    <w:Button ID="btnSave" runat="server" Text="Save" Rule="OnSaveNewMeter" />
    <w:Button ID="btnCancel" runat="server" Text="Cancel" Rule="OnCancelNewMeter" />
  </w:NavigationBar>
</form>
</body>
</html>
