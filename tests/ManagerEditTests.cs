/*
 * Exercises each edit the rate table manager offers through posted rules: adding, renaming, moving
 * and removing categories, rate codes, setups and details, and the Edit and Cancel buttons. Each
 * test seeds its rows with SQL and reaches the node either by a search or by opening the manager
 * at a setup. It posts a bad value to see the validation message, then a good one, and checks the
 * stored row and the tree. Tree paths join node ids with slashes from Root_1 down, so an assertion
 * on NodePaths checks where a node sits. Every removal goes through a confirm box, answered by
 * posting __answer.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Welririx.Resources.RateTable.Tests
{
	/// <summary>The manager's edits: its context menus, Edit, Save and Cancel, through the page, each with a mistake the code checks.</summary>
	[Collection("Site")]
	public class ManagerEditTests
	{
		private const string Service = "ServiceBasedCharge_";
		private readonly Site _site;

		public ManagerEditTests(Site p_site)
		{
			_site = p_site;
		}

		private long Detail(long p_setupKey, string p_name, int p_rateType, string p_columns = "", params object[] p_values)
		{
			return _site.Execute("INSERT INTO RATETABLEDETAIL (RATETABLESETUPKEY, BRANCHKEY, NODENAME, NODESOURCE, RATETYPE" + p_columns + ") VALUES (@p0, 1, @p1, 'Meter.Size', @p2"
				+ string.Concat(p_values.Select((v, i) => ", @p" + (i + 3))) + ")", new object[] { p_setupKey, p_name, p_rateType }.Concat(p_values).ToArray());
		}

		private object Stored(string p_sql, params object[] p_values)
		{
			return _site.Query(p_sql, p_values);
		}

		/// <summary>
		/// Opens the manager's start page and runs a search; p_searchBy is a value of the
		/// ddbSearchBy list, such as Category or RateCode.
		/// </summary>
		private Browser Search(string p_text, string p_searchBy)
		{
			return new Browser(_site).Get("/").Post("OnSearch", null, null, "ebSearchContent", p_text, "ddbSearchBy", p_searchBy);
		}

		/// <summary>Opens the manager at a setup, with its details shown.</summary>
		private Browser OpenSetup(long p_setupKey)
		{
			return _site.Manager(p_setupKey).Post("OnExpandNode", Service + "Table_" + p_setupKey);
		}

		[Fact]
		public void CategoriesAreCreatedModifiedAndRemoved()
		{
			// The second argument is the parent key; with 1, Pines sits directly under the root
			// node Root_1. The code PNX1 gives Pines a child of its own.
			long pines = _site.Category("Pines", 1);
			_site.Code("PNX1", pines);
			// Adding from the Pines node makes the new category a child of Pines, recorded by
			// storing the key of Pines in its CHILDKEY.
			Browser browser = Search("Pines", "Category").Post("OnClickContextMenuAddRateCodeCategory", Service + "Category_" + pines);

			browser.Post("DefaultSaveRule", null, null, "ebRateCodeCategory", "");
			Assert.Contains("Enter a category name.", browser.Html);
			// Category names must be unique, so reusing Pines is refused.
			browser.Post("DefaultSaveRule", null, null, "ebRateCodeCategory", "Pines");
			Assert.Contains("A category with this name already exists.", browser.Html);
			browser.Post("DefaultSaveRule", null, null, "ebRateCodeCategory", "Cedars");
			long cedars = (long)Stored("SELECT RATECODECATEGORYKEY FROM RATECODECATEGORY WHERE CATEGORYNAME = 'Cedars' AND CHILDKEY = @p0", pines);
			Assert.Contains(Service + "Root_1/" + Service + "Category_" + pines + "/" + Service + "Category_" + cedars, browser.NodePaths);

			browser.Post("OnClickContextMenuModifyRateCodeCategory", Service + "Category_" + cedars).Post("DefaultSaveRule", null, null, "ebRateCodeCategory", "Firs");
			Assert.Contains("Firs", browser.Nodes);

			// Pines still has Cedars and PNX1 under it, so its removal is refused even after Yes;
			// Cedars, with no children, is then removed from the tree and the table.
			browser.Post("OnClickContextMenuRemoveRateCodeCategory", Service + "Category_" + pines).Post("__answer", null, "Yes");
			Assert.Contains("This node has child nodes: remove them first.", browser.Html);
			browser.Post("OnClickContextMenuRemoveRateCodeCategory", Service + "Category_" + cedars).Post("__answer", null, "Yes");
			Assert.DoesNotContain("Firs", browser.Nodes);
			Assert.Null(Stored("SELECT 1 FROM RATECODECATEGORY WHERE RATECODECATEGORYKEY = @p0", cedars));
		}

		[Fact]
		public void RateCodesAreCreatedMovedAndRemoved()
		{
			// used gets a setup on the next line, which gives it a child and blocks its removal.
			long oaks = _site.Category("Oaks", 1), elms = _site.Category("Elms", 1), used = _site.Code("OKX1", oaks);
			_site.Setup(used);
			Browser browser = Search("Oaks", "Category").Post("OnClickContextMenuAddRateCode", Service + "Category_" + oaks);

			browser.Post("DefaultSaveRule", null, null, "ebRateCode", "");
			Assert.Contains("Enter a rate code.", browser.Html);
			// Rate codes must be unique, and OKX1 already exists.
			browser.Post("DefaultSaveRule", null, null, "ebRateCode", "OKX1");
			Assert.Contains("This rate code already exists.", browser.Html);
			browser.Post("DefaultSaveRule", null, null, "ebRateCode", "OKX2", "ebDescription", "Oak levy");
			long code = (long)Stored("SELECT RATECODEKEY FROM RATECODE WHERE RATECODE = 'OKX2' AND RATECODECATEGORYKEY = @p0", oaks);
			Assert.Contains("OKX2", browser.Nodes);

			// Saving a different ddbCategory moves the code: it leaves the Oaks branch, while OKX1
			// stays there.
			browser.Post("OnClickContextMenuModifyRateCode", Service + "Code_" + code).Post("DefaultSaveRule", null, null, "ddbCategory", elms.ToString());
			Assert.Equal(elms, Stored("SELECT RATECODECATEGORYKEY FROM RATECODE WHERE RATECODEKEY = @p0", code));
			Assert.Contains(Service + "Root_1/" + Service + "Category_" + oaks + "/" + Service + "Code_" + used, browser.NodePaths);
			Assert.DoesNotContain(browser.NodePaths, path => path.Contains("Category_" + oaks + "/" + Service + "Code_" + code));

			browser.Post("OnClickContextMenuRemoveRateCode", Service + "Code_" + used).Post("__answer", null, "Yes");
			Assert.Contains("This node has child nodes: remove them first.", browser.Html);
			browser.Post("OnClickContextMenuRemoveRateCode", Service + "Code_" + code).Post("__answer", null, "Yes");
			Assert.Null(Stored("SELECT 1 FROM RATECODE WHERE RATECODEKEY = @p0", code));
		}

		[Fact]
		public void SetupsAreCreatedWithTheirProrationModifiedAndRemoved()
		{
			long code = _site.Code("STX1"), old = _site.Setup(code);
			// This detail gives old a child, so removing old is refused later.
			Detail(old, "Only", 2);
			Browser browser = Search("STX1", "RateCode").Post("OnClickContextMenuAddRateTable", Service + "Code_" + code);

			browser.Post("DefaultSaveRule", null, null, "ebEffectiveDate", "someday");
			Assert.Contains("Enter a valid effective date.", browser.Html);
			browser.Post("DefaultSaveRule", null, null, "ebEffectiveDate", "1/1/2026");
			Assert.Contains("This rate code already has a rate table with this effective date.", browser.Html);
			// Prorating is switched on and CycleDays chosen before saving, so both cycle-day boxes
			// are checked: 0 fails each with its own message, while 30 and 5 pass and are stored
			// with ISPRORATED set to 1.
			browser.Post("OnClickChkProrate", null, null, "ebEffectiveDate", "6/1/2026", "chkProrate", "on").Post("onSelectCboProrating", null, null, "cboUseForProrating", "CycleDays");
			browser.Post("DefaultSaveRule", null, null, "ebStandardCycleDays", "0", "ebFinalCycleDays", "0");
			Assert.Contains("Cycle days must be 1 or more.", browser.Html);
			Assert.Contains("Final cycle days must be 1 or more.", browser.Html);
			browser.Post("DefaultSaveRule", null, null, "ebStandardCycleDays", "30", "ebFinalCycleDays", "5");
			long setup = (long)Stored("SELECT RATETABLESETUPKEY FROM RATETABLESETUP WHERE RATECODEKEY = @p0 AND ISPRORATED = 1 AND CYCLEDAYS = 30 AND FINALCYCLEDAYS = 5", code);
			// A setup node reads as its code followed by the effective date in parentheses.
			Assert.Contains("STX1 ( 6/1/2026 )", browser.Nodes);

			// Modifying checks the date against the code's other setups too, so moving onto the
			// date of old is refused.
			browser.Post("OnClickContextMenuModifyRateTableSetup", Service + "Table_" + setup).Post("DefaultSaveRule", null, null, "ebEffectiveDate", "1/1/2026");
			Assert.Contains("This rate code already has a rate table with this effective date.", browser.Html);
			browser.Post("DefaultSaveRule", null, null, "ebEffectiveDate", "7/1/2026");
			Assert.Contains("STX1 ( 7/1/2026 )", browser.Nodes);

			browser.Post("OnClickContextMenuRemoveRateTableSetup", Service + "Table_" + old).Post("__answer", null, "Yes");
			Assert.Contains("This node has child nodes: remove them first.", browser.Html);
			browser.Post("OnClickContextMenuRemoveRateTableSetup", Service + "Table_" + setup).Post("__answer", null, "Yes");
			Assert.DoesNotContain("STX1 ( 7/1/2026 )", browser.Nodes);
			Assert.Null(Stored("SELECT 1 FROM RATETABLESETUP WHERE RATETABLESETUPKEY = @p0", setup));

			// With its row deleted behind the page, opening old for modify leaves Save disabled.
			_site.Execute("DELETE FROM RATETABLESETUP WHERE RATETABLESETUPKEY = @p0", old);
			browser.Post("OnClickContextMenuModifyRateTableSetup", Service + "Table_" + old);
			Assert.Contains("disabled=", browser.Control("btnSave"));
		}

		[Fact]
		public void ASingleValueDetailIsModifiedAndAnUnknownFormulaNameIsRefused()
		{
			long setup = _site.Setup(_site.Code("SVX1")), detail = Detail(setup, "Alpha", 2, ", VALUE", 1);
			Browser browser = OpenSetup(setup).Post("OnClickContextMenuModify", Service + "Detail_" + detail);

			// OnFormulaChange looks the typed name up among the formulas and reports when none
			// matches.
			browser.Post("OnFormulaChange", null, null, "ebFormula", "No Such Formula");
			Assert.Contains("No formula has this name.", browser.Html);
			// A blank formula is accepted, and the value and minimum charge are stored; after the
			// save the form is locked again, so ebValue is disabled.
			browser.Post("DefaultSaveRule", null, null, "ebFormula", "", "ebValue", "2.5", "ebMinimum", "1.25");
			Assert.Equal(2.5, Convert.ToDouble(Stored("SELECT VALUE FROM RATETABLEDETAIL WHERE RATETABLEDETAILKEY = @p0", detail)));
			Assert.Equal(1.25, Convert.ToDouble(Stored("SELECT MINIMUMCHARGE FROM RATETABLEDETAIL WHERE RATETABLEDETAILKEY = @p0", detail)));
			Assert.Contains("disabled=", browser.Control("ebValue"));
		}

		[Fact]
		public void ARangeDetailTakesItsStepsInOrderAndARecurringRangeTakesValidMonthDays()
		{
			long setup = _site.Setup(_site.Code("RGX1"));
			// A consumption detail with two steps, from 0 at 1.5 and from 1000 at 2.5, priced per
			// 100 Gallons.
			long detail = Detail(setup, "Gamma", (int)RateTableRateType.CONSUMPTION, ", NUMBEROFSTEPS, RATEPERUNIT, UOM, RATESTEP1, RATEFORSTEP1, RATESTEP2, RATEFORSTEP2", 2, 100, "Gallons", 0, 1.5, 1000, 2.5);
			Browser browser = OpenSetup(setup).Post("OnClickContextMenuModify", Service + "Detail_" + detail);
			// The rate label joins RATEPERUNIT and UOM: 100 and Gallons give Rate per 100 Gallons.
			Assert.Contains("Rate per 100 Gallons", browser.Html);

			// Step 2 at 0 is not above step 1 at 0, so the save is refused.
			browser.Post("DefaultSaveRule", null, null, "ebQuantityStep2", "0");
			Assert.Contains("Each quantity step must be greater than the one before.", browser.Html);
			browser.Post("OnChangeNumberOfSteps", null, null, "ddbNumberOfSteps", "3");
			Assert.NotEmpty(browser.Control("ebQuantityStep3"));
			// The units list keeps this fixed order and marks the stored unit, Gallons, as
			// selected.
			string units = Regex.Match(browser.Html, "<select[^>]*ddbUOM.*?</select>", RegexOptions.Singleline).Value;
			Assert.Equal(new[] { "Cubic Feet", "Gallons", "Cubic Meters", "Liters" }, Regex.Matches(units, ">([^<]*)</option>").Cast<Match>().Select(m => m.Groups[1].Value));
			Assert.Contains("selected=\"selected\" value=\"Gallons\"", units);
			// The steps 0, 900 and 9000 rise, so the save stores three steps.
			browser.Post("DefaultSaveRule", null, null, "ebQuantityStep2", "900", "ebQuantityStep3", "9000", "ebRateStep3", "4");
			Assert.Equal(9000.0, Stored("SELECT RATESTEP3 FROM RATETABLEDETAIL WHERE RATETABLEDETAILKEY = @p0 AND NUMBEROFSTEPS = 3 AND RATESTEP2 = 900", detail));

			// A recurring detail takes month-day texts only, so 13/45 is refused as an invalid
			// date.
			browser.Post("OnClickContextMenuModify", Service + "Detail_" + detail).Post("OnClickChkRecurring", null, null, "chkRecurring", "on");
			browser.Post("DefaultSaveRule", null, null, "ebEffectiveDate", "13/45", "ebEffectiveToDate", "12/31");
			Assert.Contains("Enter a valid effective date.", browser.Html);
			browser.Post("DefaultSaveRule", null, null, "ebEffectiveDate", "03/15", "ebEffectiveToDate", "09/30");
			// A recurring detail's node shows its name followed by the from and to month-day
			// texts.
			Assert.Contains("Gamma ( 03/15 ) - ( 09/30 )", browser.Nodes);
		}

		[Fact]
		public void RemovingADetailIsRefusedForTheDefaultNodeWithSiblingsAndALinkedNode()
		{
			long setup = _site.Setup(_site.Code("RMX1"));
			long kept = Detail(setup, "OTHER", 2), linked = Detail(setup, "Linked", 2), free = Detail(setup, "Free", 2);
			// A calculation detail pointing at Linked blocks its removal.
			_site.Execute("INSERT INTO CALCULATIONDETAIL (RATETABLEDETAILKEY) VALUES (@p0)", linked);
			Browser browser = OpenSetup(setup);

			// OTHER gets the default-node message, since Linked and Free share its level.
			browser.Post("OnClickContextMenuRemove", Service + "Detail_" + kept).Post("__answer", null, "Yes");
			Assert.Contains("The default node cannot be removed while other nodes share its level.", browser.Html);
			browser.Post("OnClickContextMenuRemove", Service + "Detail_" + linked).Post("__answer", null, "Yes");
			Assert.Contains("This rate table detail is linked to a calculation detail and cannot be removed.", browser.Html);
			// Answering No leaves the row in place; the same removal answered Yes deletes it.
			browser.Post("OnClickContextMenuRemove", Service + "Detail_" + free).Post("__answer", null, "No");
			Assert.NotNull(Stored("SELECT 1 FROM RATETABLEDETAIL WHERE RATETABLEDETAILKEY = @p0", free));
			browser.Post("OnClickContextMenuRemove", Service + "Detail_" + free).Post("__answer", null, "Yes");
			Assert.Null(Stored("SELECT 1 FROM RATETABLEDETAIL WHERE RATETABLEDETAILKEY = @p0", free));
			// The first node is skipped; the rest, sorted, are the two details left.
			Assert.Equal(new[] { "Linked", "OTHER" }, browser.Nodes.Skip(1).OrderBy(n => n));
		}

		[Fact]
		public void EditUnlocksTheSelectedNodeAndCancelDropsTheEdit()
		{
			long setup = _site.Setup(_site.Code("CNX1")), detail = Detail(setup, "Delta", 2, ", VALUE", 4);
			// A clicked node is shown locked; Edit unlocks its boxes.
			Browser browser = OpenSetup(setup).Post("OnClickNode", Service + "Detail_" + detail).Post("InfoEditButtonClicked");
			Assert.DoesNotContain("disabled=", browser.Control("ebValue"));

			// Cancel drops the typed 40: the detail area closes, the stored value stays 4 and Save
			// is disabled again.
			browser.Post("OnClickCancelNodeInformation", null, null, "ebValue", "40");
			Assert.DoesNotContain("uccDetailInfo_view_", browser.Html);
			Assert.Equal(4.0, Convert.ToDouble(Stored("SELECT VALUE FROM RATETABLEDETAIL WHERE RATETABLEDETAILKEY = @p0", detail)));
			// Cuts the btnSave tag at its first > so that only its own attributes are checked.
			Assert.Contains("disabled=", browser.Html.Substring(browser.Html.IndexOf("id=\"btnSave\"")).Split('>')[0]);
		}
	}
}
