<%@ Control Language="C#" %>
<w:GroupArea ID="gaRateCodeDetails" runat="server" GroupingText="Rate Code">
  <w:EditBox ID="ebRateCode" runat="server" Label="Rate code" Bind="RateCode.RateCode" Required="true" />
  <w:EditBox ID="ebDescription" runat="server" Label="Description" Bind="RateCode.Description" Width="300" />
  <w:DropDownBox ID="ddbCategory" runat="server" Label="Category" />
</w:GroupArea>
