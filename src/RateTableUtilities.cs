using System;
using System.ServiceModel;
using System.Xml.Serialization;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.AccessControl;
using Welririx.Core.ConfigurationNew;
using Welririx.Core.ConfigurationNew.Derived.Welririx8;

namespace Welririx.Resources.RateTable
{
    /// <summary>
    /// This class holds utility methods for the rate table maintenance
    /// </summary>
    public class RateTableUtilities
    {
        protected IAccessUser _currentUser;

        /// <summary>
        /// Constructor
        /// </summary>
        public RateTableUtilities(IAccessUser p_currentUser)
        {
            _currentUser = p_currentUser;
        }

        /// <summary>
        ///  This method returns the moniker strips the proper parts and contructed the proper owner name
        ///  for the CDR Tree
        /// </summary>
        /// <param name="p_source">string representing moniker prefix in the form -
        /// Welririx.LicenseRecord.BusinessDetail.BusinessDetailPeriodicFee </param>
        /// <returns>This method returns a string of the form
        /// -  CDR ||| LicenseRecord.BusinessDetail.BusinessDetailPeriodicFee
        /// </returns>
        public string StripProductFamily(string p_source)
        {
            Welririx8Config config = (Welririx8Config)ServerApplication.ConfigContext.GetConfig("Welririx8");
            // Only the first dotted segment is dropped, and only when the source contains
            // "Welririx" or the agency name anywhere. The text after the last dot is always
            // removed. For example, "Welririx.A.B.C" becomes "A.B". A source with no dot makes
            // Substring throw.
            if (p_source.Contains("Welririx") || p_source.Contains(config.AgencyName))
            {
                p_source = p_source.Substring(p_source.IndexOf('.') + 1);
            }
            return p_source.Substring(0, p_source.LastIndexOf("."));
        }


        /// <summary>
        /// Strips off string  from a source string
        /// </summary>
        /// <param name="p_stringToReturn">source string</param>
        /// <param name="p_stringToRemove">String to remove</param>
        /// <returns></returns>
        public Result StripSpecifiedString(ref string p_stringToReturn, string p_stringToRemove)
        {
            Result result = Result.Success;
            string strippedString = NullDefault.StringDefault;
            // Every segment equal to p_stringToRemove is dropped, not only the first. For example,
            // removing "B" from "A.B.C" gives "A.C". If all segments are removed, the empty result
            // makes Substring throw.
            string[] partnames = p_stringToReturn.Split('.');

            foreach (string namePart in partnames)
            {
                if (!namePart.Equals(p_stringToRemove))
                {
                    strippedString += namePart + ".";
                }
            }
            p_stringToReturn = strippedString.Substring(0, strippedString.LastIndexOf('.'));
            return result;
        }

        /// <summary>
        /// Sets up the ROOT NODE source to save
        /// </summary>
        /// <param name="sourceString">string representing the source in the form -
        /// Welririx.LicenseRecord.LicenseRecordFee.FeeTypeVersion._charge </param>
        /// <param name="p_rootNodeSource">p_rootNodeSource </param>
        /// <returns>string representing a sourcestring in the form
        /// -  Core.UI.Dropdown@@25:CDR.FeeTypeVersion._charge,3490,3490@@false
        /// </returns>
        public Result SetRootNodeSourceValues(ref SELECTED_NODE_SOURCE p_rootNodeSource, string p_moniker, string p_nodeSource, string p_displayName)
        {
            Result result = Result.Success;
            string tempDataValue = NullDefault.StringDefault;
            //split the nodesource
            try
            {
                // The node source needs at least two dotted segments. The last is the property
                // name and the one before it names the child. Shorter input throws, and the catch
                // turns that into an error Result.
                string[] nodeSources = p_nodeSource.Split('.');
                string propName = nodeSources[nodeSources.Length - 1];
                string lastChild = nodeSources[nodeSources.Length - 2];

                p_rootNodeSource.Moniker = p_moniker;
                p_rootNodeSource.NodeSource = p_nodeSource;
                // This must run before DisplayName and DataValue are set, because it fills
                // tempDataValue with the child component's pretty name.
                p_rootNodeSource.ChildOwner = FetchComponentOwner(ref p_rootNodeSource, ref tempDataValue, StripProductFamily(p_rootNodeSource.Moniker));
                //check for propertyname override for display Name
                p_rootNodeSource.DisplayName = p_displayName == NullDefault.StringDefault ? tempDataValue : p_displayName;
                // For example, with a pretty name "Fee" and property "_charge", DataValue becomes
                // "Fee._charge". The child segment is used only when the pretty name is empty.
                p_rootNodeSource.DataValue = (tempDataValue == NullDefault.StringDefault ? lastChild : tempDataValue) + "." + propName;
            }
            catch (Exception e)
            {
                result += new Result(this, 99999999L, ResultSeverity.Error, ServerApplication.Strings.LoadLocalString("Parsing and loading SELECTED_NODE_SOURCE failed in SplitForNodeSource()."), e);
            }

            return result;
        }


        /// <summary>
        /// This method fetches the component and sets it ni the SELECTED_NODE_SOURCE object
        /// </summary>
        /// <param name="p_rootNodeSource"></param>
        /// <param name="p_dataValue"></param>
        /// <param name="p_owner"></param>
        /// <returns></returns>
        private string FetchComponentOwner(ref SELECTED_NODE_SOURCE p_rootNodeSource, ref string p_dataValue, string p_owner)
        {
            string childOwner = p_owner;

            IComponent tempComponent = ServerApplication.NewComponent(p_rootNodeSource.Moniker, _currentUser);
            // The property path is the node source without its final segment. A null component or
            // property throws, and the caller's catch reports it.
            p_rootNodeSource.ChildComponent = (IComponent)tempComponent.GetProperty(p_rootNodeSource.NodeSource.Substring(0,p_rootNodeSource.NodeSource.LastIndexOf('.')));
            p_dataValue = p_rootNodeSource.ChildComponent.PrettyName;

            string tempOwner = StripProductFamily(p_rootNodeSource.ChildComponent.MonikerName);
            // The owner switches to the child's own stripped moniker only when it differs from the
            // parent's.
            if (tempOwner != p_owner)
            {
                childOwner = tempOwner;
            }
            return childOwner;
        }

        /// <summary>
        /// This method checks the specified Rate code to see if it is CDR (also checks for extra codes)
        /// </summary>
        /// <param name="p_codeType"></param>
        /// <returns></returns>
        /// 
        public bool CheckRootNodeCDR(RateCodeType p_codeType)
        {
            // Only the seven CDR module types listed return true. Every other code type returns
            // false.
            bool result = false;
            switch (p_codeType)
            {
                case RateCodeType.BuildingPermit:
                case RateCodeType.CodeEnforcement:
                case RateCodeType.License:
                case RateCodeType.Planning:
                case RateCodeType.Project:
                case RateCodeType.TradeLicense:
                case RateCodeType.Use:
                    {
                        result = true;
                        break;
                    }
            }

            return result;
        }
    }
}
