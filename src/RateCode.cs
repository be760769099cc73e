using System.Data;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Resources.RateTable
{
	/// <summary>
	/// A rate code (table RATECODE) in a category of its type; RATECODECATEGORYKEY 1 is the root.
	/// </summary>
	public class RateCode : BusinessComponent, IRateCode
	{
		public RateCode() : base("RATECODE", "RATECODEKEY") { }

		public int RateCodeKey
		{
			get { return Key; }
			set { Key = value; }
		}

		string IRateCode.RateCode
		{
			get { return GetString("RATECODE"); }
			set { SetValue("RATECODE", value); }
		}

		public string Description
		{
			get { return GetString("DESCRIPTION"); }
			set { SetValue("DESCRIPTION", value); }
		}

		public RateCodeType CodeType
		{
			get { return GetEnum<RateCodeType>("CODETYPE"); }
			set { SetValue("CODETYPE", value); }
		}

		public IRateCodeCategory RateCodeCategory
		{
			get { return Navigation<RateCodeCategory>("RATECODECATEGORYKEY"); }
		}

		/// <summary>The rate table setups of this code.</summary>
		public IRateTableSetupCollection RateTableSetups
		{
			get
			{
				return Related("RateTableSetups", () =>
				{
					RateTableSetupCollection setups = new RateTableSetupCollection();
					setups.RateCode = Key;
					setups.Load();
					return setups;
				});
			}
		}

		public override Result Add()
		{
			KeepUnderRoot();
			return base.Add();
		}

		public override Result Update()
		{
			KeepUnderRoot();
			return base.Update();
		}

		/// <summary>A code with no category (key below 1) is stored under the root, key 1.</summary>
		private void KeepUnderRoot()
		{
			if (RateCodeCategory.RateCodeCategoryKey < 1)
				RateCodeCategory.RateCodeCategoryKey = 1;
		}

		/// <summary>
		/// For a new code (key 1 or less): whether a code of the type sits directly under its root.
		/// For a stored code: whether it has rate table setups.
		/// </summary>
		public Result CheckForChildren(RateCodeType p_codeType, ref bool p_hasChildren)
		{
			return Key <= 1
				? Exists("SELECT 1 FROM RATECODE WHERE CODETYPE = @p0 AND RATECODECATEGORYKEY <= 1", ref p_hasChildren, p_codeType)
				: Exists("SELECT 1 FROM RATETABLESETUP WHERE RATECODEKEY = @p0", ref p_hasChildren, Key);
		}

		/// <summary>The codes whose code holds the keyword: CODETYPE, RATECODEKEY, RATECODECATEGORYKEY.</summary>
		public Result SearchByRateCode(string p_keyword, ref DataSet p_result)
		{
			return Search("RATECODE", p_keyword, ref p_result);
		}

		/// <summary>The codes whose description holds the keyword: CODETYPE, RATECODEKEY, RATECODECATEGORYKEY.</summary>
		public Result SearchByDescription(string p_keyword, ref DataSet p_result)
		{
			return Search("DESCRIPTION", p_keyword, ref p_result);
		}

		private Result Search(string p_column, string p_keyword, ref DataSet p_result)
		{
			return Select("SELECT CODETYPE, RATECODEKEY, RATECODECATEGORYKEY FROM RATECODE WHERE " + p_column + " LIKE '%' || @p0 || '%'",
				ref p_result, p_keyword);
		}
	}

	public class RateCodeCollection : BusinessComponentCollection<RateCode>, IRateCodeCollection
	{
		public int RateCodeCategory
		{
			set { SetValue("RATECODECATEGORYKEY", value); }
		}

		/// <summary>The codes other than the keyed one that have the code.</summary>
		public Result LoadRateCodes(int p_rateCodeKey, string p_rateCode)
		{
			return LoadItems("RATECODE = @p0 AND RATECODEKEY <> @p1", p_rateCode, p_rateCodeKey);
		}

		/// <summary>The codes of the type in a category (1: the root).</summary>
		public Result LoadRateCodes(RateCodeType p_codeType, int p_rateCodeCategoryKey)
		{
			return LoadItems("CODETYPE = @p0 AND RATECODECATEGORYKEY = @p1", p_codeType, p_rateCodeCategoryKey);
		}
	}
}
