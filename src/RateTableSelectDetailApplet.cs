/*
 * Backs a modal page where the user picks child nodes for a rate table detail being created or
 * edited, and, for meter sizes, adds new sizes. SetDefaultValues registers one detail and one
 * detail collection in CompList; an InitView overload fills that detail, stores the root node
 * source and a HasChildren flag in state, and OpenChildWindow stores IsMeterSize and opens the
 * generic or the meter page. Load rules and button handlers rebuild a DataTable of candidate
 * nodes, drop names the branch already has, and bind the grid. The select rule turns the selected
 * rows into copies of the edited detail and saves them.
 */
using System.Web.UI.WebControls;

using System;
using System.Web.UI;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.Core.Business;

using Welririx.Billing;

namespace Welririx.Resources.RateTable
{
    /// <summary>
    /// RateTableSelectDetailApplet is a child applet of RateTableCreateDetailApplet
    /// User can select the common source nodes as CHILD nodes of the created/edited RateTableDetail.
    /// </summary>
    public class RateTableSelectDetailApplet : ChildVisualApplet
    {
        #region Constants
        /// <summary>
        /// Keys under which SetDefaultValues registers its two components in CompList. The
        /// collection key is also the grid's Bind target, so the rows the grid shows are whatever
        /// BindChildGrid last put into that registered collection.
        /// </summary>
        private const string _RATETABLEDETAIL = "RateTableDetail";
        private const string _RATETABLEDETAILS = "RateTableDetails";

        /// <summary>
        /// Monikers handed to NewComponent or ServerApplication.NewComponent; the cast after each
        /// call decides whether the created object is usable, and the methods report NULLComponent
        /// when the cast yields null.
        /// </summary>
        private const string _RATETABLEDETAILMoniker = "Welririx.Resources.RateTable.RateTableDetail";
        private const string _RATETABLEDETAILSMoniker = "Welririx.Resources.RateTable.RateTableDetailCollection";
        private const string _LINEITEMSETUPSMoniker = "Welririx.Billing.LineItemSetupCollection";

        /// <summary>
        /// License names tested with CurrentUser.HasLicense. The Billing license gates the
        /// meter-size path and the line-item branch in LoadChildGridForCommonSource; Utility
        /// Billing additionally gates the one-off charges list inside that branch.
        /// </summary>
        private const string _UTILITYLicense = "Utility Billing";
        private const string _BILLINGLicense = "Billing";

        /// <summary>
        /// State keys shared across postbacks. NodeSource holds a SELECTED_NODE_SOURCE and
        /// HasChildren a bool; CleanUpStateSettings clears both together with the meter keys.
        /// </summary>
        private const string _SVNodeSource = "NodeSource";
        private const string _SVHasChildren = "HasChildren";

        /// <summary>
        /// Points at the create-detail page, not at the select page this applet's own modal shows.
        /// </summary>
        protected override string PageUrl
        {
            get { return (this.PagePath + "/" + _CreateDetailPage); }
        }

        private const string _CreateDetailPage = "RateTableCreateDetail.aspx";
        private const string _SelectDetailPage = "RateTableSelectDetail.aspx";

        private const string _ACCOUNTADDRESSElement = "AccountAddressInfo";
        private const string _SERVICEElement = "ServiceInfo";
        private const string _UOMLengthElement = "length";

        /// <summary>
        /// Control ID of the node grid. FindControl with this ID returns the Grid object when it is
        /// being built, while GetControlValueContaining returns its posted GridState, which the
        /// select and row-change handlers read.
        /// </summary>
        private const string _NODEDETAILSGrid = "gdNodeInfo";
        #endregion

        #region Meter Constants

        /// <summary>
        /// Used only by OnSaveNewMeter to create one new size and to load the existing sizes for
        /// the duplicate check.
        /// </summary>
        private const string _METERSIZEMoniker = "Welririx.Billing.MeterSize";
        private const string _METERSIZESMoniker = "Welririx.Billing.MeterSizeCollection";

        /// <summary>
        /// NewMeterSize acts as a marker: any non-null value tells InitialLoad to render the
        /// add-size form instead of the node grid. IsMeterSize is the bool written by
        /// OpenChildWindow and read by the grid-building and save code.
        /// </summary>
        private const string _SVNewMeterSize = "NewMeterSize";
        private const string _SVIsMeterSize = "IsMeterSize";

        /// <summary>
        /// Pages opened by OpenChildWindow (meter list) and OnClickAddMeterSize (new size form);
        /// both paths are prefixed with PagePath.
        /// </summary>
        private const string _ServiceMeterPage = "RateTableSelectMeterDetail.aspx";
        private const string _AddNewMeterSizePage = "RateTableSelectMeterAddSize.aspx";

        /// <summary>
        /// IDs of the add-size form fields read in LoadNewMeterSizeDetails; the component-type one
        /// is looked up as a DropDownBox in RenderAddNewMeterSizePage despite its name.
        /// </summary>
        private const string _METERSIZEEditBox = "ebSize";
        private const string _METEREFFDATEEditBox = "ebEffectiveDate";
        private const string _METEREXPDATEEditBox = "ebExpire";
        private const string _METERCOMPTYPEEditBox = "ebCompType";

        /// <summary>
        /// Filter controls whose posted values GetMeterDisplayType turns into the show-expired and
        /// show-future flags for the meter list.
        /// </summary>
        private const string _METEREXPIREDComboBox = "cbShowExpired";
        private const string _METERFUTUREComboBox = "cbShowFuture";
        
        #endregion

        /// <summary>
        /// Codes put into every error Result built here: 0 for a null component, 1 for a failed
        /// load, 2 for a failed operation, 3 for a control that was not found.
        /// </summary>
        public struct ResultCodesApplet
        {
            public const long NULLComponent = 0;
            public const long FAILEDLoad = 1;
            public const long FAILEDOperation = 2;
            public const long NOTFOUNDControl = 3;
        }

        #region Constructor

        /// <summary>
        /// Constructor: Create a new instance of the component class 
        /// </summary>
        public RateTableSelectDetailApplet()
        {
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Runs the base defaults first and only on success registers a new empty detail and a new
        /// empty collection. If either cast fails nothing is registered under that key, and later
        /// CompList lookups take their NULLComponent error branches.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result lo_result = Result.Success;
            lo_result += base.SetDefaultValues();
            if (lo_result.IsSuccess)
            {
                IRateTableDetail lo_rateTableDetail = NewComponent(_RATETABLEDETAILMoniker, CurrentUser) as IRateTableDetail;
                if (lo_rateTableDetail != null)
                {
                    CompList.Add(lo_rateTableDetail, _RATETABLEDETAIL);
                }
                IRateTableDetailCollection lo_rateTableDetails = NewComponent(_RATETABLEDETAILSMoniker, CurrentUser) as IRateTableDetailCollection;
                if (lo_rateTableDetails != null)
                {
                    CompList.Add(lo_rateTableDetails, _RATETABLEDETAILS);
                }
            }
            return lo_result;
        }

        /// <summary>
        /// Clears all four applet state keys after the base cleanup, so a later opening of the page
        /// does not pick up a stale meter flag or a leftover add-size marker.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            ClearStateValue(_SVNodeSource);
            ClearStateValue(_SVHasChildren);
            ClearStateValue(_SVNewMeterSize);
            ClearStateValue(_SVIsMeterSize);
        }

        /// <summary>
        /// User can select the common source nodes as CHILD nodes of the created/edited RateTableDetail.
        /// This view is loaded initially if user clicks 'EDIT' link from td RateTableDetailList (RateTableCreateDetail.aspx page).
        /// </summary>
        /// <param name="p_rateTableKey">rate table setup key of the RateTableDetail component in which the user has been working on</param>
        /// <param name="p_branchKey">rate table detail key of the RateTableDetail component from which the user has clicked the 'EDIT' link</param>
        /// <returns></returns>
        public Result InitView(int p_rateTableKey, int p_branchKey)
        {
            Result lo_result = Result.Success;
            // Edit path: only the two keys are written into the registered detail; GetNodeSource
            // later reloads the branch's children from exactly these keys on every grid build.
            IRateTableDetail lo_rateTableDetail = (IRateTableDetail)CompList.GetByID(_RATETABLEDETAIL);
            if (lo_rateTableDetail != null)
            {
                lo_rateTableDetail.RateTableSetup.RateTableSetupKey = p_rateTableKey;
                lo_rateTableDetail.Branch.RateTableDetailKey = p_branchKey;
            }
            else
            {
                lo_result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                                        "Unable to retrieve RateTableDetail component from complist in InitView().");
            }
            if (lo_result.IsSuccess)
            {
                // True means the edited branch already has child nodes, so
                // LoadChildGridForCommonSource reloads them, takes the root source from them and
                // removes their names from the candidate list.
                SaveStateValue(_SVHasChildren, true);
                if (lo_result.IsSuccess)
                {
                    // A local collection, not the registered one; it is only used to find the node
                    // source of the existing children and is not kept afterwards.
                    IRateTableDetailCollection lo_rateTableDetails = NewComponent(_RATETABLEDETAILSMoniker, this.CurrentUser.UserInfo) as IRateTableDetailCollection;
                    if (lo_rateTableDetails != null)
                    {
                        lo_rateTableDetails.MaxRecords = 10000;
                        // Loads the existing child details of the branch identified by the setup
                        // key and branch key.
                        lo_result += lo_rateTableDetails.LoadParentRateTableDetails(p_rateTableKey, p_branchKey);
                        // Now that the DataSet has loaded we need to check the value of the node source to see if it has multiple 
                        //	sources. If so it has special requirements that need to be taken into account.
                        //
                        //	This validation will only take place with the first common source that has been loaded.
                        if (lo_result.IsSuccess && lo_rateTableDetails.Count > 0)
                        {
                            // Only the first loaded child is validated; its rate code type selects
                            // which common source list ValidatesNodeSource searches, and the
                            // outcome is written into this new root source.
                            SELECTED_NODE_SOURCE lo_rootNodeSource = new SELECTED_NODE_SOURCE();
                            IRateTableDetail lo_firstRateTableDetail = (IRateTableDetail)lo_rateTableDetails[0];
                            lo_result += ValidatesNodeSource(lo_firstRateTableDetail.RateTableSetup.RateCode.CodeType, lo_firstRateTableDetail, ref lo_rootNodeSource, ref lo_rateTableDetails);
                            //add the root node name,type and data vlaue to session
                            if (lo_result.IsSuccess)
                            {
                                // Saved so that later postbacks, through the one-argument
                                // GetNodeSource, can read back the root source without reloading.
                                // When the branch has no children, nothing is saved, no window
                                // opens and the result stays Success.
                                SaveStateValue(_SVNodeSource, lo_rootNodeSource);

                                // Load LookupModal in different view, SIZE must have special consideration
                                lo_result += OpenChildWindow(lo_rootNodeSource.NodeSource);
                            }
                        }
                    }
                    else
                    {
                        lo_result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                                                "Unable to create RateTableDetail component in InitView().");
                    }
                }
            }
            return lo_result;
        }
        
        /// <summary>
        /// User can select the common source nodes as CHILD nodes of the created/edited RateTableDetail.
        /// This view is loaded initially if user clicks 'ADD' link from td RateTableDetailList. (RateTableCreateDetail.aspx page).
        /// </summary>
        /// <param name="p_rateTableDetail">newly created RateTableDetail component in td RateTableDetailList, has to 
        /// be copied to RateTableDetail component in this page</param>
        /// <param name="p_rootNodeSource">root node source of the node user has been working on</param>
        /// <returns></returns>
        public Result InitView(IRateTableDetail p_rateTableDetail, SELECTED_NODE_SOURCE p_rootNodeSource)
        {
            Result lo_result = Result.Success;            
            // Add path: the new detail built on the parent page is copied into the registered
            // detail, so later copies made in AddRateTableDetailNode start from its values.
            IRateTableDetail lo_rateTableDetail = (IRateTableDetail)CompList.GetByID(_RATETABLEDETAIL);
            if (lo_rateTableDetail != null)
            {
                lo_result += lo_rateTableDetail.CopyFrom(p_rateTableDetail);
            }
            else
            {
                lo_result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                                        "Unable to retrieve RateTableDetail component from complist in InitView().");
            }
            if (lo_result.IsSuccess)
            {
                // The root source comes in from the caller rather than from loaded children.
                // HasChildren is false, so the grid build reads this saved source back and skips
                // the already-added filter, and saving later adds the default node.
                SaveStateValue(_SVNodeSource, p_rootNodeSource);
                SaveStateValue(_SVHasChildren, false);
                // Load LookupModal in different view, SIZE must have special consideration
                lo_result += OpenChildWindow(p_rootNodeSource.NodeSource);
            }
            return lo_result;
        }

        /// <summary>
        /// Loads the node list if the view is called to create a commonsource node. For Meter 
        /// ,renders the add new meter size page 
        /// called after view initializes and only on view first load
        /// </summary>
        /// <returns>Welririx.Core.Result</returns>
        protected override Result InitialLoad()
        {
            Result lo_result = Result.Success;
            if (lo_result.IsSuccess)
            {
                // The base initial load runs first; the applet-specific work below is skipped if
                // it fails.
                lo_result += base.InitialLoad();
            }
            if (lo_result.IsSuccess)
            {
                // A non-null marker, set by OnClickAddMeterSize, means this load belongs to the
                // add-size form rather than the node list.
                object lo_objSVNewMeter = GetStateValue(_SVNewMeterSize);

                if (lo_objSVNewMeter == null)
                {
                    IRateTableDetail loRateTableDetail = (IRateTableDetail)CompList.GetByID(_RATETABLEDETAIL);
                    // A detail whose RangeValue is true gets no node grid built here; otherwise
                    // the grid is built with the load flag false, unlike DefaultLoadRule which
                    // passes true.
                    if (!loRateTableDetail.RangeValue)
                    {
                        lo_result += LoadChildGridForCommonSource(false);
                    }
                }
                else
                {
                    //Render Add new Meter Size page
                    lo_result += RenderAddNewMeterSizePage();
                }
            }
            return lo_result;
        }

        /// <summary>
        /// Default close rule of the RateTableSelectDetail.aspx page
        /// Determines the view to be displayed in modal window based on the current active view 
        /// </summary>
        /// <returns>result</returns>
        public override Result DefaultCloseRule()
        {            
            Result lo_result = Result.Success;            
            // Closing is delegated to CloseView with true; nothing is saved on this path.
            lo_result += CloseView(true);
            return lo_result;            
        }

        /// <summary>
        /// On page load of RateTableSelectDetail.aspx page, Node Detail list has to be filled.
        /// User can select the common source nodes as CHILD nodes of the created/edited RateTableDetail.
        /// </summary>
        /// <returns>result</returns>
        public override Result DefaultLoadRule()
        {
            Result lo_result = Result.Success;
            // Passes true, which only matters on the meter path, where it is forwarded to
            // LoadNodeDetailListForMeters as the on-load flag.
            lo_result += LoadChildGridForCommonSource(true);
            
            return lo_result;
        }

        /// <summary>
        /// Add selected and others nodes on click of select button on the page
        /// </summary>
        /// <returns>result</returns>
        public override Result DefaultSelectRule()
        {
            Result lo_result = Result.Success;
            
            // Find the popup list first, get selected rows from the list
            object lo_objNodeDetailList = GetControlValueContaining(_NODEDETAILSGrid);
            // The grid state is only checked for presence here; AddRateTableDetailNode looks it up
            // again to read the selected rows.
            if (lo_objNodeDetailList != null)
            {
                lo_result += AddSelectedAndOtherNode();
            }
            else
            {
                lo_result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error,
                                        "Unable to find popup list control in DefaultSelectRule().");
            }

            return lo_result;
            
        }

        /// <summary>
        /// On Click method for Show Future button on the Node List grid header
        /// </summary>
        /// <returns></returns>
        public Result OnClickShowFuture()
        {
            Result loResult = Result.Success;

            // Rebuilds the whole list; the show-future choice itself is read from the filter
            // control inside GetMeterDisplayType, not passed in.
            loResult += LoadChildGridForCommonSource(false);

            return loResult;
        }

        /// <summary>
        /// On change method for RateTableDetail rate type. If the column is
        /// empty of invalid then return an error
        /// </summary>
        /// <returns></returns>
        public Result OnUpdateRateTableDetailNode()
        {
            Result loResult = Result.Success;

            // Posted grid state of the node grid, used to read the row the user just changed.
            GridState loGrid = (GridState)GetControlValueContaining(_NODEDETAILSGrid);
            if (loGrid != null)
            {
                // Only the first updated row is handled; with no updated rows the method returns
                // Success without changes.
                if (loGrid.UpdatedRows.Count > 0)
                {
                    // The cell text is parsed as a member name, e.g. a cell showing Boost yields
                    // RateTableRateType.Boost.
                    RateTableRateType lo_enum_rateType = (RateTableRateType)Enum.Parse(typeof(RateTableRateType), 
                                                                                        Converter.CastToString(loGrid.UpdatedRows[0].Cells["gcRateType"].Value));
                    if (lo_enum_rateType == RateTableRateType.InvalidType)
                    {
                        // The message is attached as a validation message to the rate type column,
                        // because DisplayMessage treats a non-empty control ID that way.
                        loResult += DisplayMessage("INVALIDRangeType", "gdNodeInfo!gcRateType");
                    }
                    else
                    {
                        // The registered collection is the one BindChildGrid filled, so its items
                        // correspond to the grid's rows.
                        IRateTableDetailCollection loRateTableDetails = this.CompList.GetByID(RateTableSelectDetailApplet._RATETABLEDETAILS) as IRateTableDetailCollection;
                        if (loRateTableDetails != null)
                        {
                            foreach (IRateTableDetail loRateTableDetail in loRateTableDetails)
                            {
                                // Cell 0 is the hidden key column bound to NodeName, so the match
                                // is by node name after trimming the stored name; only the first
                                // match is changed before the loop stops.
                                if (loRateTableDetail.NodeName.Trim().Equals(loGrid.UpdatedRows[0].Cells[0].Value))
                                {
                                    loRateTableDetail.RateType = lo_enum_rateType;
                                    // Edits are accepted only after the match is updated; when no
                                    // item matches, nothing is accepted and the grid is still
                                    // refreshed.
                                    loResult += loGrid.AcceptEdits();
                                    break;
                                }
                            }
                        }
                        else
                        {
                            loResult += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                                              "Unable to retrieve RateTableDetail component in OnUpdateRateTableDetailNode().");
                        }

                        if (loResult.IsSuccess)
                        {
                            // This is done as the grid is "not aware" of the new column values that have been set 
                            // in the above code. Calling REFRESH forces the grid to make a retrive call to the data
                            // that it has.
                            loResult += loGrid.Refresh(true);
                        }
                    }
                }
            }
            else
            {
                loResult += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error,
                          "Unable to find Grid State in OnUpdateRateTableDetailNode().");
            }

            return loResult;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Builds the child node list depending on the root node source type and display the list on td RateTableSelectDetail.aspx page.
        /// </summary>
        /// <param name="p_isLoadClicked">indicates if function is invoked from DefaultLoadRule()</param>
        /// <returns></returns>
        private Result LoadChildGridForCommonSource(bool p_isLoadClicked)
        {
            // If HasChildren was never saved (no InitView ran), nothing is built and Success is
            // returned. The meter flag read on the next line is expected to have been stored by
            // OpenChildWindow.
            Result lo_result = Result.Success;
            object lo_hasChildren = GetStateValue(_SVHasChildren);
            bool llIsMeterSize = (bool)GetStateValue(_SVIsMeterSize);

            if (lo_hasChildren != null)
            {
                bool lb_hasChildren = (bool)lo_hasChildren;

                //General Purpose RTDNodeList Stuff
                IRateTableDetailCollection lo_rateTableDetails = 
                    (IRateTableDetailCollection)NewComponent(_RATETABLEDETAILSMoniker, CurrentUser);
                if (lo_rateTableDetails != null)
                {
                    // Column order matters: the builders add rows as positional arrays of three
                    // values, four on the meter path, and Columns[0] is used as filter column for
                    // duplicate and already-added checks and as the grid's sort and visible column
                    // name.
                    System.Data.DataTable lo_commonSources = new System.Data.DataTable();
                    lo_commonSources.Columns.Add("gcKeyValueHidden", typeof(string));
                    lo_commonSources.Columns.Add("gcNodeName", typeof(string));
                    lo_commonSources.Columns.Add("gcRateType", typeof(string));
                    if (llIsMeterSize)
                    {
                        lo_commonSources.Columns.Add("gcAssetType", typeof(string));
                    }


                    SELECTED_NODE_SOURCE lo_rootNodeSource = new SELECTED_NODE_SOURCE();
                    // Names of the branch's existing children, filled only when HasChildren is
                    // true and used by RemoveAlreadyAddedNodes.
                    Hashtable lo_alreadyAddedNodes = new Hashtable();
                    // With children the root source is derived again from the loaded children;
                    // without, it is read back from state as saved by the add-path InitView.
                    if (lb_hasChildren)
                    {
                        lo_result += GetNodeSource(ref lo_alreadyAddedNodes, ref lo_rootNodeSource, ref lo_rateTableDetails);
                    }
                    else
                    {
                        lo_result += GetNodeSource(ref lo_rootNodeSource);
                    }

                    if (lo_result.IsSuccess)
                    {
                        // Choice of builder: with the Billing license, meter sizes use the meter
                        // builder, line-item sources use the one-off charges builder (only with
                        // Utility Billing, else the table stays empty), and the rest use
                        // BuildNodeList; without Billing, BuildNodeList is always used.
                        if (this.CurrentUser.HasLicense(_BILLINGLicense))
                        {
                            if (llIsMeterSize)
                            {
                                lo_result += BuildNodeListForMeters(lo_rootNodeSource, p_isLoadClicked, ref lo_rateTableDetails, ref lo_commonSources);
                            }
                            else
                            {
                                // Upper-casing before the substring test makes the line-item check
                                // ignore case in the node source text.
                                if (lo_rootNodeSource.NodeSource.ToUpper().Contains("LINEITEMSETUP"))
                                {
                                    BillingSupport lo_BS = new BillingSupport(this.CurrentUser);
                                    IRateTableDetail lo_rateTableDetail = (IRateTableDetail)this.CompList.GetByID(_RATETABLEDETAIL);
                                    
                                    if (this.CurrentUser.HasLicense(_UTILITYLicense))
                                    {
                                        lo_result += lo_BS.BuildNodeListForOneOffCharges(lo_rateTableDetail,
                                                                                      ref lo_commonSources);
                                    }
                                }
                                else
                                {
                                    lo_result += BuildNodeList(lo_rootNodeSource, ref lo_rateTableDetails, ref lo_commonSources);
                                }
                            }
                        }
                        else
                        {
                            lo_result += BuildNodeList(lo_rootNodeSource, ref lo_rateTableDetails, ref lo_commonSources);
                        }
                    }
                    // remove already added nodes.
                    if (lo_result.IsSuccess)
                    {
                        // Filtering runs only when HasChildren is true, because only then was the
                        // set of existing names collected.
                        if (lb_hasChildren)
                        {
                            lo_result += RemoveAlreadyAddedNodes(lo_rootNodeSource.DisplayName, 
                                                                 lo_alreadyAddedNodes, 
                                                                 ref lo_commonSources);
                        }
                    }

                    // Bind common sources to grid
                    if (lo_result.IsSuccess)
                    {                
                        // Binding runs even when the table is empty, so the grid then shows no
                        // rows.
                        lo_result += BindChildGrid(lo_rootNodeSource.DisplayName, 
                                                   ref lo_commonSources);
                    }
                }
                else
                {
                    lo_result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                                            "Unable to create RateTableDetailCollection component in LoadChildGridForCommonSource().");
                }
            }
            return lo_result;
        }

        /// <summary>
        /// Reloads the branch's children using the keys in the registered detail and derives the
        /// root source from them. The first child read fixes the node source, rate type and
        /// moniker, which are then copied onto the registered detail and validated.
        /// </summary>
        private Result GetNodeSource(ref Hashtable p_alreadyAddedNodes, ref SELECTED_NODE_SOURCE p_nodeSource, 
                                     ref IRateTableDetailCollection p_rateTableDetails)
        {
            Result lo_result = Result.Success;
            IRateTableDetail lo_rateTableDetail = (IRateTableDetail)CompList.GetByID(_RATETABLEDETAIL);
            if (lo_rateTableDetail != null)
            {
                lo_result += p_rateTableDetails.LoadParentRateTableDetails(
                    lo_rateTableDetail.RateTableSetup.RateTableSetupKey,
                    lo_rateTableDetail.Branch.RateTableDetailKey);

                if (lo_result.IsSuccess)
                {
                    string strNodeSource = NullDefault.StringDefault;
                    string strMoniker = NullDefault.StringDefault;
                    RateTableRateType enumRateType = RateTableRateType.InvalidType;

                    
                    // lo_rateTableDetails will atmost contain one or more rows - all with the same node source
                    RateCodeType lo_enum_rateCodeType = ((IRateTableDetail)p_rateTableDetails[0]).RateTableSetup.RateCode.CodeType;
                    if (lo_result.IsSuccess)
                    {
                        foreach (IRateTableDetail lo_childRateTableDetail in p_rateTableDetails)
                        {
                            // Checking first keeps Hashtable.Add from throwing on a duplicate key
                            // when two children share a node name.
                            if (!p_alreadyAddedNodes.Contains(lo_childRateTableDetail.NodeName))
                            {
                                p_alreadyAddedNodes.Add(lo_childRateTableDetail.NodeName, NullDefault.StringDefault);      
                            }

                            // Values are taken while both captured values still equal their
                            // defaults. Trace: if the first child has a default node source but a
                            // Boost rate type, the test fails from then on, the node source stays
                            // default and FAILEDLoad is reported.
                            if ((strNodeSource == NullDefault.StringDefault) &&
                                (enumRateType == RateTableRateType.InvalidType))
                            {
                                strNodeSource = lo_childRateTableDetail.NodeSource;
                                enumRateType = lo_childRateTableDetail.RateType;
                                strMoniker = lo_childRateTableDetail.Moniker;
                            }
                        }
                        if (strNodeSource != NullDefault.StringDefault)
                        {
                            // get the root node source type, assetype(in case of SIZE) and values
                            lo_rateTableDetail.NodeSource = strNodeSource;
                            lo_rateTableDetail.RateType = enumRateType;
                            lo_rateTableDetail.Moniker = strMoniker;
                            lo_result += ValidatesNodeSource(lo_enum_rateCodeType, lo_rateTableDetail, ref p_nodeSource, ref p_rateTableDetails);
                        }
                        else
                        {
                            lo_result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error,
                                      "Unable to get NodeSource in GetNodeSource().");
                        }
                    }
                }
                else
                {
                    lo_result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error,
                                            "Unable to load RateTableDetail component in GetNodeSource().");
                }

            }
            else
            {
                lo_result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                                        "Unable to retrieve RateTableDetail component from complist in GetNodeSource().");
            }
            return lo_result;
        }

        private Result GetNodeSource(ref SELECTED_NODE_SOURCE p_oNodeSource)
        {
            Result lo_result = Result.Success;
            object lo_objSVSource = GetStateValue(_SVNodeSource);
            if (lo_objSVSource != null)
            {
                // Overwrites the caller's value with the stored one; a missing state value leaves
                // it unchanged and adds a FAILEDOperation error.
                p_oNodeSource = (SELECTED_NODE_SOURCE)lo_objSVSource;
            }
            else
            {
                lo_result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Unable to retrieve Session values in GetNodeSource().");
            }
            return lo_result;
        }

        private Result RemoveAlreadyAddedNodes(string p_columnName, Hashtable p_alreadyAddedNodes, ref DataTable p_commonSources)
        {
            Result lo_result = Result.Success;
            IDictionaryEnumerator IDE = p_alreadyAddedNodes.GetEnumerator();
            while (IDE.MoveNext())
            {
                // Filters on the first column, the hidden key, with single quotes doubled for
                // DataTable expression syntax; a node name A'B becomes the filter value 'A''B'.
                string strFilter = p_commonSources.Columns[0].ColumnName + " = '" + Converter.CastToString(IDE.Key).Replace("'", "''") + "'";
                System.Data.DataRow[] rows = p_commonSources.Select(strFilter);
                foreach (System.Data.DataRow row in rows)
                {
                    p_commonSources.Rows.Remove(row);
                }

            }
            // Commits row states of the remaining rows once all matches are removed; the method
            // itself always returns Success.
            p_commonSources.AcceptChanges();
            return lo_result;
        }

        private Result BindChildGrid(string p_displayName, ref DataTable p_commonSources)
        {
            Result lo_result = Result.Success;
            // Bind child data to the RateTableDetail grid. 
            IRateTableDetailCollection lo_rateTableDetails = CompList.GetByID(_RATETABLEDETAILS) as IRateTableDetailCollection;
            IRateTableDetail lo_rateTableDetail = CompList.GetByID(_RATETABLEDETAIL) as IRateTableDetail;
            if (lo_rateTableDetails != null && lo_rateTableDetail != null)
            {
                // The registered collection is emptied and paging turned off, so it holds exactly
                // one item per table row.
                lo_result += lo_rateTableDetails.Clear();
                lo_rateTableDetails.AutoPage = false;
                if (lo_result.IsSuccess)
                {
                    IRateTableDetail lo_nodeRateTableDetail;
                    foreach (System.Data.DataRow row in p_commonSources.Rows)
                    {
                        lo_nodeRateTableDetail = ServerApplication.NewComponent(_RATETABLEDETAILMoniker, CurrentUser) as IRateTableDetail;
                        if (lo_nodeRateTableDetail != null)
                        {
                            // Each item carries only the node name and the edited detail's rate
                            // type; the table's own rate type column is not read here.
                            lo_nodeRateTableDetail.NodeName = Converter.CastToString(row["gcNodeName"]);
                            lo_nodeRateTableDetail.RateType = lo_rateTableDetail.RateType;
                        }
                        else
                        {
                            lo_result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                                                    "Unable to create RateTableDetail component in BindChildGrid().");
                        }
                        // Stops at the first failed creation before that null item could be added
                        // to the collection.
                        if (!lo_result.IsSuccess) break;
                        lo_result += lo_rateTableDetails.Add(lo_nodeRateTableDetail);
                    }
                }
            }
            else
            {
                lo_result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                                        "Unable to retrieve RateTableDetail component in BindChildGrid().");
            }
            if (lo_result.IsSuccess)
            {
                // Runs only after the collection is filled, because the grid binds to that
                // collection.
                lo_result += BindToChildGrid(p_displayName, ref p_commonSources);
            }
            return lo_result;
        }

        /// <summary>
        /// Sets up the RateTableDetailList grid (the common source child nodes are added to this grid) if it is found,
        /// else refreshes the grid state.
        /// </summary>
        private Result BindToChildGrid(string p_displayName, ref DataTable p_commonSources)
        {
            Result lo_result = Result.Success;
            // When the grid control exists on this pass it is configured from scratch; otherwise
            // its posted state is refreshed to show the refilled collection.
            object lo_nodeDetailList = FindControl(_NODEDETAILSGrid);

            if (lo_nodeDetailList != null)
            {
                bool llMeterSize = (bool)GetStateValue(_SVIsMeterSize);

                Grid lo_nodeDetailListGrid = (Grid)lo_nodeDetailList;
                lo_nodeDetailListGrid.Bind = _RATETABLEDETAILS;
                lo_nodeDetailListGrid.SortColumn = p_commonSources.Columns[0].ColumnName;

                // Rows can be edited, but inline editing is on only for the node list, not for
                // meter sizes.
                lo_nodeDetailListGrid.CanEdit = true;
                if (!llMeterSize)
                    lo_nodeDetailListGrid.InlineEdit = true;
                else
                    lo_nodeDetailListGrid.InlineEdit = false;
                // Names the public handler OnUpdateRateTableDetailNode as the rule run when a row
                // changes.
                lo_nodeDetailListGrid.OnRowChangeRuleId = "OnUpdateRateTableDetailNode";
                lo_nodeDetailListGrid.EditorAutoClose = false;

                lo_nodeDetailListGrid.Width = 370;
                // Hidden first column bound to NodeName; OnUpdateRateTableDetailNode and
                // AddRateTableDetailNode read a row's node name from cell 0 because of it.
                GridColumn lo_colKeyValue = new GridColumn("gcKeyValue", "Primary Key");
                lo_colKeyValue.Width = 175;
                lo_colKeyValue.Bind = "RateTableDetail.NodeName";
                lo_colKeyValue.CanUpdate = false;
                lo_colKeyValue.HideAlways = true;
                lo_nodeDetailListGrid.Columns.Add(lo_colKeyValue);

                // Visible column named after the table's first column and headed by the root
                // source's display name, narrower on the meter page.
                GridColumn lo_colNodeName = new GridColumn(p_commonSources.Columns[0].ColumnName, p_displayName);
                lo_colNodeName.Width =  175;
                if (llMeterSize)
                    lo_colNodeName.Width = 50;

                lo_colNodeName.Bind = "RateTableDetail.NodeName";
                lo_colNodeName.CanUpdate = false;
                lo_colNodeName.Enabled = false;
                lo_colNodeName.DataType = DataType.String;
                lo_nodeDetailListGrid.Columns.Add(lo_colNodeName);

                // Enum column bound to the item's RateType; its posted text is parsed back into
                // RateTableRateType by the update and save code.
                GridColumn lo_colRateType = new GridColumn("gcRateType", "Rate Type");
                lo_colRateType.Width = 150;
                lo_colRateType.Bind = "RateTableDetail.RateType";
                lo_colRateType.DataType = DataType.Enum;
                lo_nodeDetailListGrid.Columns.Add(lo_colRateType);

            }
            else
            {
                object lo_objNodeDetailList = GetControlValueContaining(_NODEDETAILSGrid);
                if (lo_objNodeDetailList != null)
                {
                    GridState lo_nodeDetailListGrid = (GridState)lo_objNodeDetailList;
                    lo_result += lo_nodeDetailListGrid.Refresh(true);
                }
                else
                {
                    lo_result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error,
                      "Unable to find List control in BindChildGrid().");
                }
            }
            return lo_result;
        }

        /// <summary>
        /// Add selected and others nodes on click of select button on the page
        /// </summary>
        /// <returns>result</returns>
        private Result AddSelectedAndOtherNode()
        {
            Result lo_result = Result.Success;
            // The stored HasChildren flag decides, through SaveRateTableDetailNodes, whether the
            // default node is added alongside the selection; without it the save is refused with
            // FAILEDOperation.
            object lo_hasChildren = GetStateValue(_SVHasChildren);
            if (lo_hasChildren != null)
            {
                bool lb_hasChildren = (bool)lo_hasChildren;                
                lo_result += SaveRateTableDetailNodes(lb_hasChildren);
            }
            else
            {
                lo_result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error,
                                        "Unable to retrieve state values in AddRateTableDetailNode().");
            }
            return lo_result;
        }

        private Result BuildNodeList(SELECTED_NODE_SOURCE p_rootNodeSource, ref IRateTableDetailCollection p_rateTableDetails, ref System.Data.DataTable p_commonSources)
        {
            Result lo_result = Result.Success;

            RateTableUtilities lo_rateTableUtilities = new RateTableUtilities(CurrentUser);
            
            IRateTableDetail lo_rateTableDetail = (IRateTableDetail)CompList.GetByID(_RATETABLEDETAIL);
            if (lo_rateTableDetail != null)
            {
                DataSet lo_resultSet = null;
                // The result set starts null and is filled through the ref argument from the root
                // source's ChildOwner and DataValue.
                lo_result += p_rateTableDetails.LoadNodeDetailList(p_rootNodeSource.ChildOwner, p_rootNodeSource.DataValue, NullDefault.StringDefault, ref lo_resultSet);
                if (lo_result.IsSuccess)
                {
                    // Each row's first column becomes both key and name, with the edited detail's
                    // rate type; a row equal to the default node name, ignoring case, is left out
                    // because AddRateTableDetailNode adds that node separately.
                    foreach (System.Data.DataRow lo_row in lo_resultSet.Tables[0].Rows)
                    {
                        // skip existance of default node
                        if (!Converter.CastToString(lo_row[0]).ToUpper().Equals(RateTableSetupDefaultNode.NodeName.ToUpper()))
                            p_commonSources.Rows.Add(new object[] { Converter.CastToString(lo_row[0]), Converter.CastToString(lo_row[0]), lo_rateTableDetail.RateType });
                    }
                }
                else
                {
                    lo_result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error,
                                            "Unable to load popup list in BuildNodeList().");
                }
            }
            else
            {
                lo_result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                                        "Unable to retrieve RateTableDetail component in BuildNodeList().");
            }

            return lo_result;
        }
        
        /// <summary>
        /// Function displays the message to user, 
        /// depending on control ID message is either shown as a validation message 
        /// for the control or in a modal window.
        /// </summary>
        /// <param name="p_strMsgID">Message resource id of type string</param>
        /// <param name="p_strControlID">Control Id of type string</param>
        /// <returns>Welririx.Core.Result</returns>
        private Result DisplayMessage(string p_strMsgID, string p_strControlID)
        {
            Result lo_result = Result.Success;
            string lo_strMessage = NullDefault.StringDefault;
            // The text comes from the local string resources by ID; a failed load reports
            // FAILEDOperation and shows nothing.
            lo_result += ServerApplication.Strings.LoadLocalString(ref lo_strMessage, this, p_strMsgID);
            if (lo_result.IsSuccess)
            {
                // An empty control ID shows a warning message box, as in AddRateTableDetailNode;
                // any other ID, such as the size box or the rate type column, gets a validation
                // message next to that control.
                if (p_strControlID.Equals(NullDefault.StringDefault))
                {
                    lo_result += OpenMessageBox(lo_strMessage, CmdShowMessageBox.MessageBoxType.Warning);
                }
                else
                {
                    lo_result += this.Page.AddCommand(new CmdSetValidationMsg(p_strControlID, lo_strMessage));
                }
                if (!lo_result.IsSuccess)
                {
                    lo_result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error,
                                  "Display Message failed in DisplayMessage().");
                }
            }
            else
            {
                lo_result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error,
                         "Unable to read resource file in DisplayMessage().");
            }
            return lo_result;
        }
        
        private Result SaveRateTableDetailNodes(bool p_hasChildren)
        {
            Result lo_result = Result.Success;
            // A fresh collection that receives only the new child details built from the
            // selection, separate from the registered one bound to the grid.
            IRateTableDetailCollection lo_rateTableDetails = (IRateTableDetailCollection)NewComponent(_RATETABLEDETAILSMoniker, CurrentUser);
            if (lo_rateTableDetails != null)
            {
                IRateTableDetail lo_rateTableDetail = (IRateTableDetail)CompList.GetByID(_RATETABLEDETAIL);
                if (lo_rateTableDetail != null)
                {
                    bool lb_savedSuccesssfully = NullDefault.BoolDefault;
                    if (lo_result.IsSuccess)
                    {
                        // The default node is requested only when the branch had no children.
                        // Trace: add path, nothing selected, HasChildren false, so only the
                        // default node is queued; edit path, nothing selected, so the message is
                        // shown and nothing is saved.
                        lo_result += AddRateTableDetailNode(!p_hasChildren, ref lo_rateTableDetail, ref lo_rateTableDetails, ref lb_savedSuccesssfully);
                    }

                    if (lo_result.IsSuccess)
                    {
                        // When the flag stays false (for example after the no-selection message)
                        // the result is still Success and the modal stays open.
                        if (lb_savedSuccesssfully)
                        {
                            if (lo_rateTableDetails != null)
                            {
                                // Persists the queued details under the edited detail's setup key,
                                // passing the default node name, then closes the modal with the
                                // ChildSave marker.
                                lo_result += lo_rateTableDetails.AddRateTableDetailNodes(lo_rateTableDetail.RateTableSetup.RateTableSetupKey, RateTableSetupDefaultNode.NodeName);
                                if (lo_result.IsSuccess)
                                {
                                    lo_result += CloseModalView(true, "ChildSave");
                                }
                                else
                                {
                                    lo_result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error,
                                                        "Unable to add selected RateTableDetails nodes in SaveRateTableDetailNodes().");
                                }
                            }
                            else
                            {
                                lo_result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                                                        "Unable to create RateTableDetailCollection component in SaveRateTableDetailNodes().");
                            }
                        }
                    }
                }
                else
                {
                    lo_result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                                            "Unable to retrieve RateTableDetail component from complist in AddRateTableDetailNode().");
                }
            }
            else
            {
                lo_result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                                        "Unable to create RateTableDetailCollection component in SaveRateTableDetailNodes().");
            }

            return lo_result;
        }
        
        private Result AddRateTableDetailNode(bool p_addDefaultNode, ref IRateTableDetail p_rateTableDetail, ref IRateTableDetailCollection p_rateTableDetails, ref bool p_savedSuccesssfully)
        {
            Result lo_result = Result.Success;
            
            // Get the selected common source nodes from the popup list.
            object lo_objNodeDetailList = GetControlValueContaining(_NODEDETAILSGrid);
            if (lo_objNodeDetailList != null)
            {
                GridState lo_nodeDetailList = (GridState)lo_objNodeDetailList;                
                // An empty selection is allowed only when the default node will be added;
                // otherwise the user is asked to select nodes and the collection is left
                // unchanged.
                if (((lo_nodeDetailList.SelectedRows.Count == 0) && (p_addDefaultNode == false)))
                {
                    lo_result += DisplayMessage("SELECTCommonSourceChilds", NullDefault.StringDefault);
                }
                else
                {
                    // Copy the RateTableDetail object and add selected common source nodes in NodeName field
                    IRateTableDetail lo_childRateTableDetail;                    

                    SELECTED_NODE_SOURCE loNodeSource;
                    foreach (GridState.GridRow lo_row in lo_nodeDetailList.SelectedRows)
                    {                        
                        // Each selected row yields its own copy of the edited detail, so node
                        // source, moniker and other settings come from it and only name, rate type
                        // and prorate flags differ.
                        lo_childRateTableDetail = (IRateTableDetail)NewComponent(_RATETABLEDETAILMoniker, CurrentUser);
                        if (lo_childRateTableDetail != null)
                        {
                            lo_result += lo_childRateTableDetail.CopyFrom(p_rateTableDetail);
                            if (lo_result.IsSuccess)
                            {
                                loNodeSource = new SELECTED_NODE_SOURCE();
                                // Reads the saved root source again for every row; a missing state
                                // value fails that row.
                                lo_result += GetNodeSource(ref loNodeSource);
                                if (lo_result.IsSuccess)
                                {
                                    bool llIsMeterSize = (bool)GetStateValue(_SVIsMeterSize);
                                    if (llIsMeterSize)
                                    {
                                        // Meter sizes go through CastToDouble and double.ToString,
                                        // so the stored name is the number's default text form
                                        // rather than the raw cell text.
                                        lo_childRateTableDetail.NodeName = Converter.CastToDouble(lo_row.Cells[0].Value).ToString();
                                    }
                                    else
                                    {
                                        lo_childRateTableDetail.NodeName = lo_row.Cells[0].Value.ToString();
                                    }
                                    // Rate type comes from each row's own rate type cell, which
                                    // may have been changed in the grid, not from the edited
                                    // detail.
                                    lo_childRateTableDetail.RateType = (RateTableRateType)Enum.Parse(typeof(RateTableRateType),
                                                                                                    Converter.CastToString(lo_row.Cells["gcRateType"].Value));
                                    
                                    // Ratetype has defaulted to boost so just check for prorate properties
                                    lo_result += SetProrateField(lo_childRateTableDetail);
                                }
                                if (lo_result.IsSuccess)
                                {
                                    lo_result += p_rateTableDetails.Add(lo_childRateTableDetail);
                                }
                                // A failure in one row does not stop the loop; later rows are
                                // still processed and all errors accumulate in the result.
                                if (!lo_result.IsSuccess)
                                {
                                    lo_result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error,
                                                            "Unable to add RateTableDetail class to the collection in AddRateTableDetailNode().");
                                }
                            }
                            else
                            {
                                lo_result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error,
                                                        "Unable to copy RateTableDetail component in AddRateTableDetailNode().");
                            }
                        }
                        else
                        {
                            lo_result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                                                    "Unable to create RateTableDetail component in AddRateTableDetailNode().");
                        }
                    } // end foreach

                    if (lo_result.IsSuccess)
                    {
                        // The default node is added after the selected rows and only when every
                        // row succeeded.
                        if (p_addDefaultNode)
                        {
                            lo_result += p_rateTableDetails.AddDefaultNode(ref p_rateTableDetail, RateTableSetupDefaultNode.NodeName);
                        }
                    }
                    if (lo_result.IsSuccess)
                    {
                        // Set only when everything above succeeded; SaveRateTableDetailNodes
                        // persists the collection only on this flag.
                        p_savedSuccesssfully = true;
                    }
                }
            }
            else
            {
                lo_result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error,
                  "Unable to find Grid State in AddRateTableDetailNode().");
            }
            return lo_result;
        }

        /// <summary>
        /// Open the child window depending on the node source type
        /// </summary>
        /// <param name="p_nodeSource">node source</param>
        /// <returns></returns>
        private Result OpenChildWindow(string p_nodeSource)
        {
            Result lo_result = Result.Success;
            IRateTableDetail lo_rateTableDetail = (IRateTableDetail)CompList.GetByID(_RATETABLEDETAIL);
            //load RateTableDetail component for common load to get specs about edit and delete and select
            if (lo_rateTableDetail != null)
            {
                // The branch detail is loaded by its key; a failed load stops here and no window
                // opens.
                IRateTableDetail lo_branchRateTableDetail = NewComponent(_RATETABLEDETAILMoniker, this.CurrentUser.UserInfo) as IRateTableDetail;
                if (lo_branchRateTableDetail != null)
                {
                    lo_branchRateTableDetail.RateTableDetailKey = lo_rateTableDetail.Branch.RateTableDetailKey;
                    lo_result += lo_branchRateTableDetail.LoadByKey();
                    if (lo_result.IsSuccess)
                    {
                        // Case-insensitive match on the node source; with the Billing license a
                        // meter-size source opens the meter page and sets IsMeterSize true, any
                        // other case opens the generic page with IsMeterSize false. This flag must
                        // be stored before the grid is built.
                        if (p_nodeSource.ToUpper().Contains("METER.SIZE") &&
                            (CurrentUser.HasLicense(_BILLINGLicense)))
                        {
                            this.SaveStateValue(_SVIsMeterSize, true);
                            lo_result += OpenModalWindow(PagePath + "/" + _ServiceMeterPage, 
                                                         400, 536,
                                                 ServerApplication.Strings.LoadLocalString("SelectRateTableDetail", this));
                        }
                        else
                        {
                            this.SaveStateValue(_SVIsMeterSize, false);
                            lo_result += OpenModalWindow(PagePath + "/" + _SelectDetailPage,
                                                         400, 536,
                                                         ServerApplication.Strings.LoadLocalString("SelectRateTableDetail", this));
                        }
                    }
                }
                else
                {
                    lo_result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                                            "Unable to create RateTableDetail component in OpenChildWindow().");
                }
            }
            else
            {
                lo_result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                                        "Unable to retrieve RateTableDetail component from complist in OpenChildWindow().");
            }
            return lo_result;
        }

       /// <summary>
        /// Prorate functionality at the lowest subset of the group used to be placed at the node level. For a given group that 
        /// has a RateTableDetailBase Boost node and a specific node(bldg type 65 in this case), if I open the textbox value for prorate 
        /// it should be the value of the boost node. Hence wants to store boost node value for a specific node, that is at the lowest subset
        /// of a group in our case Bldg type/65. Hence bringing the prorate functionality back to the lowest subset, i.e 
        /// each specific node is to store the boost node value. Bringing back the node level prorate.
        /// </summary>       
        /// <param name="p_objRateTableDetail"></param>
        /// <returns></returns>
        private Result SetProrateField(IRateTableDetail p_objRateTableDetail)
        {
            Result lo_result = Result.Success;

            // ideally set prorate only for base (also is prorate base is to defaulted to true). else set it to false
            if (p_objRateTableDetail.RateType == RateTableRateType.Boost)
            {
                // Boost rows keep prorating only on the base: either flag set gives base true,
                // steps false. Any other rate type with either flag set gives base false, steps
                // true. With neither flag set nothing changes; e.g. a non-Boost row with base true
                // becomes base false, steps true.
                if (p_objRateTableDetail.IsProrateBase || p_objRateTableDetail.IsProrateSteps)
                {
                    p_objRateTableDetail.IsProrateBase = true;
                    p_objRateTableDetail.IsProrateSteps = false;
                }
            }
            else if (p_objRateTableDetail.IsProrateBase || p_objRateTableDetail.IsProrateSteps)
            {
                p_objRateTableDetail.IsProrateBase = false;
                p_objRateTableDetail.IsProrateSteps = true;
            }
            return lo_result;
        }

        /// <summary>
        /// Validates the node source selected by user and return the root node type and its data value. 
        /// Return value for special cases like address and building type.
        /// This is to make sure all the common source nodes come under the same root node.
        /// </summary>
        /// <param name="p_codeType">code type</param>
        /// <param name="p_rateTableDetail">node source value of RateTable Detail</param>
        /// <param name="p_rootNodeSource">root node source is returned back</param>
        /// <returns></returns>
        private Result ValidatesNodeSource(RateCodeType p_codeType, IRateTableDetail p_rateTableDetail, ref SELECTED_NODE_SOURCE p_rootNodeSource, ref IRateTableDetailCollection p_rateTableDetails)
        {
            Result lo_result = Result.Success;
            DataTable loCommonSources = new DataTable();

            RateTableUtilities lo_rateTableUtilities = new RateTableUtilities(CurrentUser);
            string strDataValueColName = NullDefault.StringDefault;
            // The common source list for the code type supplies gcNodeSource, gcMoniker and
            // gcCommonSource columns searched below.
            lo_result += p_rateTableDetails.LoadCommonSourceList(p_codeType, ref loCommonSources);


            if (lo_result.IsSuccess)
            {
                // Matches the detail's node source with quotes doubled; a null node source is
                // searched as an empty string.
                DataRow[] rows = loCommonSources.Select("gcNodeSource = '" + (p_rateTableDetail.NodeSource ?? string.Empty).Replace("'", "''") + "'");
                if (rows.Length > 0)
                {
                    foreach (DataRow row in rows)
                    {
                        string lsMoniker = Converter.CastToString(row["gcMoniker"]);
                        string lsCommonSource = Converter.CastToString(row["gcCommonSource"]);
                        string lsNodeSource = Converter.CastToString(row["gcNodeSource"]);
                        // The first matching row with both a moniker and a common source fixes the
                        // root source, with the common source used as display name. If rows match
                        // but none has both values, the root source is left untouched and Success
                        // is returned.
                        if ((lsMoniker.Length > 0) && (lsCommonSource.Length > 0))
                        {
                            lo_result += SetRootNodeSourceValues(ref p_rootNodeSource, lsMoniker, lsNodeSource, lsCommonSource);

                            break;
                        }
                    }
                }
                else
                {
                    //is a GIS Spatial or DATE type
                    lo_result += SetRootNodeSourceValues(ref p_rootNodeSource, p_rateTableDetail.Moniker, 
                                                         p_rateTableDetail.NodeSource, NullDefault.StringDefault);
                }
            }
            return lo_result;
        }

        /// <summary>
        /// Method to set the root node source type and the data value 
        /// to node source
        /// </summary>
        /// <param name="p_rootNodeSource">node source</param>
        /// <param name="p_moniker">moniker</param>
        /// <param name="p_nodeSource">assetype</param>
        /// <param name="p_displayName">display name</param>
        /// <returns>result</returns>
        private Result SetRootNodeSourceValues(ref SELECTED_NODE_SOURCE p_rootNodeSource, string p_moniker, string p_nodeSource, string p_displayName)
        {
            RateTableUtilities lo_rateTableUtilities = new RateTableUtilities(CurrentUser);
            // Delegates to RateTableUtilities, which fills the root source passed by reference.
            return lo_rateTableUtilities.SetRootNodeSourceValues(ref p_rootNodeSource, p_moniker, p_nodeSource, p_displayName);
        }

        #endregion

        #region Meter Methods

        /// <summary>
        /// Render page for entering new meter size
        /// </summary>
        /// <returns>Result</returns>
        public Result RenderAddNewMeterSizePage()
        {
            Result lo_Result = Result.Success;

            IRateTableDetail loRateTableDetail = (IRateTableDetail)CompList.GetByID(_RATETABLEDETAIL);

            // The asset type name is the moniker's text after its last dot, e.g. X.Y.Z gives Z; a
            // moniker without a dot is used whole because LastIndexOf returns -1.
            string lsAssetType = loRateTableDetail.Moniker.Substring(loRateTableDetail.Moniker.LastIndexOf(".") + 1);
            if (loRateTableDetail != null)
            {
                DropDownBox loComponentType = FindControl(_METERCOMPTYPEEditBox) as DropDownBox;
                if (loComponentType != null)
                {
                    string[] loCompTypeNames = Enum.GetNames(typeof(ServiceDefinitionAssetType));
                    foreach (string lsItem in loCompTypeNames)
                    {
                        ServiceDefinitionAssetType loAssetType = (ServiceDefinitionAssetType)Enum.Parse(typeof(ServiceDefinitionAssetType), lsItem);
                        // Lists every asset type except Invalid, Meter and SystemMeter; when one
                        // matches the moniker's last segment, ignoring case, it is selected and
                        // the box disabled so the new size keeps that type. Without a match the
                        // box stays enabled.
                        if (loAssetType != ServiceDefinitionAssetType.Invalid && loAssetType != ServiceDefinitionAssetType.Meter && loAssetType != ServiceDefinitionAssetType.SystemMeter)
                        {
                            loComponentType.Items.Add(new DropDownItem(lsItem, lsItem, NullDefault.StringDefault));

                            if (lsAssetType.ToUpper().Equals(loAssetType.ToString().ToUpper()))
                            {
                                loComponentType.SelectedValue = (loAssetType.ToString());
                                loComponentType.Enabled = false;
                            }
                        }
                    }
                }
            }
            else
            {
                lo_Result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                          "Unable to retrieve RateTableDetail component in RenderAddNewMeterSizePage().");
            }
            return lo_Result;
        }

        /// <summary>
        /// On Add Meter button Onclick modal window is opened displaying New Meter Size details
        /// </summary>
        /// <returns></returns>
        public Result OnClickAddMeterSize()
        {
            Result loResult = Result.Success;

            SELECTED_NODE_SOURCE loNodeSource = (SELECTED_NODE_SOURCE)GetStateValue(_SVNodeSource);

            string lsCaption = NullDefault.StringDefault;
            // The caption resource is used as a format string with the root source's display name
            // as its argument; an empty resource leaves the caption unformatted.
            lsCaption = ServerApplication.Strings.LoadLocalString("AddMeterSize", this);
            if (lsCaption != NullDefault.StringDefault)
                lsCaption = string.Format(lsCaption, loNodeSource.DisplayName);

            loResult += OpenModalWindow(PagePath + "/" + _AddNewMeterSizePage, 
                                        336, 336, lsCaption);

            // The marker is set only if the window opened, so the add-size form's InitialLoad
            // renders the form; its value just needs to be non-null.
            if(loResult.IsSuccess)
                SaveStateValue(_SVNewMeterSize, _SVNewMeterSize);

            return loResult;
        }

        /// <summary>
        /// On New Meter SAVE button click
        /// </summary>
        /// <returns></returns>
        public Result OnSaveNewMeter()
        {
            Result loResult = Result.Success;

            IMeterSize loMeterSize = NewComponent(_METERSIZEMoniker, CurrentUser.UserInfo) as IMeterSize;
            if (loMeterSize != null)
            {
                ServiceDefinitionAssetType loAssetType = ServiceDefinitionAssetType.Invalid;

                // Fills the new size and its asset type from the form; the asset type then limits
                // which existing sizes are compared.
                loResult += LoadNewMeterSizeDetails(ref loMeterSize, ref loAssetType);

                if (loResult.IsSuccess)
                {
                    IMeterSizeCollection loMeterSizes = NewComponent(_METERSIZESMoniker, CurrentUser.UserInfo) as IMeterSizeCollection;
                    if (loMeterSizes != null)
                    {
                        loResult += loMeterSizes.LoadMeterSizes(loAssetType);

                        if (loResult.IsSuccess)
                        {
                            bool llAlreadyExists = NullDefault.BoolDefault;
                            foreach (IMeterSize loExistingSize in loMeterSizes)
                            {
                                // Duplicates are found by exact double equality of sizes within
                                // the same asset type.
                                if (loExistingSize.MeterSize == loMeterSize.MeterSize)
                                {
                                    llAlreadyExists = true;
                                    break;
                                }
                            }

                            if (!llAlreadyExists)
                            {
                                loResult += loMeterSize.Add();
                                if (loResult.IsSuccess)
                                {
                                    // Clearing the marker makes the next InitialLoad build the
                                    // node list again. The close names OnCloseAddMeterSize with
                                    // true, the first parameter that method tests before reloading
                                    // the list.
                                    SaveStateValue(_SVNewMeterSize, null);
                                    loResult += CloseModalView("OnCloseAddMeterSize", true);
                                }
                            }
                            else
                            {
                                // A duplicate leaves the form open with a validation message on
                                // the size box and the marker still set.
                                loResult += DisplayMessage("DUPLICATEMeterSize", _METERSIZEEditBox);
                            }
                        }
                    }
                    else
                    {
                        loResult += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                              "Unable to create MeterSizeCollection component in OnSaveNewMeter().");
                    } 
                }
            }
            else
            {
                loResult += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                          "Unable to create MeterSize component in OnSaveNewMeter().");
            }
            return loResult;
        }

        /// <summary>
        /// On Cancel onclick
        /// </summary>
        /// <returns></returns>
        public Result OnCancelNewMeter()
        {
            Result loResult = Result.Success;

            // Clears the add-size marker before closing, and passes false so no reload follows.
            SaveStateValue(_SVNewMeterSize, null);
            loResult += CloseModalView(false);

            return loResult;
        }

        /// <summary>
        /// On Click method for Show Expired button on the Node List grid header
        /// </summary>
        /// <returns></returns>
        public Result OnClickShowExpired()
        {
            Result loResult = Result.Success;

            // Rebuilds the whole list; the show-expired choice is read from its filter control
            // inside GetMeterDisplayType.
            loResult += LoadChildGridForCommonSource(false);

            return loResult;
        }

        public Result OnCloseAddMeterSize(params object[] p_objParams)
        {
            Result loResult = Result.Success;
            // Reloads only when a first parameter exists and is true; with no parameters nothing
            // happens and Success is returned.
            if (p_objParams != null &&
                p_objParams.Length > 0 &&
                (bool)p_objParams[0])
            {
                loResult += LoadChildGridForCommonSource(false);
            }
            return loResult;
        }

        /// <summary>
        /// Load the entered Meter Size Details based on the Asset type
        /// </summary>
        /// <param name="p_meterSize">MeterSize class</param>
        /// <returns>Result</returns>
        private Result LoadNewMeterSizeDetails(ref IMeterSize p_meterSize, ref ServiceDefinitionAssetType p_assetType)
        {
            Result loResult = Result.Success;

            // Size and asset type are read from the posted form; the asset type text must be a
            // member name of ServiceDefinitionAssetType.
            p_meterSize.MeterSize = Converter.CastToDouble(GetControlValueContaining(_METERSIZEEditBox));
            p_assetType = (ServiceDefinitionAssetType)Enum.Parse(typeof(ServiceDefinitionAssetType), 
                Converter.CastToString(GetControlValueContaining(_METERCOMPTYPEEditBox)));		
			
            p_meterSize.AssetType = p_assetType;

            // Dates are set only when the posted value differs from the default date. Only the
            // text before the first space is kept, so an effective date starts at 00:00:00 and an
            // expiry date ends at 23:59:59 of its day.
            if (Convert.ToDateTime(GetControlValueContaining(_METEREFFDATEEditBox)) != NullDefault.DateTimeDefault)
                p_meterSize.EffectiveDate = Convert.ToDateTime(Converter.CastToString(GetControlValueContaining(_METEREFFDATEEditBox)).Split(' ')[0] + " " +
                                            Converter.CastToString("00:00:00"));

            if (Convert.ToDateTime(GetControlValueContaining(_METEREXPDATEEditBox)) != NullDefault.DateTimeDefault)
                p_meterSize.ExpireDate = Convert.ToDateTime(Converter.CastToString(GetControlValueContaining(_METEREXPDATEEditBox)).Split(' ')[0] + " " +
                                            Converter.CastToString("23:59:59"));

            return loResult;
        }

        #region Build the Meter Size list 

        /// <summary>
        /// Build the list of Meter Size/Type depending on expired and futured related entries also
        /// </summary>
        /// <param name="p_rootNodeSource">Root Node Source type</param>
        /// <param name="p_isLoadClicked">is ON_LOAD</param>
        /// <param name="p_rateTableDetails">Root Rate Table Detail object</param>
        /// <param name="p_commonSources">Table for Meter Size and Asset Type values</param>
        /// <returns></returns>
        private Result BuildNodeListForMeters(SELECTED_NODE_SOURCE p_rootNodeSource, bool p_isLoadClicked,
                                                ref IRateTableDetailCollection p_rateTableDetails, ref DataTable p_commonSources)
        {
            Result lo_result = Result.Success;


            IRateTableDetail lo_rateTableDetail = (IRateTableDetail)CompList.GetByID(_RATETABLEDETAIL);

            RateTableUtilities lo_rateTableUtilities = new RateTableUtilities(CurrentUser);


            DataSet loResultSet = new DataSet();

            if (lo_rateTableDetail != null)
            {
                IRateTableDetail loBranchRateTableDetail = (IRateTableDetail)ServerApplication.NewComponent(_RATETABLEDETAILMoniker, CurrentUser);

                if (loBranchRateTableDetail != null)
                {
                    loBranchRateTableDetail.RateTableDetailKey = lo_rateTableDetail.Branch.RateTableDetailKey;
                    // The branch detail is loaded by key; its load result gates reading the
                    // filters and the list load below.
                    lo_result += loBranchRateTableDetail.LoadByKey();

                    bool lbShowExpired = NullDefault.BoolDefault;
                    bool lbShowFuture = NullDefault.BoolDefault;

                    if (lo_result.IsSuccess)
                    {
                        lo_result += GetMeterDisplayType(ref lbShowExpired, ref lbShowFuture);
                    }

                    if (lo_result.IsSuccess)
                    {
                        // The show-expired and show-future flags and the on-load flag are passed
                        // straight to the load of the meter list.
                        lo_result += p_rateTableDetails.LoadNodeDetailListForMeters(p_rootNodeSource.ChildOwner, p_rootNodeSource.DataValue,
                                                                                    NullDefault.StringDefault, lbShowExpired, lbShowFuture, p_isLoadClicked, ref loResultSet);
                    }

                    if (lo_result.IsSuccess)
                    {
                        foreach (System.Data.DataRow lo_row in loResultSet.Tables[0].Rows)
                        {
                            // The second column is parsed as an asset type name and turned back
                            // into text, so the stored type is the enum member's name.
                            string lsCompType = Converter.CastToString((ServiceDefinitionAssetType)Enum.Parse(typeof(ServiceDefinitionAssetType),
                                                                        Converter.CastToString(lo_row[1])));
                            string lsMeterSize = Converter.CastToString(lo_row[0]).Trim();

                            // A size already present in the table is skipped, so two result rows
                            // with the same trimmed size but different asset types keep only the
                            // first one.
                            DataRow[] result = p_commonSources.Select(p_commonSources.Columns[0].ColumnName + " = '" + lsMeterSize.Replace("'", "''") + "'");
                            if (result.Length < 1)
                            {
                                p_commonSources.Rows.Add(new object[] { lsMeterSize, lsMeterSize,lo_rateTableDetail.RateType,
                                                                         Converter.CastToString(lsCompType) });
                            }
                        }
                    }
                    else
                    {
                        lo_result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error,
                                                "Unable to load popup list in BuildNodeListForMeters().");
                    }
                }
                else
                {
                    lo_result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                                            "Unable to create RateTableDetail component in BuildNodeListForMeters().");
                }
            }
            else
            {
                lo_result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                                        "Unable to retrieve RateTableDetail component in BuildNodeListForMeters().");
            }

            return lo_result;
        }

        /// <summary>
        /// Get the Meter Size display filters for this query
        /// </summary>
        /// <param name="p_bShowExpired"></param>
        /// <param name="p_bShowFuture"></param>
        /// <returns></returns>
        private Result GetMeterDisplayType(ref bool p_bShowExpired, ref bool p_bShowFuture)
        {
            Result loResult = Result.Success;

            // Each flag is changed only when its control has a posted value; otherwise the
            // caller's default value stays, and the method always returns Success.
            object loCtrlVal = GetControlValueContaining(_METEREXPIREDComboBox);
            if (loCtrlVal != null)
            {
                p_bShowExpired = Convert.ToBoolean(loCtrlVal);
            }

            loCtrlVal = GetControlValueContaining(_METERFUTUREComboBox);
            if (loCtrlVal != null)
            {
                p_bShowFuture = Convert.ToBoolean(loCtrlVal);
            }
            return loResult;
        }

        #endregion

        #endregion
    }
}
