using System;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Configuration;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.Resources.RateTable
{
	/// <summary>
	/// This applet manages rate table detail component
	/// </summary>
	public partial class ManageRateTableDetailApplet : VisualApplet
	{
        #region Renders date control in RateTableDetail Nodes

        /// <summary>
        /// Renders either normal date control or date control with month/day format depending on the Node and If check is reocurring
        /// checkbox is enabled.
        /// </summary>
        /// <param name="p_isRecurring">Indicates check is recurring checkbox enabled in RateTableDetail</param>
        /// <param name="p_rateType">RateTable RateType</param>
        /// <param name="p_effectiveDate">RateTable effective date</param>
        /// <param name="p_effectiveToDate">RateTable effective to date</param>
        /// <returns>Returns success or failure status of the result</returns>
        private Result SetRateTableDetailEffectiveDate(RateTableRateType p_rateType, bool p_isRecurring, DateTime p_effectiveDate,
                                              DateTime p_effectiveToDate)
        {
            // Both recurring controls must render, or neither; the effective-to control is only
            // touched once the effective-date control succeeded, since every step below is gated
            // on result.IsSuccess.
            Result result = Result.Success;
            ///if checkbox in ratetabledetail is checked then render effective date and effective to date control in recurrent date format
            if (p_isRecurring)
            {
                string dateFormatCode = NullDefault.StringDefault;
                string datePattern = NullDefault.StringDefault;

                AppletUtilities appletUtil = new AppletUtilities();

                // The month/day pattern from AppletUtilities becomes the input mask of both
                // recurring date boxes, so a failure here leaves both boxes in their normal date
                // form.
                result += appletUtil.GetMonthDayDatePattern(out dateFormatCode, out datePattern);
                if (result.IsSuccess)
                {
                    result += RenderRecurringEffectiveDateControl(ref appletUtil, datePattern, p_rateType, p_effectiveDate);
                }
                if (result.IsSuccess)
                {
                    // Runs only after the effective-date control rendered, so a missing
                    // effective-date box never leaves just the effective-to box in month/day form.
                    result += RenderRecurringEffectiveToDateControl(ref appletUtil, datePattern, p_rateType, p_effectiveToDate);
                }
            }

            ///if checkbox is unchecked the render normal date control
            /// for RateTableSetup label should be at the same width so no larger value is being displayed
            else if (p_rateType != RateTableRateType.SingleValue)
            {
                // Only the effective-date box is resized on a non-recurring Range page; the
                // effective-to box keeps the layout it already has.
                EditBox effectiveDate = FindControl(_EFFECTIVEDATEEditBox) as EditBox;
                if (effectiveDate != null)
                {
                    // Width 208 with offset 120 is wider than the 160 used for the recurring box,
                    // because a full date needs more room than month/day text.
                    effectiveDate.LabelOffset = 120;
                    effectiveDate.Width = 208;
                }
                else
                {
                    // A missing control is reported as an error rather than skipped, so callers
                    // gated on IsSuccess stop further rendering.
                    result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, "Effective Date control not found in SetRateTableDetailEffectiveDate().");
                }
            }

            return result;
        }

        /// <summary>
        /// Gets RateTableDetail's effective date and effective to date when recurring date control is rendered.
        /// </summary>
        /// <param name="p_effectiveDate">RateTableDetail's effective date</param>
        /// <param name="p_effectiveToDate">RateTableDetail's effecitve to date</param>
        /// <returns>Returns success or failure status of the result</returns>
        private Result GetRecurringEffectiveDates(out DateTime p_effectiveDate, out DateTime p_effectiveToDate)
        {
            Result result = Result.Success;
            // Both outputs start at the null default and stay there when a box holds text that is
            // not a five-character month/day value; such input is ignored, not reported as an
            // error.
            p_effectiveDate = NullDefault.DateTimeDefault;
            p_effectiveToDate = NullDefault.DateTimeDefault;
            string dateSeparator = NullDefault.StringDefault;
            AppletUtilities appletUtil = new AppletUtilities();
            string dateFormatCode = NullDefault.StringDefault;
            string datePattern = NullDefault.StringDefault;

            result += appletUtil.GetMonthDayDatePattern(out dateFormatCode, out datePattern);
            if (result.IsSuccess)
            {
                // The pattern is stripped of its "#" placeholders, leaving only the separator;
                // this remaining text is what the month/day value must contain at index 2.
                dateSeparator = datePattern.Replace("#", NullDefault.StringDefault);
            }

            if (result.IsSuccess)
            {
                object effectiveDateObj = GetControlValueContaining(_EFFECTIVEDATEEditBox);
                if (effectiveDateObj != null)
                {
                    DateTime effectiveDate = NullDefault.DateTimeDefault;
                    string effectiveDateStr = Converter.CastToString(effectiveDateObj);
                    // Accepts only text shaped like two digits, the separator, and two digits, for
                    // example "03/15" with "/" at index 2. Anything else, including empty text,
                    // leaves the date at the null default without an error.
                    if (effectiveDateStr.Length == 5 && effectiveDateStr.IndexOf(dateSeparator) == 2)
                    {
                        result += ConvertMonthDayTextToDate(ref appletUtil, effectiveDateStr, out effectiveDate);
                    }

                    // Assigned even when the text did not match, so the caller sees the null
                    // default instead of a stale value.
                    p_effectiveDate = effectiveDate;
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, "Effective Date control not found in GetRecurringEffectiveDates().");
                }
            }

            // Skipped when the effective-date step failed, so a missing effective-date box also
            // leaves the effective-to date at the null default.
            if (result.IsSuccess)
            {
                object effectiveToDateObj = GetControlValueContaining(_EFFECTIVETODATEEditBox);
                if (effectiveToDateObj != null)
                {
                    DateTime effectiveToDate = NullDefault.DateTimeDefault;
                    string effectiveToDateStr = Converter.CastToString(effectiveToDateObj);
                    // Same rule as for the effective date: exactly five characters with the
                    // separator at index 2.
                    if (effectiveToDateStr.Length == 5 && effectiveToDateStr.IndexOf(dateSeparator) == 2)
                    {
                        result += ConvertMonthDayTextToDate(ref appletUtil, effectiveToDateStr, out effectiveToDate);
                    }

                    p_effectiveToDate = effectiveToDate;
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, "Effective To Date control not found in GetRecurringEffectiveDates().");
                }
            }

            return result;
        }

        /// <summary>
        /// Renders reccurring effective date control
        /// </summary>
        /// <param name="p_appletUtil">Applet util</param>
        /// <param name="p_maskFormat">Mask format under which recurring date control is rendered</param>
        /// <param name="p_rateType">Rate table rateType</param>
        /// <param name="p_effectiveDate">Rate table effectiveDate</param>
        /// <returns>Returns success or failure status of the result</returns>
        private Result RenderRecurringEffectiveDateControl(ref AppletUtilities p_appletUtil, string p_maskFormat,
                                                                      RateTableRateType p_rateType, DateTime
                                                                                                        p_effectiveDate)
        {
            Result result = Result.Success;
            string effectiveDatestr = NullDefault.StringDefault;
            result += p_appletUtil.ConvertDateToMonthDayText(p_effectiveDate, out effectiveDatestr);
            if (result.IsSuccess)
            {
                EditBox effectiveDate = FindControl(_EFFECTIVEDATEEditBox) as EditBox;

                if (effectiveDate != null)
                {
                    // FormatType and MaskFormat are set before Text so the month/day text is taken
                    // under the month/day format.
                    effectiveDate.FormatType = EditBox.TextFormats.MonthDay;
                    effectiveDate.MaskFormat = p_maskFormat;
                    effectiveDate.Text = effectiveDatestr;
                    // Single pages keep their own layout; only Range pages narrow the label and
                    // box here.
                    if (p_rateType != RateTableRateType.SingleValue)
                    {
                        effectiveDate.LabelOffset = 120;
                        effectiveDate.Width = 160;
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, "Effective Date control not found in RenderRecurringEffectiveDateControl().");
                }
            }

            return result;
        }

        /// <summary>
        /// Renders recurring effective to date control 
        /// </summary>
        /// <param name="p_appletUtil">Applet util</param>
        /// <param name="p_maskFormat">Mask format under which recurring date control is rendered</param>
        /// <param name="p_rateType">Rate table rateType</param>
        /// <param name="p_effectiveToDate">Rate table effective to date</param>
        /// <returns>Returns success or failure status of the result</returns>
        private Result RenderRecurringEffectiveToDateControl(ref AppletUtilities p_appletUtil, string p_maskFormat,
                                                                      RateTableRateType p_rateType, DateTime
                                                                                                        p_effectiveToDate)
        {
            Result result = Result.Success;
            string effectiveToDatestr = NullDefault.StringDefault;
            result += p_appletUtil.ConvertDateToMonthDayText(p_effectiveToDate, out effectiveToDatestr);
            if (result.IsSuccess)
            {
                EditBox effectiveToDate = FindControl(_EFFECTIVETODATEEditBox) as EditBox;
                if (effectiveToDate != null)
                {
                    effectiveToDate.FormatType = EditBox.TextFormats.MonthDay;
                    effectiveToDate.MaskFormat = p_maskFormat;
                    effectiveToDate.Text = effectiveToDatestr;
                    // On Range pages the effective-to box is moved to sit beside the
                    // effective-date box. Its left of 185px is slightly more than the 160 width
                    // plus a small gap, so the two share one row.
                    if (p_rateType != RateTableRateType.SingleValue)
                    {
                        effectiveToDate.Left = "185px";
                        effectiveToDate.LabelOffset = 20;
                        effectiveToDate.Width = 60;
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, "Effective To Date control not found in RenderRecurringEffectiveToDateControl().");
                }
            }

            return result;
        }

        /// <summary>
        /// Checks if recurring RateTableDetail's effective date and effective to date component is dirty
        /// </summary>
        /// <param name="p_objRateTableDetail">IRateTableDetail</param>
        /// <returns>Returns success or failure status of the result</returns>
        private Result CheckIsDirtyRecurringEffectiveDate(IRateTableDetail p_objRateTableDetail)
        {
            Result result = Result.Success;
            // Non-recurring details are never marked dirty here; their dates are compared
            // elsewhere, if at all.
            if (p_objRateTableDetail.IsRecurring)
            {
                DateTime effectiveDate = NullDefault.DateTimeDefault;
                DateTime effectiveToDate = NullDefault.DateTimeDefault;

                result += GetRecurringEffectiveDates(out effectiveDate, out effectiveToDate);

                if (result.IsSuccess)
                {
                    // Dates read back from the boxes carry whatever year ConvertMonthDayTextToDate
                    // gives them, so a stored date whose year differs from that counts as changed
                    // and marks the detail dirty.
                    if (p_objRateTableDetail.EffectiveDate.CompareTo(effectiveDate) != 0 ||
                        p_objRateTableDetail.EffectiveToDate.CompareTo(effectiveToDate) != 0)
                    {
                        // Only ever sets the dirty flag; an unchanged date never clears a flag set
                        // by other edits.
                        p_objRateTableDetail.SetDirty();
                    }
                }
            }

            return result;
        }

        #endregion Renders date control in RateTableDetail Nodes

        #region Create Node, open RateTableDetail window, Cloned nodes

        /// <summary>
        /// Checks for clonednode in rate table detail under selected node are cloned or not
        /// </summary>
        /// <param name="p_rateTableSetupKey">RateTableSetup key</param>
        /// <param name="p_nodeName">Node name</param>
        /// <param name="p_branchKey">Branch key</param>
        /// <param name="p_isClonedNode">If nodes are cloned or not</param>
        /// <returns>Returns success or failure status of the result</returns>
        private Result CheckForClonedNode(int p_rateTableSetupKey, string p_nodeName, int p_branchKey,
                                          out bool p_isClonedNode)
        {
            Result result = Result.Success;
            // The out flag is false on every failure path, including a null component, so callers
            // never read an uninitialised value.
            p_isClonedNode = false;
            bool isClonedNode = false;
            IRateTableDetail rateTableDetail = NewComponent(_RATETABLEDETAILMoniker, CurrentUser) as IRateTableDetail;
            if (rateTableDetail != null)
            {
                result += rateTableDetail.CheckForClonedNodes(p_rateTableSetupKey, p_nodeName, p_branchKey,
                                                              ref isClonedNode);
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                                     "Null component Rate Table Detail in CheckForClonedNode().");
            }

            p_isClonedNode = isClonedNode;

            return result;
        }

        /// <summary>
        /// Creates Node as Child or Slibling depending upon current RateTableDetail component is loaded or not.
        /// </summary>
        /// <returns>Returns success or failure result.</returns>
        private Result CreateRateTableDetail()
        {
            Result result = Result.Success;
            int branchKey = NullDefault.IntDefault;
            // A fresh component is loaded with the selected node's key, so the new node is placed
            // relative to the node currently picked in the tree.
            IRateTableDetail rateTableDetail = NewComponent(_RATETABLEDETAILMoniker, CurrentUser) as IRateTableDetail;
            if (rateTableDetail != null)
            {
                RateTableKeys objRateTableKeys = new RateTableKeys();
                result += TreeNodeParse(out objRateTableKeys);
                if (result.IsSuccess)
                {
                    ///if current loaded component is RateTableSetup, RateTableSetup's Key is assigned
                    if (objRateTableKeys.NODEGroup == GroupName.Table.ToString())
                    {
                        rateTableDetail.RateTableSetup.RateTableSetupKey = objRateTableKeys.NODEKey;
                        result += rateTableDetail.RateTableSetup.LoadByKey();

                        if (result.IsSuccess)
                        {
                            branchKey = _ROOTNODEKey;
                        }
                        else
                        {
                            result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error,
                                                 "Unable to load RateTableSetup in CreateRateTableDetail().");
                        }
                    }
                    ///if current loaded component is RateTableDetail, RateTableDetail's Key is assigned
                    else
                    {
                        rateTableDetail.RateTableDetailKey = objRateTableKeys.NODEKey;
                        result += rateTableDetail.LoadByKey();
                        if (result.IsSuccess)
                        {
                            // When a detail node is selected, that detail's key becomes the
                            // branch, so the new node is its child.
                            branchKey = rateTableDetail.RateTableDetailKey;
                        }
                        else
                        {
                            result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error,
                                                 "Unable to load RateTableDetail in CreateRateTableDetail().");
                        }
                    }

                    // The window opens only when the selected node's component has loaded.
                    if (result.IsSuccess)
                        result += OpenRateTableDetailWindow(rateTableDetail.RateTableSetup.RateTableSetupKey,
                                                            rateTableDetail.RateTableDetailKey, branchKey);
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                                     "Unable to create Rate Table Detail object in CreateRateTableDetail().");
            }
            return result;
        }

        /// <summary>
        /// Opens RateTableDetail Child window
        /// </summary>
        /// <param name="p_rateTableSetupKey">RateTableSetup key</param>
        /// <param name="p_rateTableDetailKey">RateTableDetail Key</param>
        /// <param name="p_branchKey">Parent key</param>
        /// <returns>Returns success or failure status of the result</returns>
        private Result OpenRateTableDetailWindow(int p_rateTableSetupKey, int p_rateTableDetailKey, int p_branchKey)
        {
            Result result = Result.Success;
            bool isLinked = false;
            IRateTableDetail rateTableDetail = NewComponent(_RATETABLEDETAILMoniker, CurrentUser) as IRateTableDetail;
            if (rateTableDetail != null)
            {
                // CheckForChildren is called with the branch key as parent. When the branch
                // already has linked children, the select applet opens instead of the create
                // applet. Only the create applet receives the current detail key.
                result += rateTableDetail.CheckForChildren(p_rateTableSetupKey, p_branchKey, ref isLinked);
                if (result.IsSuccess)
                {
                    if (isLinked)
                    {
                        result += CallChildApplet(_RATETABLEDETAILSELECTApplet, OnAddRateTableDetailPopupClose, p_rateTableSetupKey, p_branchKey);
                    }
                    else
                    {
                        result += CallChildApplet(_RATETABLEDETAILCREATEApplet, OnAddRateTableDetailPopupClose, p_rateTableSetupKey, p_rateTableDetailKey, p_branchKey);
                    }
                    // Both applets close through OnAddRateTableDetailPopupClose, so tree refresh
                    // after an add happens there, not here.
                    if (!result.IsSuccess)
                    {
                        result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Unable to open the child window in OpenRateTableDetailWindow().");
                    }
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                                     "Null component Rate Table Detail in OpenRateTableDetailWindow().");
            }

            return result;
        }

        #endregion Create Node, open RateTableDetail window, Cloned nodes

        #region Modify node

        /// <summary>
        /// Modifies Detail's RateTableDetail based upon the Range/single RateValue definition
        /// </summary>
        /// <param name="p_rateTableDetail">IRateTableDetail</param>
        /// <param name="p_isValidPage">No error on this page</param>
        /// <returns>Returns success or failure status of the result</returns>
        private Result ModifyRateTableDetails(IRateTableDetail p_rateTableDetail, out bool p_isValidPage)
        {
            Result result = Result.Success;
            p_isValidPage = NullDefault.BoolDefault;

            /// If check is recurring checkbox is checked then date is reformatted in mm/dd format else If check is recurring is
            /// unchecked then date remains the same 
            bool isValidRateTableDetail = NullDefault.BoolDefault;
            // Recurring details are checked as month/day pairs. A non-recurring detail passes this
            // step and has its effective-to date cleared to the null default, so only recurring
            // details keep an end date.
            if (p_rateTableDetail.IsRecurring)
            {
                result += ValidateRecurringRateTableDetail(p_rateTableDetail, ref isValidRateTableDetail);
            }
            else
            {
                isValidRateTableDetail = true;
                p_rateTableDetail.EffectiveToDate = NullDefault.DateTimeDefault;
            }

            if (result.IsSuccess)
            {
                if (isValidRateTableDetail)
                {
                    // The node is saved inside ModifyRateTableDetail, so the steps below run only
                    // after a successful, valid save.
                    result += ModifyRateTableDetail(p_rateTableDetail, ref isValidRateTableDetail);
                }
            }

            ///ones modified component is save 
            if (result.IsSuccess)
            {
                if (isValidRateTableDetail)
                {
                    // The context-menu mode is reset before the page swap, so the menu state no
                    // longer shows an edit in progress once the saved node is shown again.
                    SaveStateValue(_SVActiveContextMenuMode, RateTableMode.NONE);
                    result += SwapRateTableDetailPage(p_rateTableDetail);
                    if (result.IsSuccess)
                    {
                        // Captured before SaveParentAsSelected overwrites _selectedNodeID, so the
                        // previous selection can still be passed on.
                        string previousSelectedNodeID = _selectedNodeID;
                        // Node IDs take the form "<CodeType>_<Group>_<Key>", for example
                        // "Service_Detail_42" or "Service_Table_7". A branch key of 1 or less
                        // means the parent is the table itself.
                        string parentNodeID = p_rateTableDetail.RateTableSetup.RateCode.CodeType.ToString() + "_";
                        if (p_rateTableDetail.Branch.RateTableDetailKey > _ROOTNODEKey)
                        {
                            parentNodeID += GroupName.Detail.ToString() + "_" + p_rateTableDetail.Branch.RateTableDetailKey;
                        }
                        else
                        {
                            parentNodeID += GroupName.Table.ToString() + "_" + p_rateTableDetail.RateTableSetup.RateTableSetupKey;
                        }
                        SaveParentAsSelected(parentNodeID);
                        result += SetParentNodeAsSelected(NullDefault.StringDefault, previousSelectedNodeID);
                    }
                }
            }

            if (result.IsSuccess)
            {
                // The out flag is set only when every step succeeded, so a failed save still
                // reports the page as not valid.
                p_isValidPage = isValidRateTableDetail;
            }

            return result;
        }

        /// <summary>
        /// Modifies RateTableDetail component based upon the z-tick selected in Range/Single RateValue
        /// </summary>
        /// <param name="p_rateTableDetail">IRateTableDetail</param>
        /// <param name="p_isValidRateTableDetail">No error on this page</param>
        /// <returns>Returns success or failure status of the result</returns>
        private Result ModifyRateTableDetail(IRateTableDetail p_rateTableDetail, ref bool p_isValidRateTableDetail)
        {
            Result result = Result.Success;
            ///IF RateTableDetail is Range type, Range data structure is retrieved and rate-related, quantity related data,
            /// effective date and effective to date is validated on data structure.
            if (p_rateTableDetail.RateType != RateTableRateType.SingleValue)
            {
                result += ValidateRangeRateTypeNode(ref p_rateTableDetail, ref p_isValidRateTableDetail);
            }

            ///IF RateTableDetail component is single type, single data structure is retrieved and rate-related, quantity related data,
            /// effective date and effective to date is validated on single data structure.
            else
            {
                result += ValidateSingleRateTypeNode(ref p_rateTableDetail, ref p_isValidRateTableDetail);
            }

            ///cycle day is validated
            if (result.IsSuccess)
            {
                if (p_isValidRateTableDetail)
                {
                    // Cycle days are checked only after the rate data passed, so one save attempt
                    // reports only one group of errors.
                    result += ValidateCycleDays(p_rateTableDetail, ref p_isValidRateTableDetail);
                }
            }

            if (result.IsSuccess)
            {
                if (p_isValidRateTableDetail)
                {
                    ///modified component is saved as persistent database
                    result += p_rateTableDetail.UpdateNodeAndSortTree(RateTableSetupDefaultNode.NodeName);
                }
            }

            return result;
        }

        #endregion Modify node

        #region Swap RateTableDetail Pages

        /// <summary>
        /// If RateTableDetail's RateType is same, Modifies Detail's RateTableDetail based upon the RateValue definition else
        /// swaps the page to the other RateValue type.
        /// </summary>
        /// <param name="p_rateTableDetail">IRateTableDetail</param>
        /// <returns>Returns success or failure status of the result</returns>
        private Result SwapRateTableDetailPage(IRateTableDetail p_rateTableDetail)
        {
            Result result = Result.Success;

            // Any type other than Single, DayofWeek included, uses the Range page.
            if (p_rateTableDetail.RateType != RateTableRateType.SingleValue)
            {
                result += SwapRangeRateTableDetail(p_rateTableDetail);
            }
            else
            {
                // The group is set before the swap because SetupControls, through
                // LoadUseForProratingDropDown, reads CurrentGroupName to choose the component
                // whose prorating value is shown.
                CurrentGroupName = GroupName.Detail;
                result += SwapPageInContainer(_RATETABLEDETAILMODIFYSINGLEPage);
            }
            if (result.IsSuccess)
            {
                result += SwapControlsOnPage(p_rateTableDetail);
            }

            return result;
        }

        /// <summary>
        /// Swaps page to Range page, renders control on the page, loads Range specific information.
        /// </summary>
        /// <param name="p_rateTableDetail">IRateTableDetail</param>
        /// <returns>Returns success or failure status of the result</returns>
        private Result SwapRangeRateTableDetail(IRateTableDetail p_rateTableDetail)
        {
            Result result = Result.Success;
            result += SwapPageInContainer(_RATETABLEDETAILMODIFYRANGEPage);

            if (result.IsSuccess)
            {
                // Step rows beyond the detail's NumberOfSteps are hidden first; the TRADEWASTE and
                // RangeValue rule below may then limit them further to one.
                result += HideQuantityRateSteps(p_rateTableDetail.NumberOfSteps);
            }

            if (result.IsSuccess)
            {
                // A source containing TRADEWASTE, in any case, or a RangeValue detail is limited
                // to one step.
                if (p_rateTableDetail.NodeSource.ToUpper().Contains("TRADEWASTE") || p_rateTableDetail.RangeValue)
                {
                    result += LimitNumberOfSteps(1);
                }
            }

            ///unit of measure is loaded by calling prerequiste services.
            if (result.IsSuccess)
            {
                result += LoadUnitOfMeasure(p_rateTableDetail);
            }

            return result;
        }

        /// <summary>
        /// Swaps control on page. Render date control, flushes data structure grid from the RateTableDetail component,
        /// Asigns focus on Effective Date control.
        /// </summary>
        /// <param name="p_rateTableDetail">IRateTableDetail</param>
        /// <returns>Returns success or failure status of the result</returns>
        private Result SwapControlsOnPage(IRateTableDetail p_rateTableDetail)
        {
            Result result = Result.Success;
            result += SwapRateTableDetailEffectiveDatePage(p_rateTableDetail);

            if (result.IsSuccess)
            {
                // Branch key 1 means the parent is the table, so parent-related controls are
                // turned off.
                if (p_rateTableDetail.Branch.RateTableDetailKey == _ROOTNODEKey)
                {
                    result += SetParentControls(false);
                }

                // The default node is matched without regard to case and gets its own reduced set
                // of controls.
                if (p_rateTableDetail.NodeName.ToUpper().Equals(RateTableSetupDefaultNode.NodeName.ToUpper()))
                {
                    result += HideForDefaultNode(p_rateTableDetail);
                }

                if (result.IsSuccess)
                {
                    result += HideDataStructureGrid(p_rateTableDetail);
                }

                if (result.IsSuccess)
                {
                    // Focus is queued as a page command and runs on the client after rendering, so
                    // it comes last, once the controls are visible.
                    result += Page.AddCommand(new CmdSetFocus(GetDecoratedName(_EFFECTIVEDATEEditBox)));
                }
            }

            return result;
        }

        #endregion Swap RateTableDetail Pages

        #region Remove RateTableDetail node

        /// <summary>
        /// Removes Detail's RatetableDetail node and its child
        /// </summary>
        /// <param name="p_rateTableDetail">IRateTableDetail</param>
        /// <returns>Returns success or failure status of the result</returns>
        private Result RemoveRateTableDetailNode(IRateTableDetail p_rateTableDetail)
        {
            Result result = Result.Success;

            IRateTableDetailCollection rateTableDetails = NewComponent(_RATETABLEDETAILSMoniker, CurrentUser) as IRateTableDetailCollection;
            if (rateTableDetails != null)
            {
                // The branch key, code type and table key are copied before the removal, because
                // the selection that follows needs the parent's identity once the node is gone.
                int branchKey = p_rateTableDetail.Branch.RateTableDetailKey;
                string codeType = p_rateTableDetail.RateTableSetup.RateCode.CodeType.ToString();
                int rateTableKey = p_rateTableDetail.RateTableSetup.RateTableSetupKey;

                // Removes the node together with its children; the default node name is passed
                // along.
                result += rateTableDetails.RemoveRateTableDetailNodes(p_rateTableDetail.RateTableSetup.RateTableSetupKey,
                                                   p_rateTableDetail.RateTableDetailKey, RateTableSetupDefaultNode.NodeName);

                if (result.IsSuccess)
                {
                    result += SetDetailParentAsSelected(branchKey, rateTableKey, codeType);
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Unable to delete node and its childs in RemoveRateTableDetailNode().");
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                                     "Unable to create component for RateTableDetail in RemoveRateTableDetailNode().");
            }

            if (result.IsSuccess)
            {
                // Runs only after a successful removal and reselection.
                result += ChangeButtonState(true, true);
            }

            return result;
        }

        /// <summary>
        /// Sets parent as then selected node in RateTable tree view.
        /// </summary>
        /// <param name="p_parentKey">Key of parent/branch not</param>
        /// <param name="p_rateTableKey">RateTableSetupkey in which tree is created</param>
        /// <param name="p_rateCodeType">RateCodeType for the RateValue</param>
        /// <returns>Returns success or failure status of the result</returns>
        private Result SetDetailParentAsSelected(int p_parentKey, int p_rateTableKey, string p_rateCodeType)
        {
            Result result = Result.Success;
            ///if parent node is RateTableSetup
            if (p_parentKey == _ROOTNODEKey)
            {
                // Parent key 1 stands for the table, so the table node is rebuilt and selected
                // with its children and setup details.
                string nodeID = p_rateCodeType + "_" + GroupName.Table.ToString() + "_" + p_rateTableKey;
                SaveParentAsSelected(nodeID);
                result += TreeNodeReset(nodeID);
                if (result.IsSuccess)
                {
                    result += LoadChildForRateTableSetup(p_rateTableKey);
                }

                if (result.IsSuccess)
                {
                    result += LoadRateTableSetupDetails(p_rateTableKey);
                }
            }
            else
            {
                result += ParentIsDetail(p_parentKey);
            }

            return result;
        }

        /// <summary>
        /// Sets parent as then selected node in RateTable tree view.
        /// </summary>
        /// <param name="p_parentKey">Key of parent/branch not</param>
        /// <returns>Returns success or failure status of the result</returns>
        private Result ParentIsDetail(int p_parentKey)
        {
            Result result = Result.Success;
            // Reuses the page's loaded detail component, so after this call it holds the parent
            // detail rather than the removed one.
            IRateTableDetail rateTableDetail = CompList.GetByID(_RATETABLEDETAIL) as IRateTableDetail;
            if (rateTableDetail != null)
            {
                rateTableDetail.RateTableDetailKey = p_parentKey;
                result += rateTableDetail.LoadByKey();
                if (result.IsSuccess)
                {
                    string nodeID = rateTableDetail.RateTableSetup.RateCode.CodeType.ToString() + "_" +
                                    GroupName.Detail.ToString() + "_" + p_parentKey;
                    SaveParentAsSelected(nodeID);
                    result += TreeNodeReset(nodeID);
                    if (result.IsSuccess)
                    {
                        result += LoadChildForRateTableDetail(p_parentKey);
                    }

                    if (result.IsSuccess)
                    {
                        result += LoadRateTableDetails(rateTableDetail);

                        if (result.IsSuccess)
                        {
                            // The parent's page is shown read-only; the group area follows its
                            // rate type just as the page swap does.
                            string pageGroupArea = _RATETABLEDETAILSINGLEGroupArea;
                            if (rateTableDetail.RateType != RateTableRateType.SingleValue)
                            {
                                pageGroupArea = _RATETABLEDETAILRANGEGroupArea;
                            }
                            result += DisablePageControls(pageGroupArea);
                        }
                    }
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "NULL component RateTableDetail in ParentIsDetail().");
            }

            return result;
        }

        /// <summary>
        /// Save selected node in a state
        /// </summary>
        /// <param name="p_parentNodeID">NodeID which is to be selected on the tree</param>
        private void SaveParentAsSelected(string p_parentNodeID)
        {
            _selectedNodeID = p_parentNodeID;
            // The selection is kept in state as well as in the field, so it survives postbacks.
            SaveStateValue(_SVSelectedNodeID, _selectedNodeID);
        }

        #endregion Remove RateTableDetail node
        
        #region Other Methods

        /// <summary>
        /// Gets method signature from list holder based retrieves method signature based upon whether Table node or Detail node and
        /// RootNode. In table-Node there is no root, Detail node can be of Service/Account/Commodity code type
        /// </summary>
        /// <param name="p_detailRootNode">Root node of Detail node</param>
        /// <param name="isTableNode">If detail node is table node</param>
        /// <returns>Method signature</returns>
        private string GetMethodSigBasedOnRoot(string p_detailRootNode, bool isTableNode)
        {
            // Parsing ignores case and throws when the root is not a RateCodeType name.
            RateCodeType rateCodType = (RateCodeType)Enum.Parse(typeof(RateCodeType), p_detailRootNode, true);
            // Table nodes never read the stored signature list; only Service and Account have a
            // final formula, and every other type gives null.
            if (isTableNode)
            {
                switch (rateCodType)
                {
                    case RateCodeType.ServiceBasedCharge:
                        return "RateTableFinalServiceFormula";
                    case RateCodeType.OneOffCharge:
                        return "RateTableFinalAccountFormula";
                    default:
                        return null;
                }
            }
            string methodSig = null;
            ListDictionary methodSignature = (ListDictionary)GetStateValue(_SVmethodSignatures);
            // Looked up by the enum value, so the state dictionary must be keyed by RateCodeType,
            // not by name. Null is returned when no entry exists.
            if (methodSignature.Contains(rateCodType))
            {
                methodSig = Converter.CastToString(methodSignature[rateCodType]);
            }

            return methodSig;
        }

        /// <summary>
        /// Swaps view and set pages and required focus on the page
        /// </summary>
        /// <param name="pageName">Name of page to be swapped</param>
        /// <returns>Returns success or failure status of the result</returns>
        private Result SwapPageInContainer(string pageName)
        {
            Result result = Result.Success;

            // The follow-up setup runs only after a successful view swap; page names not listed
            // below only swap the view.
            result += SwapView(_NODEDETAILContainer, PagePath + "/" + pageName);

            if (result.IsSuccess)
            {
                switch (pageName)
                {
                    case _RATETABLESETUPINFORMATIONPage:
                        RateTableKeys rateTableKeys;
                        // The result of TreeNodeParse is discarded, and Enum.Parse here is
                        // case-sensitive, so an unparsed or unknown root throws instead of
                        // returning an error result.
                        TreeNodeParse(out rateTableKeys);
                        RateCodeType rateCodeType = (RateCodeType)Enum.Parse(typeof(RateCodeType),
                                                                           rateTableKeys.NODERoot);
                        switch (rateCodeType)
                        {
                            case RateCodeType.ServiceBasedCharge:
                                // Service shows every calculation control, Account hides the
                                // prorate group, and other code types hide both.
                                result += SetupControls(true, true);
                                break;
                            case RateCodeType.OneOffCharge:
                                result += SetupControls(true, false);
                                break;
                            default:
                                result += SetupControls(false, false);
                                break;
                        }

                        result += Page.AddCommand(new CmdSetFocus(GetDecoratedName(_EFFECTIVEDATEEditBox)));
                        break;
                    case _RATETABLEDETAILMODIFYSINGLEPage:
                        result += SetupControls(true, true);
                        break;
                    case _RATETABLEDETAILMODIFYRANGEPage:
                        result += SetupControls(true, true);
                        break;
                    case _RATECODEINFORMATIONPage:
                        result += Page.AddCommand(new CmdSetFocus(GetDecoratedName(_RATECODEEditBox)));
                        break;
                    case _RATECODECATEGORYPage:
                        result += Page.AddCommand(new CmdSetFocus(GetDecoratedName(_RATECATEGORYEditBox)));
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Set up control values and visibility on modify RateTableDetail page. Uses for prorating, Cycle days, Final
        /// formula, check for last formula, prorating and overage checkbox, rate related control values are renderd on page.
        /// </summary>
        /// <param name="showTableCalculationControls"></param>
        /// <param name="showProrateCheckBox"></param>
        /// <returns>Returns success or failure status of the result</returns>
        private Result SetupControls(bool showTableCalculationControls, bool showProrateCheckBox)
        {
            Result result = Result.Success;
            DropDownBox useProratingDropDown = FindControl(_PRORATEBYDropDown) as DropDownBox;
            EditBox cycleDays = FindControl(_CYCLEDAYSEditbox) as EditBox;
            EditBox finalCycleDays = FindControl(_FINALCYCLEDAYSEditbox) as EditBox;
            CheckBox isProrateSteps = FindControl(_PRORATECheckBox) as CheckBox;
            CheckBox isLastFinalFormula = FindControl(_FORMULALASTCheckbox) as CheckBox;
            EditBox finalFormulaEditbox = FindControl(_FORMULAEditbox) as EditBox;
            EditBox overAgeMinimum = FindControl(_MINIMUMEditBox) as EditBox;
            EditBox overAgeMaximum = FindControl(_MAXIMUMEditBox) as EditBox;
            CheckBox useOverAge = FindControl(_OVERAGECheckBox) as CheckBox;
            CheckBox isProrateCharge = FindControl(_PRORATECYCLEBILLSCheckBox) as CheckBox;
            CheckBox roundToInt = FindControl(_ROUNDTOINTEGERCheckBox) as CheckBox;


            // The dropdown is filled before the visibility checks below read SelectedText.
            result += LoadUseForProratingDropDown();
            if (showTableCalculationControls)
            {
                if (showProrateCheckBox)
                {
                    ///Cycle days will be visible only on youse for Prorating. Final Cycle days is visible all the time once
                    /// prorate checkbox is checked and If RateTableSetup.IsProrate is True
                    if (useProratingDropDown != null)
                    {
                        if (finalCycleDays != null)
                        {
                            finalCycleDays.Visible = true;
                        }
                        // Cycle days are shown only when "Cycles" is the selected prorating
                        // method; final cycle days are shown for any method.
                        if (useProratingDropDown.SelectedText == UseForProrating.CycleDays.ToString())
                        {
                            if (cycleDays != null)
                            {
                                cycleDays.Visible = true;
                            }
                        }
                    }
                    if (result.IsSuccess)
                    {
                        result += ShowHideControlsForRangeType();
                    }
                }
            }
            // Any combination other than both flags true hides the whole prorating and overage
            // group.
            if (!showTableCalculationControls || !showProrateCheckBox)
            {
                if (useProratingDropDown != null)
                {
                    useProratingDropDown.Visible = false;
                }
                if (cycleDays != null)
                {
                    cycleDays.Visible = false;
                }
                if (finalCycleDays != null)
                {
                    finalCycleDays.Visible = false;
                }
                if (isProrateSteps != null)
                {
                    isProrateSteps.Visible = false;
                }
				if (useOverAge != null)
                {
                    useOverAge.Visible = false;
                }
                if (isProrateCharge != null)
                {
                    isProrateCharge.Visible = false;
                }
                if (roundToInt != null)
                {
                    roundToInt.Visible = false;
                }
            }

            ///Final formula and checkbox check for last fourmula visbility is managed in Service/Account type RateTableDetail
            if (!showTableCalculationControls)
            {
                if (finalFormulaEditbox != null)
                {
                    finalFormulaEditbox.Visible = false;
                }
                if (isLastFinalFormula != null)
                {
                    isLastFinalFormula.Visible = false;
                }
                if (overAgeMinimum != null)
                {
                    overAgeMinimum.Visible = false;
                }
                if (overAgeMaximum != null)
                {
                    overAgeMaximum.Visible = false;
                }
            }
            if (result.IsSuccess)
            {
                // Queues a focus command on every successful call, so callers such as
                // SwapPageInContainer may queue it more than once.
                result += Page.AddCommand(new CmdSetFocus(GetDecoratedName(_EFFECTIVEDATEEditBox)));
            }

            return result;
        }

        /// <summary>
        /// Loads use for prorating drop down on the page
        /// </summary>
        /// <returns>Returns success or failure status of the result</returns>
        private Result LoadUseForProratingDropDown()
        {
            Result result = Result.Success;
            // Every enum name except None is added, in declaration order. Items are appended on
            // each call, so calling this twice on one control lists every method twice.
            string[] useForProrating = Enum.GetNames(typeof(UseForProrating));
            // A hard cast, unlike the other lookups here: a missing dropdown throws instead of
            // giving an error result.
            DropDownBox objUseProrate = (DropDownBox)FindControl(_PRORATEBYDropDown);
            foreach (string method in useForProrating)
            {
                if ((UseForProrating)Enum.Parse(typeof(UseForProrating), method) != UseForProrating.None)
                {
                    objUseProrate.Items.Add(new DropDownItem(method, method, NullDefault.StringDefault));
                }
            }

            if (CurrentGroupName == GroupName.Table)
            {

                IRateTableSetup rateTableSetup = CompList.GetByID("RateTableSetup") as IRateTableSetup;
                if (rateTableSetup != null)
                {
                    // The selection is matched by text, so it relies on the enum names used as
                    // item text above.
                    objUseProrate.SelectedText = Converter.CastToString(rateTableSetup.UseForProrating);
                }
            }
            else
            {
                IRateTableDetail rateTableDetail = CompList.GetByID(_RATETABLEDETAIL) as IRateTableDetail;
                if (rateTableDetail != null)
                {
                    objUseProrate.SelectedText = Converter.CastToString(rateTableDetail.UseForProrating);
                }
            }
            return result;
        }


        /// <summary>
        /// Show and hide controls for Rate Step (If on RERR Rate Type of Day-Of-Week Then Step is not supported
        /// no Prorate of charge)
        /// </summary>
        /// <returns>Result indicating success or failure state of the operation</returns>
        public Result ShowHideControlsForRangeType()
        {
            Result result = Result.Success;

            if (CurrentGroupName == GroupName.Table)
            {
                // Unlike the detail branch, a missing setup component throws here instead of
                // adding an error result.
                IRateTableSetup rateTableSetup = CompList.GetByID("RateTableSetup") as IRateTableSetup;

                result += SetProrateControlVisibility(rateTableSetup.IsProrated);  
            }
            else
            {
                IRateTableDetail rateTableDetail = CompList.GetByID(_RATETABLEDETAIL) as IRateTableDetail;
                if (rateTableDetail != null)
                {
                    // Day-of-week details never support step prorating or overage, so the controls
                    // are hidden and both flags are forced off on the component, even if they were
                    // set before.
                    if (rateTableDetail.RateType == RateTableRateType.DayofWeek)
                    {
                        result += SetProrateControlVisibility(false);

                        if (result.IsSuccess)
                        {
                            // set IsProrateStep and UseOverage flags to false if they were visible and the Detail
                            // was changed to a DayofWeek RateType
                            rateTableDetail.IsProrateSteps = false;
                            rateTableDetail.UseOverage     = false;
                        }                    
                    }
                    else
                    {
                        result += SetProrateControlVisibility(true);
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                                         "Unable to retrieve RateTableDetail component in ShowHideControlsForRangeType().");
                }
            }

            return result;
        }

        #endregion Other Methods
	}
}
