using System;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Resources.RateTable
{
	/// <summary>
	/// A node of a rate table (table RATETABLEDETAIL): one value (NodeName) of its level's node
	/// source, with its rates. BRANCHKEY holds the parent detail; 1 is the rate table setup itself.
	/// The details of one setup and branch are a level, numbered by SORTORDER.
	/// </summary>
	public class RateTableDetail : BusinessComponent, IRateTableDetail
	{
		public RateTableDetail() : base("RATETABLEDETAIL", "RATETABLEDETAILKEY") { }

		public int RateTableDetailKey
		{
			get { return Key; }
			set { Key = value; }
		}

		public IRateTableSetup RateTableSetup
		{
			get { return Navigation<RateTableSetup>("RATETABLESETUPKEY"); }
		}

		public IRateTableDetail Branch
		{
			get { return Navigation<RateTableDetail>("BRANCHKEY"); }
		}

		/// <summary>The details whose parent is this one.</summary>
		public IRateTableDetailCollection ChildDetails
		{
			get
			{
				return Related("ChildDetails", () =>
				{
					RateTableDetailCollection details = new RateTableDetailCollection();
					details.LoadParentRateTableDetails(GetInt("RATETABLESETUPKEY"), Key);
					return details;
				});
			}
		}

		/// <summary>The formula of the detail; key 1 or less is none.</summary>
		public IEventHandler Formula
		{
			get { return Navigation<Welririx.Core.EventHandler>("FORMULAKEY"); }
		}

		public string NodeName
		{
			get { return GetString("NODENAME"); }
			set { SetValue("NODENAME", value); }
		}

		public string NodeSource
		{
			get { return GetString("NODESOURCE"); }
			set { SetValue("NODESOURCE", value); }
		}

		public string Moniker
		{
			get { return GetString("MONIKER"); }
			set { SetValue("MONIKER", value); }
		}

		public RateTableRateType RateType
		{
			get { return GetEnum<RateTableRateType>("RATETYPE"); }
			set { SetValue("RATETYPE", value); }
		}

		public bool RangeValue
		{
			get { return GetBool("RANGEVALUE"); }
			set { SetValue("RANGEVALUE", value); }
		}

		public bool IsRecurring
		{
			get { return GetBool("ISRECURRING"); }
			set { SetValue("ISRECURRING", value); }
		}

		public DateTime EffectiveDate
		{
			get { return GetDate("EFFECTIVEDATE"); }
			set { SetValue("EFFECTIVEDATE", value); }
		}

		public DateTime EffectiveToDate
		{
			get { return GetDate("EFFECTIVETODATE"); }
			set { SetValue("EFFECTIVETODATE", value); }
		}

		public DateTime NewEffectiveDate
		{
			get { return GetDate("NEWEFFECTIVEDATE"); }
			set { SetValue("NEWEFFECTIVEDATE", value); }
		}

		public int SortOrder
		{
			get { return GetInt("SORTORDER"); }
			set { SetValue("SORTORDER", value); }
		}

		public decimal Value
		{
			get { return GetDecimal("VALUE"); }
			set { SetValue("VALUE", value); }
		}

		public int NumberOfSteps
		{
			get { return GetInt("NUMBEROFSTEPS"); }
			set { SetValue("NUMBEROFSTEPS", value); }
		}

		public double RatePerUnit
		{
			get { return GetDouble("RATEPERUNIT"); }
			set { SetValue("RATEPERUNIT", value); }
		}

		public string UOM
		{
			get { return GetString("UOM"); }
			set { SetValue("UOM", value); }
		}

		public bool RoundUp
		{
			get { return GetBool("ROUNDUP"); }
			set { SetValue("ROUNDUP", value); }
		}

		public bool IsProrateBase
		{
			get { return GetBool("ISPRORATEBASE"); }
			set { SetValue("ISPRORATEBASE", value); }
		}

		public bool IsProrateSteps
		{
			get { return GetBool("ISPRORATESTEPS"); }
			set { SetValue("ISPRORATESTEPS", value); }
		}

		public bool IsProrateCycleBills
		{
			get { return GetBool("ISPRORATECYCLEBILLS"); }
			set { SetValue("ISPRORATECYCLEBILLS", value); }
		}

		public bool UseOverage
		{
			get { return GetBool("USEOVERAGE"); }
			set { SetValue("USEOVERAGE", value); }
		}

		public bool RoundToInteger
		{
			get { return GetBool("ROUNDTOINTEGER"); }
			set { SetValue("ROUNDTOINTEGER", value); }
		}

		/// <summary>Whether the formula applies after the other charges (chkFormulaLast).</summary>
		public bool FormulaLast
		{
			get { return GetBool("FORMULALAST"); }
			set { SetValue("FORMULALAST", value); }
		}

		public decimal MinimumCharge
		{
			get { return GetDecimal("MINIMUMCHARGE"); }
			set { SetValue("MINIMUMCHARGE", value); }
		}

		public decimal MaximumCharge
		{
			get { return GetDecimal("MAXIMUMCHARGE"); }
			set { SetValue("MAXIMUMCHARGE", value); }
		}

		public UseForProrating UseForProrating
		{
			get { return GetEnum<UseForProrating>("USEFORPRORATING"); }
			set { SetValue("USEFORPRORATING", value); }
		}

		public int CycleDays
		{
			get { return GetInt("CYCLEDAYS"); }
			set { SetValue("CYCLEDAYS", value); }
		}

		public int FinalCycleDays
		{
			get { return GetInt("FINALCYCLEDAYS"); }
			set { SetValue("FINALCYCLEDAYS", value); }
		}

		public double RateStep1
		{
			get { return GetDouble("RATESTEP1"); }
			set { SetValue("RATESTEP1", value); }
		}

		public double RateStep2
		{
			get { return GetDouble("RATESTEP2"); }
			set { SetValue("RATESTEP2", value); }
		}

		public double RateStep3
		{
			get { return GetDouble("RATESTEP3"); }
			set { SetValue("RATESTEP3", value); }
		}

		public double RateStep4
		{
			get { return GetDouble("RATESTEP4"); }
			set { SetValue("RATESTEP4", value); }
		}

		public double RateStep5
		{
			get { return GetDouble("RATESTEP5"); }
			set { SetValue("RATESTEP5", value); }
		}

		public double RateStep6
		{
			get { return GetDouble("RATESTEP6"); }
			set { SetValue("RATESTEP6", value); }
		}

		public double RateStep7
		{
			get { return GetDouble("RATESTEP7"); }
			set { SetValue("RATESTEP7", value); }
		}

		public double RateStep8
		{
			get { return GetDouble("RATESTEP8"); }
			set { SetValue("RATESTEP8", value); }
		}

		public double RateStep9
		{
			get { return GetDouble("RATESTEP9"); }
			set { SetValue("RATESTEP9", value); }
		}

		public double RateStep10
		{
			get { return GetDouble("RATESTEP10"); }
			set { SetValue("RATESTEP10", value); }
		}

		public double RateForStep1
		{
			get { return GetDouble("RATEFORSTEP1"); }
			set { SetValue("RATEFORSTEP1", value); }
		}

		public double RateForStep2
		{
			get { return GetDouble("RATEFORSTEP2"); }
			set { SetValue("RATEFORSTEP2", value); }
		}

		public double RateForStep3
		{
			get { return GetDouble("RATEFORSTEP3"); }
			set { SetValue("RATEFORSTEP3", value); }
		}

		public double RateForStep4
		{
			get { return GetDouble("RATEFORSTEP4"); }
			set { SetValue("RATEFORSTEP4", value); }
		}

		public double RateForStep5
		{
			get { return GetDouble("RATEFORSTEP5"); }
			set { SetValue("RATEFORSTEP5", value); }
		}

		public double RateForStep6
		{
			get { return GetDouble("RATEFORSTEP6"); }
			set { SetValue("RATEFORSTEP6", value); }
		}

		public double RateForStep7
		{
			get { return GetDouble("RATEFORSTEP7"); }
			set { SetValue("RATEFORSTEP7", value); }
		}

		public double RateForStep8
		{
			get { return GetDouble("RATEFORSTEP8"); }
			set { SetValue("RATEFORSTEP8", value); }
		}

		public double RateForStep9
		{
			get { return GetDouble("RATEFORSTEP9"); }
			set { SetValue("RATEFORSTEP9", value); }
		}

		public double RateForStep10
		{
			get { return GetDouble("RATEFORSTEP10"); }
			set { SetValue("RATEFORSTEP10", value); }
		}

		/// <summary>Takes every value of another detail but the key; the copy is not saved.</summary>
		public Result CopyFrom(IRateTableDetail p_source)
		{
			CopyValuesFrom((RateTableDetail)p_source);
			return Result.Success;
		}

		/// <summary>Whether a detail of the setup has the parent (1: the setup itself).</summary>
		public Result CheckForChildren(int p_rateTableSetupKey, int p_parentDetailKey, ref bool p_hasChildren)
		{
			return Exists("SELECT 1 FROM RATETABLEDETAIL WHERE RATETABLESETUPKEY = @p0 AND BRANCHKEY = @p1",
				ref p_hasChildren, p_rateTableSetupKey, p_parentDetailKey);
		}

		/// <summary>Whether more than one detail of the setup and branch has the node name: the node has date clones.</summary>
		public Result CheckForClonedNodes(int p_rateTableSetupKey, string p_nodeName, int p_branchKey, ref bool p_isCloned)
		{
			long count = 0;
			Result result = Scalar("SELECT COUNT(*) FROM RATETABLEDETAIL WHERE RATETABLESETUPKEY = @p0 AND NODENAME = @p1 AND BRANCHKEY = @p2",
				ref count, p_rateTableSetupKey, p_nodeName, p_branchKey);
			p_isCloned = count > 1;
			return result;
		}

		/// <summary>
		/// Adds a copy of this loaded detail and its sub-tree beside it, effective from
		/// NewEffectiveDate when one is set, and renumbers the level. p_flag chooses nothing here.
		/// </summary>
		public Result CloneNodeAndSortTree(bool p_flag, string p_defaultNodeName)
		{
			int setupKey = GetInt("RATETABLESETUPKEY");
			int branchKey = GetInt("BRANCHKEY");
			return InTransaction(() => CloneTree(setupKey, branchKey, NewEffectiveDate, 0, 0)
				+ new RateTableDetailCollection().SortLevel(setupKey, branchKey, p_defaultNodeName));
		}

		/// <summary>
		/// Adds a copy of this detail and its sub-tree under the setup and branch; the copy takes
		/// the effective date when one is given, and rates raised by the percentage (rounded).
		/// </summary>
		internal Result CloneTree(int p_setupKey, int p_branchKey, DateTime p_effectiveDate, decimal p_percentIncrease, int p_decimalPlaces)
		{
			RateTableDetail copy = new RateTableDetail();
			copy.CopyValuesFrom(this);
			copy.RateTableSetup.RateTableSetupKey = p_setupKey;
			copy.Branch.RateTableDetailKey = p_branchKey;
			if (p_effectiveDate != NullDefault.DateTimeDefault)
				copy.EffectiveDate = p_effectiveDate;
			if (p_percentIncrease != 0)
			{
				double factor = 1 + (double)p_percentIncrease / 100;
				copy.Value = Math.Round(Value * (1 + p_percentIncrease / 100), p_decimalPlaces);
				copy.RatePerUnit = Math.Round(RatePerUnit * factor, p_decimalPlaces);
				for (int step = 1; step <= 10; step++)
					copy.SetValue("RATEFORSTEP" + step, Math.Round(GetDouble("RATEFORSTEP" + step) * factor, p_decimalPlaces));
			}
			Result result = copy.Add();
			foreach (RateTableDetail child in ChildDetails)
			{
				if (result.IsSuccess)
					result += child.CloneTree(p_setupKey, copy.Key, NullDefault.DateTimeDefault, p_percentIncrease, p_decimalPlaces);
			}
			return result;
		}

		/// <summary>Saves the edited detail and renumbers its level.</summary>
		public Result UpdateNodeAndSortTree(string p_defaultNodeName)
		{
			Result result = Update();
			if (result.IsSuccess)
				result += new RateTableDetailCollection().SortLevel(GetInt("RATETABLESETUPKEY"), GetInt("BRANCHKEY"), p_defaultNodeName);
			return result;
		}

		/// <summary>
		/// The details whose node name holds the keyword: CODETYPE (of the setup's rate code),
		/// RATETABLEDETAILKEY, BRANCHKEY, RATETABLESETUPKEY.
		/// </summary>
		public Result SearchByNodeName(string p_keyword, ref DataSet p_result)
		{
			return Select("SELECT C.CODETYPE, D.RATETABLEDETAILKEY, D.BRANCHKEY, D.RATETABLESETUPKEY FROM RATETABLEDETAIL D"
				+ " JOIN RATETABLESETUP S ON S.RATETABLESETUPKEY = D.RATETABLESETUPKEY JOIN RATECODE C ON C.RATECODEKEY = S.RATECODEKEY"
				+ " WHERE D.NODENAME LIKE '%' || @p0 || '%'", ref p_result, p_keyword);
		}
	}

	public class RateTableDetailCollection : BusinessComponentCollection<RateTableDetail>, IRateTableDetailCollection
	{
		public int RateTableSetup
		{
			set { SetValue("RATETABLESETUPKEY", value); }
		}

		public int Branch
		{
			set { SetValue("BRANCHKEY", value); }
		}

		protected override string OrderBy
		{
			get { return "SORTORDER, RATETABLEDETAILKEY"; }
		}

		/// <summary>Adds a detail to the collection, not to the database (see AddRateTableDetailNodes).</summary>
		public Result Add(IRateTableDetail p_detail)
		{
			Items.Add((RateTableDetail)p_detail);
			return Result.Success;
		}

		/// <summary>The details of the setup under the parent (1: the setup itself), in level order.</summary>
		public Result LoadParentRateTableDetails(int p_rateTableSetupKey, int p_branchKey)
		{
			return LoadItems("RATETABLESETUPKEY = @p0 AND BRANCHKEY = @p1", p_rateTableSetupKey, p_branchKey);
		}

		/// <summary>The details of a level, for its structure grid; the default node is numbered last.</summary>
		public Result LoadChildRateTableDetails(int p_rateTableSetupKey, int p_branchKey, string p_defaultNodeName)
		{
			return LoadParentRateTableDetails(p_rateTableSetupKey, p_branchKey);
		}

		/// <summary>Deletes the detail with its sub-tree and renumbers its level.</summary>
		public Result RemoveRateTableDetailNodes(int p_rateTableSetupKey, int p_rateTableDetailKey, string p_defaultNodeName)
		{
			return InTransaction(() =>
			{
				long branchKey = 0;
				Result result = Scalar("SELECT BRANCHKEY FROM RATETABLEDETAIL WHERE RATETABLEDETAILKEY = @p0", ref branchKey, p_rateTableDetailKey);
				result += Execute("WITH RECURSIVE TREE (DETAILKEY) AS (SELECT @p0 UNION SELECT D.RATETABLEDETAILKEY FROM RATETABLEDETAIL D"
					+ " JOIN TREE ON D.BRANCHKEY = TREE.DETAILKEY WHERE D.RATETABLESETUPKEY = @p1)"
					+ " DELETE FROM RATETABLEDETAIL WHERE RATETABLEDETAILKEY IN TREE", p_rateTableDetailKey, p_rateTableSetupKey);
				return result + SortLevel(p_rateTableSetupKey, (int)branchKey, p_defaultNodeName);
			});
		}

		/// <summary>Adds to the collection an unsaved copy of the detail named as the default node, and hands it back.</summary>
		public Result AddDefaultNode(ref IRateTableDetail p_detail, string p_defaultNodeName)
		{
			RateTableDetail defaultNode = new RateTableDetail();
			Result result = defaultNode.CopyFrom(p_detail);
			defaultNode.NodeName = p_defaultNodeName;
			Items.Add(defaultNode);
			p_detail = defaultNode;
			return result;
		}

		/// <summary>Saves the unsaved details of the collection under the setup and renumbers their levels.</summary>
		public Result AddRateTableDetailNodes(int p_rateTableSetupKey, string p_defaultNodeName)
		{
			return InTransaction(() =>
			{
				Result result = Result.Success;
				foreach (RateTableDetail detail in Items.Where(d => d.RateTableDetailKey == 0))
				{
					detail.RateTableSetup.RateTableSetupKey = p_rateTableSetupKey;
					result += detail.Add();
				}
				foreach (int branchKey in Items.Select(d => d.Branch.RateTableDetailKey).Distinct())
					result += SortLevel(p_rateTableSetupKey, branchKey, p_defaultNodeName);
				return result;
			});
		}

		/// <summary>
		/// Numbers the details of a level 1, 2, … by node name and effective date, the default
		/// node last.
		/// </summary>
		internal Result SortLevel(int p_rateTableSetupKey, int p_branchKey, string p_defaultNodeName)
		{
			return Execute("UPDATE RATETABLEDETAIL SET SORTORDER = (SELECT N FROM (SELECT RATETABLEDETAILKEY AS K, ROW_NUMBER() OVER"
				+ " (ORDER BY NODENAME = @p2, NODENAME, EFFECTIVEDATE, RATETABLEDETAILKEY) AS N FROM RATETABLEDETAIL"
				+ " WHERE RATETABLESETUPKEY = @p0 AND BRANCHKEY = @p1) WHERE K = RATETABLEDETAILKEY)"
				+ " WHERE RATETABLESETUPKEY = @p0 AND BRANCHKEY = @p1", p_rateTableSetupKey, p_branchKey, p_defaultNodeName);
		}

		/// <summary>The units of measure of a range type ("volume", "area"): column gcUOMID.</summary>
		public Result LoadUOMList(string p_rangeType, ref DataTable p_uomList)
		{
			return Select("SELECT UOMID AS gcUOMID FROM RATETABLEUOM WHERE RANGETYPE = @p0 ORDER BY SORTORDER", ref p_uomList, p_rangeType);
		}

		/// <summary>The common node sources of a code type: gcCommonSource, gcNodeSource, gcCodeType, gcMoniker.</summary>
		public Result LoadCommonSourceList(RateCodeType p_codeType, ref DataTable p_commonSources)
		{
			return Select("SELECT COMMONSOURCE AS gcCommonSource, NODESOURCE AS gcNodeSource, CODETYPE AS gcCodeType, MONIKER AS gcMoniker"
				+ " FROM COMMONSOURCE WHERE CODETYPE = @p0 ORDER BY SORTORDER", ref p_commonSources, p_codeType);
		}

		/// <summary>
		/// The values a level of the source can take (column 0), those of the child owner's data
		/// value in NODEDETAILVALUE; the callers pass no filter.
		/// </summary>
		public Result LoadNodeDetailList(string p_childOwner, string p_dataValue, string p_filter, ref DataSet p_nodeValues)
		{
			return Select("SELECT NODEVALUE FROM NODEDETAILVALUE WHERE CHILDOWNER = @p0 AND DATAVALUE = @p1 ORDER BY SORTORDER", ref p_nodeValues,
				p_childOwner, p_dataValue);
		}

		/// <summary>
		/// The meter sizes (column 0, as text) with their asset type names (column 1), in size
		/// order: those in effect today, the expired ones and the future ones when asked for.
		/// </summary>
		public Result LoadNodeDetailListForMeters(string p_childOwner, string p_dataValue, string p_filter, bool p_showExpired, bool p_showFuture, bool p_isLoad, ref DataSet p_meterSizes)
		{
			DataTable sizes = null;
			Result result = Select("SELECT METERSIZE, ASSETTYPE FROM METERSIZE WHERE (@p0 OR EXPIREDATE IS NULL OR date(EXPIREDATE) >= date(@p2))"
				+ " AND (@p1 OR EFFECTIVEDATE IS NULL OR date(EFFECTIVEDATE) <= date(@p2)) ORDER BY METERSIZE", ref sizes, p_showExpired, p_showFuture, ServerApplication.GetDateToday());
			p_meterSizes = new DataSet();
			DataTable list = p_meterSizes.Tables.Add();
			list.Columns.Add("SIZE");
			list.Columns.Add("ASSETTYPE");
			if (result.IsSuccess)
				foreach (DataRow row in sizes.Rows)
					list.Rows.Add(Converter.CastToString(row[0]), ((Welririx.Billing.ServiceDefinitionAssetType)Converter.CastToInt(row[1])).ToString());
			return result;
		}

		/// <summary>Whether a detail of the same setup, branch and node name starts on the detail's NewEffectiveDate.</summary>
		public Result ValidateRateTableDetailEffectiveDate(IRateTableDetail p_detail, ref bool p_dateExists)
		{
			return Exists("SELECT 1 FROM RATETABLEDETAIL WHERE RATETABLESETUPKEY = @p0 AND BRANCHKEY = @p1 AND NODENAME = @p2"
				+ " AND date(EFFECTIVEDATE) = date(@p3)", ref p_dateExists, p_detail.RateTableSetup.RateTableSetupKey,
				p_detail.Branch.RateTableDetailKey, p_detail.NodeName, p_detail.NewEffectiveDate);
		}
	}
}
