/*
 * Validates the fields of a rate table detail being edited and searches the rate table tree. The
 * validators read values from the detail object or from page controls and report each problem
 * through one of the DisplayMessage overloads. Those overloads put a localized message next to a
 * control, at page level or in an alert. Most validators also clear a validate-page-controls flag
 * that the caller passes by reference. The search methods turn each database hit into tree node
 * IDs of the form codeType_GroupName_key and collect every ID to show in one match list. They also
 * record, for each hit, a stack of ancestor IDs, and SearchRateTable hands both lists to
 * SearchExpandTree.
 */
using System;
using System.Collections;
using System.Data;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Models;
using Welririx.UI.Web.Controls.Metadata;

namespace Welririx.Resources.RateTable
{
    public partial class ManageRateTableDetailApplet : VisualApplet
    {
        /// <summary>
        /// Gets the tier node image path
        /// </summary>
        /// <param name="p_groupName"></param>
        /// <returns></returns>
        private string GetTierImagePath(GroupName p_groupName)
        {
            // The state value holds a Hashtable keyed by GroupName; the cast assumes it was stored
            // in state before this is called.
            Hashtable ht = (Hashtable)this.GetStateValue(_SVtierNodeImages);
            // A Hashtable returns null for a missing key, so ToString throws unless every group
            // passed in has an image entry.
            return ht[p_groupName].ToString();
        }

        /// <summary>
        /// This method displays ValidationMessage or MessageBox 
        /// for invalid effective date field and effective to date field
        /// </summary>
        /// <param name="p_sMsgID"></param>
        /// <returns></returns>
        private Result DisplayMessage(string p_sMsgID, string p_sDateFormat, string p_sControlID)
        {
            // Result values are combined with +=, so each later step adds to what earlier steps
            // reported rather than replacing it.
            Result result = Result.Success;
            string message = NullDefault.StringDefault;

            // The message text is looked up by ID in the applet's localized strings; if that fails
            // nothing is shown and the resource error below is added instead.
            result += ServerApplication.Strings.LoadLocalString(ref message, this, p_sMsgID);
            if (result.IsSuccess)
            {
                // The loaded text is expected to carry a {0} placeholder, which receives the date
                // pattern passed in so the user sees the format to type.
                message = string.Format(message, p_sDateFormat);
                // An empty control ID means there is no field to attach the message to, so it is
                // raised as an alert box instead.
                if (p_sControlID.Equals(NullDefault.StringDefault))
                {
                    result += OpenMessageBox(message, CmdShowMessageBox.MessageBoxType.Alert);
                }
                else
                {
                    // The control ID is turned into its decorated page name so the validation
                    // message appears next to the right field.
                    result += Page.AddCommand(new CmdSetValidationMsg(GetDecoratedName(p_sControlID), message));
                }
                // A failure from either display route is wrapped with a method-specific error so
                // the caller can tell a display problem from bad input.
                if (!result.IsSuccess)
                {
                    result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Display Message failed in DisplayMessage().");
                }
            }
            else
            {
                // Reached only when the message ID could not be loaded; no message of any kind is
                // shown on this path.
                result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Unable to read resource file in DisplayMessage().");
            }
            return result;
        }

        /// <summary>
        /// This method displays ValidationMessage or PageLevelMessage 
        /// for general error
        /// </summary>
        /// <param name="p_strMsgID"></param>
        /// <param name="p_strControlID"></param>
        /// <returns></returns>
        private Result DisplayMessage(string p_strMsgID, string p_strControlID)
        {
            // Same flow as the date overload but without formatting, so the message text is used
            // exactly as loaded.
            Result objResult = Result.Success;
            string strMessage = NullDefault.StringDefault;

            objResult += ServerApplication.Strings.LoadLocalString(ref strMessage, this, p_strMsgID);
            if (objResult.IsSuccess)
            {
                // Here an empty control ID gives a page-level message rather than the alert box
                // the date overload uses.
                if (p_strControlID.Equals(NullDefault.StringDefault))
                {
                    objResult += Page.AddCommand(new CmdSetPageLevelMsg(null, strMessage, false));
                }
                else
                {
                    objResult += Page.AddCommand(new CmdSetValidationMsg(GetDecoratedName(p_strControlID), strMessage));
                }

                // Any failure from adding the command is wrapped with this method's own error
                // entry.
                if (!objResult.IsSuccess)
                {
                    objResult += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Display Message failed in DisplayMessage().");
                }
            }
            else
            {
                objResult += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Unable to read resource file in DisplayMessage().");
            }
            return objResult;
        }

        /// <summary>
        /// Gets the decorator object ID
        /// </summary>
        /// <param name="p_sDecoratorID"></param>
        /// <returns></returns>
        private Result GetDecoratorID(out string p_sDecoratorID)
        {
            Result result = Result.Success;
            // The out value is set first so it has a defined value on every path.
            p_sDecoratorID = NullDefault.StringDefault;
            string strDecorator = NullDefault.StringDefault;
            // The rate type edit box is used only as a known anchor: its decorated name starts
            // with the prefix shared by the applet's controls.
            strDecorator = GetDecoratedName(_RATETYPEEditbox);
            if (strDecorator != NullDefault.StringDefault)
            {
                // Everything before the control's own ID is the decorator; for example, if the
                // decorated name were "pre_" followed by the edit box ID, the index is 4 and the
                // result is "pre_".
                int index = strDecorator.IndexOf(_RATETYPEEditbox);
                // An index of 0 (no prefix) or -1 (ID not found) leaves the full decorated name as
                // the result.
                if (index > 0)
                {
                    strDecorator = strDecorator.Substring(0, index);
                }
            }
            else
            {
                // An empty decorated name is reported as an error, and the empty string is still
                // handed back through the out parameter.
                result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Unable to Get Decorator ID in GetDecoratorID().");
            }
            p_sDecoratorID = strDecorator;
            return result;
        }

        /// <summary>
        /// Validates the RateCodeCategory
        /// </summary>
        /// <param name="p_categoryName">RateCodeCategory name</param>
        /// <param name="p_isValid">True = valid, False = invalid</param>
        /// <returns></returns>
        private Result ValidateRateCodeCategory(string p_categoryName, out bool p_isValid)
        {
            Result result = Result.Success;
            bool isValid = false;

            // The collection is created per call; a failed cast to IRateCodeCategoryCollection
            // gives null and leads to the NULLComponent error below.
            IRateCodeCategoryCollection ratecodecategories = NewComponent(_RATECODECATEGORYSMoniker, CurrentUser) as IRateCodeCategoryCollection;
            if (ratecodecategories != null)
            {
                // Loads the categories that carry the given name.
                result += ratecodecategories.LoadByName(p_categoryName);
                if (result.IsSuccess)
                {
                    // The name counts as valid only when no category comes back, so any existing
                    // category with that name makes it invalid; every failure path also leaves
                    // p_isValid false.
                    if (ratecodecategories.Count < 1)
                    {
                        isValid = true;
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Failed to Load Rate Code Categories in ValidateRateCodeCategory().");
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null RateCodeCategoryCollection object in ValidateRateCodeCategory().");
            }
            p_isValid = isValid;
            return result;
        }

        /// <summary>
        /// Validate rate code
        /// </summary>
        /// <param name="p_iRateCodeKey"></param>
        /// <param name="p_sRateCode"></param>
        /// <param name="p_bIsValid"></param>
        /// <returns></returns>
        private Result ValidateRateCode(int p_iRateCodeKey, string p_sRateCode, out bool p_bIsValid)
        {
            Result result = Result.Success;
            bool isValid = false;

            // A fresh rate code collection is created for each check; a null result from the cast
            // leads to the NULLComponent error.
            IRateCodeCollection rateCodes = NewComponent(_RATECODESMoniker, CurrentUser) as IRateCodeCollection;
            if (rateCodes != null)
            {
                // LoadRateCodes is given both the key and the code text; any rows it returns are
                // treated as conflicts.
                result += rateCodes.LoadRateCodes(p_iRateCodeKey, p_sRateCode);
                if (result.IsSuccess)
                {
                    // Zero rows means valid; one or more rows, a failed load or a missing
                    // component all leave the out flag false.
                    if (rateCodes.Count < 1)
                    {
                        isValid = true;
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Failed to Load Rate Codes in ValidateRateCode().");
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null RateCodeCollection object in ValidateRateCode().");
            }
            p_bIsValid = isValid;
            return result;
        }

        /// <summary>
        /// Validate rate code and effective date
        /// </summary>
        /// <param name="p_iRateTableSetupKey"></param>
        /// <param name="p_iRateCodeKey"></param>
        /// <param name="p_dEffectiveDate"></param>
        /// <param name="p_bAlreadyExists"></param>
        /// <returns></returns>
        private Result ValidateRateCodeAndEffectiveDate(int p_iRateTableSetupKey, int p_iRateCodeKey, DateTime p_dEffectiveDate, out bool p_bAlreadyExists)
        {
            Result result = Result.Success;
            // The flag starts at the library's bool default and changes only through the
            // collection's ref parameter.
            bool bAlreadyExists = NullDefault.BoolDefault;

            IRateTableSetupCollection objRateTableSetupCollection = NewComponent(_RATETABLESETUPSMoniker, CurrentUser) as IRateTableSetupCollection;
            if (objRateTableSetupCollection != null)
            {
                // The check itself, keyed by setup, rate code and effective date, is done by the
                // collection; this method relays its flag and result.
                result += objRateTableSetupCollection.ValidateRateTableSetupEffectiveDate(p_iRateTableSetupKey, p_iRateCodeKey, p_dEffectiveDate, ref bAlreadyExists);
            }
            else
            {
                // If the component cannot be created, the flag is returned at its default and an
                // error is added.
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to create the RateTableSetupCollection component in ValidateRateCodeAndEffectiveDate().");
            }
            p_bAlreadyExists = bAlreadyExists;
            return result;
        }

        /// <summary>
        /// Validates the Effective Dates
        /// </summary>
        /// <param name="p_objRateTableDetail"></param>
        /// <param name="p_bIsValidEffectiveDates"></param>
        /// <returns></returns>
        private Result ValidateRecurringRateTableDetail(IRateTableDetail p_objRateTableDetail, ref bool p_bIsValidEffectiveDates)
        {
            // p_bIsValidEffectiveDates is only ever set to true here; when either date is invalid
            // it keeps whatever value the caller passed in.
            Result result = Result.Success;
            DateTime effectiveDateValue = NullDefault.DateTimeDefault;
            DateTime effectiveToDateValue = NullDefault.DateTimeDefault;


            // A date that comes back equal to NullDefault.DateTimeDefault is treated as invalid
            // below.
            result += GetRecurringEffectiveDates(out effectiveDateValue, out effectiveToDateValue);
            if (result.IsSuccess)
            {
                // Dates are copied onto the detail only when both are present, so a half-valid
                // pair never overwrites the detail's dates.
                if (effectiveDateValue != NullDefault.DateTimeDefault
                    && effectiveToDateValue != NullDefault.DateTimeDefault)
                {
                    p_bIsValidEffectiveDates = true;
                    p_objRateTableDetail.EffectiveDate = effectiveDateValue;
                    p_objRateTableDetail.EffectiveToDate = effectiveToDateValue;
                }
                else
                {
                    string strDatePattern = NullDefault.StringDefault;
                    string strDayFormat = NullDefault.StringDefault;


                    AppletUtilities objAppletUtilities = new AppletUtilities();
                    // The pattern is fetched only when a message must be shown and fills the {0}
                    // of the date messages; the day format output is not used here.
                    result += objAppletUtilities.GetMonthDayDatePattern(out strDatePattern, out strDayFormat);

                    // Check effective date
                    if (result.IsSuccess)
                    {
                        // The two dates are checked independently, so when both are missing the
                        // user gets a message on each field in one pass.
                        if (effectiveDateValue == NullDefault.DateTimeDefault)
                        {
                            // Display error message
                            result += DisplayMessage("INVALIDEffectiveDate", strDatePattern, _EFFECTIVEDATEEditBox);
                        }

                        // Check effective to date
                        if (effectiveToDateValue == NullDefault.DateTimeDefault)
                        {
                            // Display error message
                            result += DisplayMessage("INVALIDEffectiveToDate", strDatePattern, _EFFECTIVETODATEEditBox);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Validates and resets the Quantity Rates.
        /// </summary>
        /// <param name="p_objRateTableDetail"></param>
        /// <param name="p_bValidatePageControls"></param>
        /// <returns></returns>
        private Result ValidateAndResetQuantityRateSteps(ref IRateTableDetail p_objRateTableDetail, ref bool p_bValidatePageControls)
        {
            Result result = Result.Success;


            // NumberOfSteps decides how many of the ten quantity step boxes are checked and which
            // rate step pairs are kept.
            int steps = p_objRateTableDetail.NumberOfSteps;
            // Holds the previous step's quantity for the increasing-order check; its starting
            // value is never compared because index 1 skips the check.
            double quantityStep = NullDefault.DoubleDefault;
            bool isValid = true;


            // Ten is the fixed number of quantity step boxes and rate step properties; a step
            // count above ten still validates only the first ten boxes.
            for (int index = 1; index <= 10; ++index)
            {
                // Boxes beyond the step count are ignored, whatever they contain.
                if (index <= steps)
                {
                    #region Validate Quantity Step.
                    // The control is found by a name containing the edit box ID plus the step
                    // number; step 3, for example, looks for the ID followed by "3".
                    object quantityValue = GetControlValueContaining(_QUANTITYSTEPEditBox + index);

                    // Invalid quantity step header.
                    if (quantityValue != null)
                    {
                        // Subsequent quantity step should be greater than the first.
                        if (index > 1 && quantityStep >= Converter.CastToDouble(quantityValue))
                        {
                            // Display error message.
                            result += DisplayMessage("INVALIDQuantity", _QUANTITYSTEPEditBox + index);

                            isValid = false;
                            // Only the first bad box gets a message; boxes after it are not
                            // checked.
                            break; // Quantity step header is invalid
                        }
                        quantityStep = Converter.CastToDouble(quantityValue);
                    }
                    else
                    {
                        // An empty box within the active step count is invalid, and the message is
                        // attached to that box.
                        result += DisplayMessage("INVALIDQuantity", _QUANTITYSTEPEditBox + index);

                        isValid = false;
                        break; // Quantity step header is invalid.
                    }
                    #endregion
                }
            }

            // Unused steps are reset only after all active steps pass, so a rejected form keeps
            // its rate values.
            if (isValid)
            {
                #region Reset Quantity Rates Rate.
                // Every pair above the step count is reset to the library defaults; for example,
                // steps = 3 keeps pairs 1 to 3 and resets pairs 4 to 10, while steps = 0 resets
                // all ten.
                if (steps < 1)
                {
                    p_objRateTableDetail.RateStep1 = NullDefault.IntDefault;
                    p_objRateTableDetail.RateForStep1 = NullDefault.DoubleDefault;
                }
                if (steps < 2)
                {
                    p_objRateTableDetail.RateStep2 = NullDefault.IntDefault;
                    p_objRateTableDetail.RateForStep2 = NullDefault.DoubleDefault;
                }
                if (steps < 3)
                {
                    p_objRateTableDetail.RateStep3 = NullDefault.IntDefault;
                    p_objRateTableDetail.RateForStep3 = NullDefault.DoubleDefault;
                }
                if (steps < 4)
                {
                    p_objRateTableDetail.RateStep4 = NullDefault.IntDefault;
                    p_objRateTableDetail.RateForStep4 = NullDefault.DoubleDefault;
                }
                if (steps < 5)
                {
                    p_objRateTableDetail.RateStep5 = NullDefault.IntDefault;
                    p_objRateTableDetail.RateForStep5 = NullDefault.DoubleDefault;
                }
                if (steps < 6)
                {
                    p_objRateTableDetail.RateStep6 = NullDefault.IntDefault;
                    p_objRateTableDetail.RateForStep6 = NullDefault.DoubleDefault;
                }
                if (steps < 7)
                {
                    p_objRateTableDetail.RateStep7 = NullDefault.IntDefault;
                    p_objRateTableDetail.RateForStep7 = NullDefault.DoubleDefault;
                }
                if (steps < 8)
                {
                    p_objRateTableDetail.RateStep8 = NullDefault.IntDefault;
                    p_objRateTableDetail.RateForStep8 = NullDefault.DoubleDefault;
                }
                if (steps < 9)
                {
                    p_objRateTableDetail.RateStep9 = NullDefault.IntDefault;
                    p_objRateTableDetail.RateForStep9 = NullDefault.DoubleDefault;
                }
                if (steps < 10)
                {
                    p_objRateTableDetail.RateStep10 = NullDefault.IntDefault;
                    p_objRateTableDetail.RateForStep10 = NullDefault.DoubleDefault;
                }
                #endregion
            }

            // This assigns the flag outright, unlike the other validators here, which only ever
            // set it to false, so its place in a validation sequence decides whether an earlier
            // false survives.
            p_bValidatePageControls = isValid;
            return result;
        }

        /// <summary>
        /// does the associated calculation details exist in the database?
        /// </summary>
        /// <param name="p_rateTableDetailKey"></param>
        /// <param name="p_calcDetailExists"></param>
        /// <returns></returns>
        private Result ValidateCalculationDetails(int p_rateTableDetailKey, out bool p_calcDetailExists)
        {
            Result result = Result.Success;
            // Stays at the bool default if the component cannot be created.
            bool bCalcDetailExists = NullDefault.BoolDefault;

            ICalculationDetail objCalculationDetail = NewComponent(_CALCDETAILMoniker, CurrentUser) as ICalculationDetail;
            if (objCalculationDetail != null)
            {
                // The key is set on the component's nested RateTableDetail so the children check
                // looks at that detail.
                objCalculationDetail.RateTableDetail.RateTableDetailKey = p_rateTableDetailKey;
                // The answer comes back through the ref flag; true means calculation detail
                // children exist for the detail.
                result += objCalculationDetail.CheckForCalculationDetailChildren(ref bCalcDetailExists);
            }
            else
            {
                // Creation failure adds a NULLComponent error and returns the flag at its default.
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                    "Unable to create LineItemRateCollection component in ValidateLineItemRates().");
            }
            p_calcDetailExists = bCalcDetailExists;
            return result;
        }


        /// <summary>
        /// Validates Cycle Days
        /// </summary>
        /// <param name="rateTableDetail"></param>
        /// <param name="validatePageControls"></param>
        /// <returns></returns>
        private Result ValidateCycleDays(IRateTableDetail rateTableDetail, ref bool validatePageControls)
        {
            Result result = Result.Success;
 
            // The cycle day fields matter only when the base or the steps are prorated; otherwise
            // neither is checked.
            if (rateTableDetail.IsProrateBase || rateTableDetail.IsProrateSteps)
            {
                //If Use For Prorating is Cycle Days then validate the Cycle Days
                if (rateTableDetail.UseForProrating == UseForProrating.CycleDays && rateTableDetail.CycleDays < 1)
                {
                    // Cycle days must be at least 1 only when prorating uses cycle days; for
                    // example, 0 under that setting fails, and 0 under any other setting passes.
                    result += DisplayMessage("INVALIDCycleDays", _CYCLEDAYSEditbox);
                    // Like most validators here, this only clears the caller's flag, so a failure
                    // found earlier in the same pass is kept.
                    validatePageControls = false;
                }

                // Final cycle days must be at least 1 whenever any prorating is on, whatever
                // UseForProrating is set to.
                if (rateTableDetail.FinalCycleDays < 1)
                {
                    result += DisplayMessage("INVALIDFinalCycleDays", _FINALCYCLEDAYSEditbox);
                    validatePageControls = false;
                }
            }

            return result;
        }

        

        /// <summary>
        /// Validates the quantity rate steps in a Range Rate Type Node
        /// </summary>
        /// <param name="p_objRateTableDetail"></param>
        /// <param name="p_bValidatePageControls"></param>
        /// <returns></returns>
        private Result ValidateRangeRateTypeNode(ref IRateTableDetail p_objRateTableDetail, ref bool p_bValidatePageControls)
        {
            // Range rate types are checked only by the quantity step rules, so this also resets
            // unused rate steps and assigns the flag outright.
            Result result = Result.Success;

            // Validate Quantity Rates for a range rate type.
            result += ValidateAndResetQuantityRateSteps(ref p_objRateTableDetail, ref p_bValidatePageControls);
            return result;
        }

        

        /// <summary>
        /// Validates Rate Per Unit
        /// </summary>
        /// <param name="p_objRateTableDetail"></param>
        /// <param name="p_bValidatePageControls"></param>
        /// <returns></returns>
        private Result ValidateRatePerUnit(ref IRateTableDetail p_objRateTableDetail, ref bool p_bValidatePageControls)
        {
            // A rate per unit of 0 fails and 1 passes; on failure the message is attached to the
            // rate per unit box.
            Result result = Result.Success;

            // Rate per unit must be at least 1.
            if (p_objRateTableDetail.RatePerUnit < 1)
            {
                // Write out error message        
                result += DisplayMessage("INVALIDRatePerUnit", _RATEPERUNITEditbox);
                // Only cleared here, never set to true.
                p_bValidatePageControls = false;
            }

            return result;
        }

        /// <summary>
        /// Validate Formula with value in a Single Rate Type Node.
        /// </summary> 
        /// <param name="p_objRateTableDetail">p_objRateTableDetail</param> 
        /// <param name="p_bValidatePageControls">p_bValidatePageControls</param> 
        /// <returns></returns>
        private Result ValidateSingleRateTypeNode(ref IRateTableDetail p_objRateTableDetail, ref bool p_bValidatePageControls)
        {
            Result result = Result.Success;
            #region RATETAB-605
            // OnFormulaChange runs before the check, and any failure from it skips the value and
            // formula test entirely.
            result += this.OnFormulaChange();
            if (result.IsSuccess)
            {
                // The test uses the formula's handler key and the detail's value as they stand
                // after OnFormulaChange has run.
                result += this.ValidateValueAndFormula(p_objRateTableDetail.Formula.HandlerKey,p_objRateTableDetail.Value,ref p_bValidatePageControls);
            }
            #endregion RATETAB-605
            return result;
        }

        /// <summary>
        /// Validates Value And Forumula combination.
        /// </summary>
        /// <param name="p_dblValue"></param>
        /// <param name="p_iHandlerKey"></param>
        /// <param name="p_bValidatePageControls"></param>
        /// <returns></returns>
        private Result ValidateValueAndFormula(int p_iHandlerKey, decimal p_dblValue, ref bool p_bValidatePageControls)
        {
            Result result = Result.Success;

            // A formula is attached while the value is non-zero.
            if (p_iHandlerKey > 1 && p_dblValue > 0)
            {
                // A handler key above 1 together with a positive value is rejected: key 3 with
                // value 5 fails, while key 3 with value 0, key 1 with any value, and any key with
                // a negative value all pass.
                result += DisplayMessage("INVALIDValueFormula", _VALUEEditbox);
                // The flag is only cleared, so an earlier failure in the same validation pass is
                // kept.
                p_bValidatePageControls = false;
            }

            return result;
        }

        #region RateTableTreeview
        /// <summary>
        /// This function searches an input string after a search action is fired from the Search Panel.
        /// This search function searches Rate Code Category Name, Rate Code Name, Rate Code Description, and Rate Table Detail Name to determine 
        /// the scope of the search to process.
        /// </summary>
        /// <returns>The <see cref="Result"/> object</returns>
        private Result SearchRateTable()
        {
            Result result = Result.Success;

            string searchContent = NullDefault.StringDefault;

            // A null search box leaves the keyword at its default, which leads to the root reload
            // below.
            if (GetControlValue("ebSearchContent") != null)
            {
                searchContent = GetControlValue("ebSearchContent") as string;
            }

            // An empty keyword rebuilds the tree from its root nodes instead of searching.
            if (searchContent != NullDefault.StringDefault)
            {
                // The match list gathers every node ID to show, across all searches run; the
                // parent list array gets one stack per hit.
                ArrayList searchMatchList = new ArrayList();
                if (searchMatchList != null)
                {
                    ArrayList parentListArray = new ArrayList();
                    if (parentListArray != null)
                    {
                        // "All" is used when the search-by dropdown has no value.
                        string strSearchBy = "All";
                        if (GetControlValue("ddbSearchBy") != null)
                        {
                            strSearchBy = GetControlValue("ddbSearchBy").ToString();
                        }
                        // Enum.Parse throws on a value that is not a SearchBy member name, so the
                        // dropdown values must match the enum.
                        SearchBy searchBy = (SearchBy)Enum.Parse(typeof(SearchBy), strSearchBy);

                        // Search type
                        if (searchBy == SearchBy.All)
                        {
                            // Search Category
                            result = SearchByCategory(searchContent, searchMatchList, parentListArray);
                            // In All mode the four searches share the same two lists and run in
                            // order, each only if the one before succeeded; result is replaced,
                            // not combined, at each step.
                            if (result.IsSuccess)
                            {
                                // Search the Rate Codes
                                result = SearchByRateCode(searchContent, searchMatchList, parentListArray);
                                if (result.IsSuccess)
                                {
                                    // Search the Decsription
                                    result = SearchByDescription(searchContent, searchMatchList, parentListArray);
                                    if (result.IsSuccess)
                                    {
                                        // Search the Node name
                                        result = SearchByNodeName(searchContent, searchMatchList, parentListArray);
                                    }
                                }
                            }
                        }
                        else if (searchBy == SearchBy.Category)
                        {
                            result = SearchByCategory(searchContent, searchMatchList, parentListArray);
                        }
                        else if (searchBy == SearchBy.RateCode)
                        {
                            result = SearchByRateCode(searchContent, searchMatchList, parentListArray);
                        }
                        else if (searchBy == SearchBy.NodeName)
                        {
                            result = SearchByNodeName(searchContent, searchMatchList, parentListArray);
                        }
                        else if (searchBy == SearchBy.Description)
                        {
                            result = SearchByDescription(searchContent, searchMatchList, parentListArray);
                        }

                        // The tree is expanded only when the chosen search succeeded;
                        // SearchExpandTree receives the stacks first, then the match IDs.
                        if (result.IsSuccess)
                        {
                            result = SearchExpandTree(parentListArray, searchMatchList);
                        }
                    }
                    else
                    {
                        result = new Result(ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Could not instantiate a parent list in SearchRateTable().");
                    }
                }
                else
                {
                    result = new Result(ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Could not instantiate a match list in SearchRateTable().");
                }
            }
            else
            {
                // Reached only for an empty keyword; no search component is created on this path.
                result += AddRootNodes();
            }
            return result;
        }

        /// <summary>
        /// Search for matches within Rate Code Category
        /// </summary>
        /// <param name="p_keyword">The search keyword</param>
        /// <param name="p_matchList">A list containing match ids</param>
        /// <param name="p_parentListArray">An array containing lists of tree node ids</param>
        /// <returns>The <see cref="Result"/> object</returns>
        private Result SearchByCategory(string p_keyword, ArrayList p_matchList, ArrayList p_parentListArray)
        {
            Result result = Result.Success;
            // A direct cast is used, so an object of another type throws instead of giving null.
            IRateCodeCategory ratecodecategory = (IRateCodeCategory)NewComponent(_RATECODECATEGORYMoniker, CurrentUser);
            if (ratecodecategory != null)
            {
                DataSet dataSet = new DataSet();
                // The component fills the DataSet; only its first table is read below.
                result = ratecodecategory.SearchByCategory(p_keyword, ref dataSet);

                if (dataSet != null && dataSet.Tables.Count > 0)
                {
                    Stack parentList;

                    string codeType;
                    int childKey;
                    string node;
                    foreach (DataRow row in dataSet.Tables[0].Rows)
                    {
                        // Each hit gets its own stack so its ancestor chain can be handled
                        // separately from other hits.
                        parentList = new Stack();
                        // The row's code type is parsed into RateCodeType and turned back into the
                        // member name, which prefixes every node ID built for this row.
                        codeType = Enum.Parse(typeof(RateCodeType),
                            Converter.CastToString(row["RATECODETYPE"])).ToString();
                        // The matched category's own node ID goes into the match list.
                        p_matchList.Add(codeType + "_" + GroupName.Category + "_" + Converter.CastToString(row["RATECODECATEGORYKEY"]));

                        // CHILDKEY names the node this category sits under; the root key maps it
                        // to the code type's root node rather than to a category.
                        childKey = base.CurrentUser.UsersDefaultProvider.GetInt(row["CHILDKEY"]);
                        node = codeType + "_";
                        if (childKey == _ROOTNODEKey)
                        {
                            node += GroupName.Root + "_" + _ROOTNODEKey;
                        }
                        else
                        {
                            node += GroupName.Category + "_" + childKey.ToString();
                        }

                        // The ancestor walk starts from that parent ID; result holds the outcome
                        // for the last row processed.
                        result = SearchCategoryParentNodes(node, p_matchList, parentList);
                        // The stack is added even if the walk failed, so the array gets one entry
                        // per row.
                        p_parentListArray.Add(parentList);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Search for matches within Rate Codes
        /// </summary>
        /// <param name="p_keyword">The search keyword</param>
        /// <param name="p_matchList">A list containing match ids</param>
        /// <param name="p_parentListArray">An array containing lists of tree node ids</param>
        /// <returns>The <see cref="Result"/> object</returns>
        private Result SearchByRateCode(string p_keyword, ArrayList p_matchList, ArrayList p_parentListArray)
        {
            Result result = Result.Success;
            IRateCode ratecode = (IRateCode)NewComponent(_RATECODEMoniker, CurrentUser);
            if (ratecode != null)
            {
                DataSet dataSet = new DataSet();
                // Rate code hits use the same row handling as description hits, through
                // StoreRateCode.
                result = ratecode.SearchByRateCode(p_keyword, ref dataSet);

                if (dataSet != null && dataSet.Tables.Count > 0)
                {
                    Stack parentList;
                    foreach (DataRow row in dataSet.Tables[0].Rows)
                    {
                        parentList = new Stack();
                        // Each row's outcome is combined into result, so a failure on one row does
                        // not stop later rows.
                        result += StoreRateCode(row, p_matchList, parentList);
                        p_parentListArray.Add(parentList);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Search for matches within a Rate Code Description
        /// </summary>
        /// <param name="p_keyword">The search keyword</param>
        /// <param name="p_matchList">A list containing match ids</param>
        /// <param name="p_parentListArray">An array containing lists of tree node ids</param>
        /// <returns>The <see cref="Result"/> object</returns>
        private Result SearchByDescription(string p_keyword, ArrayList p_matchList, ArrayList p_parentListArray)
        {
            Result result = Result.Success;
            IRateCode ratecode = (IRateCode)NewComponent(_RATECODEMoniker, CurrentUser);
            if (ratecode != null)
            {
                DataSet dataSet = new DataSet();
                result = ratecode.SearchByDescription(p_keyword, ref dataSet);

                // Rows are processed only when the search itself succeeded.
                if (result.IsSuccess && dataSet != null && dataSet.Tables.Count > 0)
                {
                    Stack parentList;
                    foreach (DataRow row in dataSet.Tables[0].Rows)
                    {
                        parentList = new Stack();
                        result += StoreRateCode(row, p_matchList, parentList);
                        p_parentListArray.Add(parentList);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Stores RateCode into match list and composes parent list.
        /// </summary>
        /// <param name="p_row">DataRow containing RateCode data</param>
        /// <param name="p_matchList">A list containing match ids</param>
        /// <param name="p_parentList">A list containing tree node ids</param>
        /// <returns>The <see cref="Result"/> object</returns>
        private Result StoreRateCode(DataRow p_row, ArrayList p_matchList, Stack p_parentList)
        {
            Result result = Result.Success;

            // CODETYPE is parsed into RateCodeType and turned back into its member name to prefix
            // the node IDs.
            string codeType = Enum.Parse(typeof(RateCodeType), p_row["CODETYPE"].ToString()).ToString();
            // The rate code's own node ID is added as a match.
            p_matchList.Add(codeType + "_" + GroupName.Code + "_"
                + p_row["RATECODEKEY"].ToString());

            // The code's category key picks its parent: the root node when it equals the root key,
            // otherwise that category node.
            int iCategoryKey = CurrentUser.GetProvider().GetInt(p_row["RATECODECATEGORYKEY"]);
            string strParentID = codeType + "_";
            if (iCategoryKey == _ROOTNODEKey)
            {
                strParentID += GroupName.Root + "_" + _ROOTNODEKey;
            }
            else
            {
                strParentID += GroupName.Category + "_" + iCategoryKey.ToString();
            }

            // Result is replaced, not combined, with the outcome of the ancestor walk.
            result = SearchCategoryParentNodes(strParentID, p_matchList, p_parentList);

            return result;
        }

        /// <summary>
        /// Searches Category parent nodes
        /// </summary>
        /// <param name="p_parentID">Key identifier of the parent</param>
        /// <param name="p_matchList">A list containing match ids</param>
        /// <param name="p_parentList">A list containing tree node ids</param>
        /// <returns>The <see cref="Result"/> object</returns>
        private Result SearchCategoryParentNodes(string p_parentID, ArrayList p_matchList, Stack p_parentList)
        {
            Result result = Result.Success;
            if (p_parentList != null)
            {
                // The starting node is pushed first, so it ends at the bottom of the stack and the
                // highest ancestor ends on top.
                p_parentList.Push(p_parentID);

                // IDs are added to the match list at most once here, even when several hits share
                // ancestors.
                if (!p_matchList.Contains(p_parentID))
                {
                    p_matchList.Add(p_parentID);
                }


                // One category component is reused for every level of the walk.
                IRateCodeCategory objRateCodeCategory = (IRateCodeCategory)NewComponent(_RATECODECATEGORYMoniker, CurrentUser);
                if (objRateCodeCategory != null)
                {
                    //Get the node key from the parent ID.
                    int nodeKey = Converter.CastToInt(p_parentID.Substring(p_parentID.LastIndexOf("_") + 1));
                    // The key is the text after the last underscore, and the walk goes on while it
                    // is above the root key; for example, from "T_Category_12", if category 12's
                    // Child key is 7 the ID becomes "T_Category_7" and is pushed, and if 7's Child
                    // key is the root key the ID becomes the Root node and the loop ends.
                    while (nodeKey > _ROOTNODEKey)
                    {
                        objRateCodeCategory.RateCodeCategoryKey = nodeKey;
                        result += objRateCodeCategory.LoadByKey();
                        // A failed or empty load stops the walk, keeping what has been pushed so
                        // far.
                        if (result.IsSuccess && !result.IsNoDataFound)
                        {
                            if (objRateCodeCategory.Child.RateCodeCategoryKey > _ROOTNODEKey)
                            {
                                // The new ID is built by replacing the old key's digits in the
                                // string with the parent's key.
                                p_parentID = p_parentID.Replace(nodeKey.ToString(), objRateCodeCategory.Child.RateCodeCategoryKey.ToString());

                                nodeKey = objRateCodeCategory.Child.RateCodeCategoryKey;
                            }
                            else
                            {
                                // Reaching the top switches the ID to the root node of the
                                // category's own code type.
                                p_parentID = objRateCodeCategory.RateCodeType.ToString() + "_" + GroupName.Root + "_" + _ROOTNODEKey;

                                nodeKey = _ROOTNODEKey;
                            }

                            p_parentList.Push(p_parentID);

                            if (!p_matchList.Contains(p_parentID))
                            {
                                p_matchList.Add(p_parentID);
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
            else
            {
                result = new Result(ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Failed to instantiate a parent list in SearchCategoryParentNodes().");
            }
            return result;
        }

        /// <summary>
        /// Search for matches within RateTableDetail
        /// </summary>
        /// <param name="p_keyword">The search keyword</param>
        /// <param name="p_matchList">A list containing match ids</param>
        /// <param name="p_parentListArray">An array containing lists of tree node ids</param>
        /// <returns>The <see cref="Result"/> object</returns>
        private Result SearchByNodeName(string p_keyword, ArrayList p_matchList, ArrayList p_parentListArray)
        {
            Result result = Result.Success;
            IRateTableDetail ratetabledetail = (IRateTableDetail)NewComponent(_RATETABLEDETAILMoniker, CurrentUser);
            if (ratetabledetail != null)
            {
                DataSet dataSet = new DataSet();
                // Matching detail nodes come back as rows carrying the code type, detail key,
                // branch key and setup key.
                result = ratetabledetail.SearchByNodeName(p_keyword, ref dataSet);

                if (result.IsSuccess && dataSet != null && dataSet.Tables.Count > 0)
                {
                    Stack parentList;

                    string codeType;
                    int branchKey;
                    string parentIdTable;
                    string parentIdDetail;
                    foreach (DataRow row in dataSet.Tables[0].Rows)
                    {
                        parentList = new Stack();
                        codeType = Enum.Parse(typeof(RateCodeType), row["CODETYPE"].ToString()).ToString();
                        // The matched detail's own node ID is added.
                        p_matchList.Add(codeType + "_" + GroupName.Detail + "_"
                            + row["RATETABLEDETAILKEY"].ToString());

                        branchKey = base.CurrentUser.GetProvider().GetInt(row["BRANCHKEY"]);
                        // A branch key above root means the detail sits under another detail, so
                        // the walk climbs the detail chain; otherwise its parent is the rate table
                        // setup node.
                        if (branchKey > _ROOTNODEKey)
                        {
                            parentIdDetail = codeType + "_" + GroupName.Detail + "_" + branchKey.ToString();

                            result = SearchDetailParentNodes(parentIdDetail, p_matchList, parentList);
                        }
                        else
                        {
                            parentIdTable = codeType + "_" + GroupName.Table
                                + "_" + row["RATETABLESETUPKEY"].ToString();

                            result = SearchTableParentNodes(parentIdTable, p_matchList, parentList);
                        }

                        // One stack per row, added whatever the walk's outcome.
                        p_parentListArray.Add(parentList);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Search for matches within Rate Table Detail parent nodes
        /// </summary>
        /// <param name="p_parentID">The id of the current parent node</param>
        /// <param name="p_matchList">A list containing match ids</param>
        /// <param name="p_parentList">A list containing tree node ids</param>
        /// <returns>The <see cref="Result"/> object</returns>
        private Result SearchDetailParentNodes(string p_parentID, ArrayList p_matchList, Stack p_parentList)
        {
            Result result = Result.Success;
            if (p_parentList != null)
            {
                // The starting branch detail is pushed first, at the bottom of the stack.
                p_parentList.Push(p_parentID);

                if (!p_matchList.Contains(p_parentID))
                {
                    p_matchList.Add(p_parentID);
                }


                IRateTableDetail objRateTableDetail = (IRateTableDetail)NewComponent(_RATETABLEDETAILMoniker, CurrentUser);
                if (objRateTableDetail != null)
                {
                    //Get the node key from the parent ID.
                    int nodeKey = Converter.CastToInt(p_parentID.Substring(p_parentID.LastIndexOf("_") + 1));
                    // Each pass loads the current detail and moves to its Branch; for example,
                    // from "T_Detail_20" with branch key 15 the ID becomes "T_Detail_15" and is
                    // pushed.
                    while (nodeKey > _ROOTNODEKey)
                    {
                        objRateTableDetail.RateTableDetailKey = nodeKey;
                        result += objRateTableDetail.LoadByKey();
                        if (result.IsSuccess && !result.IsNoDataFound)
                        {
                            if (objRateTableDetail.Branch.RateTableDetailKey > _ROOTNODEKey)
                            {
                                p_parentID = p_parentID.Replace(nodeKey.ToString(), objRateTableDetail.Branch.RateTableDetailKey.ToString());

                                nodeKey = objRateTableDetail.Branch.RateTableDetailKey;

                                p_parentList.Push(p_parentID);

                                if (!p_matchList.Contains(p_parentID))
                                {
                                    p_matchList.Add(p_parentID);
                                }
                            }
                            else
                            {
                                // At a detail with nothing above it, the ID switches to that
                                // detail's rate table setup node; that node is pushed by
                                // SearchTableParentNodes, not here.
                                p_parentID = objRateTableDetail.RateTableSetup.RateCode.CodeType.ToString()
                                    + "_" + GroupName.Table
                                    + "_" + objRateTableDetail.RateTableSetup.RateTableSetupKey.ToString();

                                // nodeKey now holds the setup key, so the check after the loop
                                // passes the walk on to the table level.
                                nodeKey = objRateTableDetail.RateTableSetup.RateTableSetupKey;

                                break;
                            }
                        }
                        else
                        {
                            // A failed or empty load sets the key to root so the table step is
                            // skipped.
                            nodeKey = _ROOTNODEKey;
                            break;
                        }
                    }

                    // Only a detail walk that reached its setup goes on to the table and code
                    // levels, and result is then replaced by that call's outcome.
                    if (nodeKey > _ROOTNODEKey)
                    {
                        result = SearchTableParentNodes(p_parentID, p_matchList, p_parentList);
                    }
                }
            }
            else
            {
                result = new Result(ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Failed to instantiate a parent list");
            }

            return result;
        }

        /// <summary>
        /// Search for matches within Rate Table Setup parent nodes
        /// </summary>
        /// <param name="p_parentID">The id of the current node</param>
        /// <param name="p_matchList">A list containing match ids</param>
        /// <param name="p_parentList">A list containing parent tree node ids</param>
        /// <returns>The <see cref="Result"/> object</returns>
        private Result SearchTableParentNodes(string p_parentID, ArrayList p_matchList, Stack p_parentList)
        {
            Result result = Result.Success;
            if (p_parentList != null)
            {
                // The table node is pushed and matched before its setup is loaded, so it is kept
                // even if the load fails.
                p_parentList.Push(p_parentID);

                if (!p_matchList.Contains(p_parentID))
                {
                    p_matchList.Add(p_parentID);
                }

                IRateTableSetup ratetablesetup = (IRateTableSetup)NewComponent(_RATETABLESETUPMoniker, CurrentUser);
                if (ratetablesetup != null)
                {
                    //Get the node key from the parent ID.
                    int nodeKey = Converter.CastToInt(p_parentID.Substring(p_parentID.LastIndexOf("_") + 1));
                    // The setup key is the text after the last underscore in the table node ID.
                    ratetablesetup.RateTableSetupKey = nodeKey;
                    result += ratetablesetup.LoadByKey();
                    if (result.IsSuccess && !result.IsNoDataFound)
                    {
                        // The next level up is the setup's rate code node, identified by code type
                        // and rate code key.
                        p_parentID = ratetablesetup.RateCode.CodeType.ToString() + "_" + GroupName.Code + "_"
                            + ratetablesetup.RateCode.RateCodeKey.ToString();

                        // SearchCodeParentNodes continues from the rate code node with the same
                        // match list and stack.
                        result += SearchCodeParentNodes(p_parentID, p_matchList, p_parentList);
                    }
                }
            }
            else
            {
                result = new Result(ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Failed to instantiate a parent list in SearchCodeParentNodes().");
            }
            return result;
        }
        #endregion RateTableTreeview
    }
}
