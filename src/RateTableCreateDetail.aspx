<%@ Page Language="C#" Inherits="Welririx.Resources.RateTable.RateTableCreateDetail" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Create Rate Table Detail</title></head>
<body>
<form id="frmRateTableCreateDetail" runat="server">
  <w:GroupArea ID="gaCreateNewRateDetail" runat="server">
    <w:Grid ID="gdCommonSource" runat="server" SelectMode="Single" SelectRule="OnSelectCommonSourceGrid" ColumnList="gcCommonSource=Common Source" />
    <w:Label ID="lblOtherTable" runat="server" />
    <w:EditBox ID="ebOtherTable" runat="server" ReadOnly="true" />
    <w:Button ID="btnOtherTable" runat="server" Text="..." Rule="OnClickOtherTablePopup" />
    <span class="w-field"><w:Label ID="lblRateType" runat="server" Text="Rate type" CssClass="w-label" /><w:DropDownBox ID="cboRateType" runat="server" Bind="RateTableDetail.RateType" ChangeRule="OnSelectRateType" /></span>
    <w:CheckBox ID="cbRangeValue" runat="server" Text="Range value" Bind="RateTableDetail.RangeValue" ClickRule="OnClickRangeValue" />
    <w:CheckBox ID="cbInheritFromParent" runat="server" Text="Inherit from parent" ClickRule="OnClickInherentFromParent" />
    <w:DropDownBox ID="ddParentValue" runat="server" Label="Parent value" />
    <w:CheckBox ID="cbRecurring" runat="server" Text="Recurring" Bind="RateTableDetail.IsRecurring" ClickRule="OnChangeRecurringSelection" />
    <w:UserControlContainer ID="uccEffectiveDate" runat="server" />
    <w:CheckBox ID="cbProrate" runat="server" Text="Prorate" ClickRule="OnClickChkProrate" />
    <w:CheckBox ID="cbOverAge" runat="server" Text="Apply miscellaneous charge" Bind="RateTableDetail.UseOverage" />
    <w:CheckBox ID="chkRoundUp" runat="server" Text="Round up" Bind="RateTableDetail.RoundUp" />
    <w:DropDownBox ID="cboUseForProrating" runat="server" Label="Prorate by" Bind="RateTableDetail.UseForProrating" ChangeRule="onSelectCboProrating">
      <asp:ListItem Value="CycleDays">CycleDays</asp:ListItem>
    </w:DropDownBox>
    <w:EditBox ID="ebCycleDays" runat="server" Label="Cycle days" Bind="RateTableDetail.CycleDays" />
    <w:EditBox ID="ebFinalCycleDays" runat="server" Label="Final cycle days" Bind="RateTableDetail.FinalCycleDays" />
  </w:GroupArea>
  <w:NavigationBar ID="nbCreateNewRateDetail" runat="server">
    <w:Button ID="btnSave" runat="server" Text="Save" Rule="DefaultSaveRule" />
    <w:Button ID="btnCancel" runat="server" Text="Cancel" Rule="DefaultCloseRule" />
  </w:NavigationBar>
</form>
</body>
</html>
