using System;
using System.Data;

using Welririx.ModuleUtil;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Configuration;
using Welririx.Core.Security;
using Welririx.Content.File;
using Welririx.Editor;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.Resources.RateTable
{
	/// <summary>
	/// Define a concrete class named RateTableCreateDetailApplet.
	/// </summary>
	public class RateTableCreateDetailApplet : ChildVisualApplet
	{
		private const string    _RATETABLEDETAIL					= "RateTableDetail";			
		private const string	_PARENTRATETABLEDETAIL				= "ParentRateTableDetail";	

		private const string	_RATETABLEDETAILMoniker				= "Welririx.Resources.RateTable.RateTableDetail";	
		private const string	_RATETABLEDETAILSMoniker			= "Welririx.Resources.RateTable.RateTableDetailCollection";	
		private const string	_BOLOOKUPMoniker					= "Welririx.Content.Editor.BindEditorApplet";

		//Monikers for CommonSource Applet
		private const string	_SERVICEBASEDMoniker				= "Welririx.Billing.AccountService";
		private const string	_ONEOFFCHARGEMoniker				= "Welririx.Billing.Account";
		private const string	_BUILDINGPERMITMoniker				= "Welririx.CDR.Building.BuildingApplication";
		private const string	_CODEENFORCEMENTMoniker				= "Welririx.CDR.CodeEnforcement.Case";
		private const string	_LICENSEMoniker						= "Welririx.CDR.BusinessLicense.LicenseApplication";
		private const string	_PLANNINGMoniker					= "Welririx.CDR.Planning.PlanningApplication";
		private const string	_PROJECTMoniker						= "Welririx.CDR.Project.ProjectApplication";
		private const string	_TRADELICENSEMoniker				= "Welririx.CDR.TradeLicense.TradeLicense";
		private const string	_USEPERMITMoniker					= "Welririx.CDR.Use.UseApplication";


		private const string	_BILLINGLicense						= "Billing";

		private const string	_RATETABLEDETAIL_SELECTApplet		= "Welririx.Resources.RateTable.RateTableSelectDetailApplet";	 
		private const string	_RATETABLEDETAIL_CREATEPage			= "RateTableCreateDetail.aspx"; 
		private const string	_RATETABLEDETAIL_EFFDATEPage		= "RateTableDetailEffectiveDate.ascx";
		private const string	_RATETABLEDETAIL_RECURRTYPEPage		= "RateTableDetailRecurringType.ascx"; 

		private const string	_EFFECTIVEDATEUserControl			= "uccEffectiveDate";

		private const string	_SVNodeSource						= "NodeSource";
		private const string	_SVOtherTable						= "OtherTable";
		private const string	_SVParentBranch						= "ParentBranch";

		private const string	_COMMONSOURCE_Grid					= "gdCommonSource";
		private const string    _RATETYPEDropDown					= "cboRateType";
		private const string	_EFFECTIVEDATEEditBox				= "ebEffectiveDate";
		private const string	_EFFECTIVETODATEEditBox				= "ebEffectiveToDate";
		private const string	_PRORATECheckBox					= "cbProrate";
		private const string	_OVERAGECheckBox					= "cbOverAge";
		private const string	_CYCLEDAYSEditBox					= "ebCycleDays";
		private const string	_FINALCYCLEDAYSEditBox				= "ebFinalCycleDays";

		private const string	_FROMPARENTCheckBox					= "cbInheritFromParent";
		private const string	_PARENTVALUEDropDown				= "ddParentValue";
		private const string	_RECURRINGCheckBox					= "cbRecurring";
		
		private const string	_PRORATEBYDropDown					= "cboUseForProrating";
		private const string	_OTHERTABLELabel					= "lblOtherTable";
		private const string	_OTHERTABLEEditBox					= "ebOtherTable";
		private const string	_RANGEVALUECheckBox					= "cbRangeValue";
		private const string    _ROUNDUPCheckBox					= "chkRoundUp";

		public struct ResultCodesApplet
		{
			public const long	NULLComponent						= 0; // Base error for CB
			public const long	FAILEDLoad							= 1;
			public const long	FAILEDOperation						= 2;
			public const long	NOTFOUNDControl						= 3;
		}

		private const int		_ROOTNODEKey						= 1;

		/// <summary>
		/// PageUrl property is a required element for IBaseUIApplet interface, which is specified by the ChildVisualApplet.
		/// Our implementation of PageUrl is an assumed implementation. 
		/// We assume us to be a simple lightweight applet and we are using a of file <AppletName>.aspx as our
		///	user interface. The client will generate a the user interface using the PageUrl. You have to 
		///	provide a valid implementation of this method.
		/// </summary>
		protected override string PageUrl
		{
			get
			{
				return PagePath + "/" + _RATETABLEDETAIL_CREATEPage;
			}
		}
		#region UI Control event handlers

		/// <summary>
		/// Constructor which you will not normally modify.
		/// </summary>
		public RateTableCreateDetailApplet()
		{
		}

		/// <summary>
		/// This method is used to set default values for data members before the init method is fired to initialize them.
		/// NOTE: PLEASE MAKE A CALL TO THE BASE CLASS METHOD.
		/// See the 'Milestone Differences' within the Developer help file for more information on this method.
		/// </summary>
		protected override Result SetDefaultValues()
		{
			Result res = Result.Success;
			res += base.SetDefaultValues();
			if ( res.IsSuccess )
			{
				// Two blank details are registered. One is the new node, and the other is filled
				// later with the parent's key and loaded only when that key is above 1.
				IRateTableDetail rateTableDetail = (IRateTableDetail) NewComponent( _RATETABLEDETAILMoniker, CurrentUser );
				if ( rateTableDetail != null )
				{
					CompList.Add( rateTableDetail, _RATETABLEDETAIL );
				}
				IRateTableDetail parentRateTableDetail = (IRateTableDetail) NewComponent( _RATETABLEDETAILMoniker, CurrentUser );
				if ( parentRateTableDetail != null )
				{
					CompList.Add( parentRateTableDetail, _PARENTRATETABLEDETAIL );
				}
			}
			return res;
		}

		/// <summary>
		/// A default implementation of a method which is executed to clean up state settings when the applet is being navigated away from: CleanUpStateSettings
		/// THE DEFAULT IMPLEMENTATION SHOULD BE OVER-RIDDEN BY A NEW METHOD.  It will automatically call the base class 
		/// (ONLY CALL THE BASECLASS AS THE LAST STEP)
		/// Do not call CleanUpStateSettings() from within your code.  It is called by the framework.
		/// NOTE: It is optimal to use the ClearStateValue method for cleanup.
		/// <example>ClearStateValue( _STATEVARIABLE );</example>
		/// See the 'Milestone Differences' within the Developer help file for more information on this method.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			// The state values hold the node source, the Other Table edit box and the parent key.
			// They are cleared so the next opening starts with nothing selected.
			ClearStateValue(_SVNodeSource);
			ClearStateValue( _SVOtherTable );
			ClearStateValue( _SVParentBranch );
			base.CleanUpStateSettings();
		}
		
		/// <summary>
		/// Opens InsertRateTableDetail modal window and gets the data from ComponentList applet.  
		/// The current user is pulled from the ComponentList applet.
		/// </summary>
		/// <param name="p_rateTableSetupKey"></param>
		/// <param name="p_rateTableDetailKey"></param>
		/// <returns>Result</returns>
		public Result InitView( int p_rateTableSetupKey, int p_rateTableDetailKey, int p_branchKey )
		{
			Result res = Result.Success;

			// InitView sets only keys on the components. The parent itself is loaded later, in
			// LoadCreateDetail.
			IRateTableDetail rateTableDetail = CompList.GetByID(_RATETABLEDETAIL) as IRateTableDetail;
			if ( rateTableDetail != null )
			{
				rateTableDetail.Branch.RateTableDetailKey = p_branchKey;
				rateTableDetail.RateTableSetup.RateTableSetupKey = p_rateTableSetupKey;
				res += rateTableDetail.RateTableSetup.LoadByKey();
			}
			else
			{
				res += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, 
								  "Unable to retrieve RateTableDetail component in InitView().");
			}

			if ( res.IsSuccess )
			{
				IRateTableDetail parentRateTableDetail = CompList.GetByID( _PARENTRATETABLEDETAIL ) as IRateTableDetail;
				if ( parentRateTableDetail != null )
				{
					parentRateTableDetail.RateTableDetailKey = p_rateTableDetailKey;
				}
				else
				{
					res += new Result( this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, 
									  "Unable to retrieve RateTableDetail component in InitView().");
				}
			}
			if ( res.IsSuccess )
			{
				// The dialog title includes the code type of the loaded setup, so the setup has to
				// load before the window opens.
				string codeType = rateTableDetail.RateTableSetup.RateCode.CodeType.ToString();
				res += OpenModalWindow(PageUrl, 780, 476, Welririx.Core.ServerApplication.Strings.LoadLocalString( "CreateNewRateTableDetail", this, codeType));
			}
			return res;
		}

		/// <summary>
		///  Loads the rate table setup and initializes the controls of the create detail page.
		/// </summary>
		/// <returns>Result</returns>
		protected override Result InitialLoad()
		{
			Result res = Result.Success;
			res += base.InitialLoad();

			if ( res.IsSuccess )
			{
				IRateTableDetail rateTableDetail = CompList.GetByID( _RATETABLEDETAIL ) as IRateTableDetail;
				if ( rateTableDetail != null )
				{
					// Every new detail starts as Simple before the controls load. LoadCreateDetail
					// and OnSelectRateType rely on that starting type.
					rateTableDetail.RateType = RateTableRateType.Simple;
					res += rateTableDetail.RateTableSetup.LoadByKey();
					if ( res.IsSuccess )
					{
						res += LoadCreateDetail();
					}
					if ( res.IsSuccess )
					{
						res += ToggleInheritParent();
					}
				}
				else
				{
					res += new Result( this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, 
									 "Unable to retrieve RateTableDetail component in InitialLoad().");
				}
			}				
			return res;
		}
		
		/// <summary>
		/// The default save rule is the procedural code executed when the save button is pressed in the client.
		/// It can have a complex set of validation code contained within that is executed automatically.
		/// </summary>
		/// <returns></returns>
		public override Result DefaultSaveRule()
		{
			Result res = Result.Success;
			IRateTableDetail rateTableDetail = CompList.GetByID( _RATETABLEDETAIL ) as IRateTableDetail;
			// The recurring path only clears the gate when both month-day dates parse; the
			// non-recurring path starts with the gate open. Every later step re-checks the gate,
			// so one failed check skips all later checks and the save.
			if ( rateTableDetail != null )
			{	
				bool validatePageControls = NullDefault.BoolDefault;
				if ( rateTableDetail.IsRecurring)
				{
					res += ValidateRecurringRateTableDetail( ref validatePageControls );
				}
				else
				{
					validatePageControls = true;
				}
				if ( res.IsSuccess )
				{
					if (validatePageControls)
					{
						res += ValidateCycleDays(rateTableDetail,  ref validatePageControls);
					}
				}
				if ( res.IsSuccess )
				{
					if (validatePageControls)
					{
						res += ValidateRateType( rateTableDetail, ref validatePageControls );
					}
					if ( res.IsSuccess )
					{
						if (validatePageControls)
						{
							// Inherited or prorate values are copied onto the detail again right
							// before saving, so the saved object matches the Inherit From Parent
							// box at save time.
							res += GetSharedBranchDetails();	  
						}
					}
					
					if ( res.IsSuccess )
					{
						if (validatePageControls)
						{
							res += SaveDetailNodes();	  
						}
					}
				}
			}
			else
			{
				res += new Result( this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, 
								   "Unable to retrieve RateTableDetail component in DefaultSaveRule().");
			}
			return res;
		}
		#endregion
		#region Private Methods

		/// <summary>
		/// Wrapper method that encapsulates the code responsible for the saving of the Node Source.  
		/// </summary>
		/// <returns></returns>
		private Result SaveDetailNodes()
		{
			Result res = Result.Success;
			IRateTableDetail rateTableDetail = CompList.GetByID( _RATETABLEDETAIL ) as IRateTableDetail;
			// A node source exists only after a Common Source row or an Other Table binding has
			// been picked. Without one, the user gets a message and nothing is saved.
			object nodeSource = GetStateValue( _SVNodeSource );

			if ( nodeSource != null )
			{
				SELECTED_NODE_SOURCE node = (SELECTED_NODE_SOURCE) nodeSource;
				rateTableDetail.NodeSource = node.NodeSource;
				rateTableDetail.Moniker    = node.Moniker;

				// When the range value is set, the detail is added as the default node and its
				// node set is built for the setup, and then the modal closes as if a child had
				// saved. Otherwise the select applet is opened with the detail and the chosen
				// source as its two arguments.
				if ( rateTableDetail.RangeValue )
				{
					IRateTableDetailCollection rateTableDetailCollection = (IRateTableDetailCollection)NewComponent( _RATETABLEDETAILSMoniker, CurrentUser );
					if ( rateTableDetailCollection != null )
					{
						res += rateTableDetailCollection.AddDefaultNode( ref rateTableDetail, RateTableSetupDefaultNode.NodeName );

						if ( res.IsSuccess )
						{
							res += rateTableDetailCollection.AddRateTableDetailNodes( rateTableDetail.RateTableSetup.RateTableSetupKey, 
                                                                        RateTableSetupDefaultNode.NodeName );  
						}
						if ( res.IsSuccess )
						{
							res += OnSelectRateTableDetailPopupClose( "ChildSave" );
						}
					}
					else{
						res += new Result( this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, 
										   "Unable to create RateTableDetailCollection component in SaveDetailNodes().");
					}
				}else{
					res += CallChildApplet( _RATETABLEDETAIL_SELECTApplet, new EventDelegate(OnSelectRateTableDetailPopupClose),
											new object[2] {rateTableDetail, node});
				}  
			}
			else
			{
				res += DisplayMessage( "SELECTCommonSource", NullDefault.StringDefault, NullDefault.StringDefault );
			}

			return res;
		}

		/// <summary>
		/// Control override method which is fired when Recurring check box is clicked.
		/// </summary>
		/// <returns></returns>
		public Result OnChangeRecurringSelection()
		{
			Result res = Result.Success;
			IRateTableDetail rateTableDetail = CompList.GetByID( _RATETABLEDETAIL ) as IRateTableDetail;
			if ( rateTableDetail != null )
			{
				if ( rateTableDetail.IsRecurring )
				{
					// The recurring view uses month-day text, so the date boxes are set to the
					// month-day mask and filled from the dates already on the detail.
					res += SwapView( _EFFECTIVEDATEUserControl, (PagePath + "/" + _RATETABLEDETAIL_RECURRTYPEPage ));
					if ( res.IsSuccess)
					{
						string pattern = NullDefault.StringDefault;
						string mask = NullDefault.StringDefault;
						AppletUtilities appletUtilities = new AppletUtilities();
						

						res += appletUtilities.GetMonthDayDatePattern(out pattern, out mask);
						
						EditBox editText = FindControl(_EFFECTIVEDATEEditBox) as EditBox;
						if( editText != null )
						{
							editText.Width =140;
							editText.LabelOffset = 98;
							editText.FormatType = EditBox.TextFormats.PatternMask;
							editText.MaskFormat = mask;
						
							string monthDayEffDate = NullDefault.StringDefault;
							res += appletUtilities.ConvertDateToMonthDayText( rateTableDetail.EffectiveDate, out monthDayEffDate);
						
							if (res.IsSuccess)
							{
								editText.Text = monthDayEffDate;
							}
						}
						else
						{
							res += new Result( this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error,
											   "Unable to find 'EffectiveDate' Editbox control in OnChangeRecurringSelection().");
						}
						if ( res.IsSuccess)
						{
							EditBox effectiveToDate = FindControl( _EFFECTIVETODATEEditBox ) as EditBox;
							if (effectiveToDate != null)
							{	
								effectiveToDate.Left = "160px";
								effectiveToDate.FormatType = EditBox.TextFormats.PatternMask;
								effectiveToDate.MaskFormat = mask;

								string monthDayEffToDate = NullDefault.StringDefault;
								res += appletUtilities.ConvertDateToMonthDayText( rateTableDetail.EffectiveToDate, out monthDayEffToDate);
						
								if (res.IsSuccess)
								{
									effectiveToDate.Text = monthDayEffToDate;
								}
							}
							else
							{
								res += new Result( this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error,
									"Unable to find 'EffectiveToDate' Editbox control in OnChangeRecurringSelection().");
							}
						}
					}
				}
				else
				{
					res += SwapView( _EFFECTIVEDATEUserControl, (PagePath + "/" + _RATETABLEDETAIL_EFFDATEPage ));
					if ( res.IsSuccess )
					{
						EditBox editText = FindControl(_EFFECTIVEDATEEditBox) as EditBox;
						if( editText != null )
						{
							editText.Width =200;
							editText.LabelOffset = 98;
						}
						else
						{
							res += new Result( this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error,
								"Unable to find 'EffectiveDate' Editbox control in OnChangeRecurringSelection().");
						}
					}
				}
			}
			else
			{
				res += new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, 
								   "Unable to retrieve RateTableDetail component in OnChangeRecurringSelection().");
			}
			
			return res;
		}

		/// <summary>
		/// Control override method which is fired when a row of the Common Source grid is selected.
		/// </summary>
		/// <returns></returns>
		public Result OnSelectCommonSourceGrid()
		{
			Result res = Result.Success;
			res += ClearOtherTable();
			if ( res.IsSuccess )
			{
				res += ProcessCommonSourceSelection();
			}
			return res;
		}

		/// <summary>
		/// Control override to select the click event of the Select popup from the found CommonSource Applet that searching for<BR>
		/// a RatableTableSetup node to select from for the RatableTableDetail.(Work only if RateTableCreateDetail is Modal window)  
		/// </summary>
		/// <returns></returns>
		public Result OnSelectRateTableDetailPopupClose( params object[] p_parameters )
		{
			Result res = Result.Success;
			// Only the "ChildSave" marker closes the modal. A close with no arguments, or with any
			// other first argument, leaves the window open.
			if ( p_parameters != null && p_parameters.Length > 0 && Converter.CastToString(p_parameters[0]).Equals("ChildSave") )
			{
				res += CloseModalView( true, "ChildSave" );
			}
			return res;
		}
		
		/// <summary>
		/// Control override method which is fired when Inherent From Parent check box is clicked.
		/// </summary>
		/// <returns></returns>
		public Result OnClickInherentFromParent()
		{
			return ToggleInheritParent();
		}
		
		/// <summary>
		/// Control override method which is fired when Prorate By control is being selected.
		/// </summary>
		/// <returns></returns>
		public Result onSelectCboProrating()
		{
			Result res = Result.Success;

			res += SetProrateByControls( System.Convert.ToBoolean( GetControlValueContaining( GetDecoratedName( _PRORATECheckBox ) ) ) );

			return res;
		}
		

		/// <summary>
		/// Control override method which is fired when Range Type drop down arrow is clicked.
		/// </summary>
		/// <returns></returns>
		public Result OnSelectRateType()
		{
			Result res = Result.Success;
			IRateTableDetail rateTableDetail = CompList.GetByID( _RATETABLEDETAIL ) as IRateTableDetail;
			if ( rateTableDetail != null )
			{
				res += SetProrateControlVisibility(true);

				// Simple and InvalidType hide the round-up box. Every other rate type shows it and
				// applies the per-type defaults.
				if (rateTableDetail.RateType != RateTableRateType.Simple && rateTableDetail.RateType != RateTableRateType.InvalidType)
				{
					res += SetVisibilityBasedOnRangeType();
				}
				else
				{
					if ( res.IsSuccess )
					{
						res += SetVisibilityRounding( false );
					}
				}
			}
			else
			{
				res += new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, 
									"Unable to retrieve RateTableDetail component in OnSelectRangeType().");
			}
			return res;
		}

		/// <summary>
		/// Control override method which is fired when Use For Proration Base or Steps check box is clicked.
		/// </summary>
		/// <returns></returns>
		public Result OnClickChkProrate()
		{
			Result res = Result.Success;

			res += SetProrateControlVisibility(true);
			
            return res;
		}

		/// <summary>
		/// Control override method which is fired when the Other Table popup is clicked.
		/// </summary>
		/// <returns></returns>
		public Result OnClickOtherTablePopup()
		{
			Result res = Result.Success;
			if ( res.IsSuccess )
			{
				res += GetPopupComponentID();
			}
			
			// The grid selection is cleared after the popup opens, so only one source stays
			// active, either a grid row or an Other Table binding.
			res += ClearCommonSourceGrid();

			return res;
		}

		/// <summary>
		/// Control override method which will update binding on Other Table selection.
		/// </summary>
		/// <returns></returns>
		public Result UpdateBindAndType(string ctrlId, string propId, string bind, string moniker, string type, 
										string pkOfParent, string pkOfSelected, string columnType)
		{
			Result res = Result.Success;
			RateTableUtilities rateTableUtilities = new RateTableUtilities(CurrentUser);
		
			// The "SearchItem" prefix is removed from the binding before it is stored as the node
			// source.
			if ( bind.Contains("SearchItem.") )
			{
				res += rateTableUtilities.StripSpecifiedString( ref bind, "SearchItem" );
			}

			res += SplitForNodeSource( moniker, bind, NullDefault.StringDefault );
			if ( res.IsSuccess )
			{
				res += UpdateBind(ctrlId, propId, bind);
			}	
			return res;
		}
		
		/// <summary>
		/// Control override method which is fired when Range Flat Rate (No Range) drop down arrow is clicked.
		/// This will show or hide the Inherit Parent From box, which in effect determines whether<BR>
		/// to inherit From Parent or not.
		/// </summary>
		/// <returns></returns>
		public Result OnClickRangeValue()
		{
			Result res = Result.Success;
			
			try
			{
				if (System.Convert.ToBoolean(GetControlValue( _RANGEVALUECheckBox )))
				{
					// Turning on the range value forces Inherit From Parent on and locks it, so
					// the node always takes its dates and proration from the parent.
					if (!System.Convert.ToBoolean( GetControlValueContaining( GetDecoratedName( _FROMPARENTCheckBox ))))
					{
						res += SetControlValue( GetDecoratedName( _FROMPARENTCheckBox ), true );
						res += Page.AddCommand( new CmdSetControlAttribute( GetDecoratedName( _FROMPARENTCheckBox ), "enabled", false ));
						res += ChangeSharedBranchControlsState( false );
					}
				}
				else
				{
					// The key was stored by LoadCreateDetail. If this runs before that, the
					// unboxing cast throws, and the catch below turns the exception into a
					// FAILEDOperation result.
					int parentBranch = (int)GetStateValue( _SVParentBranch );
					
					// A parent key above 1 means a real parent node, so inheriting can be offered.
					// At the root or with no parent, inheriting is forced off and the shared
					// controls are enabled again.
					if (parentBranch > _ROOTNODEKey)
					{
						res += Page.AddCommand( new CmdSetControlAttribute( GetDecoratedName( _FROMPARENTCheckBox ), "enabled", true ));
					}
					else
					{
						res += SetControlValue( GetDecoratedName( _FROMPARENTCheckBox ), false );
						res += Page.AddCommand( new CmdSetControlAttribute( GetDecoratedName( _FROMPARENTCheckBox ), "enabled", false ));
						res += ChangeSharedBranchControlsState( true );
						
					}
				}
			}
			catch( Exception ex )
			{
				res += new Result( this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, ex.ToString() );
			}
			return res;
          }
		#endregion

		#region Private Helper Methods
		/// <summary>
		/// Wrapper method for Inheritting values from Parent if the Action needs to be performed in either the InitialLoad<br>
		/// or from the method that is fired when the click event occurs.
		/// </summary>
		/// <returns></returns>
		private Result ToggleInheritParent()
		{
			Result res = Result.Success;
			res += GetSharedBranchDetails();

			if ( res.IsSuccess)
			{
				res += SetBranchDetailsVisibility();
				// When the range value is on, the effective date stays disabled even if the shared
				// controls were just enabled.
				if ( res.IsSuccess && System.Convert.ToBoolean( GetControlValueContaining( GetDecoratedName( _RANGEVALUECheckBox ))))
				{
					res += Page.AddCommand( new CmdSetControlAttribute( GetDecoratedName( _EFFECTIVEDATEEditBox ), "enabled", false ));
				}
			}
			return res;
		}
		
		/// <summary>
		/// Loads the controls with saved values that has been used to create this RateTable Detail node.  The data will load into the following controls<br>
		/// Other Table is pulled from the the state variable object for efficiency, the other controls load in LoadCommonSourceGridElements method and<br>
		/// below are the controls that load into the ReferenceEle object, ReferenceConfig object and the CommonSourceGrid.
		/// </summary>
		/// <returns></returns>
		private Result LoadCreateDetail()
		{
			Result res = Result.Success;

			IRateTableDetail rateTableDetail = CompList.GetByID( _RATETABLEDETAIL ) as IRateTableDetail;
			if ( rateTableDetail != null )
			{
				object otherTable = FindControl(_OTHERTABLEEditBox );
				if (otherTable != null)
				{
					SaveStateValue( _SVOtherTable, otherTable );
				}else
				{
					res += new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
									   "Unable to EditBox in LoadCreateDetail().");
				}
				
				if ( res.IsSuccess )
				{
					res += SetLabelText( _OTHERTABLELabel, rateTableDetail.RateTableSetup.RateCode.CodeType );
				}
				
				if (res.IsSuccess)
				{
					res += LoadCommonSourceGrid( rateTableDetail.RateTableSetup.RateCode.CodeType );
				}

				if (res.IsSuccess)
				{
					RateTableUtilities rateTableUtilities = new RateTableUtilities(CurrentUser);
					if ( rateTableUtilities.CheckRootNodeCDR(rateTableDetail.RateTableSetup.RateCode.CodeType))
					{
						// A root-node CDR table hides the recurring box and defaults Parent Value
						// to "Ignore". Window and CampBay rate types are also removed from its
						// rate type list.
						res += DisableRecurringCheckbox(false);
		
						if (res.IsSuccess)
						{
							res += SetDefaultParentValue();
						}

						if (res.IsSuccess)
						{
							res += LoadRangeType(true);
						}
					}
					else
					{
						res += LoadRangeType(false);
					}
				}
				
				if (res.IsSuccess)
				{
					// The effective-date view and the rate-type visibility are set up after the
					// rate type list is loaded, so that the default Simple type set in InitialLoad
					// is applied.
					res += OnChangeRecurringSelection();
				}

				if ( res.IsSuccess )
				{
					res += OnSelectRateType();
				}
				
				if ( res.IsSuccess )
				{
					IRateTableDetail parentRateTableDetail = CompList.GetByID( _PARENTRATETABLEDETAIL ) as IRateTableDetail;
					if ( parentRateTableDetail != null )
					{
						// The parent key is kept in state for OnClickRangeValue. The parent is
						// loaded and the inherit controls are shown only when the key is above 1.
						SaveStateValue( _SVParentBranch, parentRateTableDetail.RateTableDetailKey );
						if (parentRateTableDetail.RateTableDetailKey > _ROOTNODEKey)
						{
							res += parentRateTableDetail.LoadByKey();
							if ( res.IsSuccess )
							{
								res += SetParentControls(true);
							}
						}else{
							res += SetParentControls(false);
						}
					}
					else
					{
						res += new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, 
										   "Unable to retrieve RateTableDetail component in LoadCreateDetail().");
					}
				}
				res += Page.AddCommand( new CmdSetFocus( GetDecoratedName( _RATETYPEDropDown ) ) );
			}
			else
			{
				res += new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, 
								   "Unable to retrieve RateTableDetail component in LoadCreateDetail().");
			}
			return res;
		}

		/// <summary>
		/// Wrapper method to load the RateTableDetail Grid.
		/// </summary>
		/// <returns></returns>
		private Result LoadCommonSourceGrid( RateCodeType p_eCodeType )
		{
			Result res = Result.Success;

			IRateTableDetail rateTableDetail = CompList.GetByID( _RATETABLEDETAIL ) as IRateTableDetail;
			if ( rateTableDetail != null )
			{
				// This table gets the node source of the branch and of every ancestor.
				// LoadCommonSourceGridElements receives it but does not read it in this code.
				DataTable alreadyAddedNodeSource = new DataTable();
				alreadyAddedNodeSource.Columns.Add( "gcNodeSource", typeof(string) );

				// Keys at or below _ROOTNODEKey (1) have no ancestors to collect, so only a deeper
				// branch gets its node-source chain gathered.
				if(rateTableDetail.Branch.RateTableDetailKey > _ROOTNODEKey)
				{
					res += GetNodeSourceForNode( rateTableDetail.Branch.RateTableDetailKey, ref alreadyAddedNodeSource );
				}
				if ( res.IsSuccess )
				{
					res += LoadGrid( p_eCodeType, ref alreadyAddedNodeSource );
				}
			} 
			else
			{
				res += new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, 
								   "Unable to retrieve RateTableDetail component in LoadCommonSourceGrid().");
			}
			return res;
		}

		/// <summary>
		/// Control override method and wrapper that encapsulates the code responsible for the loading of the Common Source<BR>
		/// grid.
		/// </summary>
		/// <returns></returns>
		private Result LoadGrid( RateCodeType p_eCodeType, ref DataTable p_alreadyAddedNodeSource )
		{
			Result res = Result.Success;
			DataTable dtCommonSource = new DataTable();

			res += LoadCommonSourceGridElements ( p_eCodeType, ref dtCommonSource, ref p_alreadyAddedNodeSource );

			if (res.IsSuccess)
			{
				Grid commonSourceGrid = null;
				object ctrlCommonSource = FindControl( _COMMONSOURCE_Grid );
				if ( ctrlCommonSource != null )
				{
					commonSourceGrid = (Grid) ctrlCommonSource;
					res += commonSourceGrid.AddData( dtCommonSource );
				}
				else
				{
					res += new Result( this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, 
									   "Unable to find Common Source Grid in LoadGrid().");
				}
			}
			return res;
		}

		/// <summary>
		/// Control override method which retrieves the list of common sources for the given rate code type.
		/// </summary>
		/// <returns></returns>
		private Result LoadCommonSourceGridElements( RateCodeType p_rateCodeType, ref DataTable p_commonSource, ref DataTable p_alreadyAddedNodeSource )
		{
			Result res = Result.Success;

			IRateTableDetailCollection rateTableDetailCollection = (IRateTableDetailCollection)NewComponent( _RATETABLEDETAILSMoniker, CurrentUser );
			if ( rateTableDetailCollection != null )
			{
				res += rateTableDetailCollection.LoadCommonSourceList( p_rateCodeType, ref p_commonSource );
			}
			else
			{
				res += new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, 
								   "Unable to create RateTableDetailCollection component in LoadCommonSourceGridElements().");
			}
			return res;
		}
		
		/// <summary>
		/// Method that processes the row selected in the Common Source grid and stores the selected node source.
		/// </summary>
		/// <returns></returns>
		private Result ProcessCommonSourceSelection()
		{
			Result res = Result.Success;
			
			// Loading the Grid Source Objects.
			object ctrlGrid = GetControlValueContaining( _COMMONSOURCE_Grid );
			if ( ctrlGrid != null )
			{
				// The earlier choice is dropped before anything else is read, so an empty
				// selection leaves no node source at all.
				ClearStateValue( _SVNodeSource );
				GridState state = (GridState) ctrlGrid;
				if ( state.SelectedRows.Count > 0 )
				{
					// The row layout is assumed as cell 0 = display name, cell 1 = node source,
					// and cell 3 = moniker. Cell 2 is not read. Only the first selected row is
					// used.
					string commonSource = Converter.CastToString(state.SelectedRows[0].Cells[0].Value);
					string nodeSource = Converter.CastToString(state.SelectedRows[0].Cells[1].Value);
					string moniker = Converter.CastToString(state.SelectedRows[0].Cells[3].Value);

					if ( res.IsSuccess )
					{
						res += SplitForNodeSource( moniker, nodeSource, commonSource );

						// The range value is offered only for a meter-size source, matched in any
						// letter case, and only to users holding the Billing license. In every
						// case DisableRangeValue clears the box.
						if (nodeSource.ToUpper().Contains("METER.SIZE") && CurrentUser.HasLicense( _BILLINGLicense ) )
						{
							res += DisableRangeValue(true);
						}
						else
						{
							res += DisableRangeValue(false);
						}
						
					}
				}
			}else
			{
				res += new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, 
								   "Unable to find grid Control in ProcessCommonSourceSelection().");
			}
			return res;
		}

		/// <summary>
		/// Retrieves the node source for the already added node and the nodes above it.
		/// </summary>
		/// <param name="p_rateTableDetailKey"></param>
		/// <returns></returns>
		private Result GetNodeSourceForNode( int p_rateTableDetailKey, ref DataTable p_alreadyAddedNodeSource )
		{
			Result res = Result.Success;

			IRateTableDetail rateTableDetail = (IRateTableDetail) NewComponent( _RATETABLEDETAILMoniker, CurrentUser );
			if ( rateTableDetail != null )
			{
				rateTableDetail.RateTableDetailKey = p_rateTableDetailKey;
				res += rateTableDetail.LoadByKey();
				if (res.IsSuccess)
				{
					// A missing row stops the walk without an error. The recursion then climbs one
					// level per call until it reaches a branch key of 1 or lower.
					if ( !res.IsNoDataFound )
					{
						int branchRateTableDetailKey = rateTableDetail.Branch.RateTableDetailKey;
						p_alreadyAddedNodeSource.Rows.Add(rateTableDetail.NodeSource);
						if(branchRateTableDetailKey > _ROOTNODEKey)
						{
							res += GetNodeSourceForNode( branchRateTableDetailKey, ref p_alreadyAddedNodeSource );
						}
					}
				}else
				{
					res += new Result( this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, 
									   "Unable to load RateTableDetail component in GetNodeSourceForNode().");
				}
			}
			else
			{
				res += new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, 
								   "Unable to create RateTableDetail component in GetNodeSourceForNode().");
			}
			return res;
		}
		

		/// <summary>
		/// Method to clear the selection for the Source Grid Control.
		/// </summary>
		/// <returns></returns>
		private Result ClearCommonSourceGrid()
		{
			Result res = Result.Success;

			// Loading the Grid Source Objects.
			object ctrlGrid = GetControlValueContaining( _COMMONSOURCE_Grid );
			if ( ctrlGrid != null )
			{
				ClearStateValue( _SVNodeSource );
				GridState state = (GridState) ctrlGrid;
				if ( state.SelectedRows.Count > 0 )
				{
					res += state.ClearSelections();
					if ( res.IsSuccess )
					{
						res += ClearCompListObject();
					}
				}
			}else
			{
				res += new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, 
								   "Unable to find grid Control in ClearCommonSourceGrid().");
			}
			return res;
		}
		
		/// <summary>
		/// Wrapper Method to clear the CommonSource out of the RateTableDetail object.
		/// </summary>
		/// <returns></returns>
		private Result ClearCompListObject()
		{
			Result res = Result.Success;
			
			IRateTableDetail rateTableDetail = CompList.GetByID( _RATETABLEDETAIL ) as IRateTableDetail;
			if ( rateTableDetail != null )
			{
				if (rateTableDetail.NodeSource != NullDefault.StringDefault)
				{
					rateTableDetail.NodeSource = NullDefault.StringDefault;
				}
			}
			else
			{
				res += new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, 
								   "Unable to retrieve RateTableDetail component in ClearOtherTable().");
			}
			return res;
		}

		/// <summary>
		/// Control override method which sets the default of Parent Value drop down.
		/// </summary>
		/// <returns></returns>
		private Result SetDefaultParentValue()
		{
			Result res = Result.Success;
			DropDownBox ddbParentValue = (DropDownBox) FindControl( _PARENTVALUEDropDown );
			if (ddbParentValue != null)
			{
				ddbParentValue.DefaultValue = "Ignore";
			}else
			{
				res += new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, 
								   "Unable to retrieve drop down box in SetDefaultParentValue().");
			}
			return res;
		}

		/// <summary>
		/// Control override method which loads the drop down box that will determine which rate type the user wants.
		/// </summary>
		/// <param name="p_isCDR"></param>
		/// <returns></returns>
		private Result LoadRangeType( bool p_isCDR)
		{
			Result res = Result.Success;
			bool shouldRemove = NullDefault.BoolDefault;
			DropDownBox rateTypeList = (DropDownBox) FindControl( _RATETYPEDropDown );
			if (rateTypeList != null)
			{
				EnumerationUtil enumUtil = Welririx.Core.ServerApplication.EnumerationsConfig.GetEnumerationUtil(typeof(RateTableRateType));
				
				foreach ( RateTableRateType eRangeType in enumUtil )
				{
					if ( eRangeType != RateTableRateType.InvalidType )
					{
						// shouldRemove keeps its default outside CDR, so every valid type is
						// listed. Inside CDR it is set again for each item.
						if (p_isCDR){
							if ( eRangeType == RateTableRateType.Window || eRangeType == RateTableRateType.CampBay )
							{
								shouldRemove = true;
							}
							else
							{
								shouldRemove = false;
							}
						}
						
						if (!shouldRemove)
						{
							DropDownItem item = new DropDownItem();
							item.Text = eRangeType.ToString();
							item.Value = Converter.CastToString((int)eRangeType);
							rateTypeList.Items.Add( item );  
						}
					}
				}
			}else
			{
				res += new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, 
								   "Unable to retrieve drop down box in RemoveRangeTypeSelection().");
			}
			return res;
		}
		
		/// <summary>
		/// Control override method which clears Other Table text box.
		/// </summary>
		/// <returns></returns>
		private Result ClearOtherTable()
		{
			Result res = Result.Success;
			object otherTable = GetStateValue(_SVOtherTable);
			if (otherTable != null)
			{
				EditBox editText = (EditBox) otherTable;
				
				// Clearing a non-empty Other Table also clears the node source on the detail, so a
				// grid pick replaces the earlier table choice.
				if (editText.Text != NullDefault.StringDefault)
				{	
					editText.Text = NullDefault.StringDefault;
					res += ClearCompListObject();
				}
			}else
			{
				res += new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, 
								   "Unable to retrieve editbox in ClearOtherTable().");
			}
			return res;
		}

		/// <summary>
		/// Control override method which sets the Other Table label text for the given rate code type.
		/// </summary>
		/// <returns></returns>
		private Result SetLabelText( string p_labelName, RateCodeType p_codeType )
		{
			Result res = Result.Success;

			object ctrl = FindControl( p_labelName );
			if (ctrl != null)
			{
				Label lbl = (Label) ctrl;
				lbl.Text = "<b>Other " + p_codeType.ToString() + " Table</b>";
			}
			else
			{
				res += new Result( this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, 
								   "Label control " + p_labelName + " not found in SetLabelText().");
			}
			return res;
		}

		/// <summary>
		///	Sets the visibilty of the Inherent from Parent controls based on the checkbox is clicked or not.
		/// </summary>
		/// <returns></returns>
		private Result SetBranchDetailsVisibility()
		{
			Result res = Result.Success;
			object inheritFromParent = GetControlValueContaining( _FROMPARENTCheckBox );
			if (inheritFromParent != null)
			{
				if (!System.Convert.ToBoolean( inheritFromParent))
				{
					res += ChangeSharedBranchControlsState( true );
				}
				else
				{
					res += ChangeSharedBranchControlsState( false );
				}
			}else
			{
				res += new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, 
								   "Unable to find 'Inherent From Parent' checkbox control in OnClickInherentFromParent().");
			}
			return res;
		}

		/// <summary>
		/// Control override method which changes the control state.
		/// </summary>
		/// <param name="p_bEnable"></param>
		/// <returns></returns>
		private Result ChangeSharedBranchControlsState( bool p_bEnable )
		{
			Result res = Result.Success;

			IRateTableDetail rateTableDetail = CompList.GetByID( _RATETABLEDETAIL ) as IRateTableDetail;
			RateTableUtilities rateTableUtilities = new RateTableUtilities(CurrentUser);

			if ( rateTableDetail != null)
			{
				res += Page.AddCommand( new CmdSetControlAttribute( GetDecoratedName( _EFFECTIVEDATEEditBox ), "enabled", p_bEnable ));
				
				if (rateTableUtilities.CheckRootNodeCDR(rateTableDetail.RateTableSetup.RateCode.CodeType))
				{
					res += DisableRecurringCheckbox( false );
					
					// A root-node CDR detail never recurs and has no end date, so the To date is
					// hidden and cleared whatever p_bEnable says.
					res += Page.AddCommand( new CmdSetControlAttribute( GetDecoratedName( _EFFECTIVETODATEEditBox ), "visible", false ));
					rateTableDetail.IsRecurring = false;
					rateTableDetail.EffectiveToDate = NullDefault.DateTimeDefault;
					
				}else
				{
					res += DisableRecurringCheckbox( p_bEnable );
					res += Page.AddCommand( new CmdSetControlAttribute( GetDecoratedName( _EFFECTIVETODATEEditBox ), "enabled", p_bEnable ));
				}
			
				res += SetProrateControlVisibility(p_bEnable);
						
			}else
			{
				res += new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, 
								   "Unable to retrieve RateTableDetail component in SetProrateByControls().");
			}
			return res; 
		}

		/// <summary>
		/// Control override method which sets the visibility of the Recurring Checkbox.
		/// </summary>
		/// <param name="p_isEnable"></param>
		/// <returns></returns>
		private Result DisableRecurringCheckbox( bool p_isEnable )
		{
			Result res = Result.Success;
			
			res += Page.AddCommand( new CmdSetControlAttribute( GetDecoratedName( _RECURRINGCheckBox ), "visible", p_isEnable ));
			res += Page.AddCommand( new CmdSetControlAttribute( GetDecoratedName( _RECURRINGCheckBox ), "enabled", p_isEnable ));
			
			return res;
		}

		/// <summary>
		/// Control override method which disables the Use for proration checkbox to hide non supported fields.
		/// </summary>
		/// <returns></returns>
		private Result SetProrateControlVisibility(bool p_isVisible)
		{
			Result res = Result.Success;
			IRateTableDetail rateTableDetail = CompList.GetByID( _RATETABLEDETAIL ) as IRateTableDetail;
			RateTableUtilities rateTableUtilities = new RateTableUtilities(CurrentUser);

			if ( rateTableDetail != null)
			{
				// Root-node CDR and one-off charge codes do not support proration, so the checkbox
				// is forced off and hidden whatever p_isVisible says.
				if (rateTableUtilities.CheckRootNodeCDR(rateTableDetail.RateTableSetup.RateCode.CodeType) 
											|| rateTableDetail.RateTableSetup.RateCode.CodeType == RateCodeType.OneOffCharge)
				{
					res += SetControlValue( GetDecoratedName( _PRORATECheckBox ), false );
					res += Page.AddCommand( new CmdSetControlAttribute( GetDecoratedName( _PRORATECheckBox ), "visible", false ));
					res += Page.AddCommand( new CmdSetControlAttribute( GetDecoratedName( _PRORATEBYDropDown ), "Visible", false ));
					res += SetProrateByControls(false);
				}
				else
				{
					// Outside the root-node CDR and one-off cases, the Prorate By drop down
					// follows the current state of the prorate checkbox.
					bool isProrateChecked = System.Convert.ToBoolean( GetControlValueContaining( GetDecoratedName( _PRORATECheckBox )) );
					res += Page.AddCommand( new CmdSetControlAttribute( GetDecoratedName( _PRORATEBYDropDown ), "Visible", isProrateChecked ));
					res += SetProrateByControls( isProrateChecked );
				}

			}else
			{
				res += new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, 
								   "Unable to retrieve RateTableDetail component in SetProrateByControls().");
			}
			return res; 
		}
		
		/// <summary>
		/// Control override method which changes the prorate control visibility based on passed in parameter.
		/// <para>If Root Node is property/Custom prorate by control will be hidden.</para></summary>
		/// <param name="p_isVisible"> Flag to show or hide controls.</param>
		/// <returns>Result.</returns>
		private Result SetProrateByControls( bool p_isVisible )
		{

			Result res = Result.Success;
			IRateTableDetail rateTableDetail = CompList.GetByID( _RATETABLEDETAIL ) as IRateTableDetail;
			RateTableUtilities rateTableUtilities = new RateTableUtilities(CurrentUser);
			
			if (rateTableDetail != null)
			{
				// For these code types the cycle values on the detail are reset to the null
				// default, so a hidden field never carries a value into the save.
				if (rateTableUtilities.CheckRootNodeCDR(rateTableDetail.RateTableSetup.RateCode.CodeType) 
											   || rateTableDetail.RateTableSetup.RateCode.CodeType == RateCodeType.OneOffCharge)
				{
					res += Page.AddCommand( new CmdSetControlAttribute( GetDecoratedName( _CYCLEDAYSEditBox ), "Visible", false ));
					res += Page.AddCommand( new CmdSetControlAttribute( GetDecoratedName( _FINALCYCLEDAYSEditBox ), "Visible", false ));
					rateTableDetail.CycleDays = NullDefault.IntDefault;
					rateTableDetail.FinalCycleDays = NullDefault.IntDefault;
				}
				else 
				{
					if (p_isVisible)
					{
						res += Page.AddCommand( new CmdSetControlAttribute( GetDecoratedName( _FINALCYCLEDAYSEditBox ), "Visible", true ));

						// Cycle days are shown only when prorating by CycleDays. Final cycle days
						// are shown for any basis while prorating is on.
						if ( rateTableDetail.UseForProrating == UseForProrating.CycleDays )
						{
							res += Page.AddCommand( new CmdSetControlAttribute( GetDecoratedName( _CYCLEDAYSEditBox ), "Visible", true ));
						}
						else
						{
							res += Page.AddCommand( new CmdSetControlAttribute( GetDecoratedName( _CYCLEDAYSEditBox ), "Visible", false ));
						}
					}else
					{
						res += Page.AddCommand( new CmdSetControlAttribute( GetDecoratedName( _CYCLEDAYSEditBox ), "Visible", false ));
						res += Page.AddCommand( new CmdSetControlAttribute( GetDecoratedName( _FINALCYCLEDAYSEditBox ), "Visible", false ));
					}
				}

				if (res.IsSuccess)
				{
					res += SetOverageBasedOnProrate();
				}
			}else
			{
				res += new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, 
								   "Unable to retrieve RateTableDetail component in SetProrateByControls().");
			}
			return res; 
		}

		/// <summary>
		/// Control override method to set the Inheritted from Parent visibility.
		/// </summary>
		/// <param name="p_bEnable"></param>
		/// <returns></returns>
		private Result SetParentControls( bool p_bEnable )
		{
			Result res = Result.Success;

			res += SetControlValue( GetDecoratedName( _FROMPARENTCheckBox ), p_bEnable );
			res += Page.AddCommand( new CmdSetControlAttribute( GetDecoratedName( _FROMPARENTCheckBox ), "visible", p_bEnable ));
			res += Page.AddCommand( new CmdSetControlAttribute( GetDecoratedName( _PARENTVALUEDropDown ), "Visible", p_bEnable ));

			return res;
		}

		/// <summary>
		/// Wrapper method to set the use overage checkbox visibility based on prorate checkbox clicked.
		/// </summary>
		/// <returns></returns>
		private Result SetOverageBasedOnProrate()
		{	
			Result res = Result.Success;
			IRateTableDetail rateTableDetail = CompList.GetByID( _RATETABLEDETAIL ) as IRateTableDetail;
			
			if (rateTableDetail != null) 
			{
				bool isChecked = System.Convert.ToBoolean( GetControlValueContaining( GetDecoratedName( _PRORATECheckBox )));
				
				if (isChecked)
				{ 
					res += Page.AddCommand( new CmdSetControlAttribute( GetDecoratedName( _OVERAGECheckBox ), "visible", true ));
				}
				else
				{
					// Hiding the overage box also clears UseOverage, so overage never outlives
					// proration.
					res += Page.AddCommand( new CmdSetControlAttribute( GetDecoratedName( _OVERAGECheckBox ), "visible", false ));
					rateTableDetail.UseOverage = false;
				}
			}else
			{
				res += new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, 
								   "Unable to retrieve RateTableDetail component in SetOverageBasedOnProrate().");
			}
			return res;
		}
		
		/// <summary>
		/// Control override method to disable the range value setting for users that do not have the billilng license.
		/// </summary>
		/// <param name="p_isEnabled"></param>
		/// <returns></returns>
		private Result DisableRangeValue(bool p_isEnabled)
		{
			Result res = Result.Success;
			IRateTableDetail rateTableDetail = CompList.GetByID( _RATETABLEDETAIL ) as IRateTableDetail;

			if (rateTableDetail != null)
			{
				res += SetControlValue( GetDecoratedName( _RANGEVALUECheckBox ), false);
				res += Page.AddCommand( new CmdSetControlAttribute( GetDecoratedName( _RANGEVALUECheckBox ), "enabled", p_isEnabled ));
				res += Page.AddCommand( new CmdSetControlAttribute( GetDecoratedName( _RANGEVALUECheckBox ), "visible", p_isEnabled));
				if (res.IsSuccess)
				{
					rateTableDetail.RangeValue = false;
				}
			}else
			{
				res += new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, 
								   "Unable to retrieve RateTableDetail component in SetOverageBasedOnProrate().");
			}
			return res;
		}
		
		/// <summary>
		/// Wrapper Method to set the visibility of the overage box, prorate stuff, round up.
		/// </summary>
		/// <returns></returns>
		private Result SetVisibilityBasedOnRangeType()
		{
			Result res = Result.Success;
			IRateTableDetail rateTableDetail = CompList.GetByID( _RATETABLEDETAIL ) as IRateTableDetail;
			if (rateTableDetail != null){
				res += SetVisibilityRounding(true);
				// A Window rate type turns proration off and sets fixed values: 1 per unit, the
				// unit "Cubic Feet", and no overage.
				if ( rateTableDetail.RateType ==  RateTableRateType.Window )
				{
					res += SetProrateControlVisibility(false);
					if ( res.IsSuccess )
					{
						rateTableDetail.RatePerUnit = 1;
						rateTableDetail.UOM = "Cubic Feet"; 
						rateTableDetail.UseOverage = false;  
						// RateType is Window inside this block, so this Simple branch is never
						// taken, and IsProrateSteps is the flag that gets cleared.
						if ( rateTableDetail.RateType == RateTableRateType.Simple )
						{
							rateTableDetail.IsProrateBase = false;
						}
						else
						{
							rateTableDetail.IsProrateSteps = false;
						}
					}
				}
			}
			else
			{
				res += new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, 
								   "Unable to retrieve RateTableDetail component in SetVisibilityBasedOnRangeType().");
			}	
			return res;
		}

		/// <summary>
		/// Wrapper method to set the visibility of the round up checkbox based on the node.
		/// </summary>
		/// <returns></returns>
		private Result SetVisibilityRounding( bool p_isEnabled )
		{	
			Result res = Result.Success;
			IRateTableDetail rateTableDetail = CompList.GetByID( _RATETABLEDETAIL ) as IRateTableDetail;
			RateTableUtilities rateTableUtilities = new RateTableUtilities( CurrentUser );
			if (rateTableDetail != null)
			{
				res += Page.AddCommand( new CmdSetControlAttribute( GetDecoratedName( _ROUNDUPCheckBox ), "enabled", p_isEnabled ));
				res += Page.AddCommand( new CmdSetControlAttribute( GetDecoratedName( _ROUNDUPCheckBox ), "visible", p_isEnabled ));
				
				if (res.IsSuccess)
				{
					// Root-node CDR codes always round up. Every other code type starts with
					// rounding off after each rate-type change.
					if (rateTableUtilities.CheckRootNodeCDR(rateTableDetail.RateTableSetup.RateCode.CodeType))
					{
						res += SetControlValue( GetDecoratedName( _ROUNDUPCheckBox ), true );
						rateTableDetail.RoundUp = true;
					}else
					{
						res += SetControlValue( GetDecoratedName( _ROUNDUPCheckBox ), false );
						rateTableDetail.RoundUp = false;
					}
				}
			}
			else
			{
				res += new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, 
								   "Unable to retrieve RateTableDetail component in SetOverageBasedOnProrate().");
			}
			return res; 
		}

		/// <summary>
		/// Method to retrieve the RootNode component ID.
		/// </summary>
		/// <returns></returns>
		private Result GetPopupComponentID()
		{	
			Result res = Result.Success;
			string title = LoadLocalString( "SelectComponentListIdTitle" );

			string moniker = NullDefault.StringDefault;
			res += GetMonikerByRootNode(out moniker);
			// An unlisted code type leaves the moniker empty, and then no lookup popup opens.
			if ( res.IsSuccess && moniker != NullDefault.StringDefault )
			{
				res += CallChildApplet( _BOLOOKUPMoniker, null,
										title, moniker, "", VContext.InstanceId, VContext.Moniker.MonikerName, "any", 
										_RATETABLEDETAIL_CREATEPage, true, "Peja", "", 
										_RATETABLEDETAIL_CREATEPage, true, false, false, true, false, false );
			}
			return res;	
		}
		
		/// <summary>
		/// Retreives the corresponding Node's Moniker.
		/// </summary>
		/// <param name="moniker"></param>
		/// <returns></returns>
		private Result GetMonikerByRootNode( out string moniker )
		{
			Result res = Result.Success;
			moniker = NullDefault.StringDefault;
			IRateTableDetail rateTableDetail = CompList.GetByID( _RATETABLEDETAIL ) as IRateTableDetail;
		
			if (rateTableDetail != null)
			{
				switch ( rateTableDetail.RateTableSetup.RateCode.CodeType )
				{
					case RateCodeType.ServiceBasedCharge:
						moniker = _SERVICEBASEDMoniker;
						break;

					case RateCodeType.OneOffCharge:
						moniker = _ONEOFFCHARGEMoniker;
						break;

					case RateCodeType.BuildingPermit:
						moniker = _BUILDINGPERMITMoniker;
						break;

					case RateCodeType.CodeEnforcement:
						moniker = _CODEENFORCEMENTMoniker;
						break;

					case RateCodeType.License:
						moniker = _LICENSEMoniker;
						break;

					case RateCodeType.Planning:
						moniker = _PLANNINGMoniker;
						break;

					case RateCodeType.Project:
						moniker = _PROJECTMoniker;
						break;

					case RateCodeType.TradeLicense:
						moniker = _TRADELICENSEMoniker;
						break;

					case RateCodeType.Use:
						moniker = _USEPERMITMoniker;
						break;
				}
			}else
			{
				res += new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
								   "Unable to create RateTableDetail component in GetMonikerByRootNode().");
			}
			return res;
        }

		/// <summary>
		/// Wrapper Method that encapsulates the code that splits them apart and save them in the format<br>
		/// that is readable by the RateBase component.
		/// </summary>
		/// <param name="p_nodeSource"></param>
		/// <returns></returns>
		private Result SplitForNodeSource( string p_moniker, string p_nodeSource, string p_displayName )
		{
			Result res = Result.Success;
			SELECTED_NODE_SOURCE selectedValue = new SELECTED_NODE_SOURCE();
			RateTableUtilities rateTableUtilities = new RateTableUtilities(CurrentUser);

			res += rateTableUtilities.SetRootNodeSourceValues( ref selectedValue, p_moniker, p_nodeSource, p_displayName );
			// The value is saved even if SetRootNodeSourceValues failed. On a failed call, a
			// partly filled node source can still reach the save.
			SaveStateValue( _SVNodeSource, selectedValue );

			return res;
		}

		/// <summary>
		/// Control override method to set the value of the control.
		/// </summary>
		/// <param name="ctrlId"></param>
		/// <param name="propId"></param>
		/// <param name="bind"></param>
		/// <returns></returns>
		private Result UpdateBind(string ctrlId, string propId, string bind)
		{
			return SetControlValue(ctrlId, bind);
		}
		
		/// <summary>
		/// Control override method to set the correct Message<br>
		/// </summary>
		/// <param name="p_strMsgID"></param>
		/// <param name="sTextToInsert"></param>
		/// <param name="p_strControlID"></param>
		/// <returns></returns>
		private Result DisplayMessage(string p_strMsgID, string sTextToInsert, string p_strControlID)  
		{
			Result res = Result.Success;
			string strMessage = NullDefault.StringDefault;
			res += Welririx.Core.ServerApplication.Strings.LoadLocalString ( ref strMessage, this, p_strMsgID );
			if ( res.IsSuccess )
			{
				// The insert text is applied only when both the insert text and the loaded message
				// are non-empty. An empty control ID shows a Yes/No box in place of a field
				// message.
				if ( sTextToInsert != NullDefault.StringDefault && strMessage != NullDefault.StringDefault )
				{
					strMessage = String.Format(strMessage, sTextToInsert);
				}
				if ( p_strControlID.Equals(NullDefault.StringDefault) )
				{
					res += OpenMessageBox( strMessage, CmdShowMessageBox.MessageBoxType.YesNo );
				}
				else
				{
					res += Page.AddCommand(new CmdSetValidationMsg( p_strControlID, strMessage ));
				}
			
				if (!res.IsSuccess)
				{
					res += new Result( this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, 
									   "Display Message failed in DisplayMessage().");
				}
			}else{
				res += new Result( this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, 
								   "Unable to read resource file in DisplayMessage().");
			}  
			return res;
		}
		
		/// <summary>
		/// Wrapper method to load the Parent RateTableDetailBase object values into the new RateTableDetailBase object<br>
		///	when Inherit From Parent is checked.
		/// </summary>
		/// <returns></returns>
		private Result GetSharedBranchDetails()
		{
			Result res = Result.Success;

			IRateTableDetail rateTableDetail = CompList.GetByID( _RATETABLEDETAIL ) as IRateTableDetail;
			if (rateTableDetail != null)
			{
				object inheritFromParent = GetControlValue( _FROMPARENTCheckBox );
				if (inheritFromParent != null)
				{
					// When the detail does not inherit, the prorate checkbox fills IsProrateBase
					// for a Simple rate and IsProrateSteps for every other rate type.
					if (!System.Convert.ToBoolean( inheritFromParent ))
					{
						object prorateChecked = GetControlValueContaining( _PRORATECheckBox );
						if (prorateChecked != null)
						{
							if (rateTableDetail.RateType == RateTableRateType.Simple)
							{
								rateTableDetail.IsProrateBase = (bool) prorateChecked;
							}
							else
							{
								rateTableDetail.IsProrateSteps = (bool) prorateChecked;
							}
						}
					}
					else
					{	
						IRateTableDetail parentRateTableDetail = CompList.GetByID( _PARENTRATETABLEDETAIL ) as IRateTableDetail;
						if (parentRateTableDetail != null)
						{
							rateTableDetail.IsRecurring	 = parentRateTableDetail.IsRecurring;
							rateTableDetail.EffectiveDate = parentRateTableDetail.EffectiveDate; 
							rateTableDetail.EffectiveToDate = parentRateTableDetail.EffectiveToDate;
							rateTableDetail.UseForProrating = parentRateTableDetail.UseForProrating;
							rateTableDetail.CycleDays = parentRateTableDetail.CycleDays;
							rateTableDetail.FinalCycleDays = parentRateTableDetail.FinalCycleDays;
							rateTableDetail.UseOverage = parentRateTableDetail.UseOverage;
							
							if ( rateTableDetail.RateType == RateTableRateType.Simple)
							{
								// The parent's flag is taken from whichever field matches the
								// parent's own rate type. This way a Simple child under a stepped
								// parent, or the reverse, still gets the parent's prorate setting.
								rateTableDetail.IsProrateBase = (parentRateTableDetail.RateType == RateTableRateType.Simple) 
																				? parentRateTableDetail.IsProrateBase
																				: parentRateTableDetail.IsProrateSteps;
								res += SetControlValue( GetDecoratedName( _PRORATECheckBox ), rateTableDetail.IsProrateBase );
							}
							else
							{
								rateTableDetail.IsProrateSteps = (parentRateTableDetail.RateType == RateTableRateType.Simple) 
																				? parentRateTableDetail.IsProrateBase
																				: parentRateTableDetail.IsProrateSteps;
								res += SetControlValue( GetDecoratedName( _PRORATECheckBox ), rateTableDetail.IsProrateSteps );
							}
						}
						else
						{
							res += new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, 
											   "Unable to create RateTableDetail component in GetSharedBranchDetails().");
						}
					}
				}else
				{
					res += new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, 
									   "Unable to find InheritFromParent drop down box in GetSharedBranchDetails().");
				}
			}else
			{
				res += new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, 
								   "Unable to retrieve RateTableDetail component in GetSharedBranchDetails().");
			}
			// The prorate and recurring views are rebuilt after every inherit change, because the
			// copied values can change which date and cycle controls should show.
			if ( res.IsSuccess)
			{
				res += onSelectCboProrating();
			}
			if ( res.IsSuccess )
			{
				res += OnChangeRecurringSelection();
			}
			if ( res.IsSuccess )
			{
				PerformToWindow = true;
			}
			return res;
		}

		/// <summary>
		/// Method to retrieve the month day effective dates for the recurring rate table detail.
		/// <para>This method will merely retrieve the month day effective dates and store them in a year specified by a setup value<br>
		///		if no setup value is specified then the RateTableSetupDate year will be used.</para></summary>
		///<param name="p_dEffectiveDate"></param>
		///<param name="p_dEffectiveToDate"></param>
		///<returns>A result object if unsuccessful.</returns>
		private Result GetRecurringEffectiveDates( out DateTime p_dEffectiveDate, out DateTime p_dEffectiveToDate )
		{
			Result res = Result.Success;
			p_dEffectiveDate = NullDefault.DateTimeDefault;
			p_dEffectiveToDate = NullDefault.DateTimeDefault;

			AppletUtilities appletUtilities = new AppletUtilities();

			object effectiveDate = GetControlValueContaining( _EFFECTIVEDATEEditBox );
			if (effectiveDate != null)
			{
				DateTime confEffDate = NullDefault.DateTimeDefault;
				// An empty text skips conversion and leaves the null default date.
				// ValidateRecurringRateTableDetail then treats it as missing.
				string effecDate = Converter.CastToString(effectiveDate);
				if ( effecDate.Length > 0 )
				{
					res += ConvertMonthDayTextToDate( ref appletUtilities, effecDate, out confEffDate );
				}

				if ( res.IsSuccess )
				{
					p_dEffectiveDate = confEffDate;
				}
			}
			else
			{
				res += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, 
								  "Effective Date control not found in GetRecurringEffectiveDates().");
			}

			if (res.IsSuccess)
			{
				object effectiveToDate = GetControlValueContaining( _EFFECTIVETODATEEditBox );
				if (effectiveToDate != null)
				{
					DateTime confToEffDate = NullDefault.DateTimeDefault;
					string effecToDate = Converter.CastToString(effectiveToDate);
					
					if ( effecToDate.Length > 0 )
					{
						res += ConvertMonthDayTextToDate( ref appletUtilities, effecToDate, out confToEffDate);
					}
					if ( res.IsSuccess )
					{
						p_dEffectiveToDate = confToEffDate;
					}
				}
				else
				{
					res += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, 
									   "Effective To Date control not found in GetRecurringEffectiveDates().");
				}
			}
			return res;
		}

		/// <summary>
		/// Method to Cover the Month day text into the a date using the year from the RateTableSetup.
		/// </summary>
		/// <param name="p_objAppletUtil">Instance of ApppletUtilities</param>
		/// <param name="p_sMonthDayText">Datetime object to store either Effective Date or Effective To Date.</param>
		/// <param name="p_dFormattedDate">Formatted Datetime based on RateTableSetup Year.</param>
		/// <returns></returns>
		private Result ConvertMonthDayTextToDate( ref AppletUtilities p_objAppletUtil, string p_sMonthDayText, out DateTime p_dFormattedDate )
		{
			Result res = Result.Success;
			p_dFormattedDate = NullDefault.DateTimeDefault;
			
			DateTime monthDay = NullDefault.DateTimeDefault;

			// Only the month and day come from the text. The year comes from RateTableSetupDate,
			// so, for example, a text of March 1 with a setup year of 2020 becomes 1 March 2020.
			res += p_objAppletUtil.ConvertMonthDayTextToDate( p_sMonthDayText, 
												RateTableSetupDate.Year, out monthDay);
			if ( res.IsSuccess )
			{
				p_dFormattedDate = monthDay;
			}

			return res;
		}

		/// <summary>
		/// Wrapper method to validate the month day effective dates of a recurring rate table detail<br>
		///	and store them in the RateTableDetail object.
		/// </summary>
		/// <returns></returns>
		private Result ValidateRecurringRateTableDetail( ref bool p_bIsValidEffectiveDates )
		{
			Result res = Result.Success;

			IRateTableDetail rateTableDetail = CompList.GetByID( _RATETABLEDETAIL ) as IRateTableDetail;

			DateTime effectiveDate = NullDefault.DateTimeDefault;
			DateTime effectiveToDate = NullDefault.DateTimeDefault;

			res += GetRecurringEffectiveDates( out effectiveDate, out effectiveToDate );
			if ( res.IsSuccess )
			{
				// Both dates must parse before either is stored on the detail. If one is missing,
				// each missing date gets its own message showing the expected pattern.
				if (effectiveDate != NullDefault.DateTimeDefault && effectiveToDate != NullDefault.DateTimeDefault)
				{
					p_bIsValidEffectiveDates = true;

					rateTableDetail.EffectiveDate = effectiveDate;
					rateTableDetail.EffectiveToDate = effectiveToDate;
				}
				else
				{
					string pattern = NullDefault.StringDefault;
					string mask = NullDefault.StringDefault;
					AppletUtilities appletUtilities = new AppletUtilities();
						
					res += appletUtilities.GetMonthDayDatePattern(out pattern, out mask);

					if (res.IsSuccess)
					{
						if (effectiveDate == NullDefault.DateTimeDefault )
						{
							res += DisplayMessage( "INVALIDEffectiveDate", pattern, GetDecoratedName( _EFFECTIVEDATEEditBox ) );
                        }
					
						if (effectiveToDate == NullDefault.DateTimeDefault)
						{
							res += DisplayMessage( "INVALIDEffectiveToDate", pattern, GetDecoratedName( _EFFECTIVETODATEEditBox ) );
						}
					}
				}
			}
			
			return res;
		}

		/// <summary>
		/// Wrapper method to validate the range type.
		/// </summary>
		/// <param name="p_rateTableDetail"></param>
		/// <param name="p_isValidRangeType"></param>
		/// <returns></returns>
		private Result ValidateRateType(IRateTableDetail p_rateTableDetail, ref bool p_isValidRangeType )
		{
			Result res = Result.Success;
			// Clearing the flag here is what stops the save. DisplayMessage only puts a validation
			// message on the drop down and leaves the result successful.
			if ( p_rateTableDetail.RateType  == RateTableRateType.InvalidType )
			{
				p_isValidRangeType = false;
				res += DisplayMessage( "INVALIDRangeType", NullDefault.StringDefault, GetDecoratedName( _RATETYPEDropDown ) );
			}

			object nodeSource = GetStateValue(_SVNodeSource);
			if (nodeSource != null)
			{
				// The check applies only when a grid row or Other Table pick has stored a node
				// source. A source containing "TRADEWASTE" in any letter case must use
				// RateTableRateType.None. Any other rate type blocks the save, even when the
				// InvalidType check above has passed.
				if (((SELECTED_NODE_SOURCE)nodeSource).NodeSource.ToUpper().Contains("TRADEWASTE") && p_rateTableDetail.RateType != RateTableRateType.None)   
				{
					p_isValidRangeType = false;
					res += DisplayMessage( "INVALIDRangeType", NullDefault.StringDefault, GetDecoratedName( _RATETYPEDropDown ) );
				}				
			}

			return res;
		}

		private Result ValidateCycleDays(IRateTableDetail rateTableDetail, ref bool validatePageControls)
		{
			Result res = Result.Success;
			
			// The cycle-day rules apply only while the prorate box is ticked. Cycle days need to
			// be at least 1 only when prorating by CycleDays. Final cycle days need to be at least
			// 1 for every proration basis. Both messages can show on the same save.
			if (GetControlValueContaining<Boolean>( _PRORATECheckBox ))
			{
				if ( rateTableDetail.UseForProrating == UseForProrating.CycleDays &&
					 rateTableDetail.CycleDays < 1)
				{
					res += DisplayMessage( "INVALIDCycleDays", NullDefault.StringDefault, GetDecoratedName( _CYCLEDAYSEditBox ) );  
					validatePageControls = false;
				}
				
				if ( rateTableDetail.FinalCycleDays < 1) 
				{
					res += DisplayMessage( "INVALIDFinalCycleDays", NullDefault.StringDefault, GetDecoratedName( _FINALCYCLEDAYSEditBox ) );  
					validatePageControls = false;
				}
			}
			return res;
		}
		#endregion
	}
}
