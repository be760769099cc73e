/*
 * Tests the helper classes the rate table pages call, straight against the test database instead
 * of through a browser. AppletUtilitiesTests covers the formula lookup and the month-day date
 * text. That text follows the thread culture, so each test sets CurrentCulture before its calls.
 * RateTableUtilitiesTests covers how monikers are cut into owner names and which rate code types
 * count as CDR. SupportTests uses the user and components from RateTableData to cover node source
 * values, the node list for one-off charges and the two rate-code-in-use checks, including how
 * they fail once their table is dropped.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Xunit;

namespace Welririx.Resources.RateTable.Tests
{
	public class AppletUtilitiesTests : TestDatabase
	{
		/// <summary>
		/// xUnit builds a new class instance for each test, so each test gets a fresh utilities
		/// object.
		/// </summary>
		private readonly AppletUtilities _utilities = new AppletUtilities();

		[Fact]
		public void ValidateFormulaFindsTheHandlerOfTheEventByDisplayName()
		{
			long eventKey = Execute("INSERT INTO WELRIRIXEVENT (PRODUCTFAMILYNAME, BUSINESSOBJECTNAME, NAME) VALUES ('Welririx.Resources.RateTable', 'RateTableDetail', 'SewerChargeFormula')");
			// A handler named Sewer Formula on another event, eventKey + 1, which the lookup must
			// ignore.
			Execute("INSERT INTO EVENTHANDLER (EVENTKEY, HANDLERDISPLAYNAME) VALUES (@p0, 'Sewer Formula')", eventKey + 1);
			long handlerKey = Execute("INSERT INTO EVENTHANDLER (EVENTKEY, HANDLERDISPLAYNAME) VALUES (@p0, 'Water Formula')", eventKey);
			int key;
			string name;

			// The moniker and event name pick the event, the display name picks its handler, and
			// the handler's key and name come back.
			Result result = _utilities.ValidateFormula(new LocalAccessUser(), "Welririx.Resources.RateTable.RateTableDetail", "SewerChargeFormula", "Water Formula", out key, out name);
			Assert.True(result.IsSuccess);
			Assert.Equal(handlerKey, key);
			Assert.Equal("Water Formula", name);

			// A name found only on another event still returns success, but with key 0 and a blank
			// name.
			result = _utilities.ValidateFormula(new LocalAccessUser(), "Welririx.Resources.RateTable.RateTableDetail", "SewerChargeFormula", "Sewer Formula", out key, out name);
			Assert.True(result.IsSuccess);
			Assert.Equal(0, key);
			Assert.Equal("", name);
		}

		[Fact]
		public void MonthDayTextFollowsTheCultureOrder()
		{
			string display, mask, text;
			// en-US puts the month first and en-GB the day, in both the display pattern and the
			// converted text.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
			Assert.True(_utilities.GetMonthDayDatePattern(out display, out mask).IsSuccess);
			Assert.Equal("mm/dd", display);
			// Each month and day digit takes a # in the input mask.
			Assert.Equal("##/##", mask);
			Assert.True(_utilities.ConvertDateToMonthDayText(new DateTime(2024, 3, 5), out text).IsSuccess);
			Assert.Equal("03/05", text);

			Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
			_utilities.GetMonthDayDatePattern(out display, out mask);
			Assert.Equal("dd/mm", display);
			_utilities.ConvertDateToMonthDayText(new DateTime(2024, 3, 5), out text);
			Assert.Equal("05/03", text);
		}

		[Fact]
		public void ConvertMonthDayTextToDateReadsGoodTextAndRejectsBlankAndImpossibleDates()
		{
			Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
			DateTime date;
			// Under en-GB the text is read day first, so 15/03 is day 15 of month 3 in the given
			// year.
			Assert.True(_utilities.ConvertMonthDayTextToDate("15/03", 2024, out date).IsSuccess);
			Assert.Equal(new DateTime(2024, 3, 15), date);

			// Blank text fails with the required code; a day that the month lacks fails with the
			// invalid code and leaves date at MinValue.
			Result blank = _utilities.ConvertMonthDayTextToDate("", 2024, out date);
			Assert.False(blank.IsSuccess);
			Assert.True(blank.HasCode(AppletUtilities.ResultCodesUtil.REQUIREDDate));

			Result impossible = _utilities.ConvertMonthDayTextToDate("31/02", 2024, out date);
			Assert.False(impossible.IsSuccess);
			Assert.True(impossible.HasCode(AppletUtilities.ResultCodesUtil.INVALIDDate));
			Assert.Equal(DateTime.MinValue, date);
		}
	}

	public class RateTableUtilitiesTests : TestDatabase
	{
		private readonly RateTableUtilities _utilities = new RateTableUtilities(new LocalAccessUser());

		[Fact]
		public void StripProductFamilyDropsTheFamilyOfOwnMonikersAndAlwaysTheLastSegment()
		{
			// The own family prefix is dropped, and so is the last segment every time; Agency is
			// dropped too, while Other is kept.
			Assert.Equal("Resources.RateTable", _utilities.StripProductFamily("Welririx.Resources.RateTable.RateCode"));
			Assert.Equal("Fees", _utilities.StripProductFamily("Agency.Fees.Fee"));
			Assert.Equal("Other.Fees", _utilities.StripProductFamily("Other.Fees.Fee"));
		}

		[Fact]
		public void StripSpecifiedStringDropsEverySegmentEqualToIt()
		{
			// Every B segment goes and the dots close up, so A.B.C.B becomes A.C.
			string source = "A.B.C.B";
			Assert.True(_utilities.StripSpecifiedString(ref source, "B").IsSuccess);
			Assert.Equal("A.C", source);
		}

		[Fact]
		public void CheckRootNodeCDRIsTrueForTheSevenCDRModules()
		{
			foreach (RateCodeType type in Enum.GetValues(typeof(RateCodeType)))
			{
				// Holds for every enum value: true exactly from BuildingPermit through Use in enum
				// order.
				bool isCDR = type >= RateCodeType.BuildingPermit && type <= RateCodeType.Use;
				Assert.Equal(isCDR, _utilities.CheckRootNodeCDR(type));
			}
		}
	}

	public class SupportTests : RateTableData
	{
		[Fact]
		public void SetRootNodeSourceValuesNamesTheChildComponentOfTheSource()
		{
			RateTableUtilities utilities = new RateTableUtilities(User);
			SELECTED_NODE_SOURCE source = new SELECTED_NODE_SOURCE();
			// The part before the dot names the child component. With no display name given, the
			// child's own name is used, and the data value is rewritten with it, so
			// RateTableSetup.EffectiveDate becomes Rate Table Setup.EffectiveDate.
			Assert.True(utilities.SetRootNodeSourceValues(ref source, "Welririx.Resources.RateTable.RateTableDetail", "RateTableSetup.EffectiveDate", "").IsSuccess);
			Assert.Equal("Welririx.Resources.RateTable.RateTableDetail", source.Moniker);
			Assert.IsAssignableFrom<IRateTableSetup>(source.ChildComponent);
			Assert.Equal("Resources.RateTable", source.ChildOwner);
			Assert.Equal("Rate Table Setup", source.DisplayName);
			Assert.Equal("Rate Table Setup.EffectiveDate", source.DataValue);

			// A given display name sets DisplayName, while the data value still takes the
			// component name; Formula resolves to an event handler owned by Core.
			Assert.True(utilities.SetRootNodeSourceValues(ref source, "Welririx.Resources.RateTable.RateTableSetup", "Formula.HandlerDisplayName", "Formula").IsSuccess);
			Assert.Equal("Core", source.ChildOwner);
			Assert.Equal("Formula", source.DisplayName);
			Assert.Equal("Event Handler.HandlerDisplayName", source.DataValue);

			// Both Size alone and Meter.Size fail for this moniker.
			Assert.False(utilities.SetRootNodeSourceValues(ref source, "Welririx.Resources.RateTable.RateTableDetail", "Size", "").IsSuccess);
			Assert.False(utilities.SetRootNodeSourceValues(ref source, "Welririx.Resources.RateTable.RateTableDetail", "Meter.Size", "").IsSuccess);
		}

		[Fact]
		public void BuildNodeListForOneOffChargesAddsEachMasterFeeCodeOnceButTheDefaultNode()
		{
			// WATER is listed twice, other is in lower case and GAS has billing family 2; only one
			// WATER row is added beside the SEWER row already in the table.
			Execute("INSERT INTO LINEITEMSETUP (CODE, BILLINGFAMILY, TYPEINDICATOR) VALUES ('WATER', 1, 1), ('other', 1, 1), ('SEWER', 1, 1), ('WATER', 1, 1), ('GAS', 2, 1)");
			DataTable sources = new DataTable();
			sources.Columns.Add("gcCommonSource");
			sources.Columns.Add("gcNodeSource");
			sources.Columns.Add("gcRateType");
			sources.Rows.Add("SEWER", "SEWER", "Simple");
			IRateTableDetail detail = ServerApplication.NewComponent<IRateTableDetail>();
			// Added rows take the detail's rate type, so WATER's row reads Boost.
			detail.RateType = RateTableRateType.Boost;

			Assert.True(new BillingSupport(User).BuildNodeListForOneOffCharges(detail, ref sources).IsSuccess);
			Assert.Equal(new[] { "SEWER", "WATER" }, sources.Rows.Cast<DataRow>().Select(r => r[0]));
			Assert.Equal("Boost", sources.Rows[1]["gcRateType"]);
		}

		[Fact]
		public void BillingSupportFindsRateCodesUsedByLineItemSetups()
		{
			// A line item setup using rate code 5 marks that code as used; code 6 is not.
			Execute("INSERT INTO LINEITEMSETUP (CODE, RATECODE, BILLINGFAMILY, TYPEINDICATOR) VALUES ('WATER', 5, 1, 1)");
			bool isUsed;
			Assert.True(new BillingSupport(User).ValidateRateCodeUsed(5, out isUsed).IsSuccess);
			Assert.True(isUsed);
			new BillingSupport(User).ValidateRateCodeUsed(6, out isUsed);
			Assert.False(isUsed);
			// With the table dropped, the check fails and still reports isUsed as true.
			Execute("DROP TABLE LINEITEMSETUP");
			Assert.False(new BillingSupport(User).ValidateRateCodeUsed(6, out isUsed).IsSuccess);
			Assert.True(isUsed);
		}

		[Fact]
		public void CDRSupportFindsRateCodesUsedByFeeTypeVersions()
		{
			// A fee type version using rate code 5 marks that code as used; code 6 is not.
			Execute("INSERT INTO FEETYPEVERSION (VALUERATECODE) VALUES (5)");
			bool isUsed;
			Assert.True(new CDRSupport(User).ValidateRateCodeUsed(5, out isUsed).IsSuccess);
			Assert.True(isUsed);
			new CDRSupport(User).ValidateRateCodeUsed(6, out isUsed);
			Assert.False(isUsed);
			// As with billing, dropping the table makes the check fail with isUsed true.
			Execute("DROP TABLE FEETYPEVERSION");
			Assert.False(new CDRSupport(User).ValidateRateCodeUsed(6, out isUsed).IsSuccess);
			Assert.True(isUsed);
		}
	}
}
