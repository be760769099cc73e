// Stand-in for the Billing module's line item setups (the charges that may use a rate code),
// over the table LINEITEMSETUP.
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Billing
{
	public enum BillingFamily
	{
		Fee = 1,
	}

	public enum LineItemSetupTypeIndicator
	{
		Master = 1,
	}

	public interface ILineItemSetup : IComponent
	{
		string Code { get; }
	}

	public interface ILineItemSetupCollection : IComponentCollection
	{
		int RateCode { set; }
		Result Load();
		Result LoadLineItemSetup(BillingFamily p_family, LineItemSetupTypeIndicator p_indicator, string p_code, int p_rateCode);
	}

	public class LineItemSetup : BusinessComponent, ILineItemSetup
	{
		public LineItemSetup() : base("LINEITEMSETUP", "LINEITEMSETUPKEY") { }

		public string Code
		{
			get { return GetString("CODE"); }
		}
	}

	public class LineItemSetupCollection : BusinessComponentCollection<LineItemSetup>, ILineItemSetupCollection
	{
		/// <summary>Filter: the key of the rate code the setups use.</summary>
		public int RateCode
		{
			set { SetValue("RATECODE", value); }
		}

		/// <summary>The setups of a family and type; a code or rate code key narrows them when given.</summary>
		public Result LoadLineItemSetup(BillingFamily p_family, LineItemSetupTypeIndicator p_indicator, string p_code, int p_rateCode)
		{
			return LoadItems("BILLINGFAMILY = @p0 AND TYPEINDICATOR = @p1 AND (@p2 = '' OR CODE = @p2) AND (@p3 = 0 OR RATECODE = @p3)",
				p_family, p_indicator, p_code, p_rateCode);
		}
	}
}
