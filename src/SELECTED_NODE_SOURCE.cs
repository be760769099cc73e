/*
 * A plain value type grouping the strings that identify and label one selected node with an
 * optional child component and its owner.
 */
namespace Welririx.Resources.RateTable
{
    #region Using Directives.....................................
    using System.Web.UI.WebControls;
    using System.Web.UI;
    using Welririx.Core.Business;
    using Welririx.Data;
    using Welririx.Core.Utility;
    using Welririx.UI.Utility;
    #endregion

    public struct SELECTED_NODE_SOURCE
    {
        public string Moniker;
        public string NodeSource;
        public string DisplayName;
        public string DataValue;
        /// <summary>
        /// Copying the struct copies only this reference, so every copy shares one component.
        /// </summary>
        public IComponent ChildComponent;
        public string ChildOwner;
    }
}
