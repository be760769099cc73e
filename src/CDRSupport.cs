using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.CDR;

namespace Welririx.Resources.RateTable
{
    /// <summary>
    /// This class holds support methods for fee type versions
    /// </summary>
    public class CDRSupport
    {
        //-------------------------------
        #region members 

        //-------------------------------
        #region FeeTypeVersions declaration
        private const string _FEETYPEVERSIONSMoniker = "Welririx.CDR.FeeTypeVersionCollection";
        #endregion

        //-------------------------------
        #region _currentUser declaration
        /// <summary>
        /// Holds the current user
        /// </summary>
        protected IAccessUser _currentUser;
        #endregion

        #endregion
        //-------------------------------
        #region Constructor

        /// <summary>
        /// Consructor for CDR Support
        /// </summary>
        public CDRSupport(IAccessUser p_currentUser)
        {
            _currentUser = p_currentUser;
        }
        #endregion

        /// <summary>
        /// This method checks a specified RAte Code to see if its is being used by any fee type versions
        /// </summary>
        /// <param name="p_rateCodeKey"></param>
        /// <param name="p_isUsed"></param>
        /// <returns></returns>
        public Result ValidateRateCodeUsed(int p_rateCodeKey, out bool p_isUsed)
        {
            Result result = Result.Success;
            // As in BillingSupport, the code counts as used unless the collection loads with zero
            // fee type versions. A creation or load failure leaves it marked used.
            bool isUsed = true;
            
            // Get the FeetypeVersions collections to check if the rate code is attached
            IFeeTypeVersionCollection feeTypeVersionCollection = ServerApplication.NewComponent(_FEETYPEVERSIONSMoniker, _currentUser) as IFeeTypeVersionCollection;
            if (feeTypeVersionCollection != null)
            {
                //filter to choose only fee type version's with the specified rate code
                feeTypeVersionCollection.ValueRateCode = p_rateCodeKey;
                result += feeTypeVersionCollection.Load();
                if (result.IsSuccess && feeTypeVersionCollection.Count == NullDefault.IntDefault)//feeTypeVersion's dont exisit
                {
                    isUsed = NullDefault.BoolDefault;
                }
            }
            else
            {
                // This file has no result codes of its own and reuses BillingSupport's
                // NULLComponent code, 0.
                result += new Result(this, BillingSupport.ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to create a FeeTypeVersionCollection in CDRSupport.ValidateRateCodeUsed().");
            }

            p_isUsed = isUsed;

            return result;
        }
    }
}
