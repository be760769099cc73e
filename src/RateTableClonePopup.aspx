<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Clone Rate Table</title></head>
<body>
<form id="frmRateTableClonePopup" runat="server">
  <w:GroupArea ID="gaCloneRateTable" runat="server">
    <w:EditBox ID="ebNewEffectiveDate" runat="server" Label="New effective date" Bind="RateTableSetup.NewEffectiveDate" Required="true" LabelOffset="150" Width="100" />
    <w:EditBox ID="ebPercentIncrease" runat="server" Label="Percent increase" Bind="RateTableSetup.PercentIncrease" Required="true" LabelOffset="150" Width="100" />
    <w:EditBox ID="ebDecimalPlaces" runat="server" Label="Decimal places" Bind="RateTableSetup.DecimalPlaces" Required="true" LabelOffset="150" Width="100" />
  </w:GroupArea>
  <w:NavigationBar ID="nbButtons" runat="server">
    <w:Button ID="btnSave" runat="server" Text="Save" Rule="DefaultSaveRule" />
    <w:Button ID="btnCancel" runat="server" Text="Cancel" Rule="DefaultCloseRule" />
  </w:NavigationBar>
</form>
</body>
</html>
