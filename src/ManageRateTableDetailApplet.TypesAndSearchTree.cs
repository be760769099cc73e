/*
 * Rebuilds a filtered rate-table tree after a search by walking each matched node up to its root
 * and then expanding only the matching branches. Node IDs are strings of the form type_group_key:
 * the middle segment is a GroupName name and the last is an integer key, and every method here
 * splits or builds IDs in that shape. SearchCodeParentNodes records a code's ancestor chain on a
 * stack and in the shared match list. SearchExpandTree pops each stack root-first and hands each
 * new ID to SearchPopulateSelectedChildNodes, which dispatches on the group to a loader that adds,
 * through TreeNodeAdd, only children found in the match list. Most steps combine Results with +=,
 * so a failure is carried back to the caller.
 */
using System;
using System.Collections;
using Welririx.Core;
using Welririx.Core.Configuration;
using Welririx.Core.Data;
using Welririx.Core.Exceptions;
using Welririx.Core.Security;
using Welririx.Core.Search;
using Welririx.Core.Business;
using Welririx.Core.ServerControls;

using Welririx.UI.Web.Controls;
using Welririx.UI.Web;

namespace Welririx.Resources.RateTable
{
	public partial class ManageRateTableDetailApplet : VisualApplet
	{
		public struct RateTableKeys
		{
			public string NODERoot;
			public string NODEGroup;
			public int NODEKey;		
		}
		public enum RateTableMode
		{
			CREATECATEGORY,
			CREATECODE,
			CREATETABLE,
			CREATEDETAIL,
			MODIFYCATEGORY,
			MODIFYCODE,
			MODIFYTABLE,
			MODIFYDETAIL,
			NONE,
		}
		/// <summary>
		/// SearchBy starts at 1, so a default-initialized SearchBy (value 0) matches no member.
		/// </summary>
		private enum SearchBy
		{
			All = 1,
			Category,
			RateCode,
			Description,
			NodeName,
		}
		/// <summary>
		/// Member names appear verbatim as the middle segment of node IDs and are parsed back with
		/// Enum.Parse in SearchPopulateSelectedChildNodes, so renaming a member changes every ID
		/// and breaks that parse.
		/// </summary>
		private enum GroupName
		{
			Root = 1,
			Category,
			Code,
			Table,
			Detail,
		}

		/// <summary>
		/// Codes carried in Result objects built by this applet; the search methods here use
		/// FAILEDOperation for a missing parent stack and NOTFOUNDData when a collection component
		/// cannot be created.
		/// </summary>
		public struct ResultCodesApplet
		{
			public const long NULLComponent = 0;
			public const long NOTreeState = 1;
			public const long FAILEDLoad = 2;
			public const long NOTFOUNDData = 3;
			public const long FAILEDOperation = 4;
			public const long NOTFOUNDControl = 5;
		}

		/// <summary>
		/// Records a matched code's ancestors: it pushes p_parentID, then either the category chain
		/// (via SearchCategoryParentNodes) or the root ID, so popping yields the root first, and it
		/// adds each ID to p_matchList once. A null stack returns a FAILEDOperation error and
		/// leaves the match list untouched.
		/// </summary>
		private Result SearchCodeParentNodes(string p_parentID, ArrayList p_matchList, Stack p_parentList)
		{
			Result result = Result.Success;

			//categories must be expanded in order from root to parent so push list onto a stack from leaf to root
			if(p_parentList != null)
			{
				//push current node
				p_parentList.Push(p_parentID);

				//add node to match list
				if(p_matchList.Contains(p_parentID) != true)
				{
					p_matchList.Add(p_parentID);
				}
		
				// If the component cannot be created, the code ID stays pushed but no ancestors
				// follow it, and the result remains success.
				IRateCode rateCode = (IRateCode) NewComponent(_RATECODEMoniker, CurrentUser);

				if (rateCode != null)
				{
					// The key is the text after the last underscore, so an ID ending in _Code_42
					// gives 42; with no underscore, LastIndexOf returns -1 and the whole string is
					// converted.
					int key = Converter.CastToInt(p_parentID.Substring(p_parentID.LastIndexOf("_") + 1));
					rateCode.RateCodeKey = key;
					result += rateCode.LoadByKey();

					// A failed or empty load leaves only the code itself on the stack, and the
					// failure stays in result.
					if(result.IsSuccess == true && result.IsNoDataFound != true)
					{
						int categoryKey = rateCode.RateCodeCategory.RateCodeCategoryKey;
						// A category key above _ROOTNODEKey means the code sits in a real
						// category, so the walk continues up through that category's ancestors.
						if(categoryKey > _ROOTNODEKey)
						{
							p_parentID = rateCode.CodeType.ToString() + "_" + GroupName.Category.ToString() + "_" + categoryKey.ToString();
							result += SearchCategoryParentNodes(p_parentID, p_matchList, p_parentList);
						}
						else
						{
							// Codes outside any category hang directly off the type's root node,
							// whose ID always uses key 1.
							p_parentID = rateCode.CodeType.ToString() + "_" + GroupName.Root.ToString() + "_" + "1";

							//push current node
							p_parentList.Push(p_parentID);

							//add node to match list
							if(p_matchList.Contains(p_parentID) != true)
							{
								p_matchList.Add(p_parentID);
							}
						}
					}
				}
			}
			else
			{
				result = new Result(ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Failed to instantiate a parent list in SearchCodeParentNodes().");
			}

			return result;
		}

		/// <summary>
		/// Expands the tree along each ancestor stack and populates the children of every ID at
		/// most once across all stacks; with no stacks it falls back to the unfiltered root nodes.
		/// </summary>
		private Result SearchExpandTree(ArrayList p_parentListArray, ArrayList p_matchList)
		{
			Result result = Result.Success;
	
			// Local record of IDs already expanded, so shared ancestors such as a common category
			// or root are populated only on their first appearance and their children are not
			// added twice.
			ArrayList parentListArray = new ArrayList();

			if(p_parentListArray.Count > 0)
			{
				// Go through all stacks of parents - if category has duplicate .. utilize existing tree node
				for(int i=0; result.IsSuccess == true && i < p_parentListArray.Count; i++)
				{
					Stack parentList = (Stack) p_parentListArray[i];
					object parent;
			
					// Stacks were filled leaf-first, so popping returns the root first and each
					// parent is added before its children; a null entry ends the stack early.
					while(parentList.Count > 0 && (parent = parentList.Pop()) != null)
					{
						if(parentListArray.Contains(parent.ToString()) != true)
						{
							string nodeID = parent.ToString();
				
							// This is an assignment, not +=, so result reflects only the latest
							// expansion; a failure breaks out of this stack, and the for condition
							// then ends the outer loop.
							result = SearchPopulateSelectedChildNodes(nodeID, p_matchList);

							if(result.IsSuccess != true)
							{
								break;
							}
							else
							{
								parentListArray.Add(nodeID);
							}
						}
					}
				}
			}
			else
			{
				result += AddRootNodes();
			}
				
			return result;
		}

		/// <summary>
		/// Picks the loader from the middle ID segment. Root adds the root node and then its
		/// categories and codes, Category adds matching subcategories and codes, Code adds tables,
		/// Table adds top-level details, and any other group adds child details; for example, an ID
		/// ending in _Table_7 loads the details of setup 7.
		/// </summary>
		private Result SearchPopulateSelectedChildNodes(string p_parentNodeID, ArrayList p_matchList)
		{
			Result result = Result.Success;
			
			try
			{
				string[] parentKeys = p_parentNodeID.Split(new char[] { '_' });
				string parentType = parentKeys[1].ToString();
				
				switch((GroupName)Enum.Parse(typeof(GroupName), parentType))
 				{
					case GroupName.Root:
						result += SearchCategoryParentIsRoot(p_parentNodeID, p_matchList);
						break;
					case GroupName.Category:
						result += SearchCategoryParentIsCategory(p_parentNodeID, p_matchList);
						break;
					case GroupName.Code:
						result += SearchTableParentIsCode(p_parentNodeID, p_matchList);
						break;
					case GroupName.Table:
						result += SearchDetailParentIsTable(p_parentNodeID, p_matchList);
						break;
					default:
						result += SearchDetailParentIsDetail(p_parentNodeID, p_matchList);
						break;
				}
			}
			catch(Exception ex)
			{
				// An ID with fewer than two segments, or an unknown group, throws above; the error
				// box is shown, but the returned result is still success.
				OpenErrorBox(ex);
			}
			return result;
		}
		
		/// <summary>
		/// Adds the root node for the type named in the first ID segment, labelled with that type's
		/// configured display text and always marked as having children, and then fills in its
		/// matching children.
		/// </summary>
		private Result SearchCategoryParentIsRoot(string p_parentNodeID, ArrayList p_matchList)
		{
			Result result = Result.Success;
			
			string typeName = NullDefault.StringDefault;
			string[] parentKeys = p_parentNodeID.Split(new char[] { '_' });
			
			RateCodeType typeKey = (RateCodeType)Enum.Parse(typeof(RateCodeType), parentKeys[0]);
			
			EnumerationUtil enumUtil = ServerApplication.EnumerationsConfig.GetEnumerationUtil(typeof(RateCodeType));
			typeName = enumUtil.GetDisplayText(typeKey);
			
			result += TreeNodeAdd(GroupName.Root.ToString(), p_parentNodeID, typeName, GetRootImagePath(typeKey), true);

			//if a node has been added then add its children
			if(result.IsSuccess == true)
			{
				// Children are loaded only when adding the root node succeeded.
				result += SearchCategoryParentIsCategory(p_parentNodeID, p_matchList);
			}

			return result;
		}
	
		/// <summary>
		/// Adds matching subcategories of the category keyed by the third ID segment, then matching
		/// codes in that category; only IDs already in p_matchList become nodes.
		/// </summary>
		private Result SearchCategoryParentIsCategory(string p_parentNodeID, ArrayList p_matchList)
		{
			Result result = Result.Success;
			
			string[] parentKeys = p_parentNodeID.Split(new char[] { '_' });
			RateCodeType typeKey = (RateCodeType)Enum.Parse(typeof(RateCodeType), parentKeys[0]);
			int parentNodeKey = Converter.CastToInt(parentKeys[2]);

			IRateCodeCategoryCollection rateCategories = (IRateCodeCategoryCollection) NewComponent(_RATECODECATEGORYSMoniker, CurrentUser);

			//get list of categories to add as nodes
			if (rateCategories != null)
			{
				// For a root ID the key segment is 1, so this call loads with Child = 1.
				rateCategories.Child = parentNodeKey;
				// The assignment discards the initial Success, and later += steps add to this load
				// result.
				result = rateCategories.Load();

				if(result.IsSuccess == true && result.IsNoDataFound != true)
				{
					string nodeID;
					bool hasChildren;

					foreach(IRateCodeCategory rateCategory in rateCategories)
					{
						nodeID = typeKey.ToString() + "_" + GroupName.Category.ToString() + "_" + rateCategory.RateCodeCategoryKey; 
						hasChildren = NullDefault.BoolDefault;

						if(p_matchList.Contains(nodeID) == true)
						{
							// hasChildren decides whether the added node is shown as expandable.
							result += rateCategory.CheckForChildren(ref hasChildren);

							result += TreeNodeAdd(p_parentNodeID, nodeID, rateCategory.CategoryName, GetCategoryImagePath(rateCategory.RateCodeType), hasChildren);
						}		
					}
				}
		
				// This runs even when no categories loaded, so codes placed directly in this
				// category still appear, and its result is added to any category failure.
				result += SearchCodeParentIsCategory(p_parentNodeID, p_matchList);
			}
			else
			{
				result = new Result(ResultCodesApplet.NOTFOUNDData, ResultSeverity.Error, "Failed to create RateCodeCategoryCollection component in SearchProcessCategory().");
			}

			return result;
		}

		/// <summary>
		/// Adds matching rate codes whose category is the third-segment key, labelled with the code
		/// text and flagged as expandable when CheckForChildren reports children for the code's
		/// type.
		/// </summary>
		private Result SearchCodeParentIsCategory(string p_parentNodeID, ArrayList p_matchList)
		{
			Result result = Result.Success;
			
			string[] parentKeys = p_parentNodeID.Split(new char[] { '_' });
			RateCodeType typeKey = (RateCodeType)Enum.Parse(typeof(RateCodeType), parentKeys[0]);
			int parentNodeKey = Converter.CastToInt(parentKeys[2]);

			IRateCodeCollection rateCodes = (IRateCodeCollection) NewComponent(_RATECODESMoniker, CurrentUser);

			if (rateCodes != null)
			{
				rateCodes.RateCodeCategory = parentNodeKey;
				result = rateCodes.Load();

				if(result.IsSuccess == true && result.IsNoDataFound != true)
				{
					string nodeID;
					bool hasChildren;

					foreach(IRateCode rateCode in rateCodes)
					{
						nodeID = typeKey.ToString() + "_" + GroupName.Code.ToString() + "_" + rateCode.RateCodeKey; 
						hasChildren = NullDefault.BoolDefault;

						if(p_matchList.Contains(nodeID) == true)
						{
							result += rateCode.CheckForChildren(rateCode.CodeType, ref hasChildren);

							result += TreeNodeAdd(p_parentNodeID, nodeID, rateCode.RateCode, GetTierImagePath(GroupName.Code), hasChildren);
						}		
					}
				}
			}
			else
			{
				result = new Result(ResultCodesApplet.NOTFOUNDData, ResultSeverity.Error, "Failed to create RateCodeCollection component in SearchProcessCode().");
			}

			return result;
		}

		/// <summary>
		/// Adds matching table setups of the rate code keyed by the ID; each label is the code
		/// text, followed by the effective date in parentheses when the date differs from
		/// NullDefault.DateTimeDefault.
		/// </summary>
		private Result SearchTableParentIsCode(string p_parentNodeID, ArrayList p_matchList)
		{
			Result result = Result.Success;
			
			string[] parentKeys = p_parentNodeID.Split(new char[] { '_' });
			RateCodeType typeKey = (RateCodeType)Enum.Parse(typeof(RateCodeType), parentKeys[0]);
			int parentNodeKey = Converter.CastToInt(parentKeys[2]);

			IRateTableSetupCollection rateTableSetups = (IRateTableSetupCollection) NewComponent(_RATETABLESETUPSMoniker, CurrentUser);

			if (rateTableSetups != null)
			{
				rateTableSetups.RateCode = parentNodeKey;
				result = rateTableSetups.Load();

				if(result.IsSuccess == true && result.IsNoDataFound != true)
				{
					string nodeID;
					bool hasChildren;
					string display;

					foreach(IRateTableSetup rateTableSetup in rateTableSetups)
					{
						nodeID = typeKey.ToString() + "_" + GroupName.Table.ToString() + "_" + rateTableSetup.RateTableSetupKey; 
						hasChildren = NullDefault.BoolDefault;

						if(p_matchList.Contains(nodeID) == true)
						{	
							display = rateTableSetup.RateCode.RateCode;
							if(rateTableSetup.EffectiveDate != NullDefault.DateTimeDefault)
							{
								display = display + " ( " + rateTableSetup.EffectiveDate.ToShortDateString() + " )";
							}
							// Children are decided from the setup's loaded detail count rather
							// than from a CheckForChildren call.
							if(rateTableSetup.RateTableDetails.Count > 0)
							{
								hasChildren = true;
							}

							result += TreeNodeAdd(p_parentNodeID, nodeID, display, GetTierImagePath(GroupName.Table), hasChildren);
						}		
					}
				}
			}
			else
			{
				result = new Result(ResultCodesApplet.NOTFOUNDData, ResultSeverity.Error, "Failed to create RateTableSetupCollection component in SearchProcessTable().");
			}

			return result;
		}

		/// <summary>
		/// Adds the top-level details of the setup keyed by the ID; Branch is set to _ROOTNODEKey,
		/// while the child-detail loader sets Branch to a detail key.
		/// </summary>
		private Result SearchDetailParentIsTable(string p_parentNodeID, ArrayList p_matchList)
		{
			Result result = Result.Success;
			
			string[] parentKeys = p_parentNodeID.Split(new char[] { '_' });
			RateCodeType typeKey = (RateCodeType)Enum.Parse(typeof(RateCodeType), parentKeys[0]);
			int parentNodeKey = Converter.CastToInt(parentKeys[2]);

			IRateTableDetailCollection rateTableDetailsRoot = (IRateTableDetailCollection) NewComponent(_RATETABLEDETAILSMoniker, CurrentUser);

			if (rateTableDetailsRoot != null)
			{
				rateTableDetailsRoot.RateTableSetup = parentNodeKey;
				rateTableDetailsRoot.Branch = _ROOTNODEKey;
				result = rateTableDetailsRoot.Load();

				if(result.IsSuccess == true && result.IsNoDataFound != true)
				{
					result += SearchDetailProcessList(rateTableDetailsRoot, p_parentNodeID, p_matchList, typeKey);
				}
			}
			else
			{
				result = new Result(ResultCodesApplet.NOTFOUNDData, ResultSeverity.Error, "Failed to create RateTableDetailCollection component in SearchProcessDetail().");
			}

			return result;
		}

		/// <summary>
		/// Adds matching child details of the detail keyed by the ID, loading by Branch set to that
		/// key; RateTableSetup is left unset here.
		/// </summary>
		private Result SearchDetailParentIsDetail(string p_parentNodeID, ArrayList p_matchList)
		{
			Result result = Result.Success;
			
			string[] parentKeys = p_parentNodeID.Split(new char[] { '_' });
			RateCodeType typeKey = (RateCodeType)Enum.Parse(typeof(RateCodeType), parentKeys[0]);
			int parentNodeKey = Converter.CastToInt(parentKeys[2]);

			IRateTableDetailCollection rateTableDetailsRoot = (IRateTableDetailCollection) NewComponent(_RATETABLEDETAILSMoniker, CurrentUser);

			if (rateTableDetailsRoot != null)
			{
				rateTableDetailsRoot.Branch = parentNodeKey;
				result = rateTableDetailsRoot.Load();

				if(result.IsSuccess == true && result.IsNoDataFound != true)
				{
					result += SearchDetailProcessList(rateTableDetailsRoot, p_parentNodeID, p_matchList, typeKey);
				}
			}
			else
			{
				result = new Result(ResultCodesApplet.NOTFOUNDData, ResultSeverity.Error, "Failed to create RateTableDetailCollection component in SearchProcessDetail().");
			}

			return result;
		}

		/// <summary>
		/// Shared by both detail loaders: each detail whose ID is in p_matchList is added with its
		/// node name, its effective date when that is not the null default, and a child flag from
		/// CheckForChildren using the setup and detail keys.
		/// </summary>
		private Result SearchDetailProcessList(IRateTableDetailCollection p_rateTableDetails, string p_parentNodeID, ArrayList p_matchList, RateCodeType p_codeType)
		{
			Result result = Result.Success;

			foreach(IRateTableDetail rateTableDetail in p_rateTableDetails)
			{
				string nodeID = p_codeType.ToString() + "_" + GroupName.Detail.ToString() + "_" + rateTableDetail.RateTableDetailKey; 
				bool hasChildren = NullDefault.BoolDefault;

				if(p_matchList.Contains(nodeID) == true)
				{
					string display = rateTableDetail.NodeName;
					if(rateTableDetail.EffectiveDate != NullDefault.DateTimeDefault)
					{
						display += " ( " + rateTableDetail.EffectiveDate.ToShortDateString() + " )";
					}
					result += rateTableDetail.CheckForChildren(rateTableDetail.RateTableSetup.RateTableSetupKey, rateTableDetail.RateTableDetailKey, ref hasChildren);

					result += TreeNodeAdd(p_parentNodeID, nodeID, display, GetTierImagePath(GroupName.Detail), hasChildren);
				}		
			}

			return result;
		}
	}
}
