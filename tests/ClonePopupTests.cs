/*
 * Drives the clone popups through a shared Site fixture. Each test builds a rate code and setup,
 * opens the rate table manager on it, posts a clone context menu with a node id, then posts the
 * popup's save rule. Node ids are the code type prefix followed by "Table_" or "Detail_" and a
 * key. A popup that accepts the save has a ClosedWindow, while one that refuses stays open with
 * the message in its HTML. Closing the popup in the manager refreshes the tree checked afterwards.
 */
using System;
using System.Linq;
using Xunit;

namespace Welririx.Resources.RateTable.Tests
{
	/// <summary>The clone popups: a rate table setup and a rate table detail, opened from the manager's context menus.</summary>
	[Collection("Site")]
	public class ClonePopupTests
	{
		private const string Service = "ServiceBasedCharge_";
		private readonly Site _site;

		public ClonePopupTests(Site p_site)
		{
			_site = p_site;
		}

		private long Setup(string p_code, RateCodeType p_codeType)
		{
			return _site.Setup(_site.Code(p_code, 1, p_codeType));
		}

		/// <summary>
		/// Inserts a detail row straight into the table under the given branch, with a fixed source
		/// and effective date. It returns the value Execute gives, which the tests use as the
		/// detail key.
		/// </summary>
		private long Detail(long p_setupKey, long p_branchKey, string p_name, decimal p_value, bool p_rangeValue = false)
		{
			return _site.Execute("INSERT INTO RATETABLEDETAIL (RATETABLESETUPKEY, BRANCHKEY, NODENAME, NODESOURCE, RATETYPE, VALUE, RANGEVALUE, EFFECTIVEDATE) VALUES (@p0, @p1, @p2, 'Meter.Size', 2, @p3, @p4, '2026-01-01 00:00:00')",
				p_setupKey, p_branchKey, p_name, p_value, p_rangeValue ? 1 : 0);
		}

		[Fact]
		public void CloningARateTableCopiesItUnderTheNewDateWithRaisedRates()
		{
			long setup = Setup("CLX1", RateCodeType.ServiceBasedCharge);
			Detail(setup, 1, "Pipe", 10.5m);
			Browser manager = _site.Manager(setup).Post("OnClickContextMenuCloneRateTableSetup", Service + "Table_" + setup);
			Browser popup = manager.Window;
			Assert.Contains("Percent increase *", popup.Html);

			// The setup made by Setup already has the date entered first, so the save is refused
			// and the popup stays open.
			popup.Post("DefaultSaveRule", null, null, "ebNewEffectiveDate", "1/1/2026", "ebPercentIncrease", "10", "ebDecimalPlaces", "2");
			Assert.Contains("This rate code already has a rate table with this effective date.", popup.Html);
			Assert.Null(popup.ClosedWindow);
			// Only the date is sent again, yet the value asserted below, 10.5 raised by 10 percent
			// to 11.55, shows the percent from the first post still applies.
			popup.Post("DefaultSaveRule", null, null, "ebNewEffectiveDate", "1/1/2027");
			Assert.NotNull(popup.ClosedWindow);

			manager.CloseWindow(popup);
			Assert.Contains("CLX1 ( 1/1/2027 )", manager.Nodes);
			Assert.Equal(11.55, Convert.ToDouble(_site.Query("SELECT d.VALUE FROM RATETABLEDETAIL d JOIN RATETABLESETUP s ON s.RATETABLESETUPKEY = d.RATETABLESETUPKEY"
				+ " WHERE s.EFFECTIVEDATE = '2027-01-01 00:00:00' AND d.NODENAME = 'Pipe'")));
		}

		[Fact]
		public void ACDRRateTableClonesWithoutPercentAndDecimals()
		{
			// For a building permit code the popup has no percent field and accepts an empty
			// percent and empty decimals.
			long setup = Setup("CLX2", RateCodeType.BuildingPermit);
			Browser popup = _site.Manager(setup).Post("OnClickContextMenuCloneRateTableSetup", "BuildingPermit_Table_" + setup).Window;
			Assert.DoesNotContain("Percent increase *", popup.Html);

			popup.Post("DefaultSaveRule", null, null, "ebNewEffectiveDate", "1/1/2027", "ebPercentIncrease", "", "ebDecimalPlaces", "");
			Assert.NotNull(popup.ClosedWindow);
		}

		[Fact]
		public void CloningADetailAddsADatedCopyBesideItAndRefusesTheDefaultNode()
		{
			long setup = Setup("CLX3", RateCodeType.ServiceBasedCharge), main = Detail(setup, 1, "Main", 3), other = Detail(setup, 1, "OTHER", 1), range = Detail(setup, 1, "Meter.Size", 0, true);
			Browser manager = _site.Manager(setup).Post("OnExpandNode", Service + "Table_" + setup);

			// A detail named OTHER is refused as the default node. The range detail is copied at
			// once with no popup, giving a second Meter.Size node.
			manager.Post("OnClickContextMenuCloneRateTableDetails", Service + "Detail_" + other);
			Assert.Contains("The default node cannot be cloned.", manager.Html);
			manager.Post("OnClickContextMenuCloneRateTableDetails", Service + "Detail_" + range);
			Assert.Equal(2, manager.Nodes.Count(n => n.StartsWith("Meter.Size")));

			Browser popup = manager.Post("OnClickContextMenuCloneRateTableDetails", Service + "Detail_" + main).Window;
			// A date before the node's own is refused, the node's own date is refused as a
			// duplicate, and a later date is accepted.
			popup.Post("DefaultSaveRule", null, null, "ebNewEffectiveDate", "6/1/2025");
			Assert.Contains("The new effective date cannot be before the effective date of the rate table or of the parent node.", popup.Html);
			popup.Post("DefaultSaveRule", null, null, "ebNewEffectiveDate", "1/1/2026");
			Assert.Contains("A node of this name already starts on this date.", popup.Html);
			popup.Post("DefaultSaveRule", null, null, "ebNewEffectiveDate", "6/1/2026");

			manager.CloseWindow(popup);
			Assert.Equal(new[] { "Main ( 1/1/2026 )", "Main ( 6/1/2026 )" }, manager.Nodes.Where(n => n.StartsWith("Main")));
		}
	}
}
