/*
 * Tests the rate table business components against a test database: categories, rate codes, setups
 * under a code, and details that form a tree under a setup through branch keys. Every component is
 * created by moniker through New with one shared local user. The Add helpers assert success, so a
 * failed insert stops the test where the data is built. They return keys that the tests pass back
 * as parent keys, with key 1 as the parent of top-level categories and details. The tests then
 * read the data back through keyed loads, filtered collections, children checks and searches, and
 * change trees by cloning, renaming and removing details.
 */
using System;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Xunit;

namespace Welririx.Resources.RateTable.Tests
{
	/// <summary>Builds rate table data through the business components, created by moniker as the applets create them.</summary>
	public abstract class RateTableData : TestDatabase
	{
		/// <summary>
		/// One user shared by every component built here, so all tests act as the same local access
		/// user.
		/// </summary>
		protected static readonly IAccessUser User = new LocalAccessUser();

		/// <summary>
		/// Turns a short class name into a full moniker, so "RateCode" becomes
		/// "Welririx.Resources.RateTable.RateCode", and casts the created component to the
		/// interface asked for. If the component does not implement T, the cast throws
		/// InvalidCastException.
		/// </summary>
		protected static T New<T>(string p_name)
		{
			return (T)ServerApplication.NewComponent("Welririx.Resources.RateTable." + p_name, User);
		}

		/// <summary>
		/// The parent is set only through the key of the Child reference. The tests pass 1 for a
		/// top-level category, or the key of a category added earlier.
		/// </summary>
		protected static IRateCodeCategory AddCategory(string p_name, RateCodeType p_type, int p_parentKey)
		{
			IRateCodeCategory category = New<IRateCodeCategory>("RateCodeCategory");
			category.CategoryName = p_name;
			category.RateCodeType = p_type;
			category.Child.RateCodeCategoryKey = p_parentKey;
			// Asserting here makes a failed add stop the test at the data it was building rather
			// than at a later lookup.
			Assert.True(category.Add().IsSuccess);
			return category;
		}

		/// <summary>
		/// The description is always the code plus " charges", so "GAS" gets "GAS charges", which
		/// the description search further down relies on. A category key of 0 is accepted and
		/// stored as 1.
		/// </summary>
		protected static IRateCode AddCode(string p_code, RateCodeType p_type, int p_categoryKey)
		{
			IRateCode rateCode = New<IRateCode>("RateCode");
			rateCode.RateCode = p_code;
			rateCode.Description = p_code + " charges";
			rateCode.CodeType = p_type;
			rateCode.RateCodeCategory.RateCodeCategoryKey = p_categoryKey;
			Assert.True(rateCode.Add().IsSuccess);
			return rateCode;
		}

		/// <summary>
		/// Other setup fields stay at their defaults until a test sets them and calls Update.
		/// </summary>
		protected static IRateTableSetup AddSetup(int p_rateCodeKey, DateTime p_effectiveDate)
		{
			IRateTableSetup setup = New<IRateTableSetup>("RateTableSetup");
			setup.RateCode.RateCodeKey = p_rateCodeKey;
			setup.EffectiveDate = p_effectiveDate;
			Assert.True(setup.Add().IsSuccess);
			return setup;
		}

		/// <summary>Adds details under a parent through the collection, as the select popup does, and gives their keys in order.</summary>
		protected static int[] AddDetails(int p_setupKey, int p_branchKey, params string[] p_nodeNames)
		{
			// Every detail copies this one template, so all share the setup, the parent branch,
			// the source "Meter.Size", the SingleValue rate type and a value of 10; only the node
			// name differs.
			IRateTableDetail template = New<IRateTableDetail>("RateTableDetail");
			template.RateTableSetup.RateTableSetupKey = p_setupKey;
			template.Branch.RateTableDetailKey = p_branchKey;
			template.NodeSource = "Meter.Size";
			template.RateType = RateTableRateType.SingleValue;
			IRateTableDetailCollection details = New<IRateTableDetailCollection>("RateTableDetailCollection");
			foreach (string name in p_nodeNames)
			{
				IRateTableDetail detail = New<IRateTableDetail>("RateTableDetail");
				detail.CopyFrom(template);
				detail.NodeName = name;
				detail.Value = 10;
				details.Add(detail);
			}
			// Keys are read from the collection only after this save. They come back in the order
			// the names were given, whatever order the level is later sorted in.
			Assert.True(details.AddRateTableDetailNodes(p_setupKey, RateTableSetupDefaultNode.NodeName).IsSuccess);
			return details.Cast<IRateTableDetail>().Select(d => d.RateTableDetailKey).ToArray();
		}

		/// <summary>
		/// Loads a fresh instance by key, so a test sees what was stored rather than its own
		/// in-memory object.
		/// </summary>
		protected static IRateTableDetail LoadDetail(int p_key)
		{
			IRateTableDetail detail = New<IRateTableDetail>("RateTableDetail");
			detail.RateTableDetailKey = p_key;
			Assert.True(detail.LoadByKey().IsSuccess);
			return detail;
		}

		/// <summary>
		/// Node names in collection order, for comparing a level or subtree with an expected array.
		/// </summary>
		protected static string[] Names(IRateTableDetailCollection p_details)
		{
			return p_details.Cast<IRateTableDetail>().Select(d => d.NodeName).ToArray();
		}
	}

	/// <summary>
	/// Round trips through add, load, update, clear and delete for each kind of component.
	/// </summary>
	public class PersistenceTests : RateTableData
	{
		[Fact]
		public void CategoryIsAddedLoadedUpdatedClearedAndDeleted()
		{
			IRateCodeCategory parent = AddCategory("Residential", RateCodeType.ServiceBasedCharge, 1);
			IRateCodeCategory category = AddCategory("Water", RateCodeType.ServiceBasedCharge, parent.RateCodeCategoryKey);
			// A new key must differ from key 1, which is used as the top parent.
			Assert.True(category.RateCodeCategoryKey > 1);

			IRateCodeCategory loaded = New<IRateCodeCategory>("RateCodeCategory");
			loaded.RateCodeCategoryKey = category.RateCodeCategoryKey;
			Result result = loaded.LoadByKey();
			// A keyed load reports success and no-data separately; both flags here must show that
			// a row was found.
			Assert.True(result.IsSuccess && !result.IsNoDataFound);
			Assert.Equal("Water", loaded.CategoryName);
			Assert.Equal(RateCodeType.ServiceBasedCharge, loaded.RateCodeType);
			Assert.Equal("Residential", loaded.Child.CategoryName);
			// Values just loaded count as unchanged, and editing a field makes the object dirty.
			Assert.False(loaded.IsDirty());

			loaded.CategoryName = "Potable Water";
			Assert.True(loaded.IsDirty());
			// Update clears the dirty state. The first instance is then reloaded to show that the
			// change reached storage.
			Assert.True(loaded.Update().IsSuccess);
			Assert.False(loaded.IsDirty());
			category.LoadByKey();
			Assert.Equal("Potable Water", category.CategoryName);

			// Clear empties the object to key 0 and an empty name. The row itself stays, since the
			// delete of loaded below still succeeds.
			Assert.True(category.Clear().IsSuccess);
			Assert.Equal(0, category.RateCodeCategoryKey);
			Assert.Equal("", category.CategoryName);

			Assert.True(loaded.Delete().IsSuccess);
			// Loading a deleted key still succeeds but flags no data. The object keeps the values
			// it held before rather than being reset.
			result = loaded.LoadByKey();
			Assert.True(result.IsSuccess && result.IsNoDataFound);
			Assert.Equal("Potable Water", loaded.CategoryName);
		}

		[Fact]
		public void RateCodeWithoutCategoryIsStoredUnderTheRoot()
		{
			// Category key 0 goes in, and the reload below expects 1: a code with no category
			// lands under the top parent.
			IRateCode rateCode = AddCode("W1", RateCodeType.OneOffCharge, 0);
			IRateCode loaded = New<IRateCode>("RateCode");
			loaded.RateCodeKey = rateCode.RateCodeKey;
			loaded.LoadByKey();
			Assert.Equal("W1", loaded.RateCode);
			Assert.Equal("W1 charges", loaded.Description);
			Assert.Equal(RateCodeType.OneOffCharge, loaded.CodeType);
			Assert.Equal(1, loaded.RateCodeCategory.RateCodeCategoryKey);

			loaded.RateCode = "W2";
			Assert.True(loaded.Update().IsSuccess);
			Assert.True(loaded.Delete().IsSuccess);
			// The first instance still holds the key, so reloading it proves the row is gone.
			Assert.True(rateCode.LoadByKey().IsNoDataFound);
		}

		[Fact]
		public void SetupAndDetailLoadTheirParentsAndPersistTheirValues()
		{
			IRateCode rateCode = AddCode("W1", RateCodeType.ServiceBasedCharge, 1);
			IRateTableSetup setup = AddSetup(rateCode.RateCodeKey, new DateTime(2024, 1, 1));
			// The proration fields are set after the add and saved with Update, then read back
			// below through the detail's setup reference.
			setup.IsProrated = true;
			setup.UseForProrating = UseForProrating.CycleDays;
			setup.CycleDays = 30;
			setup.FinalCycleDays = 31;
			Assert.True(setup.Update().IsSuccess);
			// The detail sits directly under branch 1 and carries the value 10 set by AddDetails.
			int key = AddDetails(setup.RateTableSetupKey, 1, "1")[0];

			IRateTableDetail detail = LoadDetail(key);
			// A value that reads as the stored one (no value reads as 0 and false) is no change.
			detail.IsProrateCycleBills = false;
			detail.CycleDays = 0;
			Assert.False(detail.IsDirty());
			// These three changes are what make the detail dirty. UpdateNodeAndSortTree saves it
			// and, like the other tree calls, is given the default node name.
			detail.RateForStep3 = 2.5;
			detail.EffectiveToDate = new DateTime(2024, 12, 31);
			detail.UseOverage = true;
			Assert.True(detail.UpdateNodeAndSortTree(RateTableSetupDefaultNode.NodeName).IsSuccess);

			detail = LoadDetail(key);
			Assert.Equal(2.5, detail.RateForStep3);
			// The value 10 from AddDetails survives the update unchanged.
			Assert.Equal(10m, detail.Value);
			Assert.Equal(new DateTime(2024, 12, 31), detail.EffectiveToDate);
			// This detail's effective date was never set, so it reads back as DateTime.MinValue,
			// unlike EffectiveToDate.
			Assert.Equal(DateTime.MinValue, detail.EffectiveDate);
			Assert.True(detail.UseOverage);
			Assert.Equal(RateTableRateType.SingleValue, detail.RateType);
			Assert.Equal(1, detail.Branch.RateTableDetailKey);
			// The setup and its rate code are reached through the reloaded detail, so these
			// asserts prove the parent references are loaded with it.
			Assert.Equal(new DateTime(2024, 1, 1), detail.RateTableSetup.EffectiveDate);
			Assert.True(detail.RateTableSetup.IsProrated);
			Assert.Equal(UseForProrating.CycleDays, detail.RateTableSetup.UseForProrating);
			Assert.Equal(31, detail.RateTableSetup.FinalCycleDays);
			Assert.Equal(RateCodeType.ServiceBasedCharge, detail.RateTableSetup.RateCode.CodeType);
			// The setup lists exactly the one detail added.
			Assert.Equal(1, detail.RateTableSetup.RateTableDetails.Count);

			// Clear sets the detail key to 0. The setup is then deleted, and a keyed reload must
			// find no data.
			Assert.True(detail.Clear().IsSuccess);
			Assert.Equal(0, detail.RateTableDetailKey);
			Assert.True(setup.Delete().IsSuccess);
			Assert.True(setup.LoadByKey().IsNoDataFound);
		}

		[Fact]
		public void CalculationDetailTellsWhetherADetailIsUsed()
		{
			IRateTableSetup setup = AddSetup(AddCode("W1", RateCodeType.ServiceBasedCharge, 1).RateCodeKey, new DateTime(2024, 1, 1));
			int[] keys = AddDetails(setup.RateTableSetupKey, 1, "1", "2");
			// Only the first detail gets a calculation row, written straight into the table.
			Execute("INSERT INTO CALCULATIONDETAIL (RATETABLEDETAILKEY) VALUES (@p0)", keys[0]);
			foreach (int key in keys)
			{
				ICalculationDetail calculation = New<ICalculationDetail>("CalculationDetail");
				calculation.RateTableDetail.RateTableDetailKey = key;
				// Each flag starts at the opposite of the expected answer, so the assert holds
				// only if the check wrote it. For keys[0] it starts false and must become true;
				// for keys[1] it starts true and must become false.
				bool exists = !(key == keys[0]);
				Assert.True(calculation.CheckForCalculationDetailChildren(ref exists).IsSuccess);
				Assert.Equal(key == keys[0], exists);
			}
		}
	}

	/// <summary>
	/// Lookups that walk the tree: children checks by type, parent and setup, filtered collection
	/// loads, and partial text searches.
	/// </summary>
	public class TreeQueryTests : RateTableData
	{
		[Fact]
		public void CategoriesAndCodesAreFoundByParentAndType()
		{
			// Starts true so that a false result shows the check wrote it. On an empty database no
			// Use categories or codes exist.
			bool hasChildren = true;
			Assert.True(New<IRateCodeCategory>("RateCodeCategory").CheckForChildren(RateCodeType.Use, ref hasChildren).IsSuccess);
			Assert.False(hasChildren);
			New<IRateCode>("RateCode").CheckForChildren(RateCodeType.Use, ref hasChildren);
			Assert.False(hasChildren);

			// One Use category at the top and one nested under it, a Planning category that the
			// type filter must leave out, and Use codes at the top and in the nested category.
			IRateCodeCategory top = AddCategory("Commercial", RateCodeType.Use, 1);
			IRateCodeCategory nested = AddCategory("Shops", RateCodeType.Use, top.RateCodeCategoryKey);
			AddCategory("Elsewhere", RateCodeType.Planning, 1);
			IRateCode rootCode = AddCode("U0", RateCodeType.Use, 1);
			IRateCode nestedCode = AddCode("U1", RateCodeType.Use, nested.RateCodeCategoryKey);

			New<IRateCodeCategory>("RateCodeCategory").CheckForChildren(RateCodeType.Use, ref hasChildren);
			Assert.True(hasChildren);
			New<IRateCode>("RateCode").CheckForChildren(RateCodeType.Use, ref hasChildren);
			Assert.True(hasChildren);
			// No License codes were added, so this per-type check is false even though codes of
			// another type exist.
			New<IRateCode>("RateCode").CheckForChildren(RateCodeType.License, ref hasChildren);
			Assert.False(hasChildren);
			// top has only a nested category and nested has only a code, so either kind of child
			// counts.
			top.CheckForChildren(ref hasChildren);
			Assert.True(hasChildren);
			nested.CheckForChildren(ref hasChildren);
			Assert.True(hasChildren);
			AddCategory("Empty", RateCodeType.Use, 1).CheckForChildren(ref hasChildren);
			Assert.False(hasChildren);

			IRateCodeCategoryCollection categories = New<IRateCodeCategoryCollection>("RateCodeCategoryCollection");
			// Only top-level Use categories come back: Elsewhere is of another type, and Shops
			// sits one level down.
			Assert.True(categories.LoadRateCodeCategories(RateCodeType.Use, 1).IsSuccess);
			Assert.Equal(new[] { "Commercial", "Empty" }, categories.Cast<IRateCodeCategory>().Select(c => c.CategoryName));
			// Without a parent key, all three Use categories come back: Commercial, Shops and
			// Empty.
			categories.LoadRateCodeCategories(RateCodeType.Use);
			Assert.Equal(3, categories.Count);
			// Setting Child to a category key before Load gives that category's direct children.
			categories.Child = top.RateCodeCategoryKey;
			categories.Load();
			Assert.Equal("Shops", ((IRateCodeCategory)categories[0]).CategoryName);

			IRateCodeCollection codes = New<IRateCodeCollection>("RateCodeCollection");
			// Codes of type Use whose category is 1: only U0, since U1 sits in the nested
			// category.
			codes.LoadRateCodes(RateCodeType.Use, 1);
			Assert.Equal(rootCode.RateCodeKey, ((IRateCode)codes[0]).RateCodeKey);
			Assert.Equal(1, codes.Count);
			// Load filters on RateCodeCategory, and the nested category's own RateCodes list
			// agrees below.
			codes.RateCodeCategory = nested.RateCodeCategoryKey;
			codes.Load();
			Assert.Equal(nestedCode.RateCodeKey, ((IRateCode)codes[0]).RateCodeKey);
			Assert.Equal(1, nested.RateCodes.Count);
		}

		[Fact]
		public void SetupsAndDetailsAreFoundByCodeSetupAndBranch()
		{
			IRateCode rateCode = AddCode("W1", RateCodeType.ServiceBasedCharge, 1);
			bool hasChildren = true;
			// A code starts with no setups, and adding any setup makes the check true.
			rateCode.CheckForChildren(rateCode.CodeType, ref hasChildren);
			Assert.False(hasChildren);
			// The later date is added first, so the order asserted below comes from effective
			// dates, not from insertion order.
			IRateTableSetup later = AddSetup(rateCode.RateCodeKey, new DateTime(2025, 1, 1));
			IRateTableSetup earlier = AddSetup(rateCode.RateCodeKey, new DateTime(2024, 1, 1));
			rateCode.CheckForChildren(rateCode.CodeType, ref hasChildren);
			Assert.True(hasChildren);

			IRateTableSetupCollection setups = New<IRateTableSetupCollection>("RateTableSetupCollection");
			setups.RateCode = rateCode.RateCodeKey;
			setups.Load();
			Assert.Equal(new[] { earlier.RateTableSetupKey, later.RateTableSetupKey }, setups.Cast<IRateTableSetup>().Select(s => s.RateTableSetupKey));

			int residential = AddDetails(earlier.RateTableSetupKey, 1, "Residential")[0];
			// Names go in as "2" then "1" and come back as "1", "2" from both loads below, so a
			// level is read in name order.
			AddDetails(earlier.RateTableSetupKey, residential, "2", "1");
			AddDetails(later.RateTableSetupKey, 1, "Commercial");
			IRateTableDetail probe = New<IRateTableDetail>("RateTableDetail");
			// The same branch key under another setup finds nothing, because the check filters on
			// setup and branch together.
			probe.CheckForChildren(earlier.RateTableSetupKey, residential, ref hasChildren);
			Assert.True(hasChildren);
			probe.CheckForChildren(later.RateTableSetupKey, residential, ref hasChildren);
			Assert.False(hasChildren);

			IRateTableDetailCollection details = New<IRateTableDetailCollection>("RateTableDetailCollection");
			details.LoadParentRateTableDetails(earlier.RateTableSetupKey, residential);
			Assert.Equal(new[] { "1", "2" }, Names(details));
			// Load uses the setup and branch set on the collection; branch 1 gives the single
			// top-level detail.
			details.RateTableSetup = earlier.RateTableSetupKey;
			details.Branch = 1;
			details.Load();
			Assert.Equal(new[] { "Residential" }, Names(details));
			// With only Branch set, both children of Residential are found.
			IRateTableDetailCollection byBranch = New<IRateTableDetailCollection>("RateTableDetailCollection");
			byBranch.Branch = residential;
			byBranch.Load();
			Assert.Equal(2, byBranch.Count);
			Assert.Equal(new[] { "1", "2" }, Names(LoadDetail(residential).ChildDetails));
			// The setup's own list holds the details at every depth, not just the top level:
			// Residential and its two children.
			Assert.Equal(3, earlier.RateTableDetails.Count);
		}

		[Fact]
		public void SearchesMatchPartOfTheTextInAnyCase()
		{
			IRateCodeCategory category = AddCategory("Residential Water", RateCodeType.ServiceBasedCharge, 1);
			IRateCode rateCode = AddCode("WATER-R", RateCodeType.ServiceBasedCharge, category.RateCodeCategoryKey);
			AddCode("GAS", RateCodeType.ServiceBasedCharge, 1);
			IRateTableSetup setup = AddSetup(rateCode.RateCodeKey, new DateTime(2024, 1, 1));
			int detail = AddDetails(setup.RateTableSetupKey, 1, "Small Meter")[0];

			DataSet found = null;
			// The search ignores case and matches inside the text: "water" finds "Residential
			// Water".
			Assert.True(New<IRateCodeCategory>("RateCodeCategory").SearchByCategory("water", ref found).IsSuccess);
			DataRow row = found.Tables[0].Rows.Cast<DataRow>().Single();
			// Numeric columns come back as long, hence the casts. CHILDKEY holds the parent, which
			// is 1 for this top-level category.
			Assert.Equal((long)RateCodeType.ServiceBasedCharge, row["RATECODETYPE"]);
			Assert.Equal((long)category.RateCodeCategoryKey, row["RATECODECATEGORYKEY"]);
			Assert.Equal(1L, row["CHILDKEY"]);

			// Matches inside the code, "ater" in "WATER-R", and leaves GAS out. The row carries
			// the code's category and type.
			New<IRateCode>("RateCode").SearchByRateCode("ater", ref found);
			row = found.Tables[0].Rows.Cast<DataRow>().Single();
			Assert.Equal((long)rateCode.RateCodeKey, row["RATECODEKEY"]);
			Assert.Equal((long)category.RateCodeCategoryKey, row["RATECODECATEGORYKEY"]);
			Assert.Equal((long)RateCodeType.ServiceBasedCharge, row["CODETYPE"]);
			// "GAS CH" matches the description "GAS charges" written by AddCode, ignoring case.
			New<IRateCode>("RateCode").SearchByDescription("GAS CH", ref found);
			Assert.Single(found.Tables[0].Rows);

			// A node search also returns the detail's branch and setup, and the type of the rate
			// code above it.
			New<IRateTableDetail>("RateTableDetail").SearchByNodeName("small", ref found);
			row = found.Tables[0].Rows.Cast<DataRow>().Single();
			Assert.Equal((long)detail, row["RATETABLEDETAILKEY"]);
			Assert.Equal(1L, row["BRANCHKEY"]);
			Assert.Equal((long)setup.RateTableSetupKey, row["RATETABLESETUPKEY"]);
			Assert.Equal((long)RateCodeType.ServiceBasedCharge, row["CODETYPE"]);
			// No match still gives a table, just with no rows.
			New<IRateTableDetail>("RateTableDetail").SearchByNodeName("large", ref found);
			Assert.Empty(found.Tables[0].Rows);
		}
	}

	/// <summary>
	/// Lookups that back the editors' duplicate and date checks.
	/// </summary>
	public class ValidationTests : RateTableData
	{
		[Fact]
		public void NamesAndCodesAreCheckedForUniqueness()
		{
			AddCategory("Water", RateCodeType.ServiceBasedCharge, 1);
			IRateCodeCategoryCollection categories = New<IRateCodeCategoryCollection>("RateCodeCategoryCollection");
			// Gives the categories with this name: one for Water, none for Gas.
			Assert.True(categories.LoadByName("Water").IsSuccess);
			Assert.Equal(1, categories.Count);
			categories.LoadByName("Gas");
			Assert.Equal(0, categories.Count);

			IRateCode rateCode = AddCode("W1", RateCodeType.ServiceBasedCharge, 1);
			IRateCodeCollection codes = New<IRateCodeCollection>("RateCodeCollection");
			// The first argument is a key left out of the match. With key 1 the W1 code is found,
			// but with its own key it is not, so a code never clashes with itself.
			codes.LoadRateCodes(1, "W1");
			Assert.Equal(1, codes.Count);
			codes.LoadRateCodes(rateCode.RateCodeKey, "W1");
			Assert.Equal(0, codes.Count);
		}

		[Fact]
		public void EffectiveDatesOfSetupsAndDetailClonesAreChecked()
		{
			IRateCode rateCode = AddCode("W1", RateCodeType.ServiceBasedCharge, 1);
			IRateTableSetup setup = AddSetup(rateCode.RateCodeKey, new DateTime(2024, 1, 1));
			IRateTableSetupCollection setups = New<IRateTableSetupCollection>("RateTableSetupCollection");
			bool exists = false;
			// Setups follow the same pattern, with the first argument as the setup key to leave
			// out. Another key with the same code and date finds a clash, the setup's own key does
			// not, and a different date finds none.
			Assert.True(setups.ValidateRateTableSetupEffectiveDate(1, rateCode.RateCodeKey, new DateTime(2024, 1, 1), ref exists).IsSuccess);
			Assert.True(exists);
			setups.ValidateRateTableSetupEffectiveDate(setup.RateTableSetupKey, rateCode.RateCodeKey, new DateTime(2024, 1, 1), ref exists);
			Assert.False(exists);
			setups.ValidateRateTableSetupEffectiveDate(1, rateCode.RateCodeKey, new DateTime(2024, 2, 1), ref exists);
			Assert.False(exists);

			IRateTableDetail detail = LoadDetail(AddDetails(setup.RateTableSetupKey, 1, "1")[0]);
			// The detail gets an effective date and is saved, so the clone date checks below have
			// a date to compare against.
			detail.EffectiveDate = new DateTime(2024, 6, 1);
			detail.UpdateNodeAndSortTree(RateTableSetupDefaultNode.NodeName);
			IRateTableDetailCollection details = New<IRateTableDetailCollection>("RateTableDetailCollection");
			// A new date equal to the detail's own effective date reports a clash; a later one
			// does not.
			detail.NewEffectiveDate = new DateTime(2024, 6, 1);
			Assert.True(details.ValidateRateTableDetailEffectiveDate(detail, ref exists).IsSuccess);
			Assert.True(exists);
			detail.NewEffectiveDate = new DateTime(2024, 7, 1);
			details.ValidateRateTableDetailEffectiveDate(detail, ref exists);
			Assert.False(exists);

			// Finds nothing while only the original exists, and finds the copy once
			// CloneNodeAndSortTree has added it.
			detail.CheckForClonedNodes(setup.RateTableSetupKey, "1", 1, ref exists);
			Assert.False(exists);
			Assert.True(detail.CloneNodeAndSortTree(false, RateTableSetupDefaultNode.NodeName).IsSuccess);
			detail.CheckForClonedNodes(setup.RateTableSetupKey, "1", 1, ref exists);
			Assert.True(exists);
		}
	}

	/// <summary>
	/// Whole-tree and single-node clones, the sort order of a level, and removal of a subtree.
	/// </summary>
	public class TreeChangeTests : RateTableData
	{
		[Fact]
		public void CloneRateTableCopiesTheTreeWithRaisedRoundedRates()
		{
			IRateCode rateCode = AddCode("W1", RateCodeType.ServiceBasedCharge, 1);
			IRateTableSetup setup = AddSetup(rateCode.RateCodeKey, new DateTime(2024, 1, 1));
			// Residential at the top with meter "1" beneath it, so the clone must copy two levels.
			int residential = AddDetails(setup.RateTableSetupKey, 1, "Residential")[0];
			IRateTableDetail meter = LoadDetail(AddDetails(setup.RateTableSetupKey, residential, "1")[0]);
			// These values give the raised and rounded figures asserted below.
			meter.Value = 10.25m;
			meter.RateForStep2 = 3.333;
			meter.UpdateNodeAndSortTree(RateTableSetupDefaultNode.NodeName);

			// The clone parameters are set on the setup itself before CloneRateTable: the new
			// date, a 10 percent rise and rounding to 2 decimal places.
			setup.NewEffectiveDate = new DateTime(2025, 1, 1);
			setup.PercentIncrease = 10;
			setup.DecimalPlaces = 2;
			Assert.True(setup.CloneRateTable(RateTableSetupDefaultNode.NodeName).IsSuccess);

			IRateTableSetupCollection setups = New<IRateTableSetupCollection>("RateTableSetupCollection");
			setups.RateCode = rateCode.RateCodeKey;
			setups.Load();
			// Setups load in effective date order, so index 1 is the later-dated clone.
			IRateTableSetup clone = (IRateTableSetup)setups[1];
			Assert.Equal(new DateTime(2025, 1, 1), clone.EffectiveDate);
			IRateTableDetail top = clone.RateTableDetails.Cast<IRateTableDetail>().Single(d => d.Branch.RateTableDetailKey == 1);
			Assert.Equal("Residential", top.NodeName);
			IRateTableDetail copied = (IRateTableDetail)top.ChildDetails[0];
			Assert.Equal("1", copied.NodeName);
			// 10.25 raised by 10 percent is 11.275, which rounds to 11.28 at 2 places. 3.333
			// raised is 3.6663, which rounds to 3.67.
			Assert.Equal(11.28m, copied.Value);
			Assert.Equal(3.67, copied.RateForStep2);
			Assert.Equal(2, clone.RateTableDetails.Count);
			// The source detail keeps its value, because the clone writes new rows.
			Assert.Equal(10.25m, LoadDetail(meter.RateTableDetailKey).Value);
		}

		[Fact]
		public void CloneNodeAddsADatedSiblingWithItsSubTreeAndRenumbersTheLevel()
		{
			IRateTableSetup setup = AddSetup(AddCode("W1", RateCodeType.ServiceBasedCharge, 1).RateCodeKey, new DateTime(2024, 1, 1));
			// Two top-level nodes, Residential and the default node, with child "1" under
			// Residential.
			int[] top = AddDetails(setup.RateTableSetupKey, 1, "Residential", RateTableSetupDefaultNode.NodeName);
			AddDetails(setup.RateTableSetupKey, top[0], "1");

			IRateTableDetail residential = LoadDetail(top[0]);
			// The date for the copy is set on the node itself before cloning.
			residential.NewEffectiveDate = new DateTime(2025, 1, 1);
			Assert.True(residential.CloneNodeAndSortTree(false, RateTableSetupDefaultNode.NodeName).IsSuccess);

			IRateTableDetailCollection level = New<IRateTableDetailCollection>("RateTableDetailCollection");
			level.LoadParentRateTableDetails(setup.RateTableSetupKey, 1);
			IRateTableDetail[] details = level.Cast<IRateTableDetail>().ToArray();
			// The copy sits right after the node it came from and the default node stays last.
			// Sort orders are renumbered 1, 2, 3 across the level.
			Assert.Equal(new[] { "Residential", "Residential", RateTableSetupDefaultNode.NodeName }, Names(level));
			Assert.Equal(new[] { 1, 2, 3 }, details.Select(d => d.SortOrder));
			Assert.Equal(new DateTime(2025, 1, 1), details[1].EffectiveDate);
			// details[1] is the copy: it carries the new date and its own copy of the child.
			Assert.Equal(new[] { "1" }, Names(details[1].ChildDetails));
		}

		[Fact]
		public void LevelsAreNumberedByNameWithTheDefaultNodeLast()
		{
			IRateTableSetup setup = AddSetup(AddCode("W1", RateCodeType.ServiceBasedCharge, 1).RateCodeKey, new DateTime(2024, 1, 1));
			// Built by hand rather than with AddDetails, so the names go in as "B" then "A" and no
			// rate type or value is set.
			IRateTableDetail template = New<IRateTableDetail>("RateTableDetail");
			template.RateTableSetup.RateTableSetupKey = setup.RateTableSetupKey;
			template.Branch.RateTableDetailKey = 1;
			template.NodeSource = "Meter.Size";
			IRateTableDetailCollection details = New<IRateTableDetailCollection>("RateTableDetailCollection");
			foreach (string name in new[] { "B", "A" })
			{
				IRateTableDetail detail = New<IRateTableDetail>("RateTableDetail");
				detail.CopyFrom(template);
				detail.NodeName = name;
				details.Add(detail);
			}
			// added starts as the template. AddDefaultNode replaces it with a new object, named
			// for the default node, that keeps the template's source and setup.
			IRateTableDetail added = template;
			Assert.True(details.AddDefaultNode(ref added, RateTableSetupDefaultNode.NodeName).IsSuccess);
			Assert.NotSame(template, added);
			Assert.Equal(RateTableSetupDefaultNode.NodeName, added.NodeName);
			Assert.Equal("Meter.Size", added.NodeSource);
			Assert.Equal(setup.RateTableSetupKey, added.RateTableSetup.RateTableSetupKey);
			// The default node appears in the load below although only B and A were added by hand,
			// so AddDefaultNode also put it into the collection saved here.
			Assert.True(details.AddRateTableDetailNodes(setup.RateTableSetupKey, RateTableSetupDefaultNode.NodeName).IsSuccess);

			IRateTableDetailCollection level = New<IRateTableDetailCollection>("RateTableDetailCollection");
			// The level is read back in name order with the default node last, although B was
			// added first.
			level.LoadChildRateTableDetails(setup.RateTableSetupKey, 1, RateTableSetupDefaultNode.NodeName);
			Assert.Equal(new[] { "A", "B", RateTableSetupDefaultNode.NodeName }, Names(level));

			IRateTableDetail renamed = (IRateTableDetail)level[0];
			// Renaming A to C and saving with UpdateNodeAndSortTree sorts the level again, so C
			// now follows B.
			renamed.NodeName = "C";
			renamed.UpdateNodeAndSortTree(RateTableSetupDefaultNode.NodeName);
			level.LoadParentRateTableDetails(setup.RateTableSetupKey, 1);
			Assert.Equal(new[] { "B", "C", RateTableSetupDefaultNode.NodeName }, Names(level));
		}

		[Fact]
		public void RemovingADetailRemovesItsSubTreeOnly()
		{
			IRateTableSetup setup = AddSetup(AddCode("W1", RateCodeType.ServiceBasedCharge, 1).RateCodeKey, new DateTime(2024, 1, 1));
			// A, B and C at the top; B has child "1" with grandchild "x", and C has child "2".
			int[] top = AddDetails(setup.RateTableSetupKey, 1, "A", "B", "C");
			int child = AddDetails(setup.RateTableSetupKey, top[1], "1")[0];
			AddDetails(setup.RateTableSetupKey, child, "x");
			AddDetails(setup.RateTableSetupKey, top[2], "2");

			IRateTableDetailCollection details = New<IRateTableDetailCollection>("RateTableDetailCollection");
			// Removing B takes "1" and "x" with it and leaves C's child "2".
			Assert.True(details.RemoveRateTableDetailNodes(setup.RateTableSetupKey, top[1], RateTableSetupDefaultNode.NodeName).IsSuccess);

			// Names are sorted here only for the comparison, since the setup's list spans all
			// depths.
			Assert.Equal(new[] { "2", "A", "C" }, Names(setup.RateTableDetails).OrderBy(n => n));
			details.LoadParentRateTableDetails(setup.RateTableSetupKey, 1);
			// The two remaining top nodes are renumbered 1, 2, with no gap where B was.
			Assert.Equal(new[] { 1, 2 }, details.Cast<IRateTableDetail>().Select(d => d.SortOrder));
			IRateTableDetail gone = New<IRateTableDetail>("RateTableDetail");
			gone.RateTableDetailKey = child;
			Assert.True(gone.LoadByKey().IsNoDataFound);
		}
	}

	/// <summary>
	/// Lists that the node editors offer from reference data: meter sizes, units of measure and
	/// common sources.
	/// </summary>
	public class ReferenceListTests : RateTableData
	{
		[Fact]
		public void MeterSizesAreListedInEffectAndExpiredOrFutureWhenAsked()
		{
			// Three sizes: 2 in effect with no expiry, 1 already expired, and 3 with an effective
			// date far ahead.
			Execute("INSERT INTO METERSIZE (METERSIZE, ASSETTYPE, EFFECTIVEDATE, EXPIREDATE) VALUES (2, 3, '2000-01-01 00:00:00', NULL),"
				+ " (1, 3, '2000-01-01 00:00:00', '2001-01-01 00:00:00'), (3, 4, '2999-01-01 00:00:00', NULL)");
			IRateTableDetailCollection details = New<IRateTableDetailCollection>("RateTableDetailCollection");
			DataSet sizes = null;
			// The two flags add expired and future sizes to those in effect, and the remaining
			// flag is false throughout. Each row becomes the size and the asset type text joined
			// by a space.
			Func<bool, bool, string[]> list = (expired, future) =>
			{
				Assert.True(details.LoadNodeDetailListForMeters("Billing", "Meter Size.Size", "", expired, future, false, ref sizes).IsSuccess);
				return sizes.Tables[0].Rows.Cast<DataRow>().Select(r => r[0] + " " + r[1]).ToArray();
			};

			// In effect only gives size 2; expired adds size 1; future adds size 3, listed with
			// its own asset type.
			Assert.Equal(new[] { "2 Register" }, list(false, false));
			Assert.Equal(new[] { "1 Register", "2 Register" }, list(true, false));
			Assert.Equal(new[] { "2 Register", "3 Transmitter" }, list(false, true));
		}

		[Fact]
		public void UnitsOfMeasureAndCommonSourcesComeFromTheReferenceRows()
		{
			IRateTableDetailCollection details = New<IRateTableDetailCollection>("RateTableDetailCollection");
			DataTable units = new DataTable();
			// Units are looked up by category name: volume gives Cubic Feet first, and a name with
			// no units gives an empty table.
			Assert.True(details.LoadUOMList("volume", ref units).IsSuccess);
			Assert.Equal("Cubic Feet", units.Rows[0]["gcUOMID"]);
			details.LoadUOMList("length", ref units);
			Assert.Empty(units.Rows);

			DataTable sources = new DataTable();
			Assert.True(details.LoadCommonSourceList(RateCodeType.ServiceBasedCharge, ref sources).IsSuccess);
			// The column names are fixed: common source, node source, code type and moniker.
			Assert.Equal(new[] { "gcCommonSource", "gcNodeSource", "gcCodeType", "gcMoniker" }, sources.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
			Assert.Equal("Welririx.Billing.AccountService", sources.Rows[0][3]);
			Assert.Contains("METER.SIZE", sources.Rows[0][1].ToString().ToUpper());
			// With no matching type there are no rows, but the four columns are still there.
			details.LoadCommonSourceList(RateCodeType.None, ref sources);
			Assert.Empty(sources.Rows);
			Assert.Equal(4, sources.Columns.Count);
		}
	}
}
