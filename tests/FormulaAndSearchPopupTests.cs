/*
 * Drives two popups through the shared Site fixture: the formula popup, opened from a detail in
 * the manager, and the rate code search popup, opened straight from its moniker. Each test seeds
 * rows with raw SQL through Site and posts rules to the pages as a user would. It then checks both
 * the rendered grid cells and the stored rows, so a pass shows that the page and the tables agree.
 * The formula test needs an event row that already exists, which it looks up by business object
 * and name instead of inserting.
 */
using System;
using System.Linq;
using Xunit;

namespace Welririx.Resources.RateTable.Tests
{
	/// <summary>The formula popup with its code event editor, and the rate code search popup.</summary>
	[Collection("Site")]
	public class FormulaAndSearchPopupTests
	{
		/// <summary>
		/// Prefix of every tree node id; an id is this prefix, then a node kind such as Table_ or
		/// Detail_, then the row key.
		/// </summary>
		private const string Service = "ServiceBasedCharge_";
		private readonly Site _site;

		public FormulaAndSearchPopupTests(Site p_site)
		{
			_site = p_site;
		}

		[Fact]
		public void FormulasOfTheEventAreListedAddedEditedDeletedAndPicked()
		{
			// The popup lists the handlers of this one event, so the test reads its key and adds
			// its own handlers to it; the cast throws if no such event row exists.
			long eventKey = (long)_site.Query("SELECT EVENTKEY FROM WELRIRIXEVENT WHERE BUSINESSOBJECTNAME = 'RateTableDetail' AND NAME = 'RateTableAccountServiceFormula'");
			// Added straight into the table so that the popup has a row to delete later.
			long old = _site.Execute("INSERT INTO EVENTHANDLER (EVENTKEY, HANDLERDISPLAYNAME) VALUES (@p0, 'Old Formula')", eventKey);
			long setup = _site.Setup(_site.Code("FMX1"));
			long detail = _site.Execute("INSERT INTO RATETABLEDETAIL (RATETABLESETUPKEY, BRANCHKEY, NODENAME, RATETYPE) VALUES (@p0, 1, 'Only', 2)", setup);
			// The setup node is expanded first so that the detail node is in the tree when its
			// modify menu is posted.
			Browser manager = _site.Manager(setup)
				.Post("OnExpandNode", Service + "Table_" + setup).Post("OnClickContextMenuModify", Service + "Detail_" + detail);
			// Window follows the page that the post opened, here the formula popup.
			Browser popup = manager.Post("OnClickFormulaPopup").Window;
			Assert.Contains("Old Formula", popup.Cells("grdFormula"));

			Browser editor = popup.Post("OnClickNewFormula").Window;
			// A blank display name is refused with the required-field message.
			editor.Post("DefaultSaveRule", null, null, "ebHandlerDisplayName", "");
			Assert.Contains("This field is required.", editor.Html);
			editor.Post("DefaultSaveRule", null, null, "ebHandlerDisplayName", "Winter", "ebHandlerText", "rate * 1.1");
			// Closing the editor sends the popup back with its grid reloaded, which now lists the
			// new handler.
			popup.CloseWindow(editor);
			Assert.Contains("Winter", popup.Cells("grdFormula"));
			long winter = (long)_site.Query("SELECT HANDLERKEY FROM EVENTHANDLER WHERE EVENTKEY = @p0 AND HANDLERDISPLAYNAME = 'Winter'", eventKey);

			// The edit rule takes the handler key as its argument and loads that handler's name
			// into the editor.
			editor = popup.Post("OnClickEditFormula", null, winter.ToString()).Window;
			Assert.Equal("Winter", editor.Value("ebHandlerDisplayName"));
			popup.CloseWindow(editor.Post("DefaultSaveRule", null, null, "ebHandlerDisplayName", "Winter Rates"));
			// Delete reads the keys to remove from the grid's deleted field, not from the rule
			// argument.
			popup.Post("OnClickDeleteFormula", null, null, "grdFormula$deleted", old.ToString());
			Assert.Null(_site.Query("SELECT 1 FROM EVENTHANDLER WHERE HANDLERKEY = @p0", old));
			Assert.DoesNotContain("Old Formula", popup.Cells("grdFormula"));

			// Selecting a row and closing the popup copies the handler's display name into the
			// manager's ebFormula box.
			popup.Post("OnNavigationSelect", null, null, "grdFormula$sel", popup.Row("grdFormula", "Winter Rates"));
			manager.CloseWindow(popup);
			Assert.Equal("Winter Rates", manager.Value("ebFormula"));
		}

		[Fact]
		public void TheRateCodeSearchListsTheCodesOfItsTypeThatMatchCodeAndDescription()
		{
			_site.Code("SRX1", 1, RateCodeType.ServiceBasedCharge, "Meadow water");
			_site.Code("SRX2", 1, RateCodeType.ServiceBasedCharge, "Meadow sewer");
			// Same description as SRX1 but another type, so it must never appear in a
			// ServiceBasedCharge search.
			_site.Code("SRX3", 1, RateCodeType.OneOffCharge, "Meadow water");
			// The arguments fill the code box with SRX% (%25 is the escaped percent) and fix the
			// type, so only SRX1 and SRX2 are listed, three cells a row.
			Browser search = new Browser(_site).Get("/?moniker=Welririx.Resources.RateTable.RateCodePopupApplet&arg=SRX%25&arg=ServiceBasedCharge");
			Assert.Equal("SRX%", search.Value("ebRateCode"));
			Assert.Equal(new[] { "SRX1", "Meadow water", "ServiceBasedCharge", "SRX2", "Meadow sewer", "ServiceBasedCharge" }, search.Cells("gdSearchResults"));

			search.Post("PerformSearch", null, null, "ebRateCode", "", "ebDescription", "sewer");
			// A description of sewer alone leaves one row: SRX2 first, then its two other cells.
			Assert.Equal(new[] { "SRX2" }, search.Cells("gdSearchResults").Take(1));
			Assert.Equal(3, search.Cells("gdSearchResults").Count);
			// SRX_ matches codes of one more character, and water narrows those to SRX1.
			search.Post("PerformSearch", null, null, "ebRateCode", "SRX_", "ebDescription", "water");
			Assert.Equal(new[] { "SRX1", "Meadow water", "ServiceBasedCharge" }, search.Cells("gdSearchResults"));
			search.Post("PerformSearch", null, null, "ebRateCode", "NOSUCHCODE", "ebDescription", "");
			Assert.Empty(search.Cells("gdSearchResults"));
			// No match shows an empty grid but no page message; the stylesheet's .w-pagemsg rule
			// is taken out first so that only a rendered message would match.
			Assert.DoesNotContain("w-pagemsg", search.Html.Replace(".w-pagemsg", ""));
		}
	}
}
