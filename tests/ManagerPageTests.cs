/*
 * Checks the manager page as it opens and as its tree is searched, expanded and clicked, without
 * saving anything. Local helpers seed prorated setups and details with SQL. A detail's branch key
 * is either 1 for a top node or the key of another detail, which puts it under that detail in the
 * tree. Each test then reads the page through Browser: Nodes lists the node texts in order and
 * NodePaths the slash-joined ids from Root_1, so a search result's path shows that its ancestors
 * were loaded with it.
 */
using System;
using System.Linq;
using Xunit;

namespace Welririx.Resources.RateTable.Tests
{
	/// <summary>The manager page: opening it, searching, expanding and selecting in the rate table tree.</summary>
	[Collection("Site")]
	public class ManagerPageTests
	{
		private const string Service = "ServiceBasedCharge_";
		private readonly Site _site;

		public ManagerPageTests(Site p_site)
		{
			_site = p_site;
		}

		private long Setup(long p_codeKey, string p_date)
		{
			// Every setup is prorated, with 30 standard and 5 final cycle days, which the
			// Selecting test reads back.
			return _site.Execute("INSERT INTO RATETABLESETUP (RATECODEKEY, EFFECTIVEDATE, ISPRORATED, USEFORPRORATING, CYCLEDAYS, FINALCYCLEDAYS) VALUES (@p0, @p1, 1, 1, 30, 5)", p_codeKey, p_date);
		}

		/// <summary>
		/// p_branchKey is 1 for a detail directly under the setup, or a parent detail's key; this
		/// is how Dockside sits under Pier and Peak under Summit.
		/// </summary>
		private long Detail(long p_setupKey, long p_branchKey, string p_name, decimal p_value)
		{
			return _site.Execute("INSERT INTO RATETABLEDETAIL (RATETABLESETUPKEY, BRANCHKEY, NODENAME, NODESOURCE, RATETYPE, SORTORDER, VALUE) VALUES (@p0, @p1, @p2, 'Meter.Size', 2, 1, @p3)",
				p_setupKey, p_branchKey, p_name, p_value);
		}

		private Browser Search(string p_text, string p_searchBy)
		{
			return new Browser(_site).Get("/").Post("OnSearch", null, null, "ebSearchContent", p_text, "ddbSearchBy", p_searchBy);
		}

		[Fact]
		public void OpeningShowsTheTreeSearchButtonsAndBlankDetailArea()
		{
			Browser browser = new Browser(_site).Get("/");

			Assert.EndsWith("/ManageRateTableDetail.aspx", browser.Url.AbsolutePath);
			Assert.Contains("id=\"trRateTableSetupTree\"", browser.Html);
			// Control returns the element's markup, so the check sees its name attribute.
			Assert.Contains("name=\"ebSearchContent\"", browser.Control("ebSearchContent"));
			Assert.Contains("<option value=\"NodeName\">", browser.Html);
			foreach (string button in new[] { "btnSave", "btnEdit", "btnCancel", "btnSearch", "btnSearchClear" })
				Assert.Contains("id=\"" + button + "\"", browser.Html);
			Assert.DoesNotContain("uccDetailInfo_view", browser.Html);
			// The licence check answers no: no root node of a licensed code type is shown.
			Assert.Empty(browser.Nodes);
		}

		[Fact]
		public void SearchShowsEachMatchUnderItsAncestorsAndClearResetsTheTree()
		{
			// Shore is a category under Lakes, and LKX1 is a code under Shore.
			long lakes = _site.Category("Lakes", 1), shore = _site.Category("Shore", lakes), code = _site.Code("LKX1", shore);
			long setup = Setup(code, "2026-01-01 00:00:00"), pier = Detail(setup, 1, "Pier", 1), dock = Detail(setup, pier, "Dockside", 2);
			string shorePath = Service + "Root_1/" + Service + "Category_" + lakes + "/" + Service + "Category_" + shore;
			string codePath = shorePath + "/" + Service + "Code_" + code;

			// Last is the deepest path, that of the match itself.
			Assert.Equal(shorePath, Search("Shore", "Category").NodePaths.Last());
			Assert.Equal(codePath, Search("LKX1", "RateCode").NodePaths.Last());
			// A description search finds the code, whose description from Site.Code is the code
			// followed by levy, as the Selecting test reads back.
			Assert.Equal(codePath, Search("LKX1 levy", "Description").NodePaths.Last());
			// A node name match loads the whole chain: code, setup, Pier and then Dockside under
			// it.
			Assert.Equal(codePath + "/" + Service + "Table_" + setup + "/" + Service + "Detail_" + pier + "/" + Service + "Detail_" + dock,
				Search("Dockside", "NodeName").NodePaths.Last());
			Browser browser = Search("Lakes", "All");
			Assert.Contains(Service + "Root_1/" + Service + "Category_" + lakes, browser.NodePaths);

			// Clearing empties the search box and the tree.
			browser.Post("OnSearchClear");
			Assert.Equal("", browser.Value("ebSearchContent"));
			Assert.Empty(browser.Nodes);
		}

		[Fact]
		public void ExpandingShowsSubCategoriesThenCodesThenSetupsThenDetails()
		{
			long hills = _site.Category("Hills", 1), slope = _site.Category("Slope", hills), code = _site.Code("HLX1", hills);
			long setup = Setup(code, "2026-03-01 00:00:00"), top = Detail(setup, 1, "Summit", 1), peak = Detail(setup, top, "Peak", 2);
			Browser browser = Search("Hills", "Category");

			browser.Post("OnExpandNode", Service + "Category_" + hills);
			// The first node is skipped; sub categories come before codes.
			Assert.Equal(new[] { "Hills", "Slope", "HLX1" }, browser.Nodes.Skip(1));
			// Context menu items are rendered as data-rule attributes naming the rule that each
			// one posts.
			Assert.Contains("data-rule=\"OnClickContextMenuModifyRateCodeCategory\"", browser.Html);
			Assert.Contains("data-rule=\"OnClickContextMenuAddRateTable\"", browser.Html);

			browser.Post("OnExpandNode", Service + "Code_" + code);
			// The setup date's format depends on the culture, so only its end is matched.
			Assert.Matches(@"^HLX1 \( \S*2026 \)$", browser.Nodes.Last());
			browser.Post("OnExpandNode", Service + "Table_" + setup);
			Assert.Equal("Summit", browser.Nodes.Last());
			browser.Post("OnExpandNode", Service + "Detail_" + top);
			Assert.Equal("Peak", browser.Nodes.Last());
			Assert.EndsWith(Service + "Detail_" + top + "/" + Service + "Detail_" + peak, browser.NodePaths.Last());
		}

		[Fact]
		public void SelectingShowsEachNodeLockedAndAnEditedNodeAsksBeforeChanging()
		{
			long vale = _site.Category("Vale", 1), code = _site.Code("VLX1", vale), setup = Setup(code, "2026-02-01 00:00:00");
			long north = Detail(setup, 1, "North", 7.25m), south = Detail(setup, 1, "South", 3), inner = Detail(setup, north, "Inner", 4.5m);
			Browser browser = Search("VLX1", "RateCode");

			browser.Post("OnClickNode", Service + "Category_" + vale);
			Assert.Equal("Vale", browser.Value("ebRateCodeCategory"));
			Assert.Contains("disabled=", browser.Control("ebRateCodeCategory"));
			browser.Post("OnClickNode", Service + "Code_" + code);
			Assert.Equal("VLX1 levy", browser.Value("ebDescription"));
			// The category list selects the code's own category.
			Assert.Contains("<option selected=\"selected\" value=\"" + vale + "\">Vale</option>", browser.Html);
			browser.Post("OnExpandNode", Service + "Code_" + code).Post("OnClickNode", Service + "Table_" + setup);
			Assert.Equal("30", browser.Value("ebStandardCycleDays"));
			Assert.Contains("disabled=", browser.Control("ebEffectiveDate"));
			browser.Post("OnExpandNode", Service + "Table_" + setup).Post("OnClickNode", Service + "Detail_" + north);
			Assert.Equal("7.25", browser.Value("ebValue"));
			// A detail with children shows them in a table under its name, with their values.
			Assert.Matches("<th[^>]*>North</th>.*<td>Inner</td><td>4.5</td>", browser.Html.Replace("\n", ""));
			Assert.Contains("disabled=", browser.Control("btnSave"));

			browser.Post("InfoEditButtonClicked");
			Assert.DoesNotContain("disabled=", browser.Control("ebValue"));
			// Clicking another node while editing asks first, rendering a message box that answers
			// Yes.
			browser.Post("OnClickNode", Service + "Detail_" + south, null, "ebValue", "8");
			Assert.Contains("Welririx.answer('Yes', true)", browser.Html);
			// Yes drops the typed 8, shows South's stored 3 and closes the box.
			browser.Post("__answer", null, "Yes");
			Assert.Equal("3", browser.Value("ebValue"));
			Assert.DoesNotContain("id=\"w-messagebox\"", browser.Html);
		}

		[Fact]
		public void OpeningAtASetupShowsTheSetupsOfItsRateCode()
		{
			long code = _site.Code("OPX1", 1), first = Setup(code, "2025-01-01 00:00:00");
			Setup(code, "2026-01-01 00:00:00");

			// Opening at a setup loads only its code's setups, so both setups appear and nothing
			// else.
			Browser browser = _site.Manager(first);

			Assert.Equal(2, browser.Nodes.Count);
			Assert.All(browser.Nodes, n => Assert.StartsWith("OPX1 (", n));
		}

		[Fact]
		public void AnUnknownRuleShowsAnErrorAndATextThatIsNotANumberStaysInItsBox()
		{
			long code = _site.Code("UKX1", 1), setup = Setup(code, "2026-01-01 00:00:00"), detail = Detail(setup, 1, "Lone", 2);
			Browser browser = _site.Manager(setup);

			browser.Post("NoSuchRule");
			// An unknown rule is reported in the page message, naming the applet and the rule.
			Assert.Contains("class=\"w-pagemsg\">The applet ManageRateTableDetailApplet has no rule NoSuchRule.", browser.Html);

			browser.Post("OnExpandNode", Service + "Table_" + setup).Post("OnClickNode", Service + "Detail_" + detail).Post("InfoEditButtonClicked");
			// A text that is not a number is kept in ebValue instead of being cleared.
			browser.Post("OnChangeRatePerUnit", null, null, "ebValue", "ten");
			Assert.Equal("ten", browser.Value("ebValue"));
		}
	}
}
