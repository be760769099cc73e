<%@ Control Language="C#" Inherits="Welririx.Resources.RateTable.RateTableModifyDetailRangeDisplay" %>
<w:GroupArea ID="gaRateTableInformationMain" runat="server" GroupingText="Rate Table Detail">
  <w:GroupArea ID="gaRateTableInformation" runat="server">
    <w:EditBox ID="ebType" runat="server" Label="Rate type" Bind="RateTableDetail.RateType" ReadOnly="true" />
    <w:DropDownBox ID="ddParentValue" runat="server" Label="Parent value" />
    <w:EditBox ID="ebRatePerUnit" runat="server" Label="Rate per unit" Bind="RateTableDetail.RatePerUnit" ChangeRule="OnChangeRatePerUnit" />
    <w:DropDownBox ID="ddbUOM" runat="server" Label="Unit of measure" Bind="RateTableDetail.UOM" ChangeRule="OnSelectUOM" />
    <w:CheckBox ID="chkRoundUp" runat="server" Text="Round up" Bind="RateTableDetail.RoundUp" />
    <w:DropDownBox ID="ddbNumberOfSteps" runat="server" Label="Number of steps" Bind="RateTableDetail.NumberOfSteps" ChangeRule="OnChangeNumberOfSteps">
      <asp:ListItem>1</asp:ListItem><asp:ListItem>2</asp:ListItem><asp:ListItem>3</asp:ListItem><asp:ListItem>4</asp:ListItem><asp:ListItem>5</asp:ListItem>
      <asp:ListItem>6</asp:ListItem><asp:ListItem>7</asp:ListItem><asp:ListItem>8</asp:ListItem><asp:ListItem>9</asp:ListItem><asp:ListItem>10</asp:ListItem>
    </w:DropDownBox>
    <w:EditBox ID="ebMinCharge" runat="server" Label="Minimum charge" Bind="RateTableDetail.MinimumCharge" />
    <w:EditBox ID="ebMaxCharge" runat="server" Label="Maximum charge" Bind="RateTableDetail.MaximumCharge" />
    <w:EditBox ID="ebFormula" runat="server" Label="Formula" Bind="RateTableDetail.Formula.HandlerDisplayName" ChangeRule="OnFormulaChange" />
    <w:Button ID="btnFormula" runat="server" Text="Formulas..." Rule="OnClickFormulaPopup" />
    <w:CheckBox ID="chkFormulaLast" runat="server" Text="Apply the formula last" Bind="RateTableDetail.FormulaLast" />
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
  </w:GroupArea>
  <w:GroupArea ID="gaSteppedRatesContainer" runat="server">
    <w:UserControlContainer ID="uccSteppedRates" runat="server" />
  </w:GroupArea>
</w:GroupArea>
<w:GroupArea ID="gaDetailStructure" runat="server" GroupingText="Detail Structure">
  <w:Grid ID="gdDetailStructure" runat="server" />
</w:GroupArea>
