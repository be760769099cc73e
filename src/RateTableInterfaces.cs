using System;
using System.Data;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Resources.RateTable
{
	/// <summary>A category of rate codes; categories nest under the root of their code type.</summary>
	public interface IRateCodeCategory : IComponent
	{
		int RateCodeCategoryKey { get; set; }
		string CategoryName { get; set; }
		RateCodeType RateCodeType { get; set; }
		/// <summary>The parent category; key 1 is the root of the code type.</summary>
		IRateCodeCategory Child { get; }
		IRateCodeCollection RateCodes { get; }
		Result LoadByKey();
		Result Add();
		Result Update();
		Result Delete();
		Result Clear();
		Result CheckForChildren(ref bool p_hasChildren);
		Result CheckForChildren(RateCodeType p_codeType, ref bool p_hasChildren);
		Result SearchByCategory(string p_keyword, ref DataSet p_result);
	}

	/// <summary>A rate code under a category (or the root) of its type; it owns dated rate table setups.</summary>
	public interface IRateCode : IComponent
	{
		int RateCodeKey { get; set; }
		string RateCode { get; set; }
		string Description { get; set; }
		RateCodeType CodeType { get; set; }
		/// <summary>The category the code is in; key 1 is the root of the code type.</summary>
		IRateCodeCategory RateCodeCategory { get; }
		IRateTableSetupCollection RateTableSetups { get; }
		Result LoadByKey();
		Result Add();
		Result Update();
		Result Delete();
		Result Clear();
		Result CheckForChildren(RateCodeType p_codeType, ref bool p_hasChildren);
		Result SearchByRateCode(string p_keyword, ref DataSet p_result);
		Result SearchByDescription(string p_keyword, ref DataSet p_result);
	}

	/// <summary>A rate table of a rate code from an effective date on, holding a tree of details.</summary>
	public interface IRateTableSetup : IComponent
	{
		int RateTableSetupKey { get; set; }
		IRateCode RateCode { get; }
		DateTime EffectiveDate { get; set; }
		/// <summary>The effective date of a clone (not stored).</summary>
		DateTime NewEffectiveDate { get; set; }
		/// <summary>The percentage by which a clone raises the rates (not stored).</summary>
		decimal PercentIncrease { get; set; }
		/// <summary>The decimal places a clone rounds raised rates to (not stored).</summary>
		int DecimalPlaces { get; set; }
		bool IsProrated { get; set; }
		UseForProrating UseForProrating { get; set; }
		int CycleDays { get; set; }
		int FinalCycleDays { get; set; }
		IEventHandler Formula { get; }
		IRateTableDetailCollection RateTableDetails { get; }
		Result LoadByKey();
		Result Add();
		Result Update();
		Result Delete();
		Result Clear();
		Result CloneRateTable(string p_defaultNodeName);
	}

	/// <summary>A node of a rate table: one value of its level's node source, with its rates.</summary>
	public interface IRateTableDetail : IComponent
	{
		int RateTableDetailKey { get; set; }
		IRateTableSetup RateTableSetup { get; }
		/// <summary>The parent detail; key 1 is the rate table setup itself.</summary>
		IRateTableDetail Branch { get; }
		IRateTableDetailCollection ChildDetails { get; }
		string NodeName { get; set; }
		string NodeSource { get; set; }
		string Moniker { get; set; }
		RateTableRateType RateType { get; set; }
		bool RangeValue { get; set; }
		bool IsRecurring { get; set; }
		DateTime EffectiveDate { get; set; }
		DateTime EffectiveToDate { get; set; }
		/// <summary>The effective date of a clone (not stored).</summary>
		DateTime NewEffectiveDate { get; set; }
		int SortOrder { get; set; }
		decimal Value { get; set; }
		IEventHandler Formula { get; }
		int NumberOfSteps { get; set; }
		double RatePerUnit { get; set; }
		string UOM { get; set; }
		bool RoundUp { get; set; }
		bool IsProrateBase { get; set; }
		bool IsProrateSteps { get; set; }
		bool IsProrateCycleBills { get; set; }
		bool UseOverage { get; set; }
		UseForProrating UseForProrating { get; set; }
		int CycleDays { get; set; }
		int FinalCycleDays { get; set; }
		double RateStep1 { get; set; }
		double RateStep2 { get; set; }
		double RateStep3 { get; set; }
		double RateStep4 { get; set; }
		double RateStep5 { get; set; }
		double RateStep6 { get; set; }
		double RateStep7 { get; set; }
		double RateStep8 { get; set; }
		double RateStep9 { get; set; }
		double RateStep10 { get; set; }
		double RateForStep1 { get; set; }
		double RateForStep2 { get; set; }
		double RateForStep3 { get; set; }
		double RateForStep4 { get; set; }
		double RateForStep5 { get; set; }
		double RateForStep6 { get; set; }
		double RateForStep7 { get; set; }
		double RateForStep8 { get; set; }
		double RateForStep9 { get; set; }
		double RateForStep10 { get; set; }
		Result LoadByKey();
		Result Clear();
		Result CopyFrom(IRateTableDetail p_source);
		Result CheckForChildren(int p_rateTableSetupKey, int p_parentDetailKey, ref bool p_hasChildren);
		Result CheckForClonedNodes(int p_rateTableSetupKey, string p_nodeName, int p_branchKey, ref bool p_isCloned);
		Result CloneNodeAndSortTree(bool p_flag, string p_defaultNodeName);
		Result UpdateNodeAndSortTree(string p_defaultNodeName);
		Result SearchByNodeName(string p_keyword, ref DataSet p_result);
	}

	/// <summary>A calculation that uses a rate table detail.</summary>
	public interface ICalculationDetail : IComponent
	{
		IRateTableDetail RateTableDetail { get; }
		Result CheckForCalculationDetailChildren(ref bool p_exists);
	}

	public interface IRateCodeCategoryCollection : IComponentCollection
	{
		/// <summary>Filter: the parent category key.</summary>
		int Child { set; }
		Result Load();
		Result LoadByName(string p_categoryName);
		Result LoadRateCodeCategories(RateCodeType p_codeType);
		Result LoadRateCodeCategories(RateCodeType p_codeType, int p_parentCategoryKey);
	}

	public interface IRateCodeCollection : IComponentCollection
	{
		/// <summary>Filter: the category key.</summary>
		int RateCodeCategory { set; }
		Result Load();
		Result LoadRateCodes(int p_rateCodeKey, string p_rateCode);
		Result LoadRateCodes(RateCodeType p_codeType, int p_rateCodeCategoryKey);
	}

	public interface IRateTableSetupCollection : IComponentCollection
	{
		/// <summary>Filter: the rate code key.</summary>
		int RateCode { set; }
		Result Load();
		Result ValidateRateTableSetupEffectiveDate(int p_rateTableSetupKey, int p_rateCodeKey, DateTime p_effectiveDate, ref bool p_alreadyExists);
	}

	public interface IRateTableDetailCollection : IComponentCollection
	{
		/// <summary>Filter: the rate table setup key.</summary>
		int RateTableSetup { set; }
		/// <summary>Filter: the parent detail key.</summary>
		int Branch { set; }
		Result Load();
		Result Clear();
		Result Add(IRateTableDetail p_detail);
		Result LoadParentRateTableDetails(int p_rateTableSetupKey, int p_branchKey);
		Result LoadChildRateTableDetails(int p_rateTableSetupKey, int p_branchKey, string p_defaultNodeName);
		Result RemoveRateTableDetailNodes(int p_rateTableSetupKey, int p_rateTableDetailKey, string p_defaultNodeName);
		Result AddDefaultNode(ref IRateTableDetail p_detail, string p_defaultNodeName);
		Result AddRateTableDetailNodes(int p_rateTableSetupKey, string p_defaultNodeName);
		Result LoadUOMList(string p_rangeType, ref DataTable p_uomList);
		Result LoadCommonSourceList(RateCodeType p_codeType, ref DataTable p_commonSources);
		Result ValidateRateTableDetailEffectiveDate(IRateTableDetail p_detail, ref bool p_dateExists);
		Result LoadNodeDetailList(string p_childOwner, string p_dataValue, string p_filter, ref DataSet p_nodeValues);
		Result LoadNodeDetailListForMeters(string p_childOwner, string p_dataValue, string p_filter, bool p_showExpired, bool p_showFuture, bool p_isLoad, ref DataSet p_meterSizes);
		/// <summary>The most rows a load takes; 0 takes them all.</summary>
		int MaxRecords { get; set; }
		/// <summary>Whether a grid bound to the collection shows a page at a time.</summary>
		bool AutoPage { get; set; }
	}
}
