using System;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Search;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Popup;
using Welririx.UI.Web;


namespace Welririx.Resources.RateTable
{
    /// <summary>
    /// Search popup applet for rate codes.
    /// </summary>
    public class RateCodePopupApplet : SearchApplet
	{
		#region Data Members

		/// <summary>
		/// Product Family for Common Columns.
		/// </summary>
		private const string _productFamily = "Resources.RateTable";

		/// <summary>
		/// Session variable name constant of Rate Code.
		/// </summary>
		private const string m_SVRateCode = "RateCode";

		/// <summary>
		/// Session variable name constant of the type indicator.
		/// </summary>
		private const string m_SVTypeIndicator = "Type";

		/// <summary>
		/// Page URL for the RateCodePopup applet.
		/// </summary>
		private const string m_RATECODE_POPUPPage = "RateCodePopup.ascx";

		#endregion
		#region Properties

		/// <summary>
		/// Overriden property for the Page URL.
		/// </summary>
		protected override string PageUrl
		{
			get
			{
				return PagePath + "/" + m_RATECODE_POPUPPage;
			}
		}

		#endregion


		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public RateCodePopupApplet() : base()
		{
		}
		#endregion


		#region Protected Methods 

		/// <summary>
		/// CleanUp the State values
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			//	Clean up the State values
			base.CleanUpStateSettings();
			// Both the search text and type filter are cleared so a later opening of the popup
			// does not reuse an old filter.
			ClearStateValue(m_SVRateCode);
            ClearStateValue(m_SVTypeIndicator);
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// This will load the RateCodePopup Window.
		/// </summary>
		/// <param name="p_objRateCode">Rate code to search for.</param>
		/// <param name="p_eTypeIndicator">Rate code type to filter on.</param>
		public Result InitView(object p_objRateCode,
            RateCodeType p_eTypeIndicator)
		{
			Result objResult = Result.Success;

			// The values are kept in state because InitialLoad and later searches run on other
			// requests and read them back from there.
			SaveStateValue(m_SVRateCode,p_objRateCode);
            SaveStateValue(m_SVTypeIndicator, p_eTypeIndicator);

            DBOperativeCollection objDBOperativeCollection = new DBOperativeCollection();

            //	if a Rate Code is not null, add it to the operativeCollection
			if (p_objRateCode != null)
			{
				objDBOperativeCollection.Add(new IDOperativeByCommonID(_productFamily,
                     "RateCode.RateCode",
					ComparisonOperator.Like,
					 p_objRateCode));
				
				objResult += base.InitView(true,
					true,
					PageUrl,
					objDBOperativeCollection);
			}
			else
			{
				objResult += base.InitView(true,
					false,
					PageUrl);
			}

			return objResult;
		}


		/// <summary>
		/// Handles the data loading for the control.
		/// </summary>
		protected override Result InitialLoad()
		{
			Result objResult = Result.Success;
			object objRateCode = GetStateValue(m_SVRateCode);
			if (objRateCode != null)
			{
				// The incoming rate code is put in the edit box before the base load so the first
				// search sees it.
				objResult += SetControlValue("SearchEdit_ebRateCode",Converter.CastToString(objRateCode));
			}

			objResult += base.InitialLoad();
			if (objResult.IsSuccess)
			{
				// The search runs on every initial load, so the list is filled even when no
				// criteria were entered.
				objResult += PerformSearchOnLoad();
			}

			return objResult;
		}

		/// <summary>
		/// This is the method that will bring an initial set of data back if the user 
		/// passes in at lease one search criteria.
		/// </summary>
		public Result PerformSearchOnLoad()
		{
			return PerformCustomSearch();
		}

		/// <summary>
		/// This function gets executed when search button is clicked.
		/// It performs a search based on the search criteria.
		/// </summary>
		public override Result PerformSearch()
		{
			return PerformCustomSearch();
		}

		/// <summary>
		/// This function gets to the data from the edit boxes and 
		/// performs the search operation.
		/// </summary>
		private Result PerformCustomSearch()
		{
			Result objResult = Result.Success;
          
            DBOperativeCollection objOperativeCollection = new DBOperativeCollection();
			string sRateCode = NullDefault.StringDefault;
			string sDescription = NullDefault.StringDefault;

			//	Get the values of the search controls
			objResult += GetFormControlValue("SearchEdit_ebRateCode", ref sRateCode); 
            objResult += GetFormControlValue("SearchEdit_ebDescription", ref sDescription); 

            //	Rate code type indicator
            RateCodeType enRateCodeType = GetIndicatorType();

			//	Check Rate Code for wildcard search
			if(sRateCode != NullDefault.StringDefault)
			{
				objOperativeCollection.Add(new IDOperativeByCommonID (_productFamily, 
                     "RateCode.RateCode", 
					ComparisonOperator.Like, 
					sRateCode)); 
			}

            // The type filter comes from state, not from a control, so the user cannot change it
            // within the popup.
            if (enRateCodeType != RateCodeType.None)
            {
                objOperativeCollection.Add(new IDOperativeByCommonID(_productFamily,
                     "RateCode.CodeType",
                    ComparisonOperator.EqualTo,
                   Converter.CastToInt(enRateCodeType)));
            }

            if (sDescription != NullDefault.StringDefault)
			{
				objOperativeCollection.Add(new IDOperativeByCommonID(_productFamily, 
                     "RateCode.Description",
					ComparisonOperator.Like, 
					Converter.CastToString(sDescription)));
			}

			objResult += base.PerformSearch(objOperativeCollection,true);

			return objResult;
		}

        /// <summary>
        /// Return a form control value of a given control name
        /// </summary>
        /// <param name="p_ControlName">control name</param>
        /// <param name="p_ControlValue">control value</param>
        /// <returns>Result</returns>
        private Result GetFormControlValue(string p_ControlName, ref string p_ControlValue)
		{
			Result objResult = Result.Success;
			object objValue = GetControlValueContaining(p_ControlName);

			//	if a value is not null, then convert it to a string, otherwise
			//	get the value from the EditBox
			if (objValue != null)
			{
				if (Converter.CastToString(objValue).Length > 0)
                {
                    p_ControlValue = Converter.CastToString(objValue);
                }
			}
			else
			{
                // With no posted value, the text comes from the edit box itself; if that control
                // is missing the read is reported as a failure.
                EditBox ebControl = FindControl(GetDecoratedName(p_ControlName)) as EditBox;

				if(ebControl != null)
				{
                    p_ControlValue = ebControl.Text;
				}
				else
				{
					objResult += new Result(this,ResultCodesApplet.FAILEDOperation,ResultSeverity.Error, ServerApplication.Strings.LoadLocalString("GetFormControlValueUnabletoGetControlValue",this,p_ControlName));
				}
			}

			return objResult;
		}

        /// <summary>
        /// Retrieves the Rate Code type indicator value
        /// </summary>
        private RateCodeType GetIndicatorType()
        {
            RateCodeType enRateCodeType = RateCodeType.None;

            object objTypeIndicator = GetStateValue(m_SVTypeIndicator);

            if (objTypeIndicator != null)
            {
                // The stored value is cast straight to RateCodeType, so only values saved by
                // InitView belong under this key.
                enRateCodeType = (RateCodeType)objTypeIndicator;
            }

            return enRateCodeType;
        }

		#endregion

        /// <summary>
        /// RateCodePopupApplet result codes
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
	}
}
