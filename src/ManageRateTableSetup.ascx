<%@ Control Language="C#" %>
<w:GroupArea ID="gaRateTableSetupDetail" runat="server" GroupingText="Rate Table Setup">
  <w:EditBox ID="ebEffectiveDate" runat="server" Label="Effective date" Bind="RateTableSetup.EffectiveDate" Required="true" />
  <w:CheckBox ID="chkProrate" runat="server" Text="Prorate" Bind="RateTableSetup.IsProrated" ClickRule="OnClickChkProrate" />
  <w:CheckBox ID="cbOverAge" runat="server" Text="Apply miscellaneous charge" Bind="RateTableSetup.UseOverage" />
  <w:DropDownBox ID="cboUseForProrating" runat="server" Label="Prorate by" Bind="RateTableSetup.UseForProrating" ChangeRule="onSelectCboProrating" />
  <w:EditBox ID="ebStandardCycleDays" runat="server" Label="Cycle days" Bind="RateTableSetup.CycleDays" />
  <w:EditBox ID="ebFinalCycleDays" runat="server" Label="Final cycle days" Bind="RateTableSetup.FinalCycleDays" />
  <w:EditBox ID="ebFormula" runat="server" Label="Final formula" Bind="RateTableSetup.Formula.HandlerDisplayName" />
  <w:Button ID="btnFormula" runat="server" Text="Formulas..." Rule="OnClickFormulaPopup" />
  <w:CheckBox ID="chkFormulaLast" runat="server" Text="Apply the final formula last" Bind="RateTableSetup.FormulaLast" />
  <w:EditBox ID="ebMinimum" runat="server" Label="Minimum charge" Bind="RateTableSetup.MinimumCharge" />
  <w:EditBox ID="ebMaximum" runat="server" Label="Maximum charge" Bind="RateTableSetup.MaximumCharge" />
</w:GroupArea>
