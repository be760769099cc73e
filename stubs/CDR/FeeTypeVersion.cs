// Stand-in for the CDR module's fee type versions (the fees that may value themselves with a rate
// code), over the table FEETYPEVERSION.
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.CDR
{
	public interface IFeeTypeVersionCollection : IComponentCollection
	{
		int ValueRateCode { set; }
		Result Load();
	}

	public class FeeTypeVersion : BusinessComponent
	{
		public FeeTypeVersion() : base("FEETYPEVERSION", "FEETYPEVERSIONKEY") { }
	}

	public class FeeTypeVersionCollection : BusinessComponentCollection<FeeTypeVersion>, IFeeTypeVersionCollection
	{
		/// <summary>Filter: the key of the rate code that values the fee.</summary>
		public int ValueRateCode
		{
			set { SetValue("VALUERATECODE", value); }
		}
	}
}
