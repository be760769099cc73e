using System;
using System.Data;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Billing;


namespace Welririx.Resources.RateTable
{
    /// <summary>
    /// This class holds support methods for one-off charges (fees)
    /// </summary>
    public class BillingSupport
    {
        //-------------------------------
        #region members 

        //-------------------------------
        #region LineItemSetups declaration
        private const string _LINEITEMSETUPSMoniker = "Welririx.Billing.LineItemSetupCollection";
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
        /// Consructor for Billing Support
        /// </summary>
        public BillingSupport(IAccessUser p_currentUser)
        {
            _currentUser = p_currentUser;
        }
        #endregion

        /// <summary>
        /// This method checks a specified RAte Code to see if its is being used by any Fees
        /// </summary>
        /// <param name="p_rateCodeKey"></param>
        /// <param name="p_isUsed"></param>
        /// <returns></returns>
        public Result ValidateRateCodeUsed(int p_rateCodeKey, out bool p_isUsed)
        {
            Result result = Result.Success;
            // isUsed starts true, so a creation failure or an unclear load reports the rate code
            // as used. This errs toward blocking deletion.
            bool isUsed = true;
            
            // Get the Line Item Setup and test the LCs
            ILineItemSetupCollection lineItemSetupCollection = ServerApplication.NewComponent(_LINEITEMSETUPSMoniker, _currentUser) as ILineItemSetupCollection;
            if (lineItemSetupCollection != null)
            {
                //filter to choose only fee LCs
                lineItemSetupCollection.RateCode = p_rateCodeKey;
                result += lineItemSetupCollection.Load();
                // A failed load leaves the code reported as used.
                if (result.IsSuccess && lineItemSetupCollection.Count == NullDefault.IntDefault)//LCs dont exisit
                {
                    isUsed = NullDefault.BoolDefault;
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to retrieve LineItemSetupCollection from complist in BillingSupport.ValidateRateCodeUsed().");
            }

            p_isUsed = isUsed;

            return result;
        }

        /// <summary>
        /// This method builds the node table for FSOne time charges
        /// </summary>
        /// <param name="p_rateTableDetailState"></param>
        /// <param name="p_commonSources"></param>
        /// <returns></returns>
        public Result BuildNodeListForOneOffCharges(IRateTableDetail p_rateTableDetailState, ref DataTable p_commonSources)
        {
            Result result = Result.Success;
            // Get the Line Item Setupcollection

            ILineItemSetupCollection lineItemSetupCollection = ServerApplication.NewComponent(_LINEITEMSETUPSMoniker, _currentUser) as ILineItemSetupCollection;
            
            
            if (lineItemSetupCollection != null)
            {
                result += lineItemSetupCollection.LoadLineItemSetup(
                                                        BillingFamily.Fee, 
                                                        LineItemSetupTypeIndicator.Master,
                                                        NullDefault.StringDefault,
                                                        NullDefault.IntDefault);
                if (result.IsSuccess)
                {
                    foreach (ILineItemSetup lineitemSetup in lineItemSetupCollection)
                    {
                        // The default "OTHER" node is skipped, compared without case. Codes
                        // already present in column 0 are not added again.
                        if (!lineitemSetup.Code.ToUpper().Equals(RateTableSetupDefaultNode.NodeName.ToUpper()))
                        {
                            // Single quotes are doubled so a code containing an apostrophe does
                            // not break the Select filter expression.
                            DataRow[] dr = p_commonSources.Select(p_commonSources.Columns[0].ColumnName + " = '" + lineitemSetup.Code.Replace("'", "''") + "'");
                            if (dr.Length < 1)
                            {
                                // Each row adds code, code and rate type, so p_commonSources must
                                // have at least three columns in that order.
                                p_commonSources.Rows.Add(new object[] { lineitemSetup.Code, lineitemSetup.Code,p_rateTableDetailState.RateType});

                            }
                        }
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, "Unable to load load LineItemSetup component in BuildNodeListForOneOffCharges().");
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to create LineItemSetup Collection component in BuildNodeListForOneOffCharges().");
            }
            return result;
        }

        #region struct ResultCodesApplet

        /// <summary>
        /// Result code definitions returned by Applets.
        /// <seealso cref="Result"/>
        /// </summary>
        public struct ResultCodesApplet
        {
            #region NULLComponent
            /// <summary>
            /// <value>0</value>
            /// Meaning: Cannot proceed with operation because the
            /// component is null
            /// 
            /// Method: Try to create the component.
            /// 
            /// Type: Error
            /// </summary>
            public const long NULLComponent = 0;
            #endregion
            #region FAILEDLoad
            /// <summary>
            /// <value>1</value>
            /// Meaning: The component could not be loaded.
            /// </summary>
            public const long FAILEDLoad = 1;
            #endregion
            #region FAILEDOperation
            /// <summary>
            /// <value>2</value>
            /// Meaning: The operation failed.
            /// </summary>
            public const long FAILEDOperation = 2;
            #endregion
            #region NOTFOUNDControl
            /// <summary>
            /// <value>3</value>
            /// Meaning: A control was not found.
            /// </summary>
            public const long NOTFOUNDControl = 3;
            #endregion
        }
        #endregion
    }
}
