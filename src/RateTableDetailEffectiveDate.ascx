<%@ Control Language="C#" Inherits="Welririx.Resources.RateTable.RateTableDetailEffectiveDate" %>
<w:GroupArea ID="gaRateTableDetailEffectiveDate" runat="server">
  <w:EditBox ID="ebEffectiveDate" runat="server" Label="Effective date" Bind="RateTableDetail.EffectiveDate" />
</w:GroupArea>
