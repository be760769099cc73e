using System;
using System.Linq;
using Xunit;

namespace Welririx.Resources.RateTable.Tests
{
	/// <summary>The formula popup with its code event editor, and the rate code search popup.</summary>
	[Collection("Site")]
	public class FormulaAndSearchPopupTests
	{
		private const string Service = "ServiceBasedCharge_";
		private readonly Site _site;

		public FormulaAndSearchPopupTests(Site p_site)
		{
			_site = p_site;
		}

		private long Code(string p_code, string p_description, RateCodeType p_type)
		{
			return _site.Execute("INSERT INTO RATECODE (RATECODE, DESCRIPTION, CODETYPE, RATECODECATEGORYKEY) VALUES (@p0, @p1, @p2, 1)", p_code, p_description, (int)p_type);
		}

		[Fact]
		public void FormulasOfTheEventAreListedAddedEditedDeletedAndPicked()
		{
			long eventKey = (long)_site.Query("SELECT EVENTKEY FROM WELRIRIXEVENT WHERE BUSINESSOBJECTNAME = 'RateTableDetail' AND NAME = 'RateTableAccountServiceFormula'");
			long old = _site.Execute("INSERT INTO EVENTHANDLER (EVENTKEY, HANDLERDISPLAYNAME) VALUES (@p0, 'Old Formula')", eventKey);
			long setup = _site.Execute("INSERT INTO RATETABLESETUP (RATECODEKEY, EFFECTIVEDATE) VALUES (@p0, '2026-01-01 00:00:00')", Code("FMX1", "", RateCodeType.ServiceBasedCharge));
			long detail = _site.Execute("INSERT INTO RATETABLEDETAIL (RATETABLESETUPKEY, BRANCHKEY, NODENAME, RATETYPE) VALUES (@p0, 1, 'Only', 2)", setup);
			Browser manager = new Browser(_site).Get("/?moniker=Welririx.Resources.RateTable.ManageRateTableDetailApplet&arg=" + setup)
				.Post("OnExpandNode", Service + "Table_" + setup).Post("OnClickContextMenuModify", Service + "Detail_" + detail);
			Browser popup = manager.Post("OnClickFormulaPopup").Window;
			Assert.Contains("Old Formula", popup.Cells("grdFormula"));

			Browser editor = popup.Post("OnClickNewFormula").Window;
			editor.Post("DefaultSaveRule", null, null, "ebHandlerDisplayName", "");
			Assert.Contains("This field is required.", editor.Html);
			editor.Post("DefaultSaveRule", null, null, "ebHandlerDisplayName", "Winter", "ebHandlerText", "rate * 1.1");
			popup.CloseWindow(editor);
			Assert.Contains("Winter", popup.Cells("grdFormula"));
			long winter = (long)_site.Query("SELECT HANDLERKEY FROM EVENTHANDLER WHERE EVENTKEY = @p0 AND HANDLERDISPLAYNAME = 'Winter'", eventKey);

			editor = popup.Post("OnClickEditFormula", null, winter.ToString()).Window;
			Assert.Equal("Winter", editor.Value("ebHandlerDisplayName"));
			popup.CloseWindow(editor.Post("DefaultSaveRule", null, null, "ebHandlerDisplayName", "Winter Rates"));
			popup.Post("OnClickDeleteFormula", null, null, "grdFormula$deleted", old.ToString());
			Assert.Null(_site.Query("SELECT 1 FROM EVENTHANDLER WHERE HANDLERKEY = @p0", old));
			Assert.DoesNotContain("Old Formula", popup.Cells("grdFormula"));

			popup.Post("OnNavigationSelect", null, null, "grdFormula$sel", popup.Row("grdFormula", "Winter Rates"));
			manager.CloseWindow(popup);
			Assert.Equal("Winter Rates", manager.Value("ebFormula"));
		}

		[Fact]
		public void TheRateCodeSearchListsTheCodesOfItsTypeThatMatchCodeAndDescription()
		{
			Code("SRX1", "Meadow water", RateCodeType.ServiceBasedCharge);
			Code("SRX2", "Meadow sewer", RateCodeType.ServiceBasedCharge);
			Code("SRX3", "Meadow water", RateCodeType.OneOffCharge);
			Browser search = new Browser(_site).Get("/?moniker=Welririx.Resources.RateTable.RateCodePopupApplet&arg=SRX%25&arg=ServiceBasedCharge");
			Assert.Equal("SRX%", search.Value("ebRateCode"));
			Assert.Equal(new[] { "SRX1", "Meadow water", "ServiceBasedCharge", "SRX2", "Meadow sewer", "ServiceBasedCharge" }, search.Cells("gdSearchResults"));

			search.Post("PerformSearch", null, null, "ebRateCode", "", "ebDescription", "sewer");
			Assert.Equal(new[] { "SRX2" }, search.Cells("gdSearchResults").Take(1));
			Assert.Equal(3, search.Cells("gdSearchResults").Count);
			search.Post("PerformSearch", null, null, "ebRateCode", "SRX_", "ebDescription", "water");
			Assert.Equal(new[] { "SRX1", "Meadow water", "ServiceBasedCharge" }, search.Cells("gdSearchResults"));
			search.Post("PerformSearch", null, null, "ebRateCode", "NOSUCHCODE", "ebDescription", "");
			Assert.Empty(search.Cells("gdSearchResults"));
			Assert.DoesNotContain("w-pagemsg", search.Html.Replace(".w-pagemsg", ""));
		}
	}
}
