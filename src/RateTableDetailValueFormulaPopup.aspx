<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Formula</title></head>
<body>
<form id="frmRateTableDetailValueFormulaPopup" runat="server">
  <w:Grid ID="grdFormula" runat="server" KeyColumn="gcIntName" SelectMode="Single" DblClickRule="OnDblClickFormulaGrid"
    EditRule="OnClickEditFormula" DeleteRule="OnClickDeleteFormula" ColumnList="gcDispName=Formula" />
  <w:NavigationBar ID="nbFormula" runat="server">
    <w:Button ID="btnNew" runat="server" Text="New" Rule="OnClickNewFormula" />
    <w:Button ID="btnSelect" runat="server" Text="Select" Rule="OnNavigationSelect" />
    <w:Button ID="btnCancel" runat="server" Text="Cancel" Rule="DefaultCloseRule" />
  </w:NavigationBar>
</form>
</body>
</html>
