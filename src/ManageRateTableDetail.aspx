<%@ Page Language="C#" Inherits="Welririx.Resources.RateTable.ManageRateTableDetail" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Rate Tables</title></head>
<body>
<form id="frmManageRateTableDetail" runat="server">
  <w:NavigationBar ID="NavigationBar1" runat="server">
    <w:Button ID="btnSave" runat="server" Text="Save" Rule="DefaultSaveRule" Enabled="false" />
    <w:Button ID="btnEdit" runat="server" Text="Edit" Rule="InfoEditButtonClicked" Enabled="false" />
    <w:Button ID="btnCancel" runat="server" Text="Cancel" Rule="OnClickCancelNodeInformation" Enabled="false" />
  </w:NavigationBar>
  <w:Splitter ID="Splitter1" runat="server">
    <w:GroupBox ID="GroupBox1" runat="server" GroupingText="Rate Tables">
      <w:EditBox ID="ebSearchContent" runat="server" Label="Search for" />
      <w:DropDownBox ID="ddbSearchBy" runat="server" Label="Search by">
        <asp:ListItem Value="All">All</asp:ListItem>
        <asp:ListItem Value="Category">Category</asp:ListItem>
        <asp:ListItem Value="RateCode">Rate Code</asp:ListItem>
        <asp:ListItem Value="Description">Description</asp:ListItem>
        <asp:ListItem Value="NodeName">Node Name</asp:ListItem>
      </w:DropDownBox>
      <w:Button ID="btnSearch" runat="server" Text="Search" Rule="OnSearch" />
      <w:Button ID="btnSearchClear" runat="server" Text="Clear" Rule="OnSearchClear" />
      <w:Tree ID="trRateTableSetupTree" runat="server" ClickRule="OnClickNode" ExpandRule="OnExpandNode" />
      <w:MenuCommand ID="MenuCommand" runat="server" />
      <w:MenuCommand ID="mcCreateRateTableSetup" runat="server" />
    </w:GroupBox>
    <w:GroupBox ID="GroupBox2" runat="server" GroupingText="Details">
      <w:UserControlContainer ID="uccDetailInfo" runat="server" />
    </w:GroupBox>
  </w:Splitter>
</form>
</body>
</html>
