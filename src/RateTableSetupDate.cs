using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Resources.RateTable
{
    /// <summary>
    /// Structure to hold RateTableSetupDate
    /// </summary>
    public struct RateTableSetupDate
    {
        #region Year declaration
        //-------------------------------
        /// <summary>
        /// Effective year for RateTableSetup
        /// </summary>
        public static int Year = ServerApplication.GetDateToday().Year;
        #endregion

    }
}
