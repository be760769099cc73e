using System;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.Resources.RateTable
{
	/// <summary>
	/// A collection of static utilities for the applets.
	/// </summary>
	public class AppletUtilities
	{
		#region Constructors

		/// <summary>Default constructor</summary>
		public AppletUtilities()
		{
		}

		#endregion

		#region Constants

		/// <summary>Moniker name to create an event.</summary>
		const string m_HANSENEVENTMoniker = "Welririx.Core.WelririxEvent";

		/// <summary>Moniker name to create an event handler collection.</summary>
		const string m_EVENTHANDLERSMoniker = "Welririx.Core.EventHandlerCollection";

		/// <summary>Validates the event handler for a specific event.</summary>
		/// <param name="objAccessUser">ACS user.</param>
		/// <param name="p_sMonikerName">string moniker name</param>
		/// <param name="p_sEventName">Event name.</param>
		/// <param name="p_sHandlerDisplayName">Event handler display name.</param>
		/// <param name="p_iHandlerKey">The handler key found for the event and handler display name.</param>
		/// <param name="p_sDisplayName">The display name found for the event handler. It is possible
		/// the display names of event handlers do not match. In our case it should be exactly the same.</param>
		/// <returns>Result object.</returns>
		public Result ValidateFormula(IAccessUser objAccessUser,
			string p_sMonikerName,
			string p_sEventName,
			string p_sHandlerDisplayName,
			out int p_iHandlerKey,
			out string p_sDisplayName)
		{
			// The out values are set first so callers get defaults on every path, including when
			// the event or collection cannot be created or nothing matches.
			Result objResult = Result.Success;

			p_iHandlerKey = NullDefault.IntDefault;
			p_sDisplayName = NullDefault.StringDefault;

			IWelririxEvent objEvent = ServerApplication.NewComponent(m_HANSENEVENTMoniker, objAccessUser)
				as IWelririxEvent;

			IEventHandlerCollection objEventHandlerCollection = ServerApplication.NewComponent(m_EVENTHANDLERSMoniker,
				objAccessUser) as IEventHandlerCollection;

			// If the event component cannot be created, the method still returns success with
			// default outputs; callers must check the handler key, not only the result.
			if (objEvent != null)
			{
				// The moniker is split into family and component names so the event is looked up
				// under the business object it belongs to.
				objEvent.ProductFamilyName = Moniker.GetFamilyName(p_sMonikerName);
				objEvent.BusinessObjectName = Moniker.GetCompName(p_sMonikerName);
				objEvent.Name = p_sEventName;

				objResult += objEvent.Load();

				if (objResult.IsSuccess && objEventHandlerCollection != null)
				{
					DBOperativeCollection objOperatives = new DBOperativeCollection();

					objOperatives.Add(new IDOperativeByCommonID("Core",
						"EventHandler.Event.EventKey",
						ComparisonOperator.EqualTo,
						objEvent.EventKey));

					// The display name uses Like, so more than one handler can match; only the
					// first loaded row is used.
					objOperatives.Add(new IDOperativeByCommonID("Core",
						"EventHandler.HandlerDisplayName",
						ComparisonOperator.Like,
						p_sHandlerDisplayName));

					objResult += objEventHandlerCollection.Load(objOperatives);

					// An empty match is not an error: the result stays successful and the key and
					// name keep their defaults.
					if (objResult.IsSuccess && objEventHandlerCollection.Count > 0)
					{
						IEventHandler objEventHandler = objEventHandlerCollection[0] as IEventHandler;

						p_iHandlerKey = objEventHandler.HandlerKey;
						p_sDisplayName = objEventHandler.HandlerDisplayName;
					}
				}
			}

			return objResult;
		}

		/// <summary>
		/// Gets the date format mask for Month/Day based on the current culture's ShortDatePatterns.
		/// </summary>
		/// <returns>MM/dd :  or dd/MM :</returns>
		public Result GetMonthDayDatePattern(out string p_sDisplayFormat, out string p_sMaskFormat)
		{
			Result objResult = Result.Success;
			p_sDisplayFormat = NullDefault.StringDefault;
			p_sMaskFormat = NullDefault.StringDefault;

			try
			{
				string sDatePattern = ServerApplication.SysConfig.Culture.DateTimeFormat.ShortDatePattern;
				string sSeparator = ServerApplication.SysConfig.Culture.DateTimeFormat.DateSeparator;

                //	search location of the day and month letters
                int iLocationDay = sDatePattern.ToLower().IndexOf("d", 0);
                // Only the first "d" and "m" positions matter. With "M/d/yyyy" the day index is 2
                // and month is 0, giving "mm/dd"; with "dd.MM.yyyy" it gives "dd.mm".
                int iLocationMonth = sDatePattern.ToLower().IndexOf("m", 0);

                //	format the month and day based on the above results
                if (iLocationDay < iLocationMonth)
                {
                    p_sDisplayFormat = "dd" + sSeparator + "mm";
                }
                else
                {
                    p_sDisplayFormat = "mm" + sSeparator + "dd";
                }

                //	add the standard mask format
                p_sMaskFormat = "##" + sSeparator + "##";
			}
			catch (Exception objException)
			{
				objResult += new Result(this,
				                        ResultCodesUtil.INVALIDDatePattern,
				                        ResultSeverity.Error,
				                        "Invalid short date pattern in GetMonthDayDatePattern().",
				                        objException);
			}

			return objResult;
		}


		/// <summary>
		/// Converts the string in month/day format to a date using the current year.
		/// </summary>
		/// <param name="p_sMonthDayText">Input string to be converted.</param>
		/// <returns>p_dFormattedDate = DateTime adjusted</returns>
		public Result ConvertMonthDayTextToDate(string p_sMonthDayText, int p_iYear, out DateTime p_dFormattedDate)
		{
			Result objResult = Result.Success;
			p_dFormattedDate = NullDefault.DateTimeDefault;

			//	Check update valid date
			if (p_sMonthDayText.Length > 0)
			{
				string sDatePattern = ServerApplication.SysConfig.Culture.DateTimeFormat.ShortDatePattern;
				string sSeparator = ServerApplication.SysConfig.Culture.DateTimeFormat.DateSeparator;
				// Day and month order is taken from the culture pattern the same way as in
				// GetMonthDayDatePattern, so text built there parses back here.
				int iLocationDay = sDatePattern.ToLower().IndexOf("d", 0);
				int iLocationMonth = sDatePattern.ToLower().IndexOf("m", 0);
				// A separator at position 0 is treated as no separator, so the whole text is read
				// as one number.
				int iLocationSeparator = p_sMonthDayText.IndexOf(sSeparator, 0);

				try
				{
					int iDay = NullDefault.IntDefault;
					int iMonth = NullDefault.IntDefault;

					if (iLocationDay < iLocationMonth)
					{
						if (iLocationSeparator > 0)
						{
							iDay = Converter.CastToInt(p_sMonthDayText.Substring(0, iLocationSeparator));
							iMonth = Converter.CastToInt(p_sMonthDayText.Substring(iLocationSeparator + 1));
						}
						else
						{
							// With no separator only the first field is given; the missing month
							// or day is filled from today's date.
							iDay = Converter.CastToInt(p_sMonthDayText);
							iMonth = ServerApplication.GetDateToday().Month;
						}
					}
					else
					{
						if (iLocationSeparator > 0)
						{
							iMonth = Converter.CastToInt(p_sMonthDayText.Substring(0, iLocationSeparator));
							iDay = Converter.CastToInt(p_sMonthDayText.Substring(iLocationSeparator + 1));
						}
						else
						{
							iMonth = Converter.CastToInt(p_sMonthDayText);
							iDay = ServerApplication.GetDateToday().Day;
						}
					}

					// An out-of-range day or month, such as "31/02", makes this constructor throw,
					// which is reported as INVALIDDate rather than passed on.
					p_dFormattedDate = new DateTime(p_iYear, iMonth, iDay, ServerApplication.SysConfig.Culture.Calendar);
				}
				catch (Exception objException)
				{
					objResult += new Result(this,
					                        ResultCodesUtil.INVALIDDate,
					                        ResultSeverity.Error,
					                        "Invalid Date Format in ConvertMonthDayTextToDate().",
					                        objException);
				}
			}
			else
			{
				objResult += new Result(this,
				                        ResultCodesUtil.REQUIREDDate,
				                        ResultSeverity.Error,
				                        "Input string is blank in ConvertMonthDayTextToDate().");
			}
			return objResult;
		}

		/// <summary>
		/// Converts the date to a text string of month/day according to the Culture Info.
		/// </summary>
		/// <param name="p_dInputDate">Input date to be converted.</param>
		/// <returns>p_sMonthDayText = String adjusted</returns>
		public Result ConvertDateToMonthDayText(DateTime p_dInputDate, out string p_sMonthDayText)
		{
			Result objResult = Result.Success;
			p_sMonthDayText = NullDefault.StringDefault;

			//	Check valid date
			if (p_dInputDate != NullDefault.DateTimeDefault)
			{
				string sDatePattern = ServerApplication.SysConfig.Culture.DateTimeFormat.ShortDatePattern;
				string sSeparator = ServerApplication.SysConfig.Culture.DateTimeFormat.DateSeparator;
				int iLocationDay = sDatePattern.ToLower().IndexOf("d", 0);
				int iLocationMonth = sDatePattern.ToLower().IndexOf("m", 0);

				try
				{
					if (iLocationDay < iLocationMonth)
					{
						// Both parts are padded to two digits, so 5 March in a day-first culture
						// becomes "05/03".
						p_sMonthDayText = Converter.CastToString(p_dInputDate.Day).PadLeft(2, '0') + sSeparator
							+ Converter.CastToString(p_dInputDate.Month).PadLeft(2, '0');
					}
					else
					{
						p_sMonthDayText = Converter.CastToString(p_dInputDate.Month).PadLeft(2, '0') + sSeparator
							+ Converter.CastToString(p_dInputDate.Day).PadLeft(2, '0');
					}
				}
				catch (Exception objException)
				{
					objResult += new Result(this,
					                        ResultCodesUtil.INVALIDDate,
					                        ResultSeverity.Error,
					                        "Invalid Date Format in ConvertDateToMonthDayText().",
					                        objException);
				}
			}

			return objResult;
		}

        /// <summary>
        /// AppletUtilities result codes
        /// </summary>
        public struct ResultCodesUtil
        {
            /// <summary>
            /// Invalid Date Pattern
            /// </summary>
            public const long INVALIDDatePattern = 0;

            /// <summary>
            /// Required Date.
            /// </summary>
            public const long REQUIREDDate = 1;

            /// <summary>
            /// Invalid Date
            /// </summary>
            public const long INVALIDDate = 2;
        }

		#endregion

	}
}
