<%@ Control Language="C#" Inherits="RateTableApplet.RateTableDetailRecurringType" %>
<w:GroupArea ID="gaDateRange" runat="server">
  <w:EditBox ID="ebEffectiveDate" runat="server" Label="Effective from" FormatType="MonthDay" MaskFormat="##/##" Width="60" />
  <w:EditBox ID="ebEffectiveToDate" runat="server" Label="to" FormatType="MonthDay" MaskFormat="##/##" Width="60" />
</w:GroupArea>
