<%@ Control Language="C#" %>
<w:GroupArea ID="gaRateCodeCategory" runat="server" GroupingText="Rate Code Category">
  <w:EditBox ID="ebRateCodeCategory" runat="server" Label="Category name" Bind="RateCodeCategory.CategoryName" Required="true" />
</w:GroupArea>
