using System.Data;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Resources.RateTable
{
	/// <summary>
	/// A category of rate codes (table RATECODECATEGORY). CHILDKEY holds the parent category;
	/// 1 is the root of the category's code type.
	/// </summary>
	public class RateCodeCategory : BusinessComponent, IRateCodeCategory
	{
		public RateCodeCategory() : base("RATECODECATEGORY", "RATECODECATEGORYKEY") { }

		public int RateCodeCategoryKey
		{
			get { return Key; }
			set { Key = value; }
		}

		public string CategoryName
		{
			get { return GetString("CATEGORYNAME"); }
			set { SetValue("CATEGORYNAME", value); }
		}

		public RateCodeType RateCodeType
		{
			get { return GetEnum<RateCodeType>("RATECODETYPE"); }
			set { SetValue("RATECODETYPE", value); }
		}

		public IRateCodeCategory Child
		{
			get { return Navigation<RateCodeCategory>("CHILDKEY"); }
		}

		/// <summary>The rate codes in this category.</summary>
		public IRateCodeCollection RateCodes
		{
			get
			{
				return Related("RateCodes", () =>
				{
					RateCodeCollection rateCodes = new RateCodeCollection();
					rateCodes.RateCodeCategory = Key;
					rateCodes.Load();
					return rateCodes;
				});
			}
		}

		/// <summary>Whether a category or a rate code sits in this category.</summary>
		public Result CheckForChildren(ref bool p_hasChildren)
		{
			return Exists("SELECT 1 FROM RATECODECATEGORY WHERE CHILDKEY = @p0 UNION ALL SELECT 1 FROM RATECODE WHERE RATECODECATEGORYKEY = @p0",
				ref p_hasChildren, Key);
		}

		/// <summary>Whether a category of the code type sits directly under its root.</summary>
		public Result CheckForChildren(RateCodeType p_codeType, ref bool p_hasChildren)
		{
			return Exists("SELECT 1 FROM RATECODECATEGORY WHERE RATECODETYPE = @p0 AND CHILDKEY <= 1", ref p_hasChildren, p_codeType);
		}

		/// <summary>The categories whose name holds the keyword, in any case: RATECODETYPE, RATECODECATEGORYKEY, CHILDKEY.</summary>
		public Result SearchByCategory(string p_keyword, ref DataSet p_result)
		{
			return Select("SELECT RATECODETYPE, RATECODECATEGORYKEY, CHILDKEY FROM RATECODECATEGORY WHERE CATEGORYNAME LIKE '%' || @p0 || '%'",
				ref p_result, p_keyword);
		}
	}

	public class RateCodeCategoryCollection : BusinessComponentCollection<RateCodeCategory>, IRateCodeCategoryCollection
	{
		public int Child
		{
			set { SetValue("CHILDKEY", value); }
		}

		/// <summary>The categories of any type and level that have the name.</summary>
		public Result LoadByName(string p_categoryName)
		{
			return LoadItems("CATEGORYNAME = @p0", p_categoryName);
		}

		public Result LoadRateCodeCategories(RateCodeType p_codeType)
		{
			return LoadItems("RATECODETYPE = @p0", p_codeType);
		}

		/// <summary>The categories of the type under a parent category (1: the root).</summary>
		public Result LoadRateCodeCategories(RateCodeType p_codeType, int p_parentCategoryKey)
		{
			return LoadItems("RATECODETYPE = @p0 AND CHILDKEY = @p1", p_codeType, p_parentCategoryKey);
		}
	}
}
