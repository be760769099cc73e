/*
 * Handles the rate table applet's user events: tree node clicks and expansion, search, context
 * menu commands on rate table details, popup and message box callbacks, field changes, the edit
 * button and the save rule. Nearly every handler adds each step's Result into r with += and runs
 * the next step only while r.IsSuccess holds. Handlers share applet state: the selected tree node,
 * whose keys TreeNodeParse splits into group, key and root; the active context menu mode; and
 * CurrentGroupName. Menu and edit handlers set the mode and page, and popups are opened with an
 * EventDelegate naming the matching close handler. DefaultSaveRule reads the node group and mode
 * to pick a create or modify call, then resets the mode to NONE.
 */
#region Imports

using System;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

#endregion Imports

namespace Welririx.Resources.RateTable
	{
	/// <summary>
	/// Description for ManageRateTableDetailApplet.
	/// </summary>
	public partial class ManageRateTableDetailApplet : VisualApplet
		{
        #region popupclosefunctions

        #region detail

        #region cloneratetable

        /// <summary>
        /// Callback for the rate table setup clone popup. It acts only when the first parameter is
        /// "Save": it loads the setup behind the selected node and selects that setup's rate code
        /// in the tree. Any other first value, or no parameters, returns Success unchanged.
        /// </summary>
        public Result OnCloneRateTableSetupPopupClose(params object[] p_objParams)
            {
            Result r = Result.Success;

            #region close action review



            // The && order checks null and length before reading index 0, so an empty array falls
            // through without an exception.
            if (p_objParams != null
                && p_objParams.Length > 0
                && (Converter.CastToString(p_objParams[0])).Equals("Save"))
                {

                r += TreeNodeGetSelected();
                if (r.IsSuccess)
                    {
                    RateTableKeys rtkeys;
                    rtkeys = default(RateTableKeys);
                    r += TreeNodeParse(out rtkeys);
                    if (r.IsSuccess)
                        {
                        IRateTableDetail rtdComp;
                        rtdComp = NewComponent(_RATETABLEDETAILMoniker, CurrentUser) as IRateTableDetail;
                        // When the cast yields null, the tree reselect is skipped and r stays as
                        // it was.
                        if (rtdComp != null)
                            {
                            // The tree node key of the selected table node is used as the setup
                            // key. The loaded setup's rate code key then names the parent to
                            // select.
                            rtdComp.RateTableSetup.RateTableSetupKey = rtkeys.NODEKey;
                            r += rtdComp.RateTableSetup.LoadByKey();
                            if (r.IsSuccess)
                                {
                                r += SetTableParentAsSelected(rtdComp.RateTableSetup.RateCode.RateCodeKey);
                                }
                            }
                        }
                    // The popup can pass a second value holding a result code, and only the code
                    // tested below shows the message. The message's return value is not added to
                    // r. This check sits outside the parse and load branches, so it runs whenever
                    // the node selection succeeded.
                    if (p_objParams.Length >= 2)
                        {
                        if ((Converter.CastToLong(p_objParams[1])).Equals(6755988))
                            {
                            //--------------------------------------------------------------------------\
                            // Error Number :   6755988																									|
                            // Message      :   RatetableTeplateDetailsOmitted																				|
                            // UserMessage  :   Some of the Rate Table Detail(s) were not created because Property Attribute information could not be found. 	\
                            //--------------------------------------------------------------------------/
                            DisplayMessage(@"SomeDetailsOmitted", NullDefault.StringDefault);
                            }
                        }
                    }

                // The mode is reset to NONE after any Save close, whether or not the reselect
                // succeeded, so no earlier mode carries into the next save.
                SaveStateValue(_SVActiveContextMenuMode, RateTableMode.NONE);
                }
            #endregion

            return r;
            }

        #endregion cloneratetable

        #region createratetabledetail

        /// <summary>
        /// Context menu "add detail": confirms a node is selected, then hands off to
        /// CreateRateTableDetail. Nothing further happens if the selection fails.
        /// </summary>
        public Result OnClickContextMenuAddRateTableDetail()
            {
            Result r = Result.Success;

            //Get Selected Node
            r += TreeNodeGetSelected();
            if (r.IsSuccess)
                {
                r += CreateRateTableDetail();
                }
            return r;
            }

        #endregion createratetabledetail

        #region addratetabledetail

        /// <summary>
        /// Callback for the add-detail popup; only a "ChildSave" close rebuilds the tree under the
        /// selected node. The steps run in order, each gated on the one before: reset the node,
        /// return the group to Root and show the blank page, reload the node's children, then
        /// re-enable the buttons and clear the mode.
        /// </summary>
        public Result OnAddRateTableDetailPopupClose(params object[] p_parameters)
            {
            Result r = Result.Success;

            if (p_parameters != null
                && 0 < p_parameters.Length
                && (Converter.CastToString(p_parameters[0])).Equals("ChildSave"))
                {

                r += TreeNodeGetSelected();
                if (r.IsSuccess)
                    {
                    r += TreeNodeReset(_selectedNodeID);
                    if (r.IsSuccess)
                        {
                        // CurrentGroupName goes back to Root alongside the blank page.
                        // OnRateCodeFormulaPopupClose therefore no longer treats the view as a
                        // table or detail.
                        CurrentGroupName = GroupName.Root;
                        r += SwapPageInContainer(_RATETABLEDETAILBLANKPage);
                        if (r.IsSuccess)
                            {
                            r += LoadChildrenForNode();
                            }
                        if (r.IsSuccess)
                            {
                            r += ChangeButtonState(true, true);
                            SaveStateValue(_SVActiveContextMenuMode, RateTableMode.NONE);
                            }
                        }
                    }
                }
            return r;
            }

        #endregion addratetabledetail

        #endregion

        #endregion popupclosefunctions

        #region menuclick

        #region modify


        /// <summary>
        /// Context menu "modify" on a detail node. It parses the selected node and stores
        /// MODIFYDETAIL as the mode, so DefaultSaveRule finds a mode set. It then loads the detail
        /// into the shared component. The buttons change only when every step succeeded.
        /// </summary>
        public Result OnClickContextMenuModify()
            {
            Result r = Result.Success;

            //Get Selected Node
            r += TreeNodeGetSelected();
            if (r.IsSuccess)
                {
                RateTableKeys rtkeys;
                rtkeys = default(RateTableKeys);
                r += TreeNodeParse(out rtkeys);
                if (r.IsSuccess)
                    {

                    // The component from CompList is shared applet state. The detail key is set on
                    // it before loading, so LoadRateTableDetails receives the selected node's key.
                    IRateTableDetail compRTD = (IRateTableDetail)CompList.GetByID(_RATETABLEDETAIL);
                    if (compRTD != null)
                        {
                        SaveStateValue(_SVActiveContextMenuMode, RateTableMode.MODIFYDETAIL);
                        compRTD.RateTableDetailKey = rtkeys.NODEKey;
                        r += LoadRateTableDetails(compRTD);
                        }
                    else
                        {
                        //--------------------------------------------------------------\
                        // Error Number	: 0											|
                        // Message      : Null Rate Table Detail object in					|
                        //					OnClickContextMenuModify().								\
                        //--------------------------------------------------------------/
                        r += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null Rate Table Detail object in OnClickContextMenuModify().");
                        }
                    }
                }

            if (r.IsSuccess)
                {
                // ChangeButtonState(false, true) is the same setting InfoEditButtonClicked uses
                // when editing starts; after a submitted save, DefaultSaveRule calls it with
                // (true, false).
                r += ChangeButtonState(false, true);
                }

            return r;
            }

        #endregion modify

        #region remove


        /// <summary>
        /// First half of removal: asks a Yes/No question and wires
        /// OnRateTableDetailRemovePopupClose as the callback. Nothing is removed here.
        /// </summary>
        public Result OnClickContextMenuRemove()
            {
            Result r = Result.Success;
            string strMessage = NullDefault.StringDefault;

            //Get Selected Node
            r += TreeNodeGetSelected();
            if (r.IsSuccess)
                {
                //messageboxalert
                strMessage = LoadLocalString(@"DELETERecord", typeof(ManageRateTableDetailApplet));
                r += OpenMessageBox(strMessage, CmdShowMessageBox.MessageBoxType.Question, new EventDelegate(OnRateTableDetailRemovePopupClose), new CmdShowMessageBox.MessageBoxButton[] { CmdShowMessageBox.MessageBoxButton.YesNo });
                // A failed open adds a second, more specific error on top of the failure
                // OpenMessageBox returned.
                if (!(r.IsSuccess))
                    {
                    r += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Unable to open messagebox in OnClickContextMenuRemove().");
                    }
                }
            return r;
            }

        #region [remove the detail node]




        /// <summary>
        /// Second half of removal, run when the message box closes; only "Yes" proceeds. It does
        /// not call TreeNodeGetSelected again and parses the node keys straight away. It then loads
        /// the detail into a new component and checks it with ValidateDetailForRemoval. Only after
        /// that does it remove the node and clear the mode.
        /// </summary>
        public Result OnRateTableDetailRemovePopupClose(params object[] p_parameters)
            {
            Result r = Result.Success;

            if (p_parameters != null
                && 0 < p_parameters.Length
                && (Converter.CastToString(p_parameters[0])).Equals("Yes"))
                {
                RateTableKeys rtkeys;
                rtkeys = default(RateTableKeys);
                r += TreeNodeParse(out rtkeys);
                if (r.IsSuccess)
                    {
                    //Create and populate a new RateTableDetail object               
                    IRateTableDetail rtdComp = NewComponent(_RATETABLEDETAILMoniker, CurrentUser) as IRateTableDetail;
                    rtdComp.RateTableDetailKey = rtkeys.NODEKey;
                    r += rtdComp.LoadByKey();
                    // A load that succeeds but finds no row counts as a failure here, so a key
                    // with no record gives the FAILEDLoad error instead of a removal.
                    if (r.IsSuccess && !r.IsNoDataFound)
                        {
                        // A false return leaves r at Success, because the validation shows its own
                        // messages. The caller sees no error, and the mode is not reset.
                        if (ValidateDetailForRemoval(rtdComp))
                            {
                            r += RemoveRateTableDetailNode(rtdComp);
                            SaveStateValue(_SVActiveContextMenuMode, RateTableMode.NONE);
                            }
                        }
                    else
                        {
                        //--------------------------------------------------------------\
                        // Error Number	: 2											|
                        // Message      : Failed to load RateTableDetail in 				|
                        //                       OnRateTableDetailRemovePopupClose().	|
                        //--------------------------------------------------------------/
                        r += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, "Failed to load RateTableDetail in OnRateTableDetailRemovePopupClose().");
                        }
                    }
                }
            return r;
            }

        /// <summary>
        /// Returns false when any of three checks blocks removal: the default-node check, the child
        /// check and the calculation-link check. A message is shown for each check that fails.
        /// Results are collected in r and asserted at the end rather than returned, so the caller
        /// only gets the bool.
        /// </summary>
        public bool ValidateDetailForRemoval(IRateTableDetail rateTableDetailToDelete)
            {
            Boolean bRetVal = true;
            Result r = Result.Success;

            //Validate for default node
            //
            // A default node (no value defined statement node) can only be removed
            // when no other detail shares its branch within the same rate table setup
            if (rateTableDetailToDelete.NodeName == RateTableSetupDefaultNode.NodeName)
                {

                // The count covers every detail of the node's setup whose branch key equals this
                // node's branch key, including the node itself when the setup's collection holds
                // it. Example: a default node with one sibling on the same branch gives 2, so
                // removal is refused; a default node alone gives 1 and passes.
                var count =
                    (from rtd in rateTableDetailToDelete.RateTableSetup.RateTableDetails.Cast<IRateTableDetail>()
                     where rtd.Branch.RateTableDetailKey == rateTableDetailToDelete.Branch.RateTableDetailKey
                     && rtd.RateTableSetup.RateTableSetupKey == rateTableDetailToDelete.RateTableSetup.RateTableSetupKey
                     select rtd).Count();

                if (count > 1)
                    {
                    bRetVal = false;
                    r += DisplayMessage("NODELETEDEFAULTNODE" , NullDefault.StringDefault);
                    }
                }


            //Validate for children
            if (r.IsSuccess)
                {
                // Runs only while r is still successful, so a failed DisplayMessage from the
                // default-node check skips this one. Any child detail blocks removal; a leaf
                // passes.
                if (rateTableDetailToDelete.ChildDetails.Count > 0)
                    {
                    bRetVal = false;
                    r += DisplayMessage("CHILDExists", NullDefault.StringDefault);
                    }
                }

            //Validate that the rate table detail isn't linked to 
            //a calculation detail record yet.
            bool linkedToCalcRecord = NullDefault.BoolDefault;
            // This check runs regardless of earlier results. If ValidateCalculationDetails fails,
            // linkedToCalcRecord is not consulted, and bRetVal keeps whatever the earlier checks
            // left.
            r += ValidateCalculationDetails(rateTableDetailToDelete.RateTableDetailKey, out linkedToCalcRecord);
            if (r.IsSuccess)
                {
                if (linkedToCalcRecord)
                    {
                    bRetVal = false;

                    //-----------------------------------------------------------------------\
                    // Error Number	: 0																	|
                    // Message      : NODELINKEDTOCalculationDetail										|
                    // UserMessage	: Cannot remove Rate table detail record, since there's a link to	|'
                    //					a calculation detail record													|
                    //-----------------------------------------------------------------------/
                    r += DisplayMessage("NODELINKEDTOCalculationDetail", NullDefault.StringDefault);
                    }
                }
            r.Assert();
            return bRetVal;
            }
        #endregion [remove the detail node]

        #endregion remove

        #region formula button

        /// <summary>
        /// Opens the formula picker for the selected node. The moniker and method signature depend
        /// on the group: Table uses the setup moniker and a table signature, while every other
        /// group, including Root, uses the detail moniker. The picker's choice comes back through
        /// OnRateCodeFormulaPopupClose.
        /// </summary>
        public Result OnClickFormulaPopup()
            {
            Result r = Result.Success;
            r += TreeNodeGetSelected();

            if (r.IsSuccess)
                {
                RateTableKeys rtkeys;
                r += TreeNodeParse(out rtkeys);

                if (r.IsSuccess)
                    {
                    string _methodmoniker = CurrentGroupName == GroupName.Table ? _RATETABLESETUPMoniker : _RATETABLEDETAILMoniker;
                    string _methodsig = GetMethodSigBasedOnRoot(rtkeys.NODERoot, CurrentGroupName == GroupName.Table);

                    r += CallChildApplet(_RATETABLEDETAILFORMULAPOPUPApplet, new EventDelegate(OnRateCodeFormulaPopupClose),
                        _methodmoniker, _methodsig, ServerApplication.Strings.LoadLocalString("FormulaPopup", this), 0, 0, 0);

                    }
                }

            return r;
            }


        /// <summary>
        /// The node kind currently shown in the container, kept in state under _SVCurrentNodeType
        /// rather than in a field. Formula and edit handlers branch on it.
        /// </summary>
        private GroupName CurrentGroupName
            {
            get
                {
                // The ?? fallback runs before the cast, so a missing value becomes Root instead of
                // failing to unbox null.
                return (GroupName)(GetStateValue(_SVCurrentNodeType) ?? GroupName.Root);
                }
            set
                {
                SaveStateValue(_SVCurrentNodeType, value);
                }
            }

        /// <summary>
        /// Callback for the formula picker. It expects a GridState as the first parameter and
        /// writes the chosen rule key and display name onto the formula of the component matching
        /// CurrentGroupName. An empty array, a first value that is not a GridState, or no selected
        /// key returns Success with nothing changed. Only a null array, or a group other than
        /// Detail or Table, gives an error.
        /// </summary>
        public Result OnRateCodeFormulaPopupClose(params object[] selectedFormula)
            {
            Result r = Result.Success;
            if (selectedFormula != null)
                {
                if (0 < selectedFormula.Length
                    && (selectedFormula[0] is GridState))
                    {
                    GridState gsSelectedFormula = (GridState)selectedFormula[0];
                    if (gsSelectedFormula != null && gsSelectedFormula.SelectedKey != null)
                        {
                        int intRuleID = Converter.CastToInt(gsSelectedFormula.SelectedKey);
                        // The display name comes from the gcDispName cell of the first selected
                        // row, so the grid must report at least one selected row whenever
                        // SelectedKey is set.
                        string strDisplayName = Converter.CastToString(gsSelectedFormula.SelectedRows[0].Cells[@"gcDispName"].Value);

                        switch (CurrentGroupName)
                            {
                            case GroupName.Detail:
                                IRateTableDetail detail = (IRateTableDetail)CompList.GetByID(_RATETABLEDETAIL);
                                detail.Formula.HandlerKey = intRuleID;
                                detail.Formula.HandlerDisplayName = strDisplayName;
                                break;

                            case GroupName.Table:
                                // The table component is looked up by the literal id
                                // "RateTableSetup", the same id OnClickNode uses for table nodes.
                                IRateTableSetup table = (IRateTableSetup)CompList.GetByID(@"RateTableSetup");
                                table.Formula.HandlerKey = intRuleID;
                                table.Formula.HandlerDisplayName = strDisplayName;
                                break;

                            // Groups other than Detail and Table reach here and give an error
                            // result, and no formula is written.
                            default:
                                //-----------------------------------------------------------------------------\
                                // Error Number : 0																									|
                                // Message      : Null Grid State in OnRateCodeFormulaPopupClose().													|
                                //-----------------------------------------------------------------------------/
                                r += new Result(this, 0, ResultSeverity.Error, "Null Grid State in OnRateCodeFormulaPopupClose().");
                                break;
                            }
                        }
                    }
                }
            else
                {
                //-----------------------------------------------------------------------------\
                // Error Number : 0																									|
                // Message      : Null Parameter object in OnRateCodeFormulaPopupClose().												|
                //-----------------------------------------------------------------------------/
                r += new Result(this, 0, ResultSeverity.Error, "Null Parameter object in OnRateCodeFormulaPopupClose().");
                }
            return r;
            }
        #endregion

        #region clone rate table details


        /// <summary>
        /// Context menu "clone" on a detail node. After the shared detail is loaded by the node
        /// key, a range-valued detail is cloned at once through CloneRateTableDetail using a
        /// separately loaded copy. Other details open the clone popup, except the default node,
        /// which is refused with a message.
        /// </summary>
        public Result OnClickContextMenuCloneRateTableDetails()
            {
            Result r = Result.Success;

            //Get Selected Node
            r += TreeNodeGetSelected();
            if (r.IsSuccess)
                {
                RateTableKeys rtkeys;
                rtkeys = default(RateTableKeys);
                r += TreeNodeParse(out rtkeys);

                if (r.IsSuccess)
                    {
                    IRateTableDetail rtdComp = (IRateTableDetail)CompList.GetByID(_RATETABLEDETAIL);
                    rtdComp.RateTableDetailKey = rtkeys.NODEKey;
                    r += rtdComp.LoadByKey();
                    if (r.IsSuccess && !r.IsNoDataFound)
                        {
                        if (rtdComp.RangeValue == true)
                            {
                            // A second instance is loaded from the same key, so
                            // CloneRateTableDetail works on its own object instead of the shared
                            // CompList component.
                            IRateTableDetail rtdToClone = ServerApplication.NewComponent<IRateTableDetail>();
                            rtdToClone.RateTableDetailKey = rtkeys.NODEKey;
                            r += rtdToClone.LoadByKey();

                            if (r.IsSuccess)
                                {
                                r += CloneRateTableDetail(rtdToClone);
                                }
                            }
                        else
                            {
                            // Determine if the Rate Table Detail has a NULL Default value
                            bool canClone = true;
                            // Reached only for details that are not range-valued, so a default
                            // node here is always refused.
                            if ((rtdComp.NodeName == RateTableSetupDefaultNode.NodeName) && (rtdComp.RangeValue == false))
                                {
                                //The Rate Table Detail has a NULL Default value
                                // Disable the Clone Context Menu
                                canClone = false;
                                }

                            if (canClone == true)
                                {
                                // Open up the Clone Popup Applet
                                r += CallChildApplet(_RATETABLEDETAILCLONEApplet,
                                                         new EventDelegate(OnCloneRateTableDetailPopupClose), rtkeys.NODEKey);
                                }
                            else
                                {
                                r += DisplayMessage("DONTCLONEDEFAULT", NullDefault.StringDefault);
                                }
                            }
                        }
                    else
                        {
                        //---------------------------------------------------------------------------------------\
                        // Error Number : 2																		|
                        // Message      : Unable to load RateTableDetail object in 								|
                        //					OnClickContextMenuCloneRateTableDetails().							|
                        //---------------------------------------------------------------------------------------/
                        r += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, "Unable to load RateTableDetail object in OnClickContextMenuCloneRateTableDetails().");
                        }
                    }
                }
            return r;
            }


        /// <summary>
        /// Callback for the detail clone popup; acts on "Save" only. It shows a message when a
        /// second value carries the omission code, then selects the detail's parent in the tree,
        /// then resets the buttons. Unlike the setup clone callback, the message result is added to
        /// r and gates the later steps, and the mode is not reset here.
        /// </summary>
        public Result OnCloneRateTableDetailPopupClose(params object[] p_objParams)
            {
            Result r;
            r = Result.Success;

            if (p_objParams != null
                && 0 < p_objParams.Length
                && (Converter.CastToString(p_objParams[0])).Equals("Save"))
                {
                if (r.IsSuccess && p_objParams.Length >= 2)
                    {
                    if ((Converter.CastToLong(p_objParams[1])).Equals(6755988))
                        {
                        //--------------------------------------------------------------------------\
                        // Error Number :   6755988																									|
                        // Message      :   RatetableTeplateDetailsOmitted																				|
                        // UserMessage  :   Some of the Rate Table Detail(s) were not created because Property Attribute information could not be found. 	\
                        //--------------------------------------------------------------------------/
                        r += DisplayMessage(@"SomeDetailsOmitted", NullDefault.StringDefault);
                        }
                    }

                if (r.IsSuccess)
                    {
                    IRateTableDetail _detail = (IRateTableDetail)CompList.GetByID(_RATETABLEDETAIL);

                    // The parent is found from the shared detail component, which
                    // OnClickContextMenuCloneRateTableDetails loaded by key. Its branch key, setup
                    // key and rate code type locate the node to select.
                    r += SetDetailParentAsSelected(_detail.Branch.RateTableDetailKey, _detail.RateTableSetup.RateTableSetupKey, _detail.RateTableSetup.RateCode.CodeType.ToString());
                    }

                if (r.IsSuccess)
                    {
                    r += ChangeButtonState(true, true);
                    }
                }
            return r;
            }

        #endregion Clone rate table details

        #endregion

        #region event


        /// <summary>
        /// Handles a change to the step count. It passes NumberOfSteps to HideQuantityRateSteps,
        /// and only if that succeeds reloads the unit of measure for the same component.
        /// </summary>
        public Result OnChangeNumberOfSteps()
            {
            Result r = Result.Success;
            IRateTableDetail compRate = (IRateTableDetail)CompList.GetByID(_RATETABLEDETAIL);

            if (compRate != null)
                {
                r += HideQuantityRateSteps(compRate.NumberOfSteps);

                if (r.IsSuccess)
                    {
                    r += LoadUnitOfMeasure(compRate);
                    }
                }
            else
                {
                //--------------------------------------------------------------------------\
                // Error Number   : 0  																																				|
                // Message  : Null RateTableDetail component OnChangeNumberOfSteps().																				|
                //--------------------------------------------------------------------------/
                r += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null RateTableDetail component OnChangeNumberOfSteps().");
                }
            return r;
            }

        /// <summary>
        /// Handles the recurring checkbox. When the detail is not recurring, its EffectiveToDate is
        /// reset to the default date, so no end date remains on a non-recurring detail. The
        /// effective-date page is swapped in both cases.
        /// </summary>
        public Result OnClickChkRecurring()
            {
            Result r = Result.Success;
            IRateTableDetail rd = CompList.GetByID(_RATETABLEDETAIL) as IRateTableDetail;

            if (rd != null)
                {
                if (!rd.IsRecurring)
                    {
                    rd.EffectiveToDate = NullDefault.DateTimeDefault;
                    }
                r += SwapRateTableDetailEffectiveDatePage(rd);
                }
            else
                {
                r += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null component Rate Table Detail in OnClickChkRecurring().");
                }

            return r;
            }

        /// <summary>
        /// Validates a formula name typed into the formula box. A non-blank name is looked up with
        /// ValidateFormula under the moniker for the current group. A found key replaces both the
        /// key and the name on the detail's formula; otherwise a validation message is set on the
        /// formula edit box. A blank or spaces-only name clears the formula instead.
        /// </summary>
        public Result OnFormulaChange()
            {
            Result r = Result.Success;

            RateTableKeys rtkeys;
            rtkeys = default(RateTableKeys);
            r += TreeNodeParse(out rtkeys);
            if (r.IsSuccess)
                {
                IRateTableDetail detail = (IRateTableDetail)CompList.GetByID(_RATETABLEDETAIL);

                if (detail != null)
                    {
                    if (detail.Formula.HandlerDisplayName.Trim().Length > 0)
                        {
                        string _methodsig = GetMethodSigBasedOnRoot(rtkeys.NODERoot, CurrentGroupName == GroupName.Table);

                        int intFormulaKey = NullDefault.IntDefault;
                        string strHandlerName = NullDefault.StringDefault;
                        AppletUtilities _appletUtilities = new AppletUtilities();

                        // The signature comes from GetMethodSigBasedOnRoot and the moniker follows
                        // the group, just as in OnClickFormulaPopup, so typed names are checked
                        // the same way as picked ones.
                        if (CurrentGroupName == GroupName.Table)
                            r += _appletUtilities.ValidateFormula(CurrentUser, _RATETABLESETUPMoniker, _methodsig, detail.Formula.HandlerDisplayName, out intFormulaKey, out strHandlerName);
                        else
                            r += _appletUtilities.ValidateFormula(CurrentUser, _RATETABLEDETAILMoniker, _methodsig, detail.Formula.HandlerDisplayName, out intFormulaKey, out strHandlerName);


                        if (r.IsSuccess)
                            {
                            // Keys of 1 or less are treated as no match and get the
                            // InvalidFormulaName message, and the typed name is left on the
                            // formula unchanged.
                            if (intFormulaKey > 1)
                                {
                                detail.Formula.HandlerKey = intFormulaKey;
                                detail.Formula.HandlerDisplayName = strHandlerName;
                                }
                            else
                                {
                                // This is a page command, not an error result, so the invalid name
                                // is reported without failing the event.
                                r += Page.AddCommand(new CmdSetValidationMsg(_FORMULAEditbox, ServerApplication.Strings.LoadLocalString(@"InvalidFormulaName", this)));
                                }
                            }
                        else
                            {
                            r += new Result(this, 0, ResultSeverity.Error, "Could not validate the formula name in OnFormulaChange().");
                            }
                        }
                    else
                        {
                        r += detail.Formula.Clear();
                        }
                    }
                else
                    {

                    //------------------------------------------------------------------\
                    // Error Number : 0																	|
                    // Message      : Null RATETABLEDETAIL component in CompList					|
                    //					in OnFormulaChange().												|
                    //------------------------------------------------------------------/
                    r += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null RATETABLEDETAIL component in CompList in OnFormulaChange().");
                    }
                }
            return r;
            }


        /// <summary>
        /// This shows prorate-by controls according to whether the checkbox that governs
        /// proration is checked.
        /// </summary>
        public Result onSelectCboProrating()
            {
            Result r = Result.Success;
            bool isChecked = NullDefault.BoolDefault;


            // Only the checked state this call outputs is used; its return value is not added to
            // r.
            GetProrateControlName(out isChecked);
            r += SetProrateByControls(isChecked);

            return r;
            }

        /// <summary>
        /// Makes the same single call as OnSelectUOM, so changing either the rate per unit or the
        /// unit of measure rebuilds the stepped-rate headings.
        /// </summary>
        public Result OnChangeRatePerUnit()
            {
            Result r = Result.Success;
            r += SetSteppedRatesHeadings();
            return r;
            }

        public Result OnSelectUOM()
            {
            Result r = Result.Success;
            r += SetSteppedRatesHeadings();
            return r;
            }



        /// <summary>
        /// Passes true to SetProrateControlVisibility whatever the checkbox's state.
        /// </summary>
        public Result OnClickChkProrate()
            {
            Result r = Result.Success;
            r += SetProrateControlVisibility(true);
            return r;
            }


        #endregion event

        #region treenodeaction

        /// <summary>
        /// Expanding a node loads its children only after TreeNodeGetSelected succeeds.
        /// </summary>
        public Result OnExpandNode()
            {
            Result r = Result.Success;
            r += TreeNodeGetSelected();

            if (r.IsSuccess)
                {
                r += LoadChildrenForNode();
                }
            return r;
            }

        /// <summary>
        /// A search starts from a clean tree. It resets to the Root node, sets the group to Root
        /// and shows the blank page, and only then runs SearchRateTable; each step is gated on the
        /// one before.
        /// </summary>
        public Result OnSearch()
            {
            Result r = Result.Success;
            r += TreeNodeReset(GroupName.Root.ToString());

            if (r.IsSuccess)
                {
                CurrentGroupName = GroupName.Root;
                r += SwapPageInContainer(_RATETABLEDETAILBLANKPage);

                if (r.IsSuccess)
                    {
                    r += SearchRateTable();
                    }
                }
            return r;
            }

        /// <summary>
        /// Clearing the search resets the tree to Root and blanks the ebSearchContent box. Unlike
        /// OnSearch, it leaves the page and CurrentGroupName as they are.
        /// </summary>
        public Result OnSearchClear()
            {
            Result r = Result.Success;

            r += TreeNodeReset(GroupName.Root.ToString());

            if (r.IsSuccess)
                {
                r += Page.AddCommand(new CmdSetControlValue(GetDecoratedName(@"ebSearchContent"), NullDefault.StringDefault));
                }

            return r;
            }

        /// <summary>
        /// Handles a click on a tree node. The node group names the component holding that kind of
        /// record. When that component exists, ShowWarningMessage is called with it; otherwise
        /// SelectNode runs at once. Root nodes, and a failed parse, leave the component null and so
        /// go straight to SelectNode.
        /// </summary>
        public Result OnClickNode()
            {
            Result r = Result.Success;
            r += TreeNodeGetSelected();

            //Get Selected Node is Category or Code or Table or Detail
            if (r.IsSuccess)
                {
                IComponent component = null;

                RateTableKeys rtkeys;
                rtkeys = default(RateTableKeys);
                r += TreeNodeParse(out rtkeys);

                if (r.IsSuccess)
                    {
                    // Enum.Parse throws an ArgumentException if NODEGroup is not a GroupName name,
                    // so the tree keys must carry one of the enum names exactly.
                    switch ((GroupName)Enum.Parse(typeof(GroupName), rtkeys.NODEGroup))
                        {
                        case GroupName.Category:
                            component = CompList.GetByID(_RATECODECATEGORY);
                            break;
                        case GroupName.Code:
                            component = CompList.GetByID(_RATECODE);
                            break;
                        case GroupName.Table:
                            component = CompList.GetByID(@"RateTableSetup");
                            break;
                        case GroupName.Detail:
                            component = CompList.GetByID(_RATETABLEDETAIL);
                            break;
                        }
                    }

                if (component != null)
                    {
                    r += ShowWarningMessage(component, rtkeys.NODEGroup);
                    }
                else
                    {
                    r += SelectNode();
                    }
                }

            return r;
            }


        #region [save state overrides]

        #region [save state]

        /// <summary>
        /// Save button rule. When ValidatePageControls passes, it reads the selected node from
        /// state, parses its keys and reads the context menu mode. The node group and the mode then
        /// decide whether a category, rate code, table setup or detail is created or modified. If
        /// the form was submitted, the edited group area is disabled, the page marked clean, the
        /// buttons reset and the mode cleared. If ValidatePageControls fails, it returns Success
        /// without saving.
        /// </summary>
        public override Result DefaultSaveRule()
            {
            //--------------------------------------------------------------
            // Error Number	: 4												|
            // Message      : Failed to retrieve from session in DefaultSaveRule().	|
            //--------------------------------------------------------------


            //--------------------------------------------------------------
            // Error Number	: 0												|
            // Message      : Null RateTableDetail object in						|
            //					DefaultSaveRule().											|
            //--------------------------------------------------------------

            #region save overrides

            #region [Section 1:Declare Variables]

            Result r = Result.Success;
            if (ValidatePageControls())
                {
                //1. Declare Variables
                string groupName = NullDefault.StringDefault;
                bool IsFormSubmitted = false;

                #endregion [Section 1:Declare Variables]

                #region [Section 2:Preliminary check for Exceptional Conditions]
                #region [Null Check for Node]
                // The selection is read back from state here rather than through
                // TreeNodeGetSelected; an empty value ends the save with the FAILEDOperation
                // error.
                _selectedNodeID = Converter.CastToString(GetStateValue(_SVSelectedNodeID));

                if (_selectedNodeID == NullDefault.StringDefault)
                    {
                    //--------------------------------------------------------------\
                    // Error Number	: 4												|
                    // Message      : Failed to retrieve from session in			    |
                    // DefaultSaveRule().											    |
                    //--------------------------------------------------------------/
                    r += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Failed to retrieve from session in DefaultSaveRule().");
                    }
                #endregion [Null Check for Node]
                else
                    {
                    // store node type
                    RateTableKeys rtkeys;
                    rtkeys = default(RateTableKeys);
                    r += TreeNodeParse(out rtkeys);
                    if (r.IsSuccess)
                        {
                        // Any saved mode passes this check, NONE included; only a missing value is
                        // an error.
                        object stateValue = GetStateValue(_SVActiveContextMenuMode);
                        if (stateValue != null)
                            {
                            #endregion [Section 2:Preliminary check for Exceptional Conditions]

                            // Example: a Code node with mode MODIFYCODE calls ModifyRateCode and
                            // marks the rate code area. The same node with any other mode calls
                            // CreateRateTableSetup and marks the table setup area. Both sides of
                            // each mode test go through Converter.CastToString, so modes are
                            // compared by their string forms.
                            switch ((GroupName)Enum.Parse(typeof(GroupName), rtkeys.NODEGroup))
                                {
                                case GroupName.Root:
                                    if (Converter.CastToString(stateValue) == Converter.CastToString(RateTableMode.CREATECATEGORY))
                                        {
                                        groupName = _RATECODECATEGORYGroupArea;
                                        r += CreateRateCodeCategory(rtkeys.NODEKey, rtkeys.NODERoot, out IsFormSubmitted);
                                        }
                                    else
                                        {
                                        // Under Root, every mode other than CREATECATEGORY creates
                                        // a rate code.
                                        groupName = _RATECODEDETAILGroupArea;
                                        r += CreateRateCode(rtkeys.NODERoot, rtkeys.NODEKey, out IsFormSubmitted);
                                        }
                                    break;

                                case GroupName.Category:
                                    if (Converter.CastToString(stateValue) == Converter.CastToString(RateTableMode.MODIFYCATEGORY))
                                        {
                                        groupName = _RATECODECATEGORYGroupArea;
                                        r += ModifyRateCodeCategory(out IsFormSubmitted);
                                        }
                                    else if (Converter.CastToString(stateValue) == Converter.CastToString(RateTableMode.CREATECATEGORY))
                                        {
                                        groupName = _RATECODECATEGORYGroupArea;
                                        r += CreateRateCodeCategory(rtkeys.NODEKey, rtkeys.NODERoot, out IsFormSubmitted);
                                        }
                                    else
                                        {
                                        groupName = _RATECODEDETAILGroupArea;
                                        r += CreateRateCode(rtkeys.NODERoot, rtkeys.NODEKey, out IsFormSubmitted);
                                        }

                                    break;

                                case GroupName.Code:
                                    if (Converter.CastToString(stateValue) == Converter.CastToString(RateTableMode.MODIFYCODE))
                                        {
                                        groupName = _RATECODEDETAILGroupArea;
                                        r += ModifyRateCode(out IsFormSubmitted);
                                        }
                                    else
                                        {
                                        groupName = _RATETABLESETUPDETAILGroupArea;
                                        r += CreateRateTableSetup(rtkeys.NODERoot, out IsFormSubmitted);
                                        }
                                    break;

                                // A Table node is always modified, whatever the mode.
                                case GroupName.Table:
                                    groupName = _RATETABLESETUPDETAILGroupArea;
                                    r += ModifyRateTableSetup(out IsFormSubmitted);
                                    break;

                                // Detail nodes, and any group not listed above, land here and
                                // modify the shared detail component; the mode only needs to be
                                // present.
                                default:
                                    IRateTableDetail rateTableDetail = CompList.GetByID(_RATETABLEDETAIL) as IRateTableDetail;
                                    if (rateTableDetail != null)
                                        {

                                        // Every rate type other than SingleValue uses the range
                                        // group area, so that is the area locked after the save.
                                        if (rateTableDetail.RateType != RateTableRateType.SingleValue)
                                            groupName = _RATETABLEDETAILRANGEGroupArea;
                                        else
                                            groupName = _RATETABLEDETAILSINGLEGroupArea;

                                        r += ModifyRateTableDetails(rateTableDetail, out IsFormSubmitted);


                                        if (r.IsSuccess)
                                            {
                                            // After a submit, the component is reloaded by key
                                            // before SwapDetailStructure, so the page is rebuilt
                                            // from the stored record. Without a submit, it is
                                            // rebuilt from the component as edited.
                                            if (IsFormSubmitted == true)
                                                {
                                                r += rateTableDetail.LoadByKey();
                                                }
                                            }
                                        if (r.IsSuccess)
                                            {
                                            r += SwapDetailStructure(rateTableDetail);
                                            }
                                        }
                                    else
                                        {
                                        //--------------------------------------------------------------\
                                        // Error Number	: 0											|
                                        // Message      : Null RateTableDetail object in				|
                                        //					DefaultSaveRule().							|
                                        //--------------------------------------------------------------/
                                        r += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null RateTableDetail object in DefaultSaveRule().");
                                        }
                                    break;
                                }
                            #region [Section 2:Preliminary check for Exceptional Conditions]
                            }
                        else
                            {
                            //--------------------------------------------------------------\
                            // Error Number	: 4												|
                            // Message      : Failed to retrieve from session in			    |
                            // DefaultSaveRule().											    |
                            //--------------------------------------------------------------/
                            r += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Failed to retrieve from session in DefaultSaveRule().");
                            }
                        }
                    }

                #endregion [Section 2:Preliminary check for Exceptional Conditions]

                #region [Section 3:Validate and then do the opposite to make it invisible for enabled pages to come back;]
                if (r.IsSuccess)
                    {
                    // Nothing in this section runs when the form was not submitted, so the page
                    // stays editable and the mode stays set.
                    if (IsFormSubmitted == true)
                        {
                        // A create ends on its parent's page, which loading the parent already
                        // locked (under a root, on the blank page); only a page that still shows
                        // the saved group area is locked here.
                        if (FindControl(groupName) != null)
                            r += DisablePageControls(groupName);
                        if (r.IsSuccess)
                            {
                            // The page is marked clean, the buttons reset and the mode cleared
                            // only when DisablePageControls succeeded or was skipped.
                            IsClean = true;
                            r += ChangeButtonState(true, false);
                            SaveStateValue(_SVActiveContextMenuMode, RateTableMode.NONE);
                            }
                        }
                    }
                }

            #endregion [Section 3:Validate and then do the opposite to make it invisible for enabled pages to come back;]
            #endregion

            return r;
            }

        #endregion [save state]

        #region [edit button clicked]

        /// <summary>
        /// Edit button on the info panel. For the selected node's group, it sets the matching
        /// MODIFY mode for DefaultSaveRule, sets CurrentGroupName and swaps in that group's edit
        /// page. A Code node also fills the parent category list, and a Detail node picks its page
        /// through SwapRateTableDetailPage. A Root node matches no case, so only the button change
        /// runs.
        /// </summary>
        public Result InfoEditButtonClicked()
            {
            Result r = Result.Success;
            r += TreeNodeGetSelected();

            if (r.IsSuccess)
                {
                RateTableKeys rtkeys;
                rtkeys = default(RateTableKeys);
                r += TreeNodeParse(out rtkeys);
                if (r.IsSuccess)
                    {
                    GroupName eNode = (GroupName)Enum.Parse(typeof(GroupName), rtkeys.NODEGroup);
                    switch (eNode)
                        {
                        case GroupName.Category:
                            SaveStateValue(_SVActiveContextMenuMode, RateTableMode.MODIFYCATEGORY);
                            CurrentGroupName = GroupName.Category;
                            r += SwapPageInContainer(_RATECODECATEGORYPage);
                            break;

                        case GroupName.Code:
                            SaveStateValue(_SVActiveContextMenuMode, RateTableMode.MODIFYCODE);
                            IRateCode rateCode = CompList.GetByID(_RATECODE) as IRateCode;
                            if (rateCode != null)
                                {
                                CurrentGroupName = GroupName.Code;
                                r += SwapPageInContainer(_RATECODEINFORMATIONPage);
                                if (r.IsSuccess)
                                    {
                                    // The parent category list is filled only after the rate code
                                    // page swap succeeds.
                                    r += LoadParentCategoryDropDown(rateCode);
                                    }
                                }
                            else
                                {
                                //---------------------------------------------------------------------\
                                // Error Number     : 0																							|
                                // Message      : Null Rate Code object in InfoEditButtonClicked().												|
                                //--------------------------------------------------------------------------/
                                r += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null Rate Code object in InfoEditButtonClicked().");
                                }
                            break;

                        case GroupName.Table:
                            // DefaultSaveRule modifies a Table node whatever the mode, but it
                            // still needs a mode saved, which this provides.
                            SaveStateValue(_SVActiveContextMenuMode, RateTableMode.MODIFYTABLE);
                            CurrentGroupName = GroupName.Table;
                            r += SwapPageInContainer(_RATETABLESETUPINFORMATIONPage);
                            break;

                        case GroupName.Detail:
                            SaveStateValue(_SVActiveContextMenuMode, RateTableMode.MODIFYDETAIL);
                            IRateTableDetail rtdComp = CompList.GetByID(_RATETABLEDETAIL) as IRateTableDetail;

                            if (rtdComp != null)
                                {
                                CurrentGroupName = GroupName.Detail;
                                r += SwapRateTableDetailPage(rtdComp);
                                }
                            else
                                {
                                //---------------------------------------------------------------------\
                                // Error Number	: 0																							|
                                // Message      : Null Rate Table Detail object in InfoEditButtonClicked().										|
                                //--------------------------------------------------------------------------/
                                r += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null Rate Table Detail object in InfoEditButtonClicked().");
                                }
                            break;
                        }

                    if (r.IsSuccess)
                        {
                        // The same edit setting as OnClickContextMenuModify. It runs for every
                        // group that got here with r still successful.
                        r += ChangeButtonState(false, true);
                        }
                    }
                }
            return r;
            }

        #endregion
        #endregion
        #endregion treenodeaction
        }
    }
