/*
 * Drives the add-detail flow of the rate table manager through a shared Site fixture. For a setup
 * with no details the create popup comes first, where a source and rate type are picked, and
 * saving it opens the select popup listing the source's values. For a setup that already has
 * details, the context menu opens the select popup directly. Choosing values there and closing the
 * popups adds one node per value plus the default node, which the manager's tree and database
 * queries then confirm. The meter size pages are reached by URL and add sizes to the METERSIZE
 * table.
 */
using System;
using System.Linq;
using Xunit;

namespace Welririx.Resources.RateTable.Tests
{
	/// <summary>Creating rate table details: the create and select popups, the binding editor and the meter size pages.</summary>
	[Collection("Site")]
	public class DetailPopupTests
	{
		private const string Service = "ServiceBasedCharge_";
		private readonly Site _site;

		public DetailPopupTests(Site p_site)
		{
			_site = p_site;
		}

		private long Setup(string p_code, RateCodeType p_type = RateCodeType.ServiceBasedCharge)
		{
			return _site.Setup(_site.Code(p_code, 1, p_type));
		}

		/// <summary>
		/// Posts the add-detail context menu on the table node and returns whichever popup opens,
		/// create or select. It also hands back the manager so the test can close the popup there.
		/// </summary>
		private Browser OpenCreate(long p_setupKey, out Browser p_manager, string p_type = Service)
		{
			p_manager = _site.Manager(p_setupKey)
				.Post("OnClickContextMenuAddRateTableDetail", p_type + "Table_" + p_setupKey);
			return p_manager.Window;
		}

		[Fact]
		public void TheFirstDetailsOfASetupComeFromASourceAndTheValuesChosenForIt()
		{
			long setup = Setup("DPX1");
			Browser manager, create = OpenCreate(setup, out manager);

			// The saves hit the checks in order: first no source, then the invalid rate type 0,
			// before a valid type and date open the select popup.
			create.Post("DefaultSaveRule");
			Assert.Contains("Select a common source or another table.", create.Html);
			create.Post("OnSelectCommonSourceGrid", null, null, "gdCommonSource$sel", "0");
			create.Post("DefaultSaveRule", null, null, "cboRateType", "0");
			Assert.Contains("Select a valid rate type.", create.Html);
			create.Post("DefaultSaveRule", null, null, "cboRateType", ((int)RateTableRateType.SingleValue).ToString(), "ebEffectiveDate", "2/1/2026");

			Browser select = create.Window;
			Assert.Equal(new[] { "1", "2", "3/4", "5/8" }, select.Cells("gdNodeInfo"));
			// Row finds a grid row index by its text. Column 2 of the 5/8 row is edited to
			// CONSUMPTION before both rows are selected, which is why the stored rate type of 5/8
			// differs from the type chosen in the create popup.
			string eighth = select.Row("gdNodeInfo", "5/8"), one = select.Row("gdNodeInfo", "1");
			select.Post("OnUpdateRateTableDetailNode", null, null, "gdNodeInfo$r" + eighth + "c2", "CONSUMPTION");
			select.Post("DefaultSelectRule", null, null, "gdNodeInfo$sel", eighth, "gdNodeInfo$sel", one);
			create.CloseWindow(select);
			manager.CloseWindow(create);

			// Skip(1) drops the table node. The default node OTHER is added along with the chosen
			// values, all on the date entered.
			Assert.Equal(new[] { "1 ( 2/1/2026 )", "5/8 ( 2/1/2026 )", "OTHER ( 2/1/2026 )" }, manager.Nodes.Skip(1));
			Assert.Equal((long)RateTableRateType.CONSUMPTION, _site.Query("SELECT RATETYPE FROM RATETABLEDETAIL WHERE RATETABLESETUPKEY = @p0 AND NODENAME = '5/8'", setup));
		}

		[Fact]
		public void TheRangeValueIsNotOfferedWithoutTheBillingLicenceAndTradeWasteTakesOnlyTheNoneRateType()
		{
			long setup = Setup("DPX2");
			Browser manager, create = OpenCreate(setup, out manager);
			// The range checkbox is shown before a source is chosen and is gone afterwards, even
			// though the post turned it on. The CONSUMPTION save still opens the select popup.
			Assert.NotEmpty(create.Control("cbRangeValue"));
			create.Post("OnSelectCommonSourceGrid", null, null, "gdCommonSource$sel", "0", "cbRangeValue", "on");
			Assert.Empty(create.Control("cbRangeValue"));
			create.Post("DefaultSaveRule", null, null, "cboRateType", ((int)RateTableRateType.CONSUMPTION).ToString());
			Assert.Contains("gdNodeInfo", create.Window.Html);

			long waste = Setup("DPX3", RateCodeType.TradeLicense);
			create = OpenCreate(waste, out manager, "TradeLicense_").Post("OnSelectCommonSourceGrid", null, null, "gdCommonSource$sel", "0");
			// A trade licence table refuses Simple and opens no select popup.
			create.Post("DefaultSaveRule", null, null, "cboRateType", ((int)RateTableRateType.Simple).ToString());
			Assert.Contains("Select a valid rate type.", create.Html);
			Assert.Null(create.Window);
		}

		[Fact]
		public void AnOtherTableIsChosenInTheBindingEditor()
		{
			long setup = Setup("DPX4");
			Browser manager, create = OpenCreate(setup, out manager);

			Browser editor = create.Post("OnClickOtherTablePopup").Window;
			// Each row pairs a property with its type, and row 0 picks Meter.AssetType as the
			// source.
			Assert.Equal(new[] { "Meter.AssetType", "ServiceDefinitionAssetType", "Meter.EffectiveDate", "DateTime", "Meter.ExpireDate", "DateTime" }, editor.Cells("gdProperties"));
			editor.Post("DefaultSelectRule", null, null, "gdProperties$sel", "0");
			create.CloseWindow(editor).Post("DefaultSaveRule", null, null, "cboRateType", ((int)RateTableRateType.SingleValue).ToString());

			Browser select = create.Window;
			Assert.Empty(select.Cells("gdNodeInfo"));
			// The value list is empty, and selecting nothing still saves the OTHER node with the
			// picked source. This differs from the non-empty list further down, which asks for at
			// least one value.
			select.Post("DefaultSelectRule");
			create.CloseWindow(select);
			Assert.Equal("Meter.AssetType", _site.Query("SELECT NODESOURCE FROM RATETABLEDETAIL WHERE RATETABLESETUPKEY = @p0 AND NODENAME = 'OTHER'", setup));
		}

		[Fact]
		public void MoreDetailsUnderABranchAreChosenAmongTheValuesNotYetThere()
		{
			long setup = Setup("DPX5");
			foreach (string name in new[] { "5/8", "OTHER" })
				_site.Execute("INSERT INTO RATETABLEDETAIL (RATETABLESETUPKEY, BRANCHKEY, NODENAME, NODESOURCE, MONIKER, RATETYPE) VALUES (@p0, 1, @p1, 'Meter.Size', 'Welririx.Billing.AccountService', 2)", setup, name);
			// With details already present, the context menu opens the select popup, which lists
			// only values not yet under the branch, so 5/8 is left out.
			Browser manager, select = OpenCreate(setup, out manager);

			Assert.Equal(new[] { "1", "2", "3/4" }, select.Cells("gdNodeInfo"));
			select.Post("DefaultSelectRule");
			Assert.Contains("Select at least one value.", select.Html);
			select.Post("DefaultSelectRule", null, null, "gdNodeInfo$sel", select.Row("gdNodeInfo", "2"));
			manager.CloseWindow(select).Post("OnExpandNode", Service + "Table_" + setup);
			Assert.Equal(new[] { "2", "5/8", "OTHER" }, manager.Nodes.Skip(1));
		}

		[Fact]
		public void AMeterSizeIsAddedOnlyOnce()
		{
			long setup = Setup("DPX6");
			_site.Execute("INSERT INTO RATETABLEDETAIL (RATETABLESETUPKEY, BRANCHKEY, NODENAME, NODESOURCE, MONIKER, RATETYPE) VALUES (@p0, 1, 'OTHER', 'Meter.Size', 'Welririx.Billing.Register', 2)", setup);
			// The select applet is opened by moniker with the setup key and 1 as arguments, and
			// its query string is passed on to the meter page.
			Browser select = new Browser(_site).Get("/?moniker=Welririx.Resources.RateTable.RateTableSelectDetailApplet&arg=" + setup + "&arg=1");
			// The meter page is opened only under the Billing licence, which the local user lacks: the test starts behind that check.
			Browser meters = new Browser(select).Get("/RateTableSelectMeterDetail.aspx?" + select.Url.Query.TrimStart('?'));

			Browser add = meters.Post("OnClickAddMeterSize").Window;
			// The add popup comes up with Register selected, and a new size with its dates saves
			// and closes it.
			Assert.Contains("<option selected=\"selected\" value=\"Register\">", add.Html);
			add.Post("OnSaveNewMeter", null, null, "ebSize", "7.5", "ebEffectiveDate", "1/1/2026", "ebExpire", "12/31/2030");
			Assert.NotNull(add.ClosedWindow);
			meters.CloseWindow(add);
			// The same size with the same dates is refused the second time, and only one row for
			// 7.5 is stored.
			add = meters.Post("OnClickAddMeterSize").Window.Post("OnSaveNewMeter", null, null, "ebSize", "7.5", "ebEffectiveDate", "1/1/2026", "ebExpire", "12/31/2030");
			Assert.Contains("This meter size already exists.", add.Html);
			Assert.Equal(1L, _site.Query("SELECT COUNT(*) FROM METERSIZE WHERE METERSIZE = 7.5"));
		}
	}
}
