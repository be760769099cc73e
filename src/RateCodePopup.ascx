<%@ Control Language="C#" %>
<w:GroupArea ID="gaSearchCriteria" runat="server" GroupingText="Rate Codes">
  <w:EditBox ID="ebRateCode" runat="server" Label="Rate code" />
  <w:EditBox ID="ebDescription" runat="server" Label="Description" />
  <w:Button ID="btnSearch" runat="server" Text="Search" Rule="PerformSearch" />
</w:GroupArea>
<w:Grid ID="gdSearchResults" runat="server" KeyColumn="RateCodeKey" SelectMode="Single" DblClickRule="DefaultSelectRule"
  ColumnList="RateCode=Rate Code;Description=Description;CodeType=Type" />
<w:NavigationBar ID="nbSearch" runat="server">
  <w:Button ID="btnSelect" runat="server" Text="Select" Rule="DefaultSelectRule" />
  <w:Button ID="btnClose" runat="server" Text="Close" Rule="DefaultCloseRule" />
</w:NavigationBar>
