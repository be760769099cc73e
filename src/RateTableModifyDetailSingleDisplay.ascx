<%@ Control Language="C#" %>
<w:GroupArea ID="gaModifySingleRateTableDetail" runat="server" GroupingText="Rate Table Detail">
  <w:EditBox ID="ebType" runat="server" Label="Rate type" Bind="RateTableDetail.RateType" ReadOnly="true" />
  <w:DropDownBox ID="ddParentValue" runat="server" Label="Parent value" />
  <w:EditBox ID="ebValue" runat="server" Label="Value" Bind="RateTableDetail.Value" />
  <w:EditBox ID="ebFormula" runat="server" Label="Formula" Bind="RateTableDetail.Formula.HandlerDisplayName" ChangeRule="OnFormulaChange" />
  <w:Button ID="btnFormula" runat="server" Text="Formulas..." Rule="OnClickFormulaPopup" />
  <w:CheckBox ID="chkFormulaLast" runat="server" Text="Apply the formula last" Bind="RateTableDetail.FormulaLast" />
  <w:CheckBox ID="chkRoundUp" runat="server" Text="Round up" Bind="RateTableDetail.RoundUp" />
  <w:CheckBox ID="chkRecurring" runat="server" Text="Recurring" Bind="RateTableDetail.IsRecurring" ClickRule="OnClickChkRecurring" />
  <w:UserControlContainer ID="uccDateContainer" runat="server" />
  <w:CheckBox ID="chkProrate" runat="server" Text="Prorate" Bind="RateTableDetail.IsProrateBase" ClickRule="OnClickChkProrate" />
  <w:CheckBox ID="CheckBox1" runat="server" Text="Prorate steps" Bind="RateTableDetail.IsProrateSteps" ClickRule="OnClickChkProrate" />
  <w:CheckBox ID="cbOverAge" runat="server" Text="Apply miscellaneous charge" Bind="RateTableDetail.UseOverage" />
  <w:CheckBox ID="cbProrateCycleBills" runat="server" Text="Prorate cycle bills" Bind="RateTableDetail.IsProrateCycleBills" />
  <w:CheckBox ID="cbRoundToInteger" runat="server" Text="Round to integer" Bind="RateTableDetail.RoundToInteger" />
  <w:DropDownBox ID="cboUseForProrating" runat="server" Label="Prorate by" Bind="RateTableDetail.UseForProrating" ChangeRule="onSelectCboProrating" />
  <w:EditBox ID="ebStandardCycleDays" runat="server" Label="Cycle days" Bind="RateTableDetail.CycleDays" />
  <w:EditBox ID="ebFinalCycleDays" runat="server" Label="Final cycle days" Bind="RateTableDetail.FinalCycleDays" />
  <w:EditBox ID="ebMinimum" runat="server" Label="Minimum charge" Bind="RateTableDetail.MinimumCharge" />
  <w:EditBox ID="ebMaximum" runat="server" Label="Maximum charge" Bind="RateTableDetail.MaximumCharge" />
</w:GroupArea>
<w:GroupArea ID="gaDetailStructure" runat="server" GroupingText="Detail Structure">
  <w:Grid ID="gdDetailStructure" runat="server" />
</w:GroupArea>
