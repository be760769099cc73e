using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Popup;

namespace Welririx.Resources.RateTable
{
	/// <summary>
	/// Applet to handle the RateTableDetailClonePopup Page.
	/// Implements the <see cref="ChildVisualApplet"/> base class.
	/// </summary>
	public class RateTableDetailClonePopupApplet : ChildVisualApplet
	{
		#region Constants

		/// <summary>Rate table detail component ID.</summary>
		private const string _RATETABLEDETAIL = "RateTableDetail";
		/// <summary>RateTableDetail Moniker name.</summary>
		private const string _RATETABLEDETAILMoniker = "Welririx.Resources.RateTable.RateTableDetail";
		/// <summary>RateTableDetailCollection Moniker name.</summary>
		private const string _RATETABLEDETAILCOLLECTIONMoniker = "Welririx.Resources.RateTable.RateTableDetailCollection";
		
		/// <summary>RateTableDetailClonePopup page Url.</summary>
		private const string _PAGEUrl = "RateTableDetailClonePopup.aspx";
		/// <summary>Title</summary>
		private const string _TITLE = "Clone Rate Table Detail";
		/// <summary>modal dialog width size</summary>
		private const int _WIDTH = 320;
		/// <summary>modal dialog height size</summary>
		private const int _HEIGHT = 250;

		/// <summary>EffectiveDate EditBox.</summary>
		private const string _EFFECTIVEDATEEditBox = "ebNewEffectiveDate";

		#endregion

		#region Properties

		/// <summary>Specifies the path to the applet in the web page.</summary>
		protected override string PageUrl
		{
			get
			{
				return PagePath + "/RateTableDetailClonePopup.aspx";
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// No argument constructor.
		/// </summary>
		public RateTableDetailClonePopupApplet()
			: base()
		{
		}

		#endregion

		#region Methods

		/// <summary>
		/// Sets the default values for the various data items managed by the RateTableDetailClonePopup applet.
		/// </summary>
		/// <returns>Returns the Result object containing the success or otherwise of the operation.</returns>
		protected override Result SetDefaultValues()
		{
			Result objResult = Result.Success;

			objResult += base.SetDefaultValues();

			if (objResult.IsSuccess)
			{
				// The detail component is registered once here so InitView and DefaultSaveRule can
				// fetch it by the same ID later in the popup's life.
				IRateTableDetail objRateTableDetail = ServerApplication.NewComponent<IRateTableDetail>();

				if (objRateTableDetail != null)
				{
					//	Add to the component list
					base.CompList.Add(objRateTableDetail, _RATETABLEDETAIL);
				}
			}

			return objResult;
		}

		/// <summary>
		/// Cleans up the data items that were managed by the RateTableDetailClonePopup applet.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
		}

		/// <summary>
		/// Initializes the RateTableDetailClonePopup Page.
		/// </summary>
		/// <param name="detailKey">RateTableDetail Key.</param>
		/// <returns>Returns the Result object containing the success or otherwise of the operation.</returns>
		public Result InitView(int detailKey)
		{
			Result objResult = Result.Success;

			if (objResult.IsSuccess)
			{
				//	Get the RateTableDetail business object
				IRateTableDetail objRateTableDetail = CompList.GetByID(_RATETABLEDETAIL) as IRateTableDetail;

				if (objRateTableDetail != null)
				{
					//	Set the Rate Table Detail Key
					objRateTableDetail.RateTableDetailKey = detailKey;

					//	Load the rate table detail
					objRateTableDetail.LoadByKey().Assert();
				}
				else
				{
					objResult += new Result(this,
						ResultCodesApplet.NULLComponent,
						ResultSeverity.Error,
						"RateTableDetail is null in InitView()."
						);
				}
				
				// The modal window opens only after the detail was found and loaded into the
				// component list.
				if (objResult.IsSuccess)
				{
					//	Open the modal dialog
					objResult += OpenModalWindow(PageUrl, _WIDTH, _HEIGHT, _TITLE);
				}
			}

			return objResult;
		}

		/// <summary>
		/// The InitialLoad subroutine loads the columns/list for the screen.  
		/// </summary>
		/// <returns>Result</returns>
		protected override Result InitialLoad()
		{
			Result objResult = Result.Success;

			//	Do intial table setup logic
			objResult += base.InitialLoad();

			if (objResult.IsSuccess)
			{
				objResult += SetViewTabTitle(_TITLE);
			}

			return objResult;
		}

		/// <summary>
		/// Calls the RateTableDetail business component to clone the rate table detail.
		/// </summary>
		/// <returns>Result</returns>
		public override Result DefaultSaveRule()
		{
			Result objResult = Result.Success;
			bool bDateError = NullDefault.BoolDefault;

			//	Validate applet controls
			if (ValidatePageControls())
			{
				//	Get the RateTableDetail component
				IRateTableDetail objRateTableDetail = CompList.GetByID(_RATETABLEDETAIL) as IRateTableDetail;

				if (objRateTableDetail != null)
				{
					//	Validate Dates
					if (objRateTableDetail.Branch.EffectiveDate > objRateTableDetail.NewEffectiveDate
						|| objRateTableDetail.RateTableSetup.EffectiveDate > objRateTableDetail.NewEffectiveDate)
					{
						bDateError = true;
						objResult += DisplayMessage("DetailEffBeforeTable", _EFFECTIVEDATEEditBox);
					}

					// The collection check for an existing detail on the same date runs only when
					// the ordering check passed, so only one message shows at a time.
					if (!bDateError)
					{
						IRateTableDetailCollection objRateTableDetailCollection = ServerApplication.NewComponent<IRateTableDetailCollection>();
						objResult += objRateTableDetailCollection.ValidateRateTableDetailEffectiveDate(objRateTableDetail, ref bDateError);

						if (bDateError)
						{
							objResult += DisplayMessage("DetailEffDateExists", _EFFECTIVEDATEEditBox);
						}
					}

					// Cloning requires both a successful result and no date conflict, since a
					// conflict is flagged through bDateError rather than through the result.
					if (objResult.IsSuccess && !bDateError)
					{
						//	Execute Clone
						objResult += objRateTableDetail.CloneNodeAndSortTree(false,
							RateTableSetupDefaultNode.NodeName);

						if (objResult.IsSuccess)
						{
							//	Close the dialog
							objResult += CloseModalView(true, new object[] { ViewDialogResults.Save, objResult.Code });
						}
					}
				}
				else
				{
					objResult += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error,
						"RateTableDetail failed to load in DefaultSaveRule().");
				}
			}

			return objResult;
		}

		/// <summary>
		/// Displays the error message. If Control ID is null, the message will be displayed in
		/// message box.
		/// </summary>
		private Result DisplayMessage(string p_strMsgID, string p_strControlID)
		{
			Result objResult = Result.Success;
			string strMessageText = NullDefault.StringDefault;

			objResult += ServerApplication.Strings.LoadLocalString(ref strMessageText, this, p_strMsgID);

			if (objResult.IsSuccess)
			{
				// An empty control ID shows a stop message box; any other ID puts the text on that
				// control as a validation message.
				if (p_strControlID.Equals(NullDefault.StringDefault))
				{
					objResult += OpenMessageBox(strMessageText, Welririx.UI.Web.Controls.CmdShowMessageBox.MessageBoxType.Stop);
				}
				else
				{
					//Set Validation Message for the control
					objResult += Page.AddCommand(new CmdSetValidationMsg(GetDecoratedName(p_strControlID), strMessageText));
				}

				if (!objResult.IsSuccess)
				{
					objResult += new Result(this,
						ResultCodesApplet.FAILEDOperation,
						ResultSeverity.Error
						, "Display Message failed in DisplayMessage()."
						);
				}
			}
			else
			{
				objResult += new Result(this,
					ResultCodesApplet.FAILEDOperation,
					ResultSeverity.Error
					, "Unable to read resource file in DisplayMessage()."
					);
			}

			return objResult;
		}

        /// <summary>
        /// RateTableDetailClonePopupApplet result codes
        /// </summary>
        public struct ResultCodesApplet
        {
            /// <summary>
            /// The object is null.
            /// </summary>
            public const long NULLComponent = 0;

            /// <summary>
            /// Data Load Operation fails.
            /// </summary>
            public const long FAILEDLoad = 1;

            /// <summary>
            /// The record is not found.
            /// </summary>
            public const long NOTFOUNDData = 2;

            /// <summary>
            /// The operation fails.
            /// </summary>
            public const long FAILEDOperation = 3;
        }
		#endregion
	}
}
