<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Clone Rate Table Detail</title></head>
<body>
<form id="frmRateTableDetailClonePopup" runat="server">
  <w:GroupArea ID="gaCloneRateTableDetail" runat="server">
    <w:EditBox ID="ebNewEffectiveDate" runat="server" Label="New effective date" Bind="RateTableDetail.NewEffectiveDate" Required="true" LabelOffset="150" Width="100" />
  </w:GroupArea>
  <w:NavigationBar ID="nbButtons" runat="server">
    <w:Button ID="btnSave" runat="server" Text="Save" Rule="DefaultSaveRule" />
    <w:Button ID="btnCancel" runat="server" Text="Cancel" Rule="DefaultCloseRule" />
  </w:NavigationBar>
</form>
</body>
</html>
