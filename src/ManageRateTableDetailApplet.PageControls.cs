using System;
using System.Collections;
using System.Data;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Resources.RateTable
{
    /// <summary>
    /// Component that manages Rate Table Detail generic applet.
    /// This class inherits the standard functionality provided by the server VisualApplet class.
    /// The is a generic applet in that both Rate and Detail records can be managed (ie. this applet has two states, managing a Rate and managing a Detail).
    /// This generic applet allows you to manage a single record (specified by a query string), or a collection of records (specified by a supplied collection). 
    /// The download methods to manage collections allow easier management between records.  In this case, use the DownloadFirst/Prev/Next/Last URL methods
    /// to allow the user to move through the collection. NOTE: this is a 'pseudo' collection (AllRecords) as supplied by this class. 
    /// You need to implement 'DownloadAll' and then move through the AllRecord collection using the virtual code attributes (GetCode/Previous/Next/Last).
    /// </summary>
    public partial class ManageRateTableDetailApplet : VisualApplet
    {
        /// <summary>
        /// Hides the number of Quantity and Rate Step fields to match the number property on the RateTableDetail component.<br/>
        /// </summary>
        /// <returns><see cref="Welririx.Core.Result"/>Returns a <see cref="Welririx.Core.Result"/> that contains the result for the hiding of the Quantity and Rate Steps.</returns>
        private Result HideQuantityRateSteps(int p_numberOfSteps)
        {
            // Assume success until otherwise informed..
            Result r = Result.Success;

            string sDecorator = NullDefault.StringDefault;
            r += GetDecoratorID(out sDecorator);
            if (r.IsSuccess)
            {
                // The decorator prefixes the container id, so each context mode gets its own
                // container.
                string steppedRatesContainer = sDecorator + _CONTAINER_SteppedRates;
                // The stepped rates view has to be swapped in first, because the headings and the
                // step controls looked up below only exist once it is in the container.
                r += this.SwapView(steppedRatesContainer, base.PagePath + "/RateTableModifyDetailRangeSteppedRates.ascx");
            }
            if (r.IsSuccess)
            {
                r += this.SetSteppedRatesHeadings();
            }
            if (r.IsSuccess)
            {
                //We can assume that we are in Edit State due to in place view code restrictions

                r += this.DisableUnitsOfMeasure(false);
                if (r.IsSuccess)
                {
                    // Ten step slots always exist on the swapped view, and only the first
                    // p_numberOfSteps stay visible. For example, with 3 steps slots 1 to 3 are
                    // shown and 4 to 10 are hidden. A value of zero or less hides every slot, and
                    // a value above 10 shows them all.
                    for (int i = 1; i <= 10; i++)
                    {
                        //Find each Quantity and Rate step controls

                        object objQuantityStep = this.FindControl(_QUANTITYSTEPEditBox + i);
                        object objTTStep = this.FindControl(_TTSTEPEditBox + i);
                        object objRateStep = this.FindControl(_RATESTEPEditBox + i);
                        // A slot is changed only when all three of its controls are found. If any
                        // one is missing, a fatal result is added and the loop goes on to the next
                        // slot, so the other slots are still set.
                        if (objQuantityStep != null && objTTStep != null && objRateStep != null)
                        {
                            EditBox oQuantityStep = (EditBox)objQuantityStep;
                            TextTemplate oTextTemplate = (TextTemplate)objTTStep;
                            EditBox oRateStep = (EditBox)objRateStep;

                            //Check if the Quantity Step number is valid for the system number of steps. If not, hide the control

                            if (i > p_numberOfSteps)
                            {
                                oQuantityStep.Visible = false;
                                oTextTemplate.Visible = false;
                                oRateStep.Visible = false;
                            }
                            else
                            {
                                oQuantityStep.Visible = true;
                                oTextTemplate.Visible = true;
                                oRateStep.Visible = true;
                            }
                        }
                        else
                        {
                            r += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.FatalError, "Could not find the Quantity and Rate Steps controls in ShowHideQuantityRateSteps().");
                        }
                    }
                    //disable cdr if in view state

                    object oActiveContextMode = this.GetStateValue(_SVActiveContextMenuMode);
                    if (oActiveContextMode != null)
                    {
                        // Both sides are compared as strings, so the match holds whether the state
                        // value was stored as the enum or as its text.
                        if (Converter.CastToString(oActiveContextMode) == Converter.CastToString(RateTableMode.NONE))
                        {
                            // In view mode the edit boxes, dropdowns and checkboxes in the stepped
                            // rate group are disabled, including those in nested groups.
                            r += this.DisablePageControls(_RATETABLEDETAILSTEPPEDRATEGroupArea);
                        }
                    }
                    else
                    {
                        // A missing mode in state is reported as fatal, but the step visibility
                        // set above is kept.
                        r += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.FatalError, "Failed to retrieve from session in ShowHideQuantityRateSteps().");
                    }
                }
            }
            //return result for operation

            return (r);
        }

        /// <summary>
        /// Sets the Labels for the Stepped Rates section.<br/>
        /// eg Quantity: Area, Rate: Rate.
        /// </summary>
        /// <returns><see cref="Welririx.Core.Result"/>Returns a <see cref="Welririx.Core.Result"/>that contains the result for the operation.</returns>
        private Result SetSteppedRatesHeadings()
        {
            // Assume success until otherwise informed..
            Result r = Result.Success;

            IRateTableDetail oRateTableDetail = (IRateTableDetail)this.CompList.GetByID(_RATETABLEDETAIL);
            RateTableUtilities oRTU = new RateTableUtilities(base.CurrentUser);

            if (oRateTableDetail != null && oRTU != null)
            {
                string rateTitle = NullDefault.StringDefault;
                string qtyTitle = NullDefault.StringDefault;

                // Rate types not listed here keep the default titles, and those defaults are still
                // sent to the labels.
                switch (oRateTableDetail.RateType)
                {
                    case RateTableRateType.AREA:
                        qtyTitle = this.LoadLocalString(_VOLUME, typeof(ManageRateTableDetailApplet));
                        rateTitle = this.LoadLocalString(_RATE, typeof(ManageRateTableDetailApplet));
                        break;

                    case RateTableRateType.FREQUENCY:
                        qtyTitle = this.LoadLocalString(_QUANTITY, typeof(ManageRateTableDetailApplet));
                        rateTitle = this.LoadLocalString(_RATE, typeof(ManageRateTableDetailApplet));
                        break;

                    case RateTableRateType.PERCENTAGE:
                        qtyTitle = this.LoadLocalString(_PERCENTAGE, typeof(ManageRateTableDetailApplet));
                        // Percentage and consumption headings are formatted with the rate per unit
                        // and the unit of measure as arguments, in that order.
                        rateTitle = this.LoadLocalString(_RATEPERUNIT, typeof(ManageRateTableDetailApplet), new string[] { Converter.CastToString(oRateTableDetail.RatePerUnit), oRateTableDetail.UOM });
                        break;

                    case RateTableRateType.CONSUMPTION:
                        qtyTitle = this.LoadLocalString(_CONS, typeof(ManageRateTableDetailApplet));
                        rateTitle = this.LoadLocalString(_RATEPERUNIT, typeof(ManageRateTableDetailApplet), new string[] { Converter.CastToString(oRateTableDetail.RatePerUnit), oRateTableDetail.UOM });
                        break;
                }
                if (r.IsSuccess)
                {
                    r += this.Page.AddCommand(new CmdSetControlValue(base.GetDecoratedName(_QUANTITYLabel), qtyTitle));

                    // Root node code types keep their existing rate label, and only the quantity
                    // label is replaced.
                    if (!oRTU.CheckRootNodeCDR(oRateTableDetail.RateTableSetup.RateCode.CodeType))
                    {
                        r += this.Page.AddCommand(new CmdSetControlValue(base.GetDecoratedName(_RATELabel), rateTitle));
                    }
                }
                else
                {
                    r += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.FatalError, "Unable to read the resource file in SetSteppedRatesHeadings().");
                }
            }
            else
            {
                r += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.FatalError, "Null component RateTableDetail in SetSteppedRatesHeadings().");
            }
            //return result for operation

            return (r);
        }

        /// <summary>
        /// Loads the unit of measure for a rate table details.
        /// </summary>
        /// <param name="p_rateTableDetail">The <see cref="Welririx.Resources.RateTable.IRateTableDetail"/> collection.</param>
        /// <returns>Returns a <see cref="Welririx.Core.Result"/> that contains the result for the operation.</returns>
        private Result LoadUnitOfMeasure(IRateTableDetail p_rateTableDetail)
        {
            Result r = Result.Success;
            r += this.LoadUOMList("volume", p_rateTableDetail.UOM);
            if (r.IsSuccess)
            {
                // Area and capacity rates get area units appended after the volume units in the
                // same dropdown. The volume units are always loaded first.
                if (p_rateTableDetail.RateType == RateTableRateType.AREA || p_rateTableDetail.RateType == RateTableRateType.CAPACITY)
                {
                    r += this.LoadUOMList("area", p_rateTableDetail.UOM);
                }
            }
            return (r);
        }

        /// <summary>
        /// Loads the list of unit of measure.
        /// </summary>
        /// <param name="p_rangeType">Type of the range.</param>
        /// <param name="p_selectedUOM">The selected UOM.</param>
        /// <returns>Returns a <see cref="Welririx.Core.Result"/>that contains the result for the operation.</returns>
        private Result LoadUOMList(string p_rangeType, string p_selectedUOM)
        {
            // Assume success until otherwise informed..
            Result r = Result.Success;

            DropDownBox oDropDown = (DropDownBox)this.FindControl(_DROPDOWNBOX_UOM);
            if (oDropDown != null)
            {
                DataTable dtUOM = new DataTable();
                IRateTableDetailCollection oRateTableDetails = (IRateTableDetailCollection)ServerApplication.NewComponent(_RATETABLEDETAILSMoniker, this.CurrentUser);
                if (oRateTableDetails != null)
                {
                    r += oRateTableDetails.LoadUOMList(p_rangeType, ref dtUOM);
                    if (r.IsSuccess)
                    {
                        try
                        {
                            if (dtUOM.Rows.Count > NullDefault.IntDefault)
                            {
                                foreach (DataRow dr in dtUOM.Rows)
                                {
                                    oDropDown.AddItem(new DropDownItem(Converter.CastToString(dr[_UOMGrid]), Converter.CastToString(dr[_UOMGrid]), NullDefault.StringDefault));
                                }
                            }
                            else
                            {
                                // When no units are returned, a single fixed item is added so the
                                // list is never empty. The same literal is written to the
                                // component's UOM in DisableUnitsOfMeasure, so that selection can
                                // match it.
                                string nonNullValue = "Cubic Feet";
                                oDropDown.AddItem(new DropDownItem(nonNullValue, nonNullValue, NullDefault.StringDefault));
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any exception thrown while adding items becomes a fatal result, so
                            // this method does not throw for it.
                            r += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.FatalError, ex.ToString());
                        }
                    }
                }
                // The selection is applied even when the load failed or returned nothing. A value
                // not in the list is not checked here.
                oDropDown.SelectedValue = p_selectedUOM;
            }
            else
            {
                r += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.FatalError, "Unable to find the UOM DropDown Box in LoadUOMList().");
            }
            return (r);
        }

        /// <summary>
        /// Swaps the RateTableDetail page with the EffectiveDate page.
        /// <para/>
        /// This happens when the user adds a new node to the Tree, or they select an existing node.
        /// </summary>
        /// <param name="p_objRateTableDetail">The <see cref="IRateTableDetail"/> component containing the rate table detail information.</param>
        /// <returns>The result <see cref="Result"/> of the operation.</returns>
        private Result SwapRateTableDetailEffectiveDatePage(IRateTableDetail p_objRateTableDetail)
        {
            //setting initial value for result

            Result r = Result.Success;

            RateTableUtilities oRTU = new RateTableUtilities(base.CurrentUser);

            string decoratedID = NullDefault.StringDefault;
            //Determing the decorator for the active context menu mode

            r += GetDecoratorID(out decoratedID);
            if (r.IsSuccess)
            {
                string effectiveDatePage = NullDefault.StringDefault;
                string pageHeaderGroup = NullDefault.StringDefault;
                bool cloned = false;
                if (p_objRateTableDetail.IsRecurring)
                {
                    effectiveDatePage = _MODIFYRECURRINGDATECONTROLPage;
                    pageHeaderGroup = _RATETABLEDETAILRECURRINGTYPEGroupArea;
                }
                else
                {
                    effectiveDatePage = _MODIFYRATETABLEDETAILEFFECTIVEDATEPage;
                    pageHeaderGroup = _RATETABLEDETAILEFFECTIVEDATEGroupArea;
                }
                // The effective date view must be swapped in before focus is set or controls are
                // disabled, since those controls live in that view. Recurring details use the
                // recurring date page and group, and all others use the effective date page and
                // group.
                r += this.SwapView(decoratedID + _EFFECTIVEDATEContainer, PagePath + @"/" + effectiveDatePage);
                r += Page.AddCommand(new CmdSetFocus(GetDecoratedName(_EFFECTIVEDATEEditBox)));
                if (r.IsSuccess)
                {
                    //check if node has been cloned

                    r += this.CheckForClonedNode(p_objRateTableDetail.RateTableSetup.RateTableSetupKey, p_objRateTableDetail.NodeName, p_objRateTableDetail.Branch.RateTableDetailKey, out cloned);
                }
                if (r.IsSuccess)
                {
                    //if default node _or_ a user cannot cipy/paste a cdr, disable the recurring checkbox

                    if (((cloned == true && p_objRateTableDetail.IsRecurring == false)) ||
                        ((p_objRateTableDetail.NodeName.Equals(RateTableSetupDefaultNode.NodeName)) ||
                          oRTU.CheckRootNodeCDR(p_objRateTableDetail.RateTableSetup.RateCode.CodeType)))
                    {
                        //disable recurring check box

                        r += DisableRecurringCheckbox(false);
                    }
                }
                if (r.IsSuccess)
                {
                    //disable page contorls if in view mode

                    object oCurrentMode = GetStateValue(_SVActiveContextMenuMode);
                    if (Converter.CastToString(oCurrentMode) == Converter.CastToString(RateTableMode.NONE))
                    {
                        r += DisablePageControls(pageHeaderGroup);
                    }
                }
                // The controls are filled last, after any disabling, so the values are shown even
                // in view mode.
                if (r.IsSuccess)
                {
                    //populate the control(s)

                    r += SetRateTableDetailEffectiveDate(p_objRateTableDetail.RateType, p_objRateTableDetail.IsRecurring, p_objRateTableDetail.EffectiveDate, p_objRateTableDetail.EffectiveToDate);
                }
            }
            else
            {
                r += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.FatalError, "Unable to load RateTableDetailRecurringType page in  SwapRateTableDetailEffectiveDatePage().");
            }
            //return result for operation

            return (r);
        }

        /// <summary>
        /// Disables the recurring checkbox.<br/>
        /// </summary>
        /// <param name="p_isEnable">if set to <c>true</c> the checkbox is enabled.</param>
        /// <returns><see cref="Welririx.Core.Result"/>Returns a <see cref="Welririx.Core.Result"/> that contains the result for the GetMode.</returns>
        private Result DisableRecurringCheckbox(bool p_isEnable)
        {
            // Assume success until otherwise informed..
            Result r = Result.Success;

            // The value is set before the box is hidden, so a hidden box does not carry a checked
            // state.
            r += base.SetControlValue(GetDecoratedName(_RECURRINGCheckBox), p_isEnable);

            r += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(_RECURRINGCheckBox), "visible", p_isEnable));
            r += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(_RECURRINGCheckBox), "enabled", p_isEnable));

            return (r);
        }


        /// <summary>
        /// Limits the number of steps to only one step.<br/>
        /// </summary>
        /// <param name="p_numberOfSteps">The number of steps.</param>
        /// <returns><see cref="Welririx.Core.Result"/>Returns a <see cref="Welririx.Core.Result"/> that contains the result for the limiting the number of steps.</returns>
        private Result LimitNumberOfSteps(int p_numberOfSteps)
        {
            // Assume success until otherwise informed..
            Result r = Result.Success;

            DropDownBox oNumStepsDropDown = this.FindControl(_NUMSTEPSDropDown) as DropDownBox;
            if (oNumStepsDropDown != null)
            {
                // The dropdown is cleared and refilled with only the given count, which is also
                // made its default. This leaves the user no other choice.
                oNumStepsDropDown.Items.Clear();
                oNumStepsDropDown.Items.Add(new DropDownItem(p_numberOfSteps.ToString(), p_numberOfSteps.ToString(), NullDefault.StringDefault));
                oNumStepsDropDown.DefaultValue = p_numberOfSteps.ToString();
            }
            return (r);
        }

        /// <summary>
        /// Sets the prorate control visibility.<br/>
        /// </summary>
        /// <param name="p_isVisible">if set to <c>true</c> the prorate controls are visible.</param>
        /// <returns><see cref="Welririx.Core.Result"/>Returns a <see cref="Welririx.Core.Result"/> that contains the result for the hiding of the prorate controls.</returns>
        private Result SetProrateControlVisibility(bool p_isVisible)
        {
            // Assume success until otherwise informed..
            Result r = Result.Success;

            IRateTableDetail oRateTableDetail = (IRateTableDetail)this.CompList.GetByID(_RATETABLEDETAIL);
            RateTableUtilities oRTU = new RateTableUtilities(base.CurrentUser);

            bool isChecked = NullDefault.BoolDefault;
            // This returns the decorated name of the checkbox that drives proration, and its
            // checked state. It is called before the null check below and reads the component
            // itself.
            string prorateControl = GetProrateControlName(out isChecked);
            if (oRateTableDetail != null)
            {
                //if we're dealing with a root node

                if ((oRTU.CheckRootNodeCDR(oRateTableDetail.RateTableSetup.RateCode.CodeType)) ||
                   (oRateTableDetail.RateTableSetup.RateCode.CodeType == RateCodeType.CUSTOMERGRID))
                {
                    //make sure we don't pass any of the 'prorate no node' fields through to ex

                    oRateTableDetail.IsProrateBase = false;
                    oRateTableDetail.IsProrateSteps = false;
                    //hide the prorate checkbox:

                    r += Page.AddCommand(new CmdSetControlAttribute(prorateControl, "visible", false));
                    // The prorate checkbox is hidden only when its decorated name resolves.
                    if (!string.IsNullOrEmpty(this.GetDecoratedName(_PRORATECheckBox)))
                    {
                        r += Page.AddCommand(new CmdSetControlAttribute(this.GetDecoratedName(_PRORATECheckBox), "visible", false));
                    }
                    //hide the prorate by 'menu' (drop down):

                    r += Page.AddCommand(new CmdSetControlAttribute(this.GetDecoratedName(_PRORATEBYDropDown), "Visible", false));
                    //set prorate by controls visibility to 'f'

                    r += this.SetProrateByControls(false);
                }
                else
                {
                    r += Page.AddCommand(new CmdSetControlAttribute(this.GetDecoratedName(_PRORATEBYDropDown), "Visible", isChecked));
                    //if the type matches, hide the steps checkbox

                    if ((oRateTableDetail.RateType != RateTableRateType.CONSUMPTION) && (oRateTableDetail.RateType != RateTableRateType.PERCENTAGE))
                    {
                        r += Page.AddCommand(new CmdSetControlAttribute(this.GetDecoratedName(_PRORATESTEPSCheckBox), "visible", false));
                        r += Page.AddCommand(new CmdSetControlAttribute(this.GetDecoratedName(_PRORATECheckBox), "visible", true));
                        //prorate steps should be unchecked

                        oRateTableDetail.IsProrateSteps = false;   //also set the ex interface to unprorated also

                        //and also standard overage setting back to misc

                        oRateTableDetail.UseOverage = false;   //also set the ex interface to no overage apply also

                    }
                    else
                    {
                        r += Page.AddCommand(new CmdSetControlAttribute(this.GetDecoratedName(_PRORATESTEPSCheckBox), "visible", true));
                        r += Page.AddCommand(new CmdSetControlAttribute(this.GetDecoratedName(_PRORATECheckBox), "visible", true));
                    }
                    // Cycle day visibility follows the checked state from GetProrateControlName.
                    r += this.SetProrateByControls(isChecked);
                }
            }
            else
            {
                r += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.FatalError, "Unable to retrieve RateTableDetail component in SetProrateByControls().");
            }
            return (r);
        }

        /// <summary>
        /// Sets the prorate by controls.<br/>
        /// </summary>
        /// <param name="p_isVisible">if set to <c>true</c> [p_is visible].</param>
        /// <returns><see cref="Welririx.Core.Result"/>Returns a <see cref="Welririx.Core.Result"/> that contains the result for the hiding of the prorate controls.</returns>
        private Result SetProrateByControls(bool p_isVisible)
        {
            // Assume success until otherwise informed..
            Result r = Result.Success;

            // The final cycle days box follows p_isVisible directly. The cycle days box is decided
            // separately below.
            r += Page.AddCommand(new CmdSetControlAttribute(this.GetDecoratedName(_FINALCYCLEDAYSEditbox), "Visible", p_isVisible));

            // if the root node is selected the cycle days should not be visible because child nodes

            // should set the prorate parent which will match the rate tables prorate type

            bool showCycleControlsBasedOnParent;
            if (CurrentGroupName == GroupName.Table)
            {
                IRateTableSetup oRTSetup = CompList.GetByID("RateTableSetup") as IRateTableSetup;
                // At table level, cycle days show only when proration is visible and the setup
                // prorates by days in time period.
                showCycleControlsBasedOnParent = (p_isVisible && oRTSetup.UseForProrating == UseForProrating.CycleDays) ? true : false;

                // Disables the 'Misc/Standing Charge' area for Rate Table Setup 'Proration By' both - charge arrears & charge advance. 

                r += SetOverageBasedOnProrate();
            }
            else
            {
                IRateTableDetail oRtDetail = this.CompList.GetByID(_RATETABLEDETAIL) as IRateTableDetail;
                RateTableUtilities oRTU = new RateTableUtilities(base.CurrentUser);
                if (oRtDetail != null)
                {
                    // Root node and customer grid details never show cycle days. Both day counts
                    // are reset to their defaults so stale values are not kept behind hidden
                    // boxes.
                    if (oRTU.CheckRootNodeCDR(oRtDetail.RateTableSetup.RateCode.CodeType) || oRtDetail.RateTableSetup.RateCode.CodeType == RateCodeType.CUSTOMERGRID)
                    {
                        showCycleControlsBasedOnParent = false;
                        //Initialise the cycle days.

                        oRtDetail.CycleDays = NullDefault.IntDefault;
                        oRtDetail.FinalCycleDays = NullDefault.IntDefault;
                    }
                    else
                    {
                        // Other details show cycle days only when proration is visible and the
                        // detail prorates by days in time period.
                        showCycleControlsBasedOnParent = (p_isVisible && oRtDetail.UseForProrating == UseForProrating.CycleDays) ? true : false;
                    }
                    if (r.IsSuccess)
                    {
                        // Disables the 'Misc/Standing Charge' area for Rate Table Detail 'Proration By' both - charge arrears & charge advance. 

                        r += SetOverageBasedOnProrate();
                    }
                }
                else
                {
                    r += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.FatalError, "Unable to retrieve RateTableDetail component in SetProrateByControls().");
                    // Every branch assigns the flag, so the command below is always sent. It hides
                    // the box when the detail is missing.
                    showCycleControlsBasedOnParent = false;
                }
            }

            // This is sent last and overrides any earlier visibility of the cycle days box.
            r += Page.AddCommand(new CmdSetControlAttribute(this.GetDecoratedName(_CYCLEDAYSEditbox), "Visible", showCycleControlsBasedOnParent));

            return (r);
        }

        /// <summary>
        /// Enables or disables parent controls.<br/>
        /// </summary>
        /// <returns><see cref="Welririx.Core.Result"/>Returns a <see cref="Welririx.Core.Result"/> that contains the result for the operation.</returns>
        private Result SetParentControls(bool p_bEnable)
        {
            // Assume success until otherwise informed..
            Result r = Result.Success;

            //hide the parent by 'menu' (drop down):

            r += Page.AddCommand(new CmdSetControlAttribute(this.GetDecoratedName(_PARENTVALUEDropDown), "Visible", p_bEnable));
            return (r);
        }

        private Result SetOverageBasedOnProrate()
        {
            Result oResult = Result.Success;

            // Enables the 'Misc/Standing Charge' area for Rate Table Detail 'Proration By' both - charge arrears & charge advance. 

            if (CurrentGroupName == GroupName.Table)
            {
                IRateTableSetup oRTSetup = CompList.GetByID("RateTableSetup") as IRateTableSetup;
                // At table level the overage checkbox simply follows whether the setup is
                // prorated.
                oResult += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(_OVERAGECheckBox), "visible", oRTSetup.IsProrated));
            }
            else
            {
                IRateTableDetail oRtDetail = this.CompList.GetByID(_RATETABLEDETAIL) as IRateTableDetail;

                if (oRtDetail != null)
                {
                    bool isChecked = NullDefault.BoolDefault;
                    // Only the checked state is used here, and the returned control name is
                    // ignored.
                    GetProrateControlName(out isChecked);

                    // There are three cases. Consumption with prorate steps shows all three boxes.
                    // Misc shows only overage. Any other type hides all three and clears overage
                    // and prorate cycle bills on the component, so hidden options are not saved as
                    // on.
                    if (oRtDetail.RateType == RateTableRateType.CONSUMPTION && oRtDetail.IsProrateSteps == true)
                    {
                        oResult += Page.AddCommand(new CmdSetControlAttribute(this.GetDecoratedName(_OVERAGECheckBox), "visible", isChecked));
                        oResult += Page.AddCommand(new CmdSetControlAttribute(this.GetDecoratedName(_PRORATECYCLEBILLSCheckBox), "visible", true));
                        oResult += Page.AddCommand(new CmdSetControlAttribute(this.GetDecoratedName(_ROUNDTOINTEGERCheckBox), "visible", true));
                    }
                    else if (oRtDetail.RateType == RateTableRateType.MISC)
                    {
                        oResult += Page.AddCommand(new CmdSetControlAttribute(this.GetDecoratedName(_OVERAGECheckBox), "visible", isChecked));
                        oResult += Page.AddCommand(new CmdSetControlAttribute(this.GetDecoratedName(_PRORATECYCLEBILLSCheckBox), "visible", false));
                        oResult += Page.AddCommand(new CmdSetControlAttribute(this.GetDecoratedName(_ROUNDTOINTEGERCheckBox), "visible", false));

                        // Prorate cycle bills is hidden for misc, so it is cleared to match.
                        oRtDetail.IsProrateCycleBills = false;
                    }
                    else
                    {
                        oResult += Page.AddCommand(new CmdSetControlAttribute(this.GetDecoratedName(_OVERAGECheckBox), "visible", false));
                        oResult += Page.AddCommand(new CmdSetControlAttribute(this.GetDecoratedName(_PRORATECYCLEBILLSCheckBox), "visible", false));
                        oResult += Page.AddCommand(new CmdSetControlAttribute(this.GetDecoratedName(_ROUNDTOINTEGERCheckBox), "visible", false));

                        oRtDetail.UseOverage = false;   // Sets the oRtDetail 'Apply Miscellaneous Charge' property back to false becasue prorate has been changed. 
                        oRtDetail.IsProrateCycleBills = false;
                    }
                }
                else
                {
                    oResult += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.FatalError, "Unable to retrieve RateTableDetail component in SetOverageBasedOnProrate().");
                }
            }
            return oResult;
        }


        /// <summary>
        /// Disables the unit of measure controls based on matching of the rate table and/or detail rate type.
        /// </summary>
        /// <param name="p_isEnable">The boolean flag to trigger whether to enable or disable the control.</param>
        /// <returns>Returns a value indicating the result of the operation.</returns>
        private Result DisableUnitsOfMeasure(bool p_isEnable)
        {
            // Declare the result variable.
            Result r = Result.Success;

            RateTableUtilities oRTU = new RateTableUtilities(base.CurrentUser);
            //get the current component and its property values.

            IRateTableDetail oRateTableDetail = (IRateTableDetail)this.CompList.GetByID(_RATETABLEDETAIL);
            if (r.IsSuccess)
            {
                if ((oRateTableDetail.RateType == RateTableRateType.FREQUENCY) ||
                    (oRTU.CheckRootNodeCDR(oRateTableDetail.RateTableSetup.RateCode.CodeType)))
                {
                    //set rate per unit = 1

                    oRateTableDetail.RatePerUnit = 1;
                    oRateTableDetail.UOM = "Cubic Feet";
                    //check whether the controls exist first.

                    DropDownBox oDropDown = this.FindControl(_DROPDOWNBOX_UOM) as DropDownBox;
                    // If the dropdown is missing it is skipped silently, with no error.
                    if (oDropDown != null)
                    {
                        //enable the dropdown box

                        oDropDown.Visible = p_isEnable;
                    }
                    if (r.IsSuccess)
                    {
                        //We want to enable rate per unit and round up to integer controls if the rate control is a quantity based rate

                        if (oRateTableDetail.RateType == RateTableRateType.FREQUENCY)
                        {
                            //check whether the controls exist first.

                            EditBox oRatePerUnit = this.FindControl(_RATEPERUNITEditbox) as EditBox;
                            if (oRatePerUnit != null)
                            {
                                // The round up checkbox is toggled only when the rate per unit box
                                // exists.
                                oRatePerUnit.Visible = p_isEnable;
                                //disable round up to integer check box

                                r += Page.AddCommand(new CmdSetControlAttribute(this.GetDecoratedName(_ROUNDUPCheckBox), "visible", p_isEnable));
                            }
                        }
                    }
                }
            }
            //return result back to caller

            return (r);
        }

        /// <summary>
        /// Gets the value of the control based on the <see cref="Welririx.Core.Business.FormParameter"/> on the form..
        /// </summary>
        /// <param name="p_ControlID">The control id.</param>
        /// <param name="p_ControlValue">Value of the control.</param>
        /// <returns><see cref="Welririx.Core.Result"/>Returns a <see cref="Welririx.Core.Result"/> that contains the result for the getting of a control from the form parameter.</returns>
        private Result GetFormControlValue(string p_ControlID, ref string p_ControlValue)
        {
            // Assume success until otherwise informed..
            Result r = Result.Success;

            object oControlValue = base.GetControlValueContaining(p_ControlID);
            if (oControlValue != null)
            {
                // On a null value, p_ControlValue is left unchanged and a fatal result is
                // returned.
                p_ControlValue = Converter.CastToString(oControlValue);
            }
            else
            {
                r += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.FatalError, "Control " + p_ControlID + " value is null in GetFormControlValue");
            }
            return (r);
        }

        /// <summary>
        /// Hides for default node.<br/>
        /// </summary>
        /// <param name="p_rateTableDetail">The p_rate table detail.</param>
        /// <returns>Returns a <see cref="Welririx.Core.Result"/>that contains the result for the operation.</returns>
        private Result HideForDefaultNode(IRateTableDetail p_rateTableDetail)
        {
            // Assume success until otherwise informed..
            Result r = Result.Success;
            if (p_rateTableDetail != null)
            {
                //hide effective date group:

                p_rateTableDetail.IsRecurring = false;
                p_rateTableDetail.EffectiveToDate = NullDefault.DateTimeDefault;
            }
            else
            {
                r += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.FatalError, "Unable to retrieve RateTableDetail component in SetProrateByControls().");
            }
            return (r);
        }

        /// <summary>
        /// Hides the data structure grid.<br/>
        /// <para>The intent of this method is to hide the data struvtyre grid if the card has a node other than the default node, then when a user adds a new node.
        /// </para></summary>
        /// <param name="p_rateTableDetail">The p_rate table detail.</param>
        /// <returns>Returns a <see cref="Welririx.Core.Result"/>that contains the result for the operation.</returns>
        private Result HideDataStructureGrid(IRateTableDetail p_rateTableDetail)
        {
            // Declare the result variable.
            Result r = Result.Success;
            object oActiveContextMode = this.GetStateValue(_SVActiveContextMenuMode);
            if (r.IsSuccess)
            {
                // A missing component or a missing mode in state is reported as fatal.
                if ((p_rateTableDetail != null) && (oActiveContextMode != null))
                {
                    //if the current node is the default node, and the method is not add node

                    if (Converter.CastToString(oActiveContextMode) == Converter.CastToString(RateTableMode.MODIFYDETAIL))
                    {
                        //hide the grid

                        object oDataStructureGroupArea = this.FindControl(_RATETABLEDETAILDATASTRUCTUREGroupArea);
                        if (oDataStructureGroupArea != null)
                        {
                            GroupArea oGroupArea = (GroupArea)oDataStructureGroupArea;
                            oGroupArea.Visible = false;
                        }
                        else
                        {
                            r += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.FatalError, "Group Area control not found in DisablePageControls().");
                        }
                    }
                }
                else
                {
                    r += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.FatalError, "Unable to retrieve RateTableDetail component in SetProrateByControls().");
                }
            }
            return (r);
        }

        /// <summary>
        /// Changes the page controls states, based on the passed state.<br/>
        /// </summary>
        /// <param name="p_bSaveState">if set to <c>true</c> [p_b save state].</param>
        /// <param name="p_bEditState">if set to <c>true</c> [p_b edit state].</param>
        /// <returns><see cref="Welririx.Core.Result"/>Returns a <see cref="Welririx.Core.Result"/> that contains the result for the operation.</returns>
        private Result ChangeButtonState(bool p_bSaveState, bool p_bEditState)
        {
            // Assume success until otherwise informed..
            Result r = Result.Success;

            // Cancel is disabled together with Save, following p_bSaveState. Edit follows its own
            // flag.
            r += Page.AddCommand(new CmdSetInternalButtonDisabled(_SAVEButton, p_bSaveState));
            r += Page.AddCommand(new CmdSetInternalButtonDisabled(_EDITButton, p_bEditState));
            r += Page.AddCommand(new CmdSetInternalButtonDisabled(_CANCELButton, p_bSaveState));
            return (r);
        }

        /// <summary>
        /// Disables the page (view mode).<br/>
        /// </summary>
        /// <param name="p_groupAreaName">Name of the group area.</param>
        /// <returns><see cref="Welririx.Core.Result"/>Returns a <see cref="Welririx.Core.Result"/> that contains the result for the disabling of page controls.</returns>
        private Result DisablePageControls(string p_groupAreaName)
        {
            //setting initial value for result

            Result r = Result.Success;

            object oControl = base.FindControl(p_groupAreaName);
            if (oControl != null)
            {
                GroupArea oGroupArea = (GroupArea)oControl;
                r += DisablePageControls(oGroupArea);
            }
            else
            {
                // A missing group area is fatal, and no controls are changed.
                r += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.FatalError, "Group Area control not found in DisablePageControls().");
            }
            return (r);
        }

        /// <summary>
        /// Disables the page (view mode).<br/>
        /// </summary>
        /// <param name="p_groupArea">The object control to be enabled or disabled.</param>
        /// <returns><see cref="Welririx.Core.Result"/>Returns a <see cref="Welririx.Core.Result"/> that contains the result for the disabling of page controls.</returns>
        private Result DisablePageControls(GroupArea p_groupArea)
        {
            //setting initial value for result

            Result r = Result.Success;

            // Nested group areas are handled by recursion. Only edit boxes, dropdowns and
            // checkboxes are disabled, other control types are left as they are, and nothing is
            // ever re-enabled here.
            foreach (object oControl in p_groupArea.Controls)
            {
                if (oControl is GroupArea)
                {
                    r += DisablePageControls((GroupArea)oControl);
                }
                else if (oControl is EditBox)
                {
                    ((EditBox)oControl).Enabled = false;
                }
                else if (oControl is DropDownBox)
                {
                    ((DropDownBox)oControl).Enabled = false;
                }
                else if (oControl is CheckBox)
                {
                    ((CheckBox)oControl).Enabled = false;
                }
            }
            return (r);
        }

        /// <summary>
        /// This returns the decorated name of the checkbox that governs proration, and sets
        /// p_isChecked to its state. Table level uses the prorate checkbox and the setup's
        /// IsProrated. At detail level, a non-misc rate without base proration uses the steps
        /// checkbox and IsProrateSteps. A misc rate with base proration uses the prorate checkbox.
        /// A misc rate without it leaves the name at its default and the state false. A non-misc
        /// rate with base proration leaves the name at its default and the state true.
        /// </summary>
        private string GetProrateControlName(out bool p_isChecked)
        {
            string controlText = NullDefault.StringDefault;
            p_isChecked = NullDefault.BoolDefault;

            try
            {
                if (CurrentGroupName == GroupName.Table)
                {
                    IRateTableSetup oRateTableSetup = CompList.GetByID("RateTableSetup") as IRateTableSetup;
                    controlText = GetDecoratedName(_PRORATECheckBox);
                    p_isChecked = oRateTableSetup.IsProrated;
                }
                else
                {
                    IRateTableDetail oRtDetail = this.CompList.GetByID(_RATETABLEDETAIL) as IRateTableDetail;

                    p_isChecked = oRtDetail.IsProrateBase;

                    if (oRtDetail.RateType != RateTableRateType.MISC && p_isChecked == false)
                    {
                        controlText = GetDecoratedName(_PRORATESTEPSCheckBox);
                        p_isChecked = oRtDetail.IsProrateSteps;
                    }
                    else if (oRtDetail.RateType == RateTableRateType.MISC)
                    {
                        if (p_isChecked)
                        {
                            controlText = GetDecoratedName(_PRORATECheckBox);
                            p_isChecked = oRtDetail.IsProrateBase;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions do not escape, and the caller gets whatever name and state were set
                // before the failure.
                new Result(this, 0, ResultSeverity.FatalError, ex.Message);
            }

            return controlText;
        }

        /// <summary>
        /// Sets the parent node as the selected node.
        /// </summary>
        /// <param name="p_pageContainer">The name of the page container to set the value for.</param>
        /// <param name="p_modifiedNodeID">The id of the tree node to reset.</param>
        /// <returns>Result <see cref="Result"/>The result of the operation.</returns>
        private Result SetParentNodeAsSelected(string p_pageContainer, string p_modifiedNodeID)
        {
            // Set the result variable.
            Result oResult = Result.Success;

            //swapping page back to the tree page

            if (p_pageContainer != NullDefault.StringDefault)
            {
                oResult += this.SwapPageInContainer(p_pageContainer);
            }
            if (oResult.IsSuccess)
            {
                //resetting the tree

                oResult += TreeNodeReset(_selectedNodeID);
                if (oResult.IsSuccess)
                {
                    //loading children - specifically loading the original parent of the cloned nodes

                    oResult += this.LoadChildrenForNode();
                }
                if (oResult.IsSuccess)
                {
                    //resetting the focus - setting the focus to the added node

                    oResult += TreeNodeSetFocus(p_modifiedNodeID);
                }
            }
            //return result to caller

            return oResult;
        }


        /// <summary>
        /// Gets the context menu based on the message parameter string.<br/>
        /// </summary>
        /// <param name="p_sMsgID">The message ID.</param>
        /// <param name="p_sNodeName">Name of the node.</param>
        /// <returns>Returns a string containing the requested message.</returns>
        private string GetContextMenu(string p_sMsgID, string p_sNodeName)
        {
            // The node name is passed as the only format argument of the message.
            return ServerApplication.Strings.LoadLocalString(p_sMsgID, this, new string[] { p_sNodeName });
        }

        private string GetRootImagePath(RateCodeType p_codeType)
        {
            Hashtable hashRootImages = (Hashtable)this.GetStateValue(_SVrootNodeImages);
            // The image lookup is keyed by code type. A code type missing from the table gives
            // null, and calling ToString on it throws a NullReferenceException.
            return hashRootImages[p_codeType].ToString();
        }

        private string GetCategoryImagePath(RateCodeType p_codeType)
        {
            Hashtable hashCategoryImages = (Hashtable)this.GetStateValue(_SVcategoryNodeImages);
            // This has the same rule as the root image lookup. Every code type used must have an
            // entry, or ToString throws.
            return hashCategoryImages[p_codeType].ToString();
        }

    }

}
