/*
 * Drives a modal web page that shows a tree of rate code categories, rate codes and rate table
 * setups, and edits or removes the selected node. SetDefaultValues registers one working business
 * component of each kind in CompList under string IDs. The context-menu handlers fetch those
 * components by ID, load them with the key that TreeNodeParse extracts from the selected node,
 * swap the matching user control into the container, and record the active mode in state under
 * _SVActiveContextMenuMode. Removal takes two steps: a Yes/No message box, then a close callback
 * that reparses the node, refuses when child records exist, and otherwise calls a Remove...Node
 * method. Every step accumulates into a Result with += and runs only while IsSuccess still holds.
 */
namespace Welririx.Resources.RateTable
{
	using System;
	using System.Collections;
	using System.Collections.Specialized;
	using Welririx.Core;
	using Welririx.Core.Business;
	using Welririx.UI.Web;
	using Welririx.UI.Web.Events;
	using Welririx.UI.Web.Controls;

	public partial class ManageRateTableDetailApplet : VisualApplet
	{
		/// <summary>
		/// IDs under which SetDefaultValues adds components to CompList and under which the
		/// handlers fetch them back with GetByID, so the two spellings must stay identical;
		/// _RATETABLESETUP is also the localized-string key for the modal window title in
		/// InitView(int).
		/// </summary>
		private const string _RATECODECATEGORY="RateCodeCategory";
		private const string _RATECODE = "RateCode";
		private const string _RATETABLESETUP = "RateTableSetup";				
		private const string _RATETABLEDETAIL = "RateTableDetail";
		private const string _RATETABLEDETAILS = "RateTableDetails";

		/// <summary>
		/// Monikers given to NewComponent to build business components; the single-item monikers
		/// for category, code, setup and detail and the detail collection moniker are used below.
		/// </summary>
		private const string _RATECODECATEGORYMoniker = "Welririx.Resources.RateTable.RateCodeCategory";
		private const string _RATECODECATEGORYSMoniker = "Welririx.Resources.RateTable.RateCodeCategoryCollection";
		
		private const string _RATECODEMoniker = "Welririx.Resources.RateTable.RateCode";
		private const string _RATECODESMoniker = "Welririx.Resources.RateTable.RateCodeCollection";
		
		private const string _RATETABLESETUPMoniker = "Welririx.Resources.RateTable.RateTableSetup";
		private const string _RATETABLESETUPSMoniker = "Welririx.Resources.RateTable.RateTableSetupCollection";
		
		private const string _RATETABLEDETAILMoniker = "Welririx.Resources.RateTable.RateTableDetail";
		private const string _RATETABLEDETAILSMoniker = "Welririx.Resources.RateTable.RateTableDetailCollection";
		
		private const string _CALCDETAILMoniker = "Welririx.Resources.RateTable.CalculationDetail";
		
		private const string _UTILITYLicense = "Utility Billing";
		private const string _BILLINGLicense = "Billing";
		private const string _CDRLicense = "CDR";
		private const string _BUILDINGLicense = "CDR Building Permits";
		private const string _CODELicense = "CDR Code Enforcement";
		private const string _LICENSELicense = "CDR Licensing";
		private const string _PLANNINGLicense = "CDR Planning";
		private const string _PROJECTLicense = "CDR Project";
		private const string _TRADELicense = "CDR Trade Licensing";
		private const string _USELicense = "CDR Use";
		
		/// <summary> Custom Applets</summary>
		private const string _RATETABLEDETAILCREATEApplet = "Welririx.Resources.RateTable.RateTableCreateDetailApplet";
		/// <summary>
		/// Type names of child applets; the clone handler passes _RATETABLECLONEApplet to
		/// CallChildApplet together with the selected node key.
		/// </summary>
		private const string _RATETABLEDETAILSELECTApplet = "Welririx.Resources.RateTable.RateTableSelectDetailApplet";
		private const string _RATETABLECLONEApplet = "Welririx.Resources.RateTable.RateTableClonePopupApplet";
		private const string _RATETABLEDETAILFORMULAPOPUPApplet ="Welririx.Resources.RateTable.RateTableDetailValueFormulaPopupApplet";
		private const string _RATETABLEDETAILCLONEApplet = "Welririx.Resources.RateTable.RateTableDetailClonePopupApplet";
				
		/// <summary> Control and Form Controls</summary>
		private const string _SAVEButton = "btnSave";
		/// <summary>
		/// Client-side control names; ChangeButtonState toggles the page buttons after each
		/// successful handler.
		/// </summary>
		private const string _EDITButton = "btnEdit";
		private const string _CANCELButton = "btnCancel";
		private const string _TREEControl = "trRateTableSetupTree";

		/// <summary>
		/// ListDictionary keeps its entries in insertion order and searches them linearly, which
		/// suits a small number of entries.
		/// </summary>
		private System.Collections.Specialized.ListDictionary methodSigs = new System.Collections.Specialized.ListDictionary();

		/// <summary>
		/// Command names for the rate table detail context menu.
		/// </summary>
		private const string _CREATEContextMenu = "CreateRateTableDetail";
		private const string _MODIFYContextMenu = "ModifyRateTableDetail";
		private const string _REMOVEContextMenu = "RemoveRateTableDetail";
		private const string _CLONEContextMenu = "CloneRateTableDetail";

		/// <summary> GroupAreas</summary>                                      
		private const string _RATECODECATEGORYGroupArea 				  = "gaRateCodeCategory";
		/// <summary>
		/// Names of the group areas laid out on the swapped-in pages.
		/// </summary>
		private const string _RATECODEDETAILGroupArea 						= "gaRateCodeDetails";
		private const string _RATETABLESETUPDETAILGroupArea					= "gaRateTableSetupDetail";
		private const string _RATETABLEDETAILRANGEGroupArea  				= "gaRateTableInformationMain";
		private const string _RATETABLEDETAILSINGLEGroupArea				= "gaModifySingleRateTableDetail";
		private const string _RATETABLEDETAILEFFECTIVEDATEGroupArea			= "gaRateTableDetailEffectiveDate";
		private const string _RATETABLEDETAILRECURRINGTYPEGroupArea			= "gaDateRange";
		private const string _RATETABLEDETAILSTEPPEDRATEGroupArea			= "gaSteppedRates";
		private const string _RATETABLEDETAILDATASTRUCTUREGroupArea			= "gaDetailStructure";

		/// <summary> UltraTabControl Names</summary>
		private const string _NODEDETAILContainer								= "uccDetailInfo";
		/// <summary>
		/// Names of the tab and user control containers that pages are swapped into.
		/// </summary>
		private const string _EFFECTIVEDATEContainer							= "uccDateContainer";
		private const string _CONTAINER_SteppedRates							= "uccSteppedRates";
		
		/// <summary> Rate Code EditBoxes</summary>
		private const string _RATECATEGORYEditBox									= "ebRateCodeCategory";
		private const string _RATECODEEditBox									= "ebRateCode";
		private const string _EFFECTIVEDATEEditBox								= "ebEffectiveDate";
		
		/// <summary> Rate Table Information GroupArea Controls</summary>
		private const string _DROPDOWNBOX_UOM									= "ddbUOM";		
		/// <summary>
		/// Controls on the range detail page; the step, value, formula and minimum/maximum boxes
		/// hold the amounts for a detail.
		/// </summary>
		private const string _UOMGrid											= "gcUOMID";
		private const string _PRORATECheckBox									= "chkProrate";
		private const string _PRORATESTEPSCheckBox								= "CheckBox1";
		private const string _OVERAGECheckBox									= "cbOverAge";
		private const string _PRORATECYCLEBILLSCheckBox							= "cbProrateCycleBills";
		private const string _ROUNDTOINTEGERCheckBox							= "cbRoundToInteger";
		private const string _QUANTITYSTEPEditBox								= "ebQuantityStep";
		private const string _RATESTEPEditBox									= "ebRateStep";
		private const string _TTSTEPEditBox										= "ttStep";
		private const string _VALUEEditbox										= "ebValue";
		private const string _FORMULAEditbox									= "ebFormula";
		private const string _FORMULALASTCheckbox								= "chkFormulaLast";
		private const string _MINIMUMEditBox									= "ebMinimum";
		private const string _MAXIMUMEditBox									= "ebMaximum";
		
		/// <summary> Effective Date EditBox</summary>
		private const string _EFFECTIVETODATEEditBox							= "ebEffectiveToDate";
		/// <summary>
		/// Recurring flag on the effective date page, paired with the effective-to date box.
		/// </summary>
		private const string _RECURRINGCheckBox									= "chkRecurring";
		
		/// <summary> RectTable Detail GroupArea Controls</summary>
		private const string _RATETYPEEditbox									= "ebType";
		/// <summary>
		/// Detail structure controls; _DETAILGRIDRowTitle and _DETAILGRIDKeyColumn name the
		/// child-row band and key column of the structure grid.
		/// </summary>
		private const string _ROUNDUPCheckBox									= "chkRoundUp";
		private const string _DETAILSTRUCTUREGrid								= "gdDetailStructure";
		private const string _DETAILGRIDRowTitle								= "ChildNodes";
		private const string _DETAILGRIDKeyColumn								= "KeyColumn";
		private const string _RATEPERUNITEditbox								= "ebRatePerUnit";
		private const string _QUANTITYLabel										= "lblQuantity";
		private const string _RATELabel											= "lblRate";
		private const string _PRORATEBYDropDown									= "cboUseForProrating";
		private const string _CYCLEDAYSEditbox									= "ebStandardCycleDays";
		private const string _FINALCYCLEDAYSEditbox								= "ebFinalCycleDays";
		private const string _NUMSTEPSDropDown									= "ddbNumberOfSteps";
		
		/// <summary> Detail Structure Tree Form Controls </summary>
		private const string _PARENTVALUEDropDown								= "ddParentValue";
    /// <summary>
    /// The add-rate-code handler hides this drop-down by setting its decorated name's Visible
    /// attribute to false; the modify handler fills it through LoadParentCategoryDropDown.
    /// </summary>
    private const string _PARENTCATEGORYDropDown							= "ddbCategory";
		
		/// <summary> Session Variables</summary>
		private const string _SVRateTableSetupKey								= "RateTableSetup";
		private const string _SVActiveContextMenuMode							= "ActiveContextMenuMode";
		private const string _SVSelectedNodeID									= "SelectedNodeID";
		private const string _SVrootNodeImages									= "RootNodeImages";
		private const string _SVcategoryNodeImages								= "CategoryNodeImages";
		private const string _SVtierNodeImages									= "TierNodeImages";
		private const string _SVParentCategory									= "ParentCategory";
		private const string _SVmethodSignatures = "MethodSignatures";
    private const string _SVCurrentNodeType = "_SVCurrentNodeType";

		/// <summary>
		/// Image tables for the three tree node levels (root, category, tier).
		/// </summary>
		public System.Collections.Hashtable _rootNodeImages		= new System.Collections.Hashtable();
		public System.Collections.Hashtable _categoryNodeImages	= new System.Collections.Hashtable();
		public System.Collections.Hashtable _tierNodeImages		= new System.Collections.Hashtable();
		/// <summary>
		/// Selected tree node ID; it starts at NullDefault.StringDefault until a node is read.
		/// </summary>
		private string _selectedNodeID							= NullDefault.StringDefault;

		/// <summary>Page Names</summary>
		private const string _RATETABLEDETAILMODIFYSINGLEPage							= "RateTableModifyDetailSingleDisplay.ascx";
		private const string _RATETABLEDETAILMODIFYRANGEPage						    = "RateTableModifyDetailRangeDisplay.ascx";
		private const string _RATETABLEDETAILBLANKPage									= "RateTableBlank.ascx";
		private const string _RATETABLEDETAILSTRUCTUREPage								= "RateTableDetailStructureDisplay.ascx";
		private const string _RATECODECATEGORYPage										= "ManageRateCodeCategory.ascx";
		private const string _RATECODEINFORMATIONPage									= "ManageRateCode.ascx";
		private const string _RATETABLESETUPINFORMATIONPage								= "ManageRateTableSetup.ascx";		
		private const string _MODIFYRECURRINGDATECONTROLPage							= "RateTableDetailRecurringType.ascx";
		private const string _MODIFYRATETABLEDETAILEFFECTIVEDATEPage					= "RateTableDetailEffectiveDate.ascx";
		private const string _RATETABLEDETAILSTEPPEDRATESRANGEPage                      = "RateTableModifyDetailRangeSteppedRates.ascx";

		/// <summary> necessary to display this page in a modal window </summary>
		private const string _PAGEUrl = "ManageRateTableDetail.aspx";
		/// <summary>
		/// Builds the full page path from base.PagePath. InitView() passes it to SetViewPage, and
		/// InitView(int) passes it to OpenModalWindow, so both entry points show the same page.
		/// </summary>
		protected override string PageUrl 
		{
			get { return base.PagePath + "/" + _PAGEUrl; }
		}

		/// <summary>
		/// Pixel size of the modal window that InitView(int) opens.
		/// </summary>
		private const int _WIDTH = 850;
		private const int _HEIGHT = 700;

		private const string _ACCOUNTADDRESSElement		= "AccountAddressInfo";
		private const string _SERVICEElement			= "ServiceInfo";
		private const string _PERCENTAGE				= "Percentage";
		private const string _RATE						= "Rate";
		private const string _QUANTITY					= "Quantity";
		private const string _RATEPERUNIT				= "RatePerUnit";
		private const string _CONS						= "Consumption";
		private const string _VOLUME						= "Volume";

		private const int _ROOTNODEKey				= 1;

		/// <summary>
		/// Clears every applet-specific state key first and then calls the base cleanup, so no tree
		/// selection, mode or setup key carries over into the next use.
		/// </summary>
		protected override void CleanUpStateSettings() 
		{
			ClearStateValue(_SVRateTableSetupKey);

			ClearStateValue(_SVActiveContextMenuMode);
			ClearStateValue(_SVSelectedNodeID);
			ClearStateValue(_SVrootNodeImages);
			ClearStateValue(_SVcategoryNodeImages);
			ClearStateValue(_SVtierNodeImages);
			ClearStateValue(_SVParentCategory);
			ClearStateValue(_SVmethodSignatures);
      ClearStateValue(_SVCurrentNodeType);

			base.CleanUpStateSettings();
		}

		public ManageRateTableDetailApplet() : base() {	}
		
		/// <summary>
		/// Set Applet and Components to their default values.
		/// </summary>
		protected override Result SetDefaultValues() 
		{
			// Creates the five working components only when base.SetDefaultValues succeeds; if
			// NewComponent returns null for one of them, that ID is simply absent from CompList,
			// and later GetByID ... as returns null, which the handlers report as NULLComponent.
			Result result = Result.Success;

			result += base.SetDefaultValues(); //call base class method
			
			if (result.IsSuccess)
			{
				// Turns page validation off, so the page itself does no validation and the
				// handlers drive all checks.
				base.PageValidationMode = PageValidationMode.None;

				// The first four components use direct casts, so a moniker that yields a different
				// type throws InvalidCastException. The collection below uses as, so a wrong type
				// is skipped without error.
				IRateCodeCategory category = (IRateCodeCategory)NewComponent(_RATECODECATEGORYMoniker,CurrentUser);				
				if(category != null)
					CompList.Add(category, _RATECODECATEGORY);

				IRateCode rc = (IRateCode)NewComponent(_RATECODEMoniker, CurrentUser);
				if (rc != null)
					CompList.Add(rc, _RATECODE);
				
				IRateTableSetup rts = (IRateTableSetup)NewComponent(_RATETABLESETUPMoniker, CurrentUser);
				if(rts != null)
					CompList.Add(rts, _RATETABLESETUP);
				
				IRateTableDetail rtd = (IRateTableDetail)NewComponent(_RATETABLEDETAILMoniker, CurrentUser);
				if(rtd != null)
					CompList.Add(rtd, _RATETABLEDETAIL);

				IRateTableDetailCollection rtdc = NewComponent(_RATETABLEDETAILSMoniker, CurrentUser) as IRateTableDetailCollection;
				if(rtdc != null)
					CompList.Add(rtdc, _RATETABLEDETAILS);
			}

			return result;
		}

		/// <summary>
		/// Initialize Applet/Webpage.
		/// </summary>
		public override Result InitView()
		{
			// Shows the page in the current view; unlike InitView(int), it stores no setup key and
			// opens no modal window.
			Result result = Result.Success;

			if (result.IsSuccess)
			{
				result += SetViewPage(PageUrl);
			}

			return result;
		}

		/// <summary>
		/// Opens the page as an 850 x 700 modal window titled with the localized RateTableSetup
		/// string. The setup key goes to state only if the window opened and the key is not
		/// NullDefault.IntDefault; otherwise any earlier stored key stays as it was.
		/// </summary>
		public Result InitView(int p_iRateTableSetupKey)
		{
			Result result = Result.Success;

			result += OpenModalWindow(PageUrl, _WIDTH, _HEIGHT,
				ServerApplication.Strings.LoadLocalString(_RATETABLESETUP, this));
				
			if (result.IsSuccess && p_iRateTableSetupKey != NullDefault.IntDefault)
			{
				SaveStateValue(_SVRateTableSetupKey, p_iRateTableSetupKey);
			}

			return result;
		}

		/// <summary>
		/// Order matters. The base load and tab title come first, the mode is reset to NONE, and
		/// then image paths, method signatures, root nodes and the setup node load in turn, each
		/// only if all earlier steps succeeded.
		/// </summary>
		protected override Result InitialLoad() 
		{
			Result result = Result.Success;
			result += base.InitialLoad();

			if (result.IsSuccess)
			{
				result += SetViewTabTitle(ServerApplication.Strings.LoadLocalString("RateTable",this));
				// The mode starts at NONE so that no create or modify mode is in effect until a
				// context-menu handler sets one.
				SaveStateValue(_SVActiveContextMenuMode, RateTableMode.NONE);
			}

			if (result.IsSuccess)
			{
				result += PopulateImagePaths();

				if (result.IsSuccess)
					result += PopulateMethodSignatures();

				if (result.IsSuccess)
					result += AddRootNodes();

				if (result.IsSuccess)
					result += LoadRateTableSetupNode();
			}

			return result;
		}


		/// <summary>
		/// Handles "Add" command on RateCodeCategory context menu.
		/// </summary>
		public Result OnClickContextMenuAddRateCodeCategory()
		{
			// Add category: reads the selected node, clears the shared category component so the
			// swapped-in page starts empty, sets the Category group and records CREATECATEGORY
			// mode.
			Result result = Result.Success;

			/// get tree selected note id			
			result += TreeNodeGetSelected();

			if (result.IsSuccess)
			{
				IRateCodeCategory category = CompList.GetByID(_RATECODECATEGORY) as IRateCodeCategory;
				if (category != null)
				{
					result += category.Clear();

					if (result.IsSuccess)
					{
						CurrentGroupName = GroupName.Category;

						result += SwapPageInContainer(_RATECODECATEGORYPage);
                        // The mode is saved even if the page swap failed; only ChangeButtonState
                        // below is skipped in that case.
                        SaveStateValue(_SVActiveContextMenuMode, RateTableMode.CREATECATEGORY);
                    }
				}
				else
				{
					result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
					   "Failed to create Rate Code component in OnClickContextMenuAddRateCodeCategory().");
				}
			}

			if (result.IsSuccess)
			{
				// In add and modify, ChangeButtonState gets (false, true); after a removal it gets
				// (true, true).
				result += ChangeButtonState(false, true);
			}

			return result;
		}

		/// <summary>
		/// Handles "Modify" command on RateCodeCategory context menu.
		/// </summary>
		public Result OnClickContextMenuModifyRateCodeCategory()
		{
			// Modify category: the NODEKey that TreeNodeParse takes from the selected node becomes
			// the category key on the shared component, which is then loaded before its page is
			// shown.
			Result result = Result.Success;

			/// get tree selected note id			
			result += TreeNodeGetSelected();

			if (result.IsSuccess)
			{
				RateTableKeys rtkeys = new RateTableKeys();

				result += TreeNodeParse(out rtkeys);

				if (result.IsSuccess)
				{			
					IRateCodeCategory category = CompList.GetByID(_RATECODECATEGORY) as IRateCodeCategory;
					if(category != null)
					{
						category.RateCodeCategoryKey = rtkeys.NODEKey;

						result += category.LoadByKey();
						// LoadByKey can report success with no data, so both flags are checked; a
						// missing record is turned into a FAILEDLoad error, and no mode or page
						// change happens.
						if (result.IsSuccess && !result.IsNoDataFound)
						{
							CurrentGroupName = GroupName.Category;

							result += SwapPageInContainer(_RATECODECATEGORYPage);                       
						
							SaveStateValue(_SVActiveContextMenuMode,RateTableMode.MODIFYCATEGORY);
						}
						else
						{
							result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error,
							   "Failed to load Rate Code object in OnClickContextMenuModifyRateCodeCategory().");
						}
					}
					else
					{
						result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
						   "Null Rate Code object in OnClickContextMenuModifyRateCodeCategory().");
					}
				}
			}

			if (result.IsSuccess)
			{
				result += ChangeButtonState(false, true);
			}                
			
			return result;
		}

		/// <summary>
		/// Handles "Remove" command on RateCodeCategory context menu.
		/// Opens a message box to confirm the removing.
		/// </summary>
		public Result OnClickContextMenuRemoveRateCodeCategory()
		{
			// Opens a confirmation box instead of deleting at once; the removal runs later in
			// OnRateCodeCategoryRemovePopupClose when the box closes.
			Result result = Result.Success;
			string msg = NullDefault.StringDefault;

			/// get tree selected note id			
			result += TreeNodeGetSelected();

			if (result.IsSuccess)
			{
				msg = LoadLocalString(DELETERecord, typeof(ManageRateTableDetailApplet));
				// The message comes from the DELETERecord string; the button array passed holds
				// only the No button.
				result += base.OpenMessageBox(msg,
					CmdShowMessageBox.MessageBoxType.YesNo,
					new EventDelegate(OnRateCodeCategoryRemovePopupClose),
					new CmdShowMessageBox.MessageBoxButton[] { CmdShowMessageBox.MessageBoxButton.No});

				if (!result.IsSuccess)
				{
					result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error,
						"Unable to open messagebox in OnClickContextMenuRemoveRateCodeCategory().");
				}
			}

			return result;
		}

		/// <summary>
		/// Checks for any relation the Rate Code category has to a rate codes. 
		/// If all checks pass, calls RemoveRateCodeCategoryNode to remove tree control info.
		/// </summary>
		public Result OnRateCodeCategoryRemovePopupClose(params object[] p_objParams)
		{
			// Close callback for the category confirmation. Only a first parameter equal to "Yes"
			// continues; any other answer returns Success with nothing changed.
			Result result = Result.Success;

			/// only proceed if user clicked the "Yes" button
			if (p_objParams[0].Equals("Yes"))
			{
				RateTableKeys rtkeys = new RateTableKeys();

				result += TreeNodeParse(out rtkeys);

				if (result.IsSuccess)
				{
					// Builds a fresh component with NewComponent instead of taking the shared
					// CompList one, so loading the record to delete leaves the form's component
					// untouched.
					IRateCodeCategory category = NewComponent(_RATECODECATEGORYMoniker, CurrentUser) as IRateCodeCategory;
					if(category != null)
					{
						category.RateCodeCategoryKey = rtkeys.NODEKey;

						result += category.LoadByKey();
						if (result.IsSuccess && !result.IsNoDataFound)
						{							
							// checks to see if any Rate Code relation to the category exist
							if (category.RateCodes.Count > 0)
								result += DisplayMessage("CHILDExists", NullDefault.StringDefault);
							else
							{
								// Removal happens only when the category has no rate codes;
								// otherwise CHILDExists is shown and the tree stays as it is. For
								// example, a category holding two codes gives Count 2 and is kept.
								result += RemoveRateCodeCategoryNode(category);
								if (result.IsSuccess)
								{
									result += ChangeButtonState(true, true);
								}
							}
                       }
						else
						{
							result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error,
							   "Unable to load RateCodeCategory in OnClickContextMenuRemoveRateCodeCategory().");
						}
					}
					else
					{
						result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
						   "NULL component RateCodeCategory in OnClickContextMenuRemoveRateCodeCategory().");
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Handles "Add" command on RateCodeCategory context menu.
		/// </summary>
		public Result OnClickContextMenuAddRateCode()
		{
			// Add rate code: clears the shared rate code component, swaps in the rate code page
			// and records CREATECODE mode.
			Result result = Result.Success;

			/// get tree selected note id			
			result += TreeNodeGetSelected();

			if (result.IsSuccess)
			{
				IRateCode rtc = CompList.GetByID(_RATECODE) as IRateCode;
				if (rtc != null)
				{
					result += rtc.Clear();

					if (result.IsSuccess)
					{
						CurrentGroupName = GroupName.Code;

						result += SwapPageInContainer(_RATECODEINFORMATIONPage);
                        SaveStateValue(_SVActiveContextMenuMode, RateTableMode.CREATECODE);

                        // The parent category drop-down is hidden only if the swap succeeded,
                        // since the control exists only on the swapped-in page.
                        if (result.IsSuccess)
                            result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(_PARENTCATEGORYDropDown), "Visible", false));
                    }
				}
				else
				{
					result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
					   "Failed to create Rate Code component in OnClickContextMenuAddRateCode().");
				}
			}

			if (result.IsSuccess)
			{
				result += ChangeButtonState(false, true);
			}

			return result;
		}

		/// <summary>
		/// Modify rate code: loads the code by the parsed node key, shows its page, saves
		/// MODIFYCODE, and then fills the parent category drop-down from the loaded code.
		/// </summary>
		public Result OnClickContextMenuModifyRateCode()
		{
			Result result = Result.Success;

			/// get tree selected note id			
			result += TreeNodeGetSelected();

			if (result.IsSuccess)
			{
				RateTableKeys rtkeys = new RateTableKeys();

				result += TreeNodeParse(out rtkeys);

				if (result.IsSuccess)
				{			
					IRateCode rtc = CompList.GetByID(_RATECODE) as IRateCode;
					if(rtc != null)
					{
						rtc.RateCodeKey = rtkeys.NODEKey;

						result += rtc.LoadByKey();
						if (result.IsSuccess && !result.IsNoDataFound)
						{
							CurrentGroupName = GroupName.Code;

							result += SwapPageInContainer(_RATECODEINFORMATIONPage);                       
						
							SaveStateValue(_SVActiveContextMenuMode,RateTableMode.MODIFYCODE);

                            // The drop-down is filled only after a successful swap, because it
                            // lives on the rate code page.
                            if (result.IsSuccess)
                                result += LoadParentCategoryDropDown(rtc);
						}
						else
						{
							result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error,
							   "Failed to load Rate Code object in OnClickContextMenuModifyRateCode().");
						}
					}
					else
					{
						result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
						   "Null Rate Code object in OnClickContextMenuModifyRateCode().");
					}
				}
			}

			if (result.IsSuccess)
			{
				result += ChangeButtonState(false, true);
			}                
			
			return result;
		}

		/// <summary>
		/// Handles "Remove" command on Rate Code context menu.
		/// Opens a message box to confirm the removing.
		/// </summary>
		public Result OnClickContextMenuRemoveRateCode()
		{
			// Confirmation step for removing a rate code; the actual removal is done by
			// OnRateCodeRemovePopupClose.
			Result result = Result.Success;
			string msg = NullDefault.StringDefault;

			/// get tree selected note id			
			result += TreeNodeGetSelected();

			if (result.IsSuccess)
			{
				msg = LoadLocalString(DELETERecord, typeof(ManageRateTableDetailApplet));
				result += base.OpenMessageBox(msg,
					CmdShowMessageBox.MessageBoxType.YesNo,
					new EventDelegate(OnRateCodeRemovePopupClose),
					new CmdShowMessageBox.MessageBoxButton[] { CmdShowMessageBox.MessageBoxButton.No});

				if (!result.IsSuccess)
				{
					result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error,
						"Unable to open messagebox in OnClickContextMenuRemoveRateCode().");
				}
			}

			return result;
		}

		/// <summary>
		/// Checks for any relation the Rate Code has to rate table setups. 
		/// If all checks pass, calls RemoveRateCodeNode to remove tree control info.
		/// </summary>
		public Result OnRateCodeRemovePopupClose(params object[] p_objParams)
		{
			// Close callback for the rate code confirmation; only the "Yes" answer leads to any
			// check or removal.
			Result result = Result.Success;

			/// only proceed if user clicked the "Yes" button
			if (p_objParams[0].Equals("Yes"))
			{
				RateTableKeys rtkeys = new RateTableKeys();

				result += TreeNodeParse(out rtkeys);

				if (result.IsSuccess)
				{
					IRateCode rtc = NewComponent(_RATECODEMoniker, CurrentUser) as IRateCode;
					if(rtc != null)
					{
						rtc.RateCodeKey = rtkeys.NODEKey;

						result += rtc.LoadByKey();
						if (result.IsSuccess && !result.IsNoDataFound)
						{							
							// checks to see if any Rate Table Setup relation to the Rate Code exist
							bool isSafeToRemove = NullDefault.BoolDefault;

							// If any rate table setup uses the code, CHILDExists is shown and
							// CheckRateCodeAssociation is skipped, so the flag keeps its
							// NullDefault.BoolDefault start value. Otherwise that call's out value
							// alone decides whether RemoveRateCodeNode runs.
							if (rtc.RateTableSetups.Count > 0)
								result += DisplayMessage("CHILDExists", NullDefault.StringDefault);
							else
							{
								result += CheckRateCodeAssociation(rtc.RateCodeKey, out isSafeToRemove);
							}

							if (isSafeToRemove)
							{
								result += RemoveRateCodeNode(rtc);
								if (result.IsSuccess)
								{
									result += ChangeButtonState(true, true);
								}
							}
						}
						else
						{
							result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error,
							   "Unable to load RateCodeCategory in OnClickContextMenuRemoveRateCodeCategory().");
						}
					}
					else
					{
						result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
						   "NULL component RateCodeCategory in OnClickContextMenuRemoveRateCodeCategory().");
					}
				}
			}

			return result;
		}
        

        
        /////////////////////////////////////////////////////////////////////
        // RATE TABLE SETUP EVENTS
        /////////////////////////////////////////////////////////////////////
        /////////////////////
        // Create
        /////////////////////
        /// <summary>
        /// Handles "Add" command on Rate Table Setup context menu.
        /// </summary>
		public Result OnClickContextMenuAddRateTable()
        {
            // Add rate table setup: the selected node is a rate code. The cleared setup's RateCode
            // gets that node key and is loaded, so the new setup is bound to the code before its
            // page is shown.
            Result result = Result.Success;

            /// get tree selected note id			
            result += TreeNodeGetSelected();

            if (result.IsSuccess)
            {
                RateTableKeys rtkeys = new RateTableKeys();

                result += TreeNodeParse(out rtkeys);

                if (result.IsSuccess)
                {
                    IRateTableSetup rts = CompList.GetByID(_RATETABLESETUP) as IRateTableSetup;
                    if (rts != null)
                    {
                        result += rts.Clear();

                        if (result.IsSuccess)
                        {
                            rts.RateCode.RateCodeKey = rtkeys.NODEKey;
                            result += rts.RateCode.LoadByKey();

                            if(result.IsSuccess && !result.IsNoDataFound)
                            {
                                // Here the CREATETABLE mode is saved before the page swap, and
                                // only when the parent rate code was found.
                                SaveStateValue(_SVActiveContextMenuMode, RateTableMode.CREATETABLE);
                                CurrentGroupName = GroupName.Table;

                                result += SwapPageInContainer(_RATETABLESETUPINFORMATIONPage);
                            }
                            else
							{
								result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error,
								   "Failed to load  Rate Table Setup component in OnClickContextMenuAddRateTable().");
							}
                         }
                    }
                    else
                    {
                        result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                           "Failed to create  Rate Table Setup component in OnClickContextMenuAddRateTable().");
                    }
                }
            }

            if (result.IsSuccess)
            {
                result += ChangeButtonState(false, true);
            }

            return result;
        }

		/// <summary>
		/// Handles "Modify" command on Rate Table Setup context menu.
		/// </summary>
		public Result OnClickContextMenuModifyRateTableSetup()
		{
			// Modify rate table setup: loads the shared setup component by the parsed node key,
			// then saves MODIFYTABLE mode and shows the setup page.
			Result result = Result.Success;

			/// get tree selected note id			
			result += TreeNodeGetSelected();

			if (result.IsSuccess)
			{
				RateTableKeys rtkeys = new RateTableKeys();

				result += TreeNodeParse(out rtkeys);

				if (result.IsSuccess)
				{			
					IRateTableSetup rts = CompList.GetByID(_RATETABLESETUP) as IRateTableSetup;
					if(rts != null)
					{						
						rts.RateTableSetupKey = rtkeys.NODEKey;
						result += rts.LoadByKey();
						// The modify mode is saved only after the setup has loaded.
						if(result.IsSuccess && !result.IsNoDataFound)
						{
							// The mode is saved only after data loads, so a failed load leaves the
							// earlier mode in state.
							SaveStateValue(_SVActiveContextMenuMode,RateTableMode.MODIFYTABLE);
							CurrentGroupName = GroupName.Table;

							result += SwapPageInContainer(_RATETABLESETUPINFORMATIONPage);
						}
						else
						{
							result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error,
							   "Failed to load  Rate Table Setup component in OnClickContextMenuModifyRateTableSetup().");
						}
					}
					else
					{
						result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error,
							 "Failed to create  Rate Table Setup object in OnClickContextMenuModifyRateTableSetup().");
					}
				}
			}

			if (result.IsSuccess)
			{
				result += ChangeButtonState(false, true);
			}                
			
			return result;
		}

		/// <summary>
		/// Handles "Remove" command on Rate Table Setup context menu.
		/// Opens a message box to confirm the removing.
		/// </summary>
		public Result OnClickContextMenuRemoveRateTableSetup()
		{
			// Confirmation step for removing a rate table setup; OnRateTableSetupRemovePopupClose
			// does the checks and the removal.
			Result result = Result.Success;
			string msg = NullDefault.StringDefault;

			/// get tree selected note id			
			result += TreeNodeGetSelected();

			if (result.IsSuccess)
			{
				msg = LoadLocalString(DELETERecord, typeof(ManageRateTableDetailApplet));
				result += base.OpenMessageBox(msg,
					CmdShowMessageBox.MessageBoxType.YesNo,
					new EventDelegate(OnRateTableSetupRemovePopupClose),
					new CmdShowMessageBox.MessageBoxButton[] { CmdShowMessageBox.MessageBoxButton.No});

				if (!result.IsSuccess)
				{
					result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error,
						"Unable to open messagebox in OnClickContextMenuRemoveRateCode().");
				}
			}

			return result;
		}

		/// <summary>
		/// Checks for any relation the Rate Table Setup has to rate table details. 
		/// If all checks pass, calls RemoveRateTableSetupNode to remove tree control info.
		/// </summary>
		public Result OnRateTableSetupRemovePopupClose(params object[] p_objParams)
		{
			// Close callback for the setup confirmation. It creates a fresh detail component and
			// loads the setup through that component's RateTableSetup, using the parsed node key.
			Result result = Result.Success;

			/// only proceed if user clicked the "Yes" button
			if (p_objParams[0].Equals("Yes"))
			{
				RateTableKeys rtkeys = new RateTableKeys();

				result += TreeNodeParse(out rtkeys);

				if (result.IsSuccess)
				{
					IRateTableDetail rtd = NewComponent(_RATETABLEDETAILMoniker, CurrentUser) as IRateTableDetail;
					if(rtd != null)
					{
						rtd.RateTableSetup.RateTableSetupKey = rtkeys.NODEKey;

						result += rtd.RateTableSetup.LoadByKey();
						if (result.IsSuccess && !result.IsNoDataFound)
						{							
							// checks to see if any Rate Table Detail relation to Rate Table Setup exist
							if (rtd.RateTableSetup.RateTableDetails.Count > 0)
								result += DisplayMessage("CHILDExists", NullDefault.StringDefault);
							else
							{
								// Runs only when the setup has no rate table details. The whole
								// detail component, not just the setup, is handed to
								// RemoveRateTableSetupNode.
								result += RemoveRateTableSetupNode(rtd);
								if (result.IsSuccess)
								{
									result += ChangeButtonState(true, true);
								}
							}
                        }
						else
						{
							result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error,
							   "Failed to load Rate Table Setup object in OnRateTableSetupRemovePopupClose().");
						}
					}
					else
					{
						result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
						   "Null Rate Table Setup object in OnRateTableSetupRemovePopupClose().");
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Handles "Clone" command on Rate Table Setup context menu.
		/// </summary>
		public Result OnClickContextMenuCloneRateTableSetup()
		{
			// Clone setup: passes the parsed node key to the clone child applet, and
			// OnCloneRateTableSetupPopupClose handles its close. No mode is saved, and the buttons
			// are not changed here.
			Result result = Result.Success;

			/// get tree selected note id			
			result += TreeNodeGetSelected();

			if (result.IsSuccess)
			{
				RateTableKeys rtkeys = new RateTableKeys();

				result += TreeNodeParse(out rtkeys);

				if (result.IsSuccess)
				{			
					result += CallChildApplet(_RATETABLECLONEApplet, new EventDelegate(OnCloneRateTableSetupPopupClose), rtkeys.NODEKey);
				}
			}
			
			return result;
		}

		
    }
}
