using System;

namespace Welririx.Resources.RateTable
{
	/// <summary>
	/// Applet for maintaining rate table details in a tree.
	/// </summary>
	public partial class ManageRateTableDetailApplet : Welririx.UI.Web.VisualApplet
	{
		/// <summary>
		/// Sets RateTableDetails Component as selected and attempts to clear.
		/// </summary>
		/// <returns>Returns success, or failure w/ messages indicating why action failed.</returns>
		public Welririx.Core.Result OnClickCancelNodeInformation()
		{
			Welririx.Core.Result result = Welririx.Core.Result.Success;
			// The detail component is taken from the applet's component list, not created fresh,
			// so clearing it discards the edits held for the node being shown.
			IRateTableDetail rateTableDetail = this.CompList.GetByID(_RATETABLEDETAIL) as IRateTableDetail;
			if (rateTableDetail != null)
			{
				result += rateTableDetail.Clear();
				if (result.IsSuccess)
				{
					// Group name is reset before the page swap so later lookups in the component
					// list resolve against the root group rather than the detail group that was
					// active.
					this.CurrentGroupName = GroupName.Root;	//applicable only to RateTableDetail component list, so set back to root
					result += SwapPageInContainer(_RATETABLEDETAILBLANKPage);
				}
				if (result.IsSuccess)
				{
					// Resetting the mode to NONE tells ShowWarningMessage that no edit is in
					// progress, so the next node change goes straight to SelectNode without a
					// prompt.
					this.SaveStateValue(_SVActiveContextMenuMode, RateTableMode.NONE);
					result += ChangeButtonState(true, true);
				}
			}
			else
			{
				result += new Welririx.Core.Result(this, ResultCodesApplet.NULLComponent, Welririx.Core.ResultSeverity.Error, "Could not retrieve the RateTableDetail component from CompList in OnClickCancelNodeInformation().");
			}
			return result;
		}

		/// <summary>
		/// Set to appropriate context menu mode.
		/// </summary>
		/// <param name="p_parameters">A single indicator of whether to proceed w/o saving.</param>
		/// <returns>Returns success, or failure w/ messages indicating why action failed.</returns>
		public Welririx.Core.Result OnChangeNodeWithoutSave(params object[] p_parameters)
		{
			Welririx.Core.Result result = Welririx.Core.Result.Success;
			// Only an exact, case-sensitive "Yes" proceeds; "No", "Cancel", null or an empty
			// parameter list leave the mode and the selection unchanged.
			if (p_parameters != null && p_parameters.Length > 0 && Welririx.Core.Converter.CastToString(p_parameters[0]).Equals("Yes"))
			{
				// The mode is cleared before SelectNode so the selection does not trigger the
				// unsaved-changes warning again.
				this.SaveStateValue(_SVActiveContextMenuMode, RateTableMode.NONE);
				result += this.SelectNode();
			}
			return result;
		}

		/// <summary>
		/// Sets RateTableDetails Component as selected and attempts to clone.
		/// </summary>
		/// <param name="p_rateTableDetail">The current RateTableDetail component.</param>
		/// <returns>Returns success, or failure w/ messages indicating why action failed.</returns>
		private Welririx.Core.Result CloneRateTableDetail(IRateTableDetail p_rateTableDetail)
		{
			Welririx.Core.Result result = Welririx.Core.Result.Success;
			if (result.IsSuccess)
			{
				// Code 6755988 may accompany a successful clone, so it is checked only after the
				// success test and only produces an informational message.
				result += p_rateTableDetail.CloneNodeAndSortTree(false, RateTableSetupDefaultNode.NodeName);
				if (result.IsSuccess)
				{
					if (result.HasCode(6755988L))
					{
						this.DisplayMessage("SomeDetailsOmitted", Welririx.Core.Business.NullDefault.StringDefault);
					}
					// Selection moves to the parent of the cloned detail, identified by its branch
					// key, setup key and code type, so the tree shows the new sibling.
					result += this.SetDetailParentAsSelected(p_rateTableDetail.Branch.RateTableDetailKey, p_rateTableDetail.RateTableSetup.RateTableSetupKey, p_rateTableDetail.RateTableSetup.RateCode.CodeType.ToString());
				}
				else
				{
					result += new Welririx.Core.Result(this, ResultCodesApplet.FAILEDOperation, Welririx.Core.ResultSeverity.Error, "Cound not clone the RateTableDetail node in OnClickContextMenuCloneRateTableDetails().");
				}
				if (result.IsSuccess)
				{
					result += this.ChangeButtonState(true, true);
				}
			}
			return result;
		}

		/// <summary>
		/// Populate the image paths for areas that need it.
		/// </summary>
		/// <returns>Returns success, or failure w/ messages indicating why action failed.</returns>
		private Welririx.Core.Result PopulateImagePaths()
		{
			Welririx.Core.Result result = Welririx.Core.Result.Success;
			try
			{
				// This path is built but not used below; the dictionaries store image names only,
				// and the full path is presumably resolved by GetRootImagePath and
				// GetTierImagePath.
				string RateTableImagePath = base.Page.ImagePath + "Resource/RateTable/";

				// Dictionary.Add throws on a duplicate key, so calling this method twice on the
				// same dictionaries lands in the catch and returns an error result.
				_rootNodeImages.Add(RateCodeType.None, "none");
				_rootNodeImages.Add(RateCodeType.ServiceBasedCharge, "none");
				_rootNodeImages.Add(RateCodeType.OneOffCharge, "none");
				_rootNodeImages.Add(RateCodeType.BuildingPermit, "none");
				_rootNodeImages.Add(RateCodeType.CodeEnforcement, "none");
				_rootNodeImages.Add(RateCodeType.License, "none");
				_rootNodeImages.Add(RateCodeType.Planning, "none");
				_rootNodeImages.Add(RateCodeType.Project, "none");
				_rootNodeImages.Add(RateCodeType.TradeLicense, "none");
				_rootNodeImages.Add(RateCodeType.Use, "none");
				this.SaveStateValue(_SVrootNodeImages, _rootNodeImages);

				// NONE has no category image because AddRootNodes never creates a node for NONE.
				_categoryNodeImages.Add(RateCodeType.ServiceBasedCharge, "folder");
				_categoryNodeImages.Add(RateCodeType.OneOffCharge, "folder");
				_categoryNodeImages.Add(RateCodeType.BuildingPermit, "folder");
				_categoryNodeImages.Add(RateCodeType.CodeEnforcement, "folder");
				_categoryNodeImages.Add(RateCodeType.License, "folder");
				_categoryNodeImages.Add(RateCodeType.Planning, "folder");
				_categoryNodeImages.Add(RateCodeType.Project, "folder");
				_categoryNodeImages.Add(RateCodeType.TradeLicense, "folder");
				_categoryNodeImages.Add(RateCodeType.Use, "folder");
				this.SaveStateValue(_SVcategoryNodeImages, _categoryNodeImages);

				// Only Code, Table and Detail tiers have images; Root and Category images come
				// from the per-type dictionaries above.
				_tierNodeImages.Add(GroupName.Code, "multipage");
				_tierNodeImages.Add(GroupName.Table, "page");
				_tierNodeImages.Add(GroupName.Detail, "none");
				this.SaveStateValue(_SVtierNodeImages, _tierNodeImages);
			}
			catch (Exception e)
			{				
				result += new Welririx.Core.Result(this, ResultCodesApplet.FAILEDOperation, Welririx.Core.ResultSeverity.Error, Welririx.Core.ServerApplication.Strings.LoadLocalString("Failed to populate images in PopulateImagePaths()."), e);
			}
			return result;
		}

		/// <summary>
		/// Populate the method signatures for formula types
		/// </summary>
		/// <returns>Returns success, or failure w/ messages indicating why action failed.</returns>
		private Welririx.Core.Result PopulateMethodSignatures()
		{
			Welririx.Core.Result result = Welririx.Core.Result.Success;
			try
			{
				// Each formula name is keyed by rate code type; a type missing here has no formula
				// signature, and NONE is intentionally absent.
				methodSigs.Add(RateCodeType.ServiceBasedCharge, "RateTableAccountServiceFormula");
				methodSigs.Add(RateCodeType.OneOffCharge, "RateTableAccountFormula");
				methodSigs.Add(RateCodeType.BuildingPermit, "RateTableBuildingFormula");
				methodSigs.Add(RateCodeType.CodeEnforcement, "RateTableCaseFormula");
				methodSigs.Add(RateCodeType.License, "RateTableLicenseFormula");
				methodSigs.Add(RateCodeType.Planning, "RateTablePlanningFormula");
				methodSigs.Add(RateCodeType.Project, "RateTableProjectFormula");
				methodSigs.Add(RateCodeType.TradeLicense, "RateTableTradeLicenseFormula");
				methodSigs.Add(RateCodeType.Use, "RateTableUseFormula");
				this.SaveStateValue(_SVmethodSignatures, methodSigs);
			}
			catch (Exception e)
			{
				result += new Welririx.Core.Result(this, ResultCodesApplet.FAILEDOperation, Welririx.Core.ResultSeverity.Error, Welririx.Core.ServerApplication.Strings.LoadLocalString("Failed to populate images in PopulateImagePaths()."), e);
			}
			return result;
		}

		/// <summary>
		/// Populate the tree with a root node for each licensed rate code type.
		/// </summary>
		/// <returns>Returns success, or failure w/ messages indicating why action failed.</returns>
		private Welririx.Core.Result AddRootNodes()
		{
			Welririx.Core.Result result = Welririx.Core.Result.Success;
			string currentImagePath = Welririx.Core.Business.NullDefault.StringDefault;
			Welririx.Core.Configuration.EnumerationUtil enumUtil = Welririx.Core.ServerApplication.EnumerationsConfig.GetEnumerationUtil(typeof(RateCodeType));

			// The enumeration utility supplies the configured order of types, which becomes the
			// order of the root nodes.
			foreach (RateCodeType codeType in enumUtil)
			{
				if (!codeType.Equals(RateCodeType.None))
				{
					string currentNodeName = enumUtil.GetDisplayText(codeType);
					currentImagePath = this.GetRootImagePath(codeType);

					// The billing and CDR license checks are independent, so a user holding both
					// sees branches from each group; each type is added at most once because each
					// matches one branch.
					if (base.CurrentUser.HasLicense(_BILLINGLicense))
					{
						// Account service needs the utility license on top of billing, while plain
						// accounts need billing alone.
						if (codeType.Equals(RateCodeType.ServiceBasedCharge) && base.CurrentUser.HasLicense(_UTILITYLicense))
						{
							result += this.AddRootNode(codeType.ToString(), currentNodeName, currentImagePath);
						}
						else if (codeType.Equals(RateCodeType.OneOffCharge))
						{
							result += this.AddRootNode(codeType.ToString(), currentNodeName, currentImagePath);
						}
					}
					// Every permit-style type needs CDR plus its own module license; a type
					// failing its module check is skipped without an error.
					if (base.CurrentUser.HasLicense(_CDRLicense))
					{
						if (codeType.Equals(RateCodeType.BuildingPermit) && base.CurrentUser.HasLicense(_BUILDINGLicense))
						{
							result += this.AddRootNode(codeType.ToString(), currentNodeName, currentImagePath);
						}
						else if (codeType.Equals(RateCodeType.CodeEnforcement) && base.CurrentUser.HasLicense(_CODELicense))
						{
							result += this.AddRootNode(codeType.ToString(), currentNodeName, currentImagePath);
						}
						else if (codeType.Equals(RateCodeType.License) && base.CurrentUser.HasLicense(_LICENSELicense))
						{
							result += this.AddRootNode(codeType.ToString(), currentNodeName, currentImagePath);
						}
						else if (codeType.Equals(RateCodeType.Planning) && base.CurrentUser.HasLicense(_PLANNINGLicense))
						{
							result += this.AddRootNode(codeType.ToString(), currentNodeName, currentImagePath);
						}
						else if (codeType.Equals(RateCodeType.Project) && base.CurrentUser.HasLicense(_PROJECTLicense))
						{
							result += this.AddRootNode(codeType.ToString(), currentNodeName, currentImagePath);
						}
						else if (codeType.Equals(RateCodeType.TradeLicense) && base.CurrentUser.HasLicense(_TRADELicense))
						{
							result += this.AddRootNode(codeType.ToString(), currentNodeName, currentImagePath);
						}
						else if (codeType.Equals(RateCodeType.Use) && base.CurrentUser.HasLicense(_USELicense))
						{
							result += this.AddRootNode(codeType.ToString(), currentNodeName, currentImagePath);
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Populate the tree with a root node.
		/// </summary>
		/// <param name="p_nodeID">The node id for the root node</param>
		/// <param name="p_nodeName">The node name</param>
		/// <param name="p_imagePath">The node image path</param>
		/// <returns>Returns success, or failure w/ messages indicating why action failed.</returns>
		private Welririx.Core.Result AddRootNode(string p_nodeID, string p_nodeName, string p_imagePath)
		{
			Welririx.Core.Result result = Welririx.Core.Result.Success;
			bool hasChildren = Welririx.Core.Business.NullDefault.BoolDefault;
			// Node IDs follow "Type_Group_Key"; the root uses key 1, e.g. "CASE_Root_1", which
			// TreeNodeParse later splits back into type, group and key.
			string rootNodeID = p_nodeID + "_" + GroupName.Root.ToString() + "_" + _ROOTNODEKey;

			// p_nodeID must be the enum name itself, since it is parsed back to RateCodeType;
			// Enum.Parse throws on any other text.
			result += this.CheckForChildCategories((RateCodeType)System.Enum.Parse(typeof(RateCodeType),p_nodeID), out hasChildren);
			if (result.IsSuccess)
			{
				// The child flag lets the tree show an expander without loading children until the
				// node is opened.
				result += this.TreeNodeAdd(GroupName.Root.ToString(), rootNodeID, p_nodeName, p_imagePath, hasChildren);
			}
			if (result.IsSuccess)
			{
				result += this.ContextMenuAddRootNode(rootNodeID);
			}
			return result;
		}

		/// <summary>
		/// Determine if the specified root node has children.
		/// </summary>
		/// <param name="p_codeType">The current rate code type being iterated over.</param>
		/// <param name="p_hasChildren">Reference to a bool which is true if there are RateCodeCategory or RateCode children of the root node RateCodeType</param>
		/// <returns>Returns success, or failure w/ messages indicating why action failed.</returns>
		private Welririx.Core.Result CheckForChildCategories(RateCodeType p_codeType, out bool p_hasChildren)
		{
			Welririx.Core.Result result = Welririx.Core.Result.Success;
			bool hasChildren = Welririx.Core.Business.NullDefault.BoolDefault;
			IRateCodeCategory currentComponent = Welririx.Core.ServerApplication.NewComponent(_RATECODECATEGORYMoniker, this.CurrentUser) as IRateCodeCategory;

			if (currentComponent != null)
			{
				result += currentComponent.CheckForChildren(p_codeType, ref hasChildren);
				// Rate codes are queried only when no child categories exist, which spares a
				// second lookup in the common case.
				if (result.IsSuccess && !hasChildren)
				{
					result += this.CheckForChildRateCodes(p_codeType, out hasChildren);
				}
			}
			else
			{
				result += new Welririx.Core.Result(this, ResultCodesApplet.NULLComponent, Welririx.Core.ResultSeverity.Error, "NULL Component RateCodeCategory found in CheckForRootNodeChildren().");
			}
			// The out value is assigned on every path, so it stays false when the component cannot
			// be created.
			p_hasChildren = hasChildren;
			return result;
		}

		/// <summary>
		/// Determine if the specified root node has children.
		/// </summary>
		/// <param name="p_codeType">The current rate code type being iterated over.</param>
		/// <param name="p_hasChildren">Reference to a bool which is true if there are RateCodeCategory or RateCode children of the root node RateCodeType</param>
		/// <returns>Returns success, or failure w/ messages indicating why action failed.</returns>
		private Welririx.Core.Result CheckForChildRateCodes(RateCodeType p_codeType, out bool p_hasChildren)
		{
			Welririx.Core.Result result = Welririx.Core.Result.Success;
			bool hasChildren = Welririx.Core.Business.NullDefault.BoolDefault;
			IRateCode currentComponent = Welririx.Core.ServerApplication.NewComponent(_RATECODEMoniker, this.CurrentUser) as IRateCode;

			if (currentComponent != null)
			{
				result += currentComponent.CheckForChildren(p_codeType, ref hasChildren);
			}
			else
			{
				result += new Welririx.Core.Result(this, ResultCodesApplet.NULLComponent, Welririx.Core.ResultSeverity.Error, "NULL Component RateCode found in CheckForRootNodeRateCodes().");
			}
			p_hasChildren = hasChildren;
			return result;
		}

		/// <summary>
		/// Load all the children for the selected node
		/// </summary>
		/// <returns>Returns success, or failure w/ messages indicating why action failed.</returns>
		private Welririx.Core.Result LoadChildrenForNode()
		{
			Welririx.Core.Result result = Welririx.Core.Result.Success;
			RateTableKeys rtkeys = new RateTableKeys();

			result += this.TreeNodeParse(out rtkeys);
			if (result.IsSuccess)
			{
				// Enum.Parse throws if the parsed group text is not a GroupName name; unknown but
				// valid groups fall to the detail loader.
				switch ((GroupName)System.Enum.Parse(typeof(GroupName), rtkeys.NODEGroup))
				{
					// A root node reuses the category loader with its own key 1, so root and
					// category children are loaded in the same way.
					case GroupName.Root:
						result += this.LoadChildForRateCodeCategory(rtkeys.NODEKey, rtkeys.NODERoot);
						break;
					case GroupName.Category:
						result += this.LoadChildForRateCodeCategory(rtkeys.NODEKey, rtkeys.NODERoot);
						break;
					case GroupName.Code:
						result += this.LoadChildForRateCode(rtkeys.NODEKey);
						break;
					case GroupName.Table:
						result += this.LoadChildForRateTableSetup(rtkeys.NODEKey);
						break;
					case GroupName.Detail:
					default:
						result += this.LoadChildForRateTableDetail(rtkeys.NODEKey);
						break;
				}
			}
			return result;
		}

		/// <summary>
		/// Load the children of the selected rate code category.
		/// </summary>
		/// <param name="p_rateCodeCategoryKey">The RateCodeCategoryKey of the specified node.</param>
		/// <param name="p_rateCodeType">The rate code type which is currently being iterated over.</param>
		/// <returns>Returns success, or failure w/ messages indicating why action failed.</returns>
		private Welririx.Core.Result LoadChildForRateCodeCategory(int p_rateCodeCategoryKey, string p_rateCodeType)
		{
			Welririx.Core.Result result = Welririx.Core.Result.Success;
			IRateCodeCategoryCollection loadCategoryCollection = Welririx.Core.ServerApplication.NewComponent(_RATECODECATEGORYSMoniker, this.CurrentUser) as IRateCodeCategoryCollection;

			if (loadCategoryCollection != null)
			{
				result += loadCategoryCollection.LoadRateCodeCategories((RateCodeType)Enum.Parse(typeof(RateCodeType), p_rateCodeType) , p_rateCodeCategoryKey);
				if (result.IsSuccess)
				{
					if (loadCategoryCollection.Count > Welririx.Core.Business.NullDefault.IntDefault)
					{
						foreach (IRateCodeCategory category in loadCategoryCollection)
						{
							result += this.AddRateCodeCategoryNode(category);
						}
					}						
					// Rate codes are added after the categories under the same parent, so
					// sub-categories appear above codes.
					result += this.AddRateCodeNodes((RateCodeType)Enum.Parse(typeof(RateCodeType), p_rateCodeType), p_rateCodeCategoryKey);
				}
				else
				{
					result += new Welririx.Core.Result(this, ResultCodesApplet.FAILEDLoad, Welririx.Core.ResultSeverity.Error, "Unable to load RateCode Collection component in LoadChildForRateCodeCategory().");
				}
			}
			else
			{
				result += new Welririx.Core.Result(this, ResultCodesApplet.NULLComponent, Welririx.Core.ResultSeverity.Error, "Unable to create RateCode Collection component in LoadChildForRateCodeCategory().");
			}
			return result;
		}

		/// <summary>
		/// Load the children for the specified rate code.
		/// </summary>
		/// <param name="p_iRateCodeKey">The current RateCodeKey.</param>
		/// <returns>Returns success, or failure w/ messages indicating why action failed.</returns>
		private Welririx.Core.Result LoadChildForRateCode(int p_iRateCodeKey)
		{
			Welririx.Core.Result result = Welririx.Core.Result.Success;
			IRateTableSetupCollection loadTableSetupCollection = Welririx.Core.ServerApplication.NewComponent(_RATETABLESETUPSMoniker, this.CurrentUser) as IRateTableSetupCollection;

			if (loadTableSetupCollection != null)
			{
				loadTableSetupCollection.RateCode = p_iRateCodeKey;
				result += loadTableSetupCollection.Load();
				if (result.IsSuccess)
				{
					foreach (IRateTableSetup rateTableSetup in loadTableSetupCollection)
					{
						result += AddRateTableSetupNode(rateTableSetup);
					}					
				}
				else
				{
					result += new Welririx.Core.Result(this, ResultCodesApplet.FAILEDLoad, Welririx.Core.ResultSeverity.Error, "Unable to load RateTableSetup Collection component in LoadChildForRateCode().");
				}
			}
			else
			{
				result += new Welririx.Core.Result(this, ResultCodesApplet.NULLComponent, Welririx.Core.ResultSeverity.Error, "Unable to create RateTableSetup Collection component in LoadChildForRateCode().");
			}
			return result;
		}

		/// <summary>
		/// Load the children for the specified rate table setup.
		/// </summary>
		/// <param name="p_rateTableSetupKey">The RateTableKey.</param>
		/// <returns>Returns success, or failure w/ messages indicating why action failed.</returns>
		private Welririx.Core.Result LoadChildForRateTableSetup(int p_rateTableSetupKey)
		{
			Welririx.Core.Result result = Welririx.Core.Result.Success;
			IRateTableDetailCollection loadDetailCollection = NewComponent(_RATETABLEDETAILSMoniker, this.CurrentUser) as IRateTableDetailCollection;
			
			if (loadDetailCollection != null)
			{
				// Branch key 1 selects the top-level details of the setup, matching the root key
				// used elsewhere.
				result += loadDetailCollection.LoadParentRateTableDetails(p_rateTableSetupKey, _ROOTNODEKey);
				if (result.IsSuccess)
				{
					if (loadDetailCollection.Count > 0)
					{
						foreach (IRateTableDetail rateTableDetail in loadDetailCollection)
						{
							// Each detail receives the total sibling count, which the context menu
							// uses when building its options.
							result += AddRateTableDetailNode(rateTableDetail, loadDetailCollection.Count);
						}
					}
				}
				else
				{
					result += new Welririx.Core.Result(this, ResultCodesApplet.FAILEDLoad, Welririx.Core.ResultSeverity.Error, "Unable to load RateTableDetailCollection in LoadChildForRateTableSetup().");
				}
			}
			else
			{
				result += new Welririx.Core.Result(this, ResultCodesApplet.NULLComponent, Welririx.Core.ResultSeverity.Error, "Unable to create RateTableDetailCollection component in LoadChildForRateTableSetup().");
			}
			return result;
		}

		/// <summary>
		/// Load the children for the specified rate table detail
		/// </summary>
		/// <param name="p_rateTableDetailKey">The RateTableDetailKey.</param>
		/// <returns>Returns success, or failure w/ messages indicating why action failed.</returns>
		private Welririx.Core.Result LoadChildForRateTableDetail(int p_rateTableDetailKey)
		{
			Welririx.Core.Result result = Welririx.Core.Result.Success;
			IRateTableDetail loadTableDetail = NewComponent(_RATETABLEDETAILMoniker, this.CurrentUser) as IRateTableDetail;
			IRateTableDetailCollection loadDetailCollection = NewComponent(_RATETABLEDETAILSMoniker, this.CurrentUser) as IRateTableDetailCollection;

			if (loadDetailCollection != null && loadTableDetail != null)
			{
				loadTableDetail.RateTableDetailKey = p_rateTableDetailKey;
				result += loadTableDetail.LoadByKey();
				// A missing detail is reported as a load failure even when the load itself
				// succeeded.
				if (result.IsSuccess && !result.IsNoDataFound)
				{
					// Children of a detail are the details of the same setup whose branch is this
					// detail's key.
					result += loadDetailCollection.LoadParentRateTableDetails(loadTableDetail.RateTableSetup.RateTableSetupKey, loadTableDetail.RateTableDetailKey);
					if (result.IsSuccess && loadDetailCollection.Count > 0)
					{
						foreach (IRateTableDetail rateTableDetail in loadDetailCollection)
						{
							result += AddRateTableDetailNode(rateTableDetail, loadDetailCollection.Count);
						}
					}
				}
				else
				{
					result += new Welririx.Core.Result(this, ResultCodesApplet.FAILEDLoad, Welririx.Core.ResultSeverity.Error, "Unable to load RateTableDetailCollection in LoadChildForRateTableDetail().");
				}
			}
			else
			{
				result += new Welririx.Core.Result(this, ResultCodesApplet.NULLComponent, Welririx.Core.ResultSeverity.Error, "Unable to create RateTableDetailCollection component in LoadChildForRateTableDetail().");
			}
			return result;
		}

		/// <summary>
		/// Add the child node for the rate table stup.
		/// </summary>
		/// <param name="p_rateTableSetup">The current RateTableSetup.</param>
		/// <returns>Returns success, or failure w/ messages indicating why action failed.</returns>
		private Welririx.Core.Result AddRateTableSetupNode(IRateTableSetup p_rateTableSetup)
		{
			Welririx.Core.Result result = Welririx.Core.Result.Success;
			// Setup node IDs use the setup key, e.g. "CASE_Table_42", so the tier is recoverable
			// from the ID alone.
			string setupNodeID = p_rateTableSetup.RateCode.CodeType + "_" + GroupName.Table.ToString() + "_" + p_rateTableSetup.RateTableSetupKey;
			string nodeName = p_rateTableSetup.RateCode.RateCode;

			// The date suffix is omitted when the effective date holds the null default.
			if (p_rateTableSetup.EffectiveDate != Welririx.Core.Business.NullDefault.DateTimeDefault)
			{
				nodeName += " ( " + p_rateTableSetup.EffectiveDate.ToShortDateString() + " )";
			}
			result += TreeNodeAdd(_selectedNodeID, setupNodeID, nodeName, GetTierImagePath(GroupName.Table), p_rateTableSetup.RateTableDetails.Count >= 1);
			if (result.IsSuccess)
			{
				string currentNodeSource = Welririx.Core.Business.NullDefault.StringDefault;
				// Node source is taken from the first top-level detail; with no details it stays
				// the default string.
				result += this.GetRateTableDetailNodeSource(p_rateTableSetup.RateTableSetupKey, _ROOTNODEKey, out currentNodeSource);
				if (result.IsSuccess)
				{
					result += ContextMenuAddRateTableSetup(setupNodeID, p_rateTableSetup.RateCode.RateCode, currentNodeSource);
				}
			}
			else
			{
				result += new Welririx.Core.Result(this, ResultCodesApplet.FAILEDOperation, Welririx.Core.ResultSeverity.Error, "Unable to create tree node in LoadRateCodeAndRateTableSetupChildNodes().");
			}
			return result;
		}

		/// <summary>
		/// Populate the node source for a selected rate table detail
		/// </summary>
		/// <param name="p_rateTableSetupKey">The RateTableKey.</param>
		/// <param name="p_branchKey">The Branch key of the rate table detail.</param>
		/// <param name="p_displayNodeSource">The node source for the RateTableDetail.</param>
		/// <returns>Returns success, or failure w/ messages indicating why action failed.</returns>
		private Welririx.Core.Result GetRateTableDetailNodeSource(int p_rateTableSetupKey, int p_branchKey, out string p_displayNodeSource)
		{
			Welririx.Core.Result result = Welririx.Core.Result.Success;
			string displayNodeSource = Welririx.Core.Business.NullDefault.StringDefault;
			IRateTableDetailCollection loadDetailCollection = NewComponent(_RATETABLEDETAILSMoniker, this.CurrentUser) as IRateTableDetailCollection;

			if (loadDetailCollection != null)
			{
				result += loadDetailCollection.LoadParentRateTableDetails(p_rateTableSetupKey, p_branchKey);
				if (result.IsSuccess)
				{
					if (loadDetailCollection.Count > 0)
					{
						result += this.GetDisplayNodeSource(((IRateTableDetail)loadDetailCollection[0]).NodeSource, ref displayNodeSource);
					}
				}
				else
				{
					result += new Welririx.Core.Result(this, ResultCodesApplet.FAILEDLoad, Welririx.Core.ResultSeverity.Error, "Unable to load RateTableDetailCollection in GetRateTableDetailNodeSource().");
				}
			}
			else
			{
				result += new Welririx.Core.Result(this, ResultCodesApplet.NULLComponent, Welririx.Core.ResultSeverity.Error, "Unable to create RateTableDetailCollection component in GetRateTableDetailNodeSource().");
			}
			p_displayNodeSource = displayNodeSource;
			return result;
		}

		/// <summary>
		/// Split the node source for display in the tree
		/// </summary>
		/// <param name="p_nodeSource">The original node source.</param>
		/// <param name="p_displaySource">The node source for display in tree.</param>
		/// <returns>Returns success, or failure w/ messages indicating why action failed.</returns>
		private Welririx.Core.Result GetDisplayNodeSource(string p_nodeSource, ref string p_displaySource)
		{
			Welririx.Core.Result result = Welririx.Core.Result.Success;
			// Only the last two dot-separated parts are shown, e.g. "Fees.Permit.Area" becomes
			// "Permit Area"; text with no dot is shown whole.
			string[] splitNodeSource = p_nodeSource.Split('.');
			int sourceElements = splitNodeSource.Length;

			if (sourceElements > 1)
			{
				p_displaySource = splitNodeSource[sourceElements - 2] + " " + splitNodeSource[sourceElements - 1];
			}
			else
			{
				p_displaySource = splitNodeSource[sourceElements - 1];
			}
			return result;
		}

		/// <summary>
		/// Add the node for the rate table detail.
		/// </summary>
		/// <param name="p_rateTableDetail">The current RateTableDetail.</param>
		/// <param name="p_siblingsCount">the number of siblings for the current node.</param>
		/// <returns>Returns success, or failure w/ messages indicating why action failed.</returns>
		private Welririx.Core.Result AddRateTableDetailNode(IRateTableDetail p_rateTableDetail, int p_siblingsCount)
		{
			Welririx.Core.Result result = Welririx.Core.Result.Success;
			bool hasChildren = Welririx.Core.Business.NullDefault.BoolDefault;
			string detailNodeID = p_rateTableDetail.RateTableSetup.RateCode.CodeType + "_" + GroupName.Detail.ToString() + "_" + p_rateTableDetail.RateTableDetailKey;
			string nodeName = p_rateTableDetail.NodeName;
			
			// Recurring details show a month/day range and need both dates set; otherwise the name
			// is left without dates.
			if (p_rateTableDetail.IsRecurring)
			{
				if (p_rateTableDetail.EffectiveDate != Welririx.Core.Business.NullDefault.DateTimeDefault && p_rateTableDetail.EffectiveToDate != Welririx.Core.Business.NullDefault.DateTimeDefault)
				{
					string effectiveDatesText = Welririx.Core.Business.NullDefault.StringDefault;
					result += BuildRecurringNodeDateRangeText(p_rateTableDetail.EffectiveDate, p_rateTableDetail.EffectiveToDate, out effectiveDatesText);
					if (result.IsSuccess)
					{
						nodeName += effectiveDatesText;
					}
				}
			}
			else
			{
				// For range values the node source replaces the name as the label.
				if (p_rateTableDetail.RangeValue)
				{
					nodeName = p_rateTableDetail.NodeSource;
				}
				if (p_rateTableDetail.EffectiveDate != Welririx.Core.Business.NullDefault.DateTimeDefault)
				{
					nodeName += " ( " + p_rateTableDetail.EffectiveDate.ToShortDateString() + " )";
				}
			}
			result += p_rateTableDetail.CheckForChildren(p_rateTableDetail.RateTableSetup.RateTableSetupKey, p_rateTableDetail.RateTableDetailKey, ref hasChildren);
			if (result.IsSuccess)
			{
				string displayNodeSource = Welririx.Core.Business.NullDefault.StringDefault;
				result += this.TreeNodeAdd(_selectedNodeID, detailNodeID, nodeName, GetTierImagePath(GroupName.Detail), hasChildren);
				// Node source is looked up only when children exist, because it is read from the
				// first child detail.
				if (hasChildren)
				{
					result += GetRateTableDetailNodeSource(p_rateTableDetail.RateTableSetup.RateTableSetupKey, p_rateTableDetail.RateTableDetailKey, out displayNodeSource);
				}
				if (result.IsSuccess)
				{
					result += this.ContextMenuAddRateTableDetail(detailNodeID, nodeName, p_rateTableDetail.NodeSource, p_siblingsCount, displayNodeSource, p_rateTableDetail.RateTableSetup.RateCode.CodeType, p_rateTableDetail.RangeValue);
				}
				else
				{
					result += new Welririx.Core.Result(this, ResultCodesApplet.FAILEDOperation, Welririx.Core.ResultSeverity.Error, "Unable to create tree node in AddRateTableDetailNode().");
				}
			}
			return result;
		}

		/// <summary>
		/// Build Meaningful Display Text for Recurring Effective Date Ranges
		/// </summary>
		/// <param name="p_dEffectiveDate">the Effective Date</param>
		/// <param name="p_dEffectiveToDate">the Effective To Date</param>
		/// <param name="p_sEffectiveDateRangeText">the effective date range text to display in the tree</param>
		/// <returns>Returns success, or failure w/ messages indicating why action failed.</returns>
		private Welririx.Core.Result BuildRecurringNodeDateRangeText(DateTime p_dEffectiveDate, DateTime p_dEffectiveToDate, out string p_sEffectiveDateRangeText)
		{
			Welririx.Core.Result result = Welririx.Core.Result.Success;
			p_sEffectiveDateRangeText = Welririx.Core.Business.NullDefault.StringDefault;
			string sEffectiveDateMonthDayText = Welririx.Core.Business.NullDefault.StringDefault;
			string sEffectiveToDateMonthDayText = Welririx.Core.Business.NullDefault.StringDefault;
			AppletUtilities oAppletUtil = new AppletUtilities();

			//Get the day and month for the Effective Date Text
			result += oAppletUtil.ConvertDateToMonthDayText(p_dEffectiveDate, out sEffectiveDateMonthDayText);
			if (result.IsSuccess)
			{
				//Get the day and month for the Effective To Date Text
				result += oAppletUtil.ConvertDateToMonthDayText(p_dEffectiveToDate, out sEffectiveToDateMonthDayText);
			}
			if (result.IsSuccess)
			{
				//Return the constructed text
				p_sEffectiveDateRangeText = " ( " + sEffectiveDateMonthDayText + " ) - ( " + sEffectiveToDateMonthDayText + " )";
			}
			return result;
		}

		/// <summary>
		/// Convert text day and month into a date
		/// </summary>
		/// <param name="p_objAppletUtil">the applet utility object to convert with</param>
		/// <param name="p_sMonthDayText">the text to convert - must be in the MM/dd format</param>
		/// <returns>Returns success, or failure w/ messages indicating why action failed.</returns>
		private Welririx.Core.Result ConvertMonthDayTextToDate(ref AppletUtilities p_objAppletUtil, string p_sMonthDayText, out DateTime p_dFormattedDate)
		{
			Welririx.Core.Result voResult = Welririx.Core.Result.Success;
			p_dFormattedDate = Welririx.Core.Business.NullDefault.DateTimeDefault;
			DateTime dConvertedDate = Welririx.Core.Business.NullDefault.DateTimeDefault;
			Welririx.Core.Result result = Welririx.Core.Result.Success;
			// The month/day text is anchored to the year of RateTableSetupDate to form a full
			// date.
			result += p_objAppletUtil.ConvertMonthDayTextToDate(p_sMonthDayText, RateTableSetupDate.Year, out dConvertedDate);
			if (result.IsSuccess)
			{
				p_dFormattedDate = dConvertedDate;
				// The out date and the result change only on success; on failure the default date
				// is returned with a success result.
				voResult += result;
			}
			return voResult;
		}

		/// <summary>
		/// Load a specific RateCode and its issuing RateTableSetups.
		/// </summary>
		/// <returns>Returns success, or failure w/ messages indicating why action failed.</returns>
		private Welririx.Core.Result LoadRateTableSetupNode()
		{
			Welririx.Core.Result result = Welririx.Core.Result.Success;
			// The setup key comes from state under the literal "RateTableSetup"; with no stored
			// key the method does nothing and succeeds.
			object RateTableSetupKey = this.GetStateValue("RateTableSetup");

			if (RateTableSetupKey != null)
			{
				IRateTableDetail rateTableDetail = this.CompList.GetByID(_RATETABLEDETAIL) as IRateTableDetail;
				if (rateTableDetail != null)
				{
					rateTableDetail.RateTableSetup.RateTableSetupKey = Welririx.Core.Converter.CastToInt(RateTableSetupKey);
					result += rateTableDetail.RateTableSetup.LoadByKey();
					if (result.IsSuccess)
					{
						if (!result.IsNoDataFound)
						{
							// Loading is driven by the setup's rate code, so every setup under
							// that code is added, not only the stored one.
							result += this.LoadChildForRateCode(rateTableDetail.RateTableSetup.RateCode.RateCodeKey);
						}
						else
						{
							result += new Welririx.Core.Result(this, ResultCodesApplet.NOTFOUNDData, Welririx.Core.ResultSeverity.Error, "Data not found for loaded RateTableSetup in LoadRateTableSetupNode().");
						}
					}
				}
				else
				{
					result += new Welririx.Core.Result(this, ResultCodesApplet.NULLComponent, Welririx.Core.ResultSeverity.Error, "Null RateTableDetail object in LoadRateTableSetupNode().");
				}
			}
			return result;
		}

		/// <summary>
		/// Warn about unsaved changes before the selected node changes.
		/// </summary>
		/// <param name="p_component">The component in question</param>
		/// <param name="p_groupName">The group name of the current node.</param>
		/// <returns>Returns success, or failure w/ messages indicating why action failed.</returns>
		private Welririx.Core.Result ShowWarningMessage(Welririx.Core.Business.IComponent p_component, string p_groupName)
		{
			Welririx.Core.Result result = Welririx.Core.Result.Success;
			bool isDirty = Welririx.Core.Business.NullDefault.BoolDefault;

			// A missing mode value means state was lost and is treated as an error rather than as
			// NONE.
			object contextMenuMode = this.GetStateValue(_SVActiveContextMenuMode);
			if (contextMenuMode != null)
			{
				if (Welririx.Core.Converter.CastToString(contextMenuMode) != Welririx.Core.Converter.CastToString(RateTableMode.NONE))
				{
					// For details, the recurring date check must run before IsDirty so edited
					// recurring dates count as changes.
					if (p_groupName == GroupName.Detail.ToString())
					{
						result += CheckIsDirtyRecurringEffectiveDate(p_component as IRateTableDetail);
					}
					if (result.IsSuccess)
					{
						isDirty = p_component.IsDirty();
					}
				}
				if (result.IsSuccess)
				{
					// The prompt appears only while an edit mode is active and the component is
					// dirty; in any other case the node changes at once.
					if (Welririx.Core.Converter.CastToString(contextMenuMode) != Welririx.Core.Converter.CastToString(RateTableMode.NONE) && isDirty.Equals(true))
					{
						string warningMessage = base.LoadLocalString("WARNING", typeof(ManageRateTableDetailApplet));
						// The answer is handled later by OnChangeNodeWithoutSave, so the selection
						// change is deferred until the user replies.
						result += this.OpenMessageBox(warningMessage, Welririx.UI.Web.Controls.CmdShowMessageBox.MessageBoxType.YesNoCancel, this.OnChangeNodeWithoutSave, Welririx.UI.Web.Controls.CmdShowMessageBox.MessageBoxButton.Yes);
					}
					else
					{
						result += this.SelectNode();
					}
				}
			}
			else
			{
				result += new Welririx.Core.Result(this, ResultCodesApplet.FAILEDOperation, Welririx.Core.ResultSeverity.Error, "Failed to retrieve from session in ShowWarningMessage().");
			}
			return result;
		}
	}
}
