namespace Welririx.Resources.RateTable
{
    /// <summary>
    /// Structure to hold RateTableSetup Default Node Name
    /// </summary>
    public struct RateTableSetupDefaultNode
    {
        #region NodeName declaration
        //-------------------------------
        /// <summary>
        /// The Node Name for the tree view
        /// </summary>
        public static string NodeName = "OTHER";
        #endregion
        #region IsChildrenAllowed declaration
        //-------------------------------
        /// <summary>
        /// hold the default value for IsChildrenAllowed for the tree view
        /// </summary>
        public static bool IsChildrenAllowed = true;
        #endregion
        #region IsModificationAllowed declaration
        //-------------------------------
        /// <summary>
        /// hold the default value for IsModificationAllowed for the tree view
        /// </summary>
        public static bool IsModificationAllowed = true;
        #endregion
        #region IsRemovalAllowed declaration
        //-------------------------------
        /// <summary>
        /// hold the default value for IsRemovalAllowed for the tree view
        /// </summary>
        public static bool IsRemovalAllowed = true;
        #endregion
        #region IsCloningAllowed declaration
        //-------------------------------
        /// <summary>
        /// hold the default value for IsCloningAllowed for the tree view
        /// </summary>
        public static bool IsCloningAllowed = false;
        #endregion
        #region IsEffectiveDateAllowed declaration
        //-------------------------------
        /// <summary>
        /// hold the default value for IsEffectiveDateAllowed for the tree view
        /// </summary>
        public static bool IsEffectiveDateAllowed = false;
        #endregion
    }
}
