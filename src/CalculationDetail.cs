using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Resources.RateTable
{
	/// <summary>A calculation that uses a rate table detail (table CALCULATIONDETAIL).</summary>
	public class CalculationDetail : BusinessComponent, ICalculationDetail
	{
		public CalculationDetail() : base("CALCULATIONDETAIL", "CALCULATIONDETAILKEY") { }

		public IRateTableDetail RateTableDetail
		{
			get { return Navigation<RateTableDetail>("RATETABLEDETAILKEY"); }
		}

		/// <summary>Whether a calculation uses the detail set in RateTableDetail.</summary>
		public Result CheckForCalculationDetailChildren(ref bool p_exists)
		{
			return Exists("SELECT 1 FROM CALCULATIONDETAIL WHERE RATETABLEDETAILKEY = @p0", ref p_exists, RateTableDetail.RateTableDetailKey);
		}
	}
}
