using System;
using System.Data;
using System.Web.UI;

using Welririx.ComponentList;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Resources.Workflow;

namespace Welririx.Resources.RateTable
{
	/// <summary>
	/// ManageRateTableDetailApplet is a applet created to manage RateTable Detail data. 
	/// </summary>
	public partial class ManageRateTableDetailApplet : VisualApplet
    {
		/// <summary>
		/// Handles the selection of a node in the Rate Table tree.
		/// </summary>
		/// <returns>Result of the operation.</returns>
		private Result SelectNode()
		{
			Result result = Result.Success;
			result += TreeNodeGetSelected();
			if (result.IsSuccess == true)
			{
				// The context menu mode is cleared on every successful selection, before the node
				// is parsed.
				SaveStateValue(_SVActiveContextMenuMode, RateTableMode.NONE);
				RateTableKeys rateTableKeys = default(RateTableKeys);
				result += TreeNodeParse(out rateTableKeys);
                if (result.IsSuccess == true)
                {
                    String sGroupArea = NullDefault.StringDefault;
                    // Enum.Parse throws for group text that is not a GroupName member. This is not
                    // caught here.
                    GroupName currentGroupName = (GroupName)Enum.Parse(typeof(GroupName), rateTableKeys.NODEGroup);
                    SaveStateValue(_SVCurrentNodeType, currentGroupName);
                    switch (currentGroupName)
                    {
                        case GroupName.Root:
                            CurrentGroupName = GroupName.Root;
                            result += SwapPageInContainer(_RATETABLEDETAILBLANKPage);
                            break;
                        case GroupName.Category:
                            sGroupArea = _RATECODECATEGORYGroupArea;
                            result += LoadRateCodeCategoryDetails(rateTableKeys.NODEKey);
                            break;
                        case GroupName.Code:
                            sGroupArea = _RATECODEDETAILGroupArea;
                            result += LoadRateCodeDetails(rateTableKeys.NODEKey);
                            break;
                        case GroupName.Table:
                            sGroupArea = _RATETABLESETUPDETAILGroupArea;
                            result += LoadRateTableSetupDetails(rateTableKeys.NODEKey);
                            break;
                        // Any group other than Root, Category, Code or Table is treated as a rate
                        // table detail node.
                        default:
                            //Load the RateTableDetail and Rate Table Detail Structure
                            IRateTableDetail _RateTableDetailCO = CompList.GetByID(_RATETABLEDETAIL) as IRateTableDetail;
                            if (_RateTableDetailCO != null)
                            {
                                _RateTableDetailCO.RateTableDetailKey = rateTableKeys.NODEKey;
                                // The detail must be loaded before its RateType is read and before
                                // the structure grid is built, because both use its loaded values.
                                result += LoadRateTableDetails(_RateTableDetailCO);
                                {
                                    //Load the detail structure grid
                                    if (result.IsSuccess == true)
                                    {
                                        // Every rate type other than SINGLE uses the range group
                                        // area.
                                        if (_RateTableDetailCO.RateType != RateTableRateType.SingleValue)
                                        {
                                            sGroupArea = _RATETABLEDETAILRANGEGroupArea;
                                        }
                                        else
                                        {
                                            sGroupArea = _RATETABLEDETAILSINGLEGroupArea;
                                        }
                                        result += SwapDetailStructure(_RateTableDetailCO);
                                    }
                                }
                            }
                            else
                            {
                                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Severe, "Null RateTableDetail object in SelectNode().");
                            }
                            break;
                    }
                    // Root sets no group area, so the control disabling step is skipped for it.
                    if (result.IsSuccess == true && rateTableKeys.NODEGroup != GroupName.Root.ToString())
                    {
                        //Enable/Disable User controls
                        result += DisablePageControls(sGroupArea);
                    }
                }
                else
                {
                    // This failure result also prevents the button state change below.
                    result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Severe, "Failed to retrieve Keys in SelectNode().");
                }
                if (result.IsSuccess == true)
                {
                    // The second button flag is true only on the root node.
                    if (rateTableKeys.NODEGroup == GroupName.Root.ToString())
                    {
                        result += ChangeButtonState(true, true);
                    }
                    else
                    {
                        result += ChangeButtonState(true, false);
                    }
                }											   
			}
            return result;
		}

		/// <summary>
		/// Load the details of the selected Rate Code Category.
		/// </summary>
		/// <param name="p_rateCodeCategoryKey">RateCodeCategory Primary key.</param>
		/// <returns>Result of the operation.</returns>
		private Result LoadRateCodeCategoryDetails(int p_rateCodeCategoryKey)
		{
			Result result = Result.Success;

			//Load CO with the primary key
			IRateCodeCategory _RateCodeCategoryCO = CompList.GetByID(_RATECODECATEGORY) as IRateCodeCategory;
			if (_RateCodeCategoryCO != null)
			{
				_RateCodeCategoryCO.RateCodeCategoryKey = p_rateCodeCategoryKey;
				result += _RateCodeCategoryCO.LoadByKey();
				if (result.IsSuccess == true)
				{
					//Data exists
					if (result.IsNoDataFound == false)
					{
						// CurrentGroupName is set before the swap, so it tracks the chosen node
						// even when the swap fails.
						CurrentGroupName = GroupName.Category;
						result += SwapPageInContainer(_RATECODECATEGORYPage);
						if (result.IsSuccess == true)
						{
							//Enable/Disable User controls
							result += DisablePageControls (_RATECODECATEGORYGroupArea);
						}
					}
					else //data does not exist
					{
						result += new Result(this, ResultCodesApplet.NOTFOUNDData, ResultSeverity.Severe, "Rate Code Category data not found in LoadRateCodeCategoryDetails().");
					}
				}
				else
				{
					result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Severe, "Failed to load Rate Code Category object in LoadRateCodeCategoryDetails().");
				}
			}
			else
			{
				result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Severe, "Null RateCode Category object in LoadRateCodeCategoryDetails().");
			}
			return result;
		}

		/// <summary>
		/// Load the details of the selected Rate Code.
		/// </summary>
		/// <param name="p_rateCodeKey">RateCode Primary key.</param>
		/// <returns>Result of the operation.</returns>
		private Result LoadRateCodeDetails(int p_rateCodeKey)
		{
			Result result = Result.Success;

			//Load CO with the primary key
			IRateCode _RateCodeCO = CompList.GetByID(_RATECODE) as IRateCode;
			if (_RateCodeCO != null)
			{
				_RateCodeCO.RateCodeKey = p_rateCodeKey;
				result += _RateCodeCO.LoadByKey();
				if (result.IsSuccess == true)
				{
					//Data exists
					if (result.IsNoDataFound == false)
					{
						CurrentGroupName = GroupName.Code;
						result += SwapPageInContainer(_RATECODEINFORMATIONPage);
						// The category list is filled only after the page swap, so the drop down
						// control exists when FindControl looks for it.
						if (result.IsSuccess == true)
						{
							//Load the parent Category drop down
							result += LoadParentCategoryDropDown(_RateCodeCO);
						}
						if (result.IsSuccess == true)
						{
							//Enable/Disable User controls
							result += DisablePageControls (_RATECODEDETAILGroupArea);
						}
					}
					else //data does not exist
					{
						result += new Result(this, ResultCodesApplet.NOTFOUNDData, ResultSeverity.Severe, "Rate Code data not found in LoadRateCodeDetails().");
					}
				}
				else
				{
					result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Severe, "Failed to load Rate Code object in LoadRateCodeDetails().");
				}
			}
			else
			{
				result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Severe, "Null RateCode object in LoadRateCodeDetails().");
			}
			return result;
		}

		/// <summary>
		/// Loads the parent rate code category.
		/// </summary>
		/// <returns>Result of the operation.</returns>
		private Result LoadParentCategoryDropDown(IRateCode p_rateCode)
		{
			Result result = Result.Success;

			//Load the Category drop down
			DropDownBox ddbParentCategory = FindControl(_PARENTCATEGORYDropDown) as DropDownBox;
			if (ddbParentCategory != null)
			{
				IRateCodeCategoryCollection _RateCodeCategoryCollectionCO = NewComponent(_RATECODECATEGORYSMoniker, this.CurrentUser) as IRateCodeCategoryCollection;
				if (_RateCodeCategoryCollectionCO != null)
				{
					// Only categories of the rate code's CodeType are offered as parents.
					result += _RateCodeCategoryCollectionCO.LoadRateCodeCategories (p_rateCode.CodeType);
					if (result.IsSuccess == true)
					{
						// An empty collection leaves the drop down with no items, and this still
						// counts as success.
						if(_RateCodeCategoryCollectionCO.Count > 0)
						{
							foreach (IRateCodeCategory category in _RateCodeCategoryCollectionCO)
							{
								ddbParentCategory.Items.Add (new DropDownItem(category.CategoryName, category.RateCodeCategoryKey.ToString(), NullDefault.StringDefault));
                                // The current parent category is selected when its key is in the
                                // list. If no key matches, the selection is left unchanged.
                                if (category.RateCodeCategoryKey.Equals(p_rateCode.RateCodeCategory.RateCodeCategoryKey))
                                {
                                    ddbParentCategory.SelectedValue = category.RateCodeCategoryKey.ToString();
                                }
							}
						}
					}
					else
					{
						result += new Result (this, 2, ResultSeverity.Severe, "Failed to load RateCodeCategoryCollection in LoadParentCategoryDropDown().");
					}
				}
				else
				{
					result += new Result (this, 0, ResultSeverity.Severe, "Unable to retrieve RateCodeCategoryCollection from complist in LoadParentCategoryDropDown().");
				}
				// The drop down is saved to state even when loading the categories failed.
				SaveStateValue(_SVParentCategory, ddbParentCategory);
			}
			else
			{
				result += new Result (this, 5, ResultSeverity.Severe, "Category drop down not found in LoadParentCategoryDropDown().");
			}
			return result;
		}

		/// <summary>
		/// Load the details of the selected RateTableSetup.
		/// </summary>
		/// <param name="p_rateTableKey">RateTable Primary key.</param>
		/// <returns>Result of the operation.</returns>
		private Result LoadRateTableSetupDetails(int p_rateTableKey)
		{
			Result result = Result.Success;

			//Load CO with the primary key
			IRateTableSetup _RateTableSetupCO = CompList.GetByID("RateTableSetup") as IRateTableSetup;
			if (_RateTableSetupCO != null)
			{
				_RateTableSetupCO.RateTableSetupKey = p_rateTableKey;
				result += _RateTableSetupCO.LoadByKey();
				// A missing record here swaps no page and adds no failure result.
				if (result.IsSuccess == true && result.IsNoDataFound == false)
				{
                    //Data exists
                    CurrentGroupName = GroupName.Table;
                    result += SwapPageInContainer(_RATETABLESETUPINFORMATIONPage);
                    if (result.IsSuccess == true)
                    {
                        //Enable/Disable User controls
                        result += DisablePageControls(_RATETABLESETUPDETAILGroupArea);
                    }
                }
			}
			else
			{
				result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Severe, "Null RateTableSetup object in SelectNode().");
			}
			return result;
		}

		/// <summary>
		/// Load the data of the specified RateTableDetail.
		/// </summary>
		/// <param name="p_rateTableDetail">RateTableDetail collection object.</param>
		/// <returns>Result of the transaction</returns>
		private Result LoadRateTableDetails(IRateTableDetail p_rateTableDetail)
		{
			Result result = Result.Success;
			result += p_rateTableDetail.LoadByKey();
			if (result.IsSuccess == true)
			{
				//Data exists
				if (result.IsNoDataFound == false)
				{
					// The page is swapped only when the record exists, because the page shows the
					// loaded values.
					result += SwapRateTableDetailPage(p_rateTableDetail);
				}
				else //data does not exist
				{
					result += new Result(this, ResultCodesApplet.NOTFOUNDData, ResultSeverity.Severe, "Cound not found the RateTableDetail record in LoadRateTableDetails().");
				}
			}
			else
			{
				result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Severe, "Unable to load RateTableDetail in LoadRateTableDetails().");
			}
			return result;
		}

		/// <summary>
		/// Swaps the grid node structure for the RateTable.
		/// </summary>
		/// <param name="p_rateTableDetail">RateTableDetail component.</param>
		/// <returns>Result of the transaction.</returns>
		private Result SwapDetailStructure (IRateTableDetail p_rateTableDetail)
		{
			Result result = Result.Success;
            IRateTableDetailCollection collection = CompList.GetByID(_RATETABLEDETAILS) as IRateTableDetailCollection;
            if (collection != null)
            {
                // This fills the shared RateTableDetailCollection for this setup and branch, using
                // the default node name. SelectDetailStructureData only reads that loaded
                // collection, so the order of these two steps matters.
                result += FetchColumnData(p_rateTableDetail.RateTableSetup.RateTableSetupKey, p_rateTableDetail.Branch.RateTableDetailKey, RateTableSetupDefaultNode.NodeName);
                if (result.IsSuccess == true)
                {
                    DataTable dt = new DataTable();
                    // The key column must be added first, at index 0. BindToChildGrid adds it
                    // separately as hidden and builds visible columns from index 1 onward.
                    dt.Columns.Add(_DETAILGRIDKeyColumn, typeof(int));
                    dt.Columns.Add(_DETAILGRIDRowTitle, typeof(String));
                    result += SelectDetailStructureData(ref dt);
                    // AcceptChanges marks all rows as unchanged, so the bound data carries no
                    // pending added state.
                    dt.AcceptChanges();
                    //Bind the tree view details to the grid
                    if (result.IsSuccess == true)
                    {
                        result += BindToChildGrid(ref dt);
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Severe, "Unable to fetch column data in SelectDetailStructureData().");
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Severe, "Unable to create RateTableDetailCollection component in FetchColumnData().");
            }
			return result;
		}

		/// <summary>
		/// Retrieves the Detail Structure for the grid.
		/// </summary>
		/// <param name="p_structureDetails">Datatable object which contains the Structure Detail.</param>
		/// <returns>Result of the transaction.</returns>
		private Result SelectDetailStructureData (ref DataTable p_structureDetails)
		{
			Result result = Result.Success;

            int iLines = NullDefault.IntDefault;
			// This reads the same collection instance that FetchColumnData filled from CompList,
			// so it must run after that load.
			IRateTableDetailCollection collection = CompList.GetByID(_RATETABLEDETAILS) as IRateTableDetailCollection;
            if (collection != null)
            {
                foreach (IRateTableDetail rateTableDetail in collection)
                {
                    string columnName = rateTableDetail.NodeName;

                    if (rateTableDetail.RangeValue == true)
                    {
                        iLines = iLines + 1;
                        // Range details are numbered by their position among range details only,
                        // not among all details. If the third range detail has NodeSource
                        // "Weight", its column is "Weight_3". Non-range details keep their
                        // NodeName.
                        columnName = rateTableDetail.NodeSource + "_" + iLines.ToString();
                    }
                    if (rateTableDetail.EffectiveDate != NullDefault.DateTimeDefault)
                    {
                        // The effective date is appended in the current culture's short date
                        // format, so column titles change with the culture.
                        columnName = columnName + " ( " + rateTableDetail.EffectiveDate.ToShortDateString() + " )";
                    }
                    // The column name must be unique in the table; DataTable.Columns.Add throws
                    // DuplicateNameException when two details produce the same name.
                    p_structureDetails.Columns.Add(columnName, typeof(string));

                    if (rateTableDetail.ChildDetails.Count > NullDefault.IntDefault)
                    {
                        foreach (IRateTableDetail childNode in rateTableDetail.ChildDetails)
                        {
                            // Single-rate children show their Value converted to a double. Every
                            // other rate type shows RateForStep1 instead.
                            double nodeValue = childNode.RateType == RateTableRateType.SingleValue ? Converter.CastToDouble(childNode.Value) : childNode.RateForStep1;

                            // Child rates are merged into rows by node name, so each distinct
                            // child name gets one row and each parent detail adds one column.
                            // Single quotes are doubled so the name can sit inside the filter's
                            // string literal; a name such as O'Neil becomes 'O''Neil'. A null name
                            // is matched as an empty string.
                            DataRow[] rows = p_structureDetails.Select("ChildNodes = '" + (childNode.NodeName ?? String.Empty).Replace("'", "''") + "'");
                            if (rows.Length > 0)
                            {
                                // Only the first matching row is updated. A later parent detail
                                // with the same child name fills its own column in that existing
                                // row instead of adding a new row.
                                rows[0][columnName] = nodeValue;
                            }
                            else
                            {
                                DataRow newrow = p_structureDetails.NewRow();
                                // The hidden key column holds the child's SortOrder, so the grid
                                // sorts rows on it and not on the database key.
                                newrow[_DETAILGRIDKeyColumn] = childNode.SortOrder;
                                newrow[_DETAILGRIDRowTitle] = childNode.NodeName;
                                newrow[columnName] = nodeValue;
                                p_structureDetails.Rows.Add(newrow);
                            }
                        }
                    }
                }
                p_structureDetails.AcceptChanges();
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Severe, "Unable to create RateTableDetailCollection component in FetchColumnData().");
            }
			return result;
		}

		/// <summary>
		/// Retrieves the columns if any, based on the selection of node in the tree view.
		/// </summary>
		/// <param name="p_rateTableSetupKey">RateTableSetup primary key.</param>
		/// <param name="p_branchKey">Branch primary key.</param>
		/// <param name="p_defaultNode">Node Name to be retrieved.</param>
		/// <returns>Result of the transaction.</returns>
		private Result FetchColumnData (int p_rateTableSetupKey, int p_branchKey, string p_defaultNode)
		{
			Result result = Result.Success;

			IRateTableDetailCollection collection = CompList.GetByID(_RATETABLEDETAILS) as IRateTableDetailCollection;
			if (collection != null)
			{
				//Load data 
				collection.LoadChildRateTableDetails (p_rateTableSetupKey, p_branchKey, p_defaultNode);
			}
			else
			{
				result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Severe, "Unable to create RateTableDetailCollection component in FetchColumnData().");
			}
			return result;
		}

		/// <summary>
		/// Bind the rate table tree view details to the grid.
		/// </summary>
		/// <param name="p_structureDetails">DataTable containiang the rate table structure.</param>
		/// <returns>Result of the transaction.</returns>
		private Result BindToChildGrid (ref DataTable p_structureDetails)
		{
			Result result = Result.Success;

			//Bind the collection to the grid
			object gridControl = FindControl(_DETAILSTRUCTUREGrid);
			// When the grid control is not on the page, the existing grid state is refreshed
			// instead of rebuilding the columns.
			if (gridControl != null)
			{
				Grid grid = (Grid) gridControl;
				grid.Bind = _RATETABLEDETAILS;
				grid.KeyColumn = _DETAILGRIDKeyColumn;
				// The grid is read-only: no edit, inline edit or update on any column.
				grid.CanEdit = false;
				grid.InlineEdit = false;
				grid.EditorAutoClose = false;
				grid.SortColumn = _DETAILGRIDKeyColumn;
				// Rows are sorted descending on SortOrder.
				grid.SortAscending = false;
				grid.Width = 625;

				//Add key column
				GridColumn keyColumn = new GridColumn (_DETAILGRIDKeyColumn, NullDefault.StringDefault);
				keyColumn.CanUpdate=false;
				keyColumn.Enabled = true;
				keyColumn.HideAlways = true;
				keyColumn.DataType = Welririx.UI.Web.Controls.DataType.Integer;
				keyColumn.Format = Welririx.UI.Web.Controls.EditBox.TextFormats.None;
				grid.Columns.Add(keyColumn);

				//Iterate the datatable object and add to grid
				for (int iIndex = 1; iIndex < p_structureDetails.Columns.Count; iIndex++)
				{
					GridColumn column = new GridColumn (p_structureDetails.Columns[iIndex].ColumnName, p_structureDetails.Columns[iIndex].ToString());
					column.CanUpdate=false;
					column.Enabled = true;
					// Only the row title column is text. Every generated detail column is shown as
					// a decimal.
					if (p_structureDetails.Columns[iIndex].ColumnName.Equals(_DETAILGRIDRowTitle))
					{
						column.Width = 200;
						column.DataType = Welririx.UI.Web.Controls.DataType.String;
					}
					else
					{
						column.Width = 100;
						column.DataType = Welririx.UI.Web.Controls.DataType.Decimal;
						column.Format = Welririx.UI.Web.Controls.EditBox.TextFormats.DecimalDefault;
					}
					grid.Columns.Add(column);
				}

				grid.AddData(p_structureDetails);
			}
			else
			{
				object gridState = GetControlValueContaining (_DETAILSTRUCTUREGrid);
				if (gridState != null)
				{
					GridState gridData = (GridState)gridState;
					result += gridData.Refresh(true);
				}
			}
			//Apply user preferences
			ApplyPreferences();
			return result;
		}

		/// <summary>
		/// Adds a new node to the tree view.
		/// </summary>
		/// <param name="p_parentNodeID">Parent NodeID.</param>
		/// <param name="p_childNodeID">Child NodeID.</param>
		/// <param name="p_childNodeName">Child NodeName.</param>
		/// <param name="p_imagePath">Image path for the node.</param>
		/// <param name="p_hasChildren">Any child attached to this node.</param>
		/// <returns>Result of the transaction.</returns>
		private Result TreeNodeAdd(string p_parentNodeID, string p_childNodeID, string p_childNodeName, string p_imagePath, bool p_hasChildren)
		{
			Result result = Result.Success;

			TreeNodeWeb treeNode = new TreeNodeWeb(p_childNodeID, p_childNodeName);
			if (treeNode != null)
			{
				//Set extra properties
                treeNode.MightHaveChildren = p_hasChildren;
				// MightHaveChildren lets the tree show the node as expandable before its children
				// are loaded.
				treeNode.IconUrl = p_imagePath;								
				//Add command to page collection
				result += Page.AddCommand(new CmdAddTreeNode(_TREEControl, p_parentNodeID, treeNode));
			}
			else
			{
				result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Severe, "Unable to create tree node in TreeNodeAdd().");
			}
			return result;
		}

		/// <summary>
		/// Adds the context menu commands to the tree.
		/// </summary>
		/// <param name="p_nodeID">NodeID to which the menu has to be added.</param>
		/// <param name="p_mcCommands">Context menu command collection to be added.</param>
		/// <returns>Result of the transaction.</returns>
		private Result TreeNodeAddContext (string p_nodeID, MenuCommandCollection p_mcCommands)
		{
			Result result = Result.Success;
			// The boolean passed here is a flag of CmdAddTreeContextMenuCommands; the command list
			// is given to the tree for this node only.
			result += Page.AddCommand (new CmdAddTreeContextMenuCommands(_TREEControl, p_nodeID, true, p_mcCommands));

			if (!result.IsSuccess)
			{
				result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Severe, "Failed to add to tree context menu in TreeNodeAddContext().");
			}

			return result;
		}

		/// <summary>
		/// Gets the selected node from the tree.
		/// </summary>
		/// <returns>Result of the transaction.</returns>
		private Result TreeNodeGetSelected()
		{
			Result result = Result.Success;
			TreeSelectionState treeState = (TreeSelectionState)GetControlValue(_TREEControl);
			if (treeState != null)
			{
				_selectedNodeID = NullDefault.StringDefault;
				_selectedNodeID = treeState.ActionNodeId;
				// The node ID is saved to state so that TreeNodeParse and later requests can read
				// it.
				SaveStateValue(_SVSelectedNodeID, _selectedNodeID);
			}
			else
			{
				result += new Result(this, ResultCodesApplet.NOTreeState, ResultSeverity.Severe, "Tree State couldnot be get in TreeNodeGetSelected().");
			}
			return result;
		}

		/// <summary>
		/// Parses the selected Node ID and splits it into its RateTable keys.
		/// </summary>
		/// <param name="p_rateTableKeys">Keys parsed from the selected node.</param>
		/// <returns>Result of the transaction.</returns>
		private Result TreeNodeParse(out RateTableKeys p_rateTableKeys)
		{
			Result result = Result.Success;
			p_rateTableKeys = default(RateTableKeys);
			try
			{
				// The ID is read back from state, so TreeNodeGetSelected must have saved it first.
				_selectedNodeID = Converter.CastToString(GetStateValue(_SVSelectedNodeID));
				if (_selectedNodeID != NullDefault.StringDefault)
				{
					// The node ID is expected as root_group_key, with the group as text and the
					// key as an integer. For example, "R_Code_12" gives group "Code" and key 12.
					// With fewer than three parts the indexing throws, and the catch turns that
					// into a failure result. Parts after the third are ignored.
					string[] strArry = _selectedNodeID.Split(new char[1]{'_'});
					p_rateTableKeys.NODERoot = strArry[0];
					p_rateTableKeys.NODEGroup = strArry[1];
					p_rateTableKeys.NODEKey = Converter.CastToInt(strArry[2]);
				}
				else
				{
					result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Severe, "Node ID does not exist in TreeNodeParse().");
				}
			}
			catch
			{
				result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Severe, "Failed to return RateTableKeys in TreeNodeParse().");
			}
			return result;
		}

		/// <summary>
		/// Deletes the node from the tree.
		/// </summary>
		/// <returns>Result of the transaction.</returns>
		private Result TreeNodeRemove()
		{
			Result result = Result.Success;

			//Add command to page collection, using the _selectedNodeID
			result += Page.AddCommand(new CmdTreeDeleteNode(_TREEControl, _selectedNodeID));

			if (!result.IsSuccess)
			{
				result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Severe, "Failed to delete Node from tree in TreeNodeRemove().");
			}
			return result;
		}

		/// <summary>
		/// Resets the node in the tree view (used mainly to change the image).
		/// </summary>
		/// <param name="p_nodeID">Node to be reset.</param>
		/// <returns>Result of the transaction.</returns>
		private Result TreeNodeReset(string p_nodeID)
		{
			Result result = Result.Success;
			// The reset command is queued only after focus has been set on the same node.
			result += TreeNodeSetFocus (p_nodeID);
			if (result.IsSuccess == true)
			{
				//Add command to page collection
				result += Page.AddCommand(new CmdResetNode(_TREEControl, p_nodeID));
			}
			else
			{
				result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Severe, "Failed to reset Node from tree in TreeNodeReset().");
			}
			return result;
		}

		/// <summary>
		/// Sets the focus on the selected node.
		/// </summary>
		/// <param name="p_nodeID">Node to be focussed.</param>
		/// <returns>Result of the transaction.</returns>
		private Result TreeNodeSetFocus (string p_nodeID)
		{
			Result result = Result.Success;
			// An empty node ID sets no focus and still returns success.
			if (p_nodeID.Length > 0)
			{
				TreeSelectionState selectedNode = new TreeSelectionState();
				// A fresh selection state holds only this node, so any earlier multi-selection is
				// replaced.
				selectedNode.SelectedNodeIds.Clear();
				selectedNode.SelectedNodeIds.Add(p_nodeID);
				SetControlValue(_TREEControl, selectedNode);
			}
			if (!result.IsSuccess)
			{
				result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Severe, "Failed to set focus on Node in TreeNodeSetFocus().");
			}
			return result;
		}
		#region Context menu methods
		/// <summary>
		/// Add commands to the root node.
		/// </summary>
		/// <param name="p_nodeID">Node ID </param>
		/// <returns>Result of the operation.</returns>
		private Result ContextMenuAddRootNode(string p_nodeID)
		{
			Result result = Result.Success;
			//Context Menu and Code Behind functions
			MenuCommandCollection mcCommands = new MenuCommandCollection();
			MenuCommand createCategoryCmd = new MenuCommand(GetContextMenu("CreateCategory", NullDefault.StringDefault), "OnClickContextMenuAddRateCodeCategory");
			if (createCategoryCmd != null)
			{
				// Create and clone commands share one access ID, while modify and remove each use
				// their own. Keep this grouping consistent across all menus.
				createCategoryCmd.ViewAccessId = 35666;
			}
			mcCommands.Add(createCategoryCmd);
			MenuCommand createRateCodeCmd = new MenuCommand(GetContextMenu("CreateRateCode", NullDefault.StringDefault), "OnClickContextMenuAddRateCode");
			if (createRateCodeCmd != null)
			{
				createRateCodeCmd.ViewAccessId = 35666;
			}
			mcCommands.Add(createRateCodeCmd);
			result += TreeNodeAddContext(p_nodeID, mcCommands);
			return result;
		}


		/// <summary>
		/// Add commands to the category node.
		/// </summary>
		/// <param name="p_nodeID">Node ID</param>
		/// <param name="p_categoryName">RateCode category name</param>
		/// <returns>Result of the operation.</returns>
		private Result ContextMenuAddRateCodeCategory(string p_nodeID, string p_categoryName)
		{
			Result result = Result.Success;
			//Context Menu and Code Behind functions
			MenuCommandCollection mcCommands = new MenuCommandCollection();
			MenuCommand createCategoryCmd = new MenuCommand(GetContextMenu("CreateCategory", NullDefault.StringDefault), "OnClickContextMenuAddRateCodeCategory");
			if (createCategoryCmd != null)
			{
				createCategoryCmd.ViewAccessId = 35666;
			}
			mcCommands.Add(createCategoryCmd);
			// The category name is passed into the label so that modify and remove show which
			// category they act on.
			MenuCommand modifyCategoryCmd = new MenuCommand(GetContextMenu("ModifyCategory", p_categoryName), "OnClickContextMenuModifyRateCodeCategory");
			if (modifyCategoryCmd != null)
			{
				modifyCategoryCmd.ViewAccessId = 35667;
			}
			mcCommands.Add(modifyCategoryCmd);
			MenuCommand removeCategoryCmd = new MenuCommand(GetContextMenu("RemoveCategory", p_categoryName), "OnClickContextMenuRemoveRateCodeCategory");
			if (removeCategoryCmd != null)
			{
				removeCategoryCmd.ViewAccessId = 35668;
			}
			mcCommands.Add(removeCategoryCmd);
			MenuCommand createRateCodeCmd = new MenuCommand(GetContextMenu("CreateRateCode", NullDefault.StringDefault), "OnClickContextMenuAddRateCode");
			if (createRateCodeCmd != null)
			{
				createRateCodeCmd.ViewAccessId = 35666;
			}
			mcCommands.Add(createRateCodeCmd);
			result += TreeNodeAddContext(p_nodeID, mcCommands);
			return result;
		}

		/// <summary>
		/// Add commands to the RateCode node.
		/// </summary>
		/// <param name="p_nodeID">Node ID</param>
		/// <param name="p_sRateCode">RateCode</param>
		/// <returns>Result of the operation.</returns>
		private Result ContextMenuAddRateCode(string p_nodeID, string p_sRateCode)
		{
			Result result = Result.Success;
			//Context Menu and Code Behind functions
			MenuCommandCollection mcCommands = new MenuCommandCollection();
			MenuCommand createRateTableCmd = new MenuCommand(GetContextMenu("CreateRateTable", NullDefault.StringDefault), "OnClickContextMenuAddRateTable");
			if (createRateTableCmd != null)
			{
				createRateTableCmd.ViewAccessId = 35666;
			}
			mcCommands.Add(createRateTableCmd);
			MenuCommand modifyRateCodeCmd = new MenuCommand(GetContextMenu("ModifyRateCode", p_sRateCode), "OnClickContextMenuModifyRateCode");
			if (modifyRateCodeCmd != null)
			{
				modifyRateCodeCmd.ViewAccessId = 35667;
			}
			mcCommands.Add(modifyRateCodeCmd);
			MenuCommand removeRateCodeCmd = new MenuCommand(GetContextMenu("RemoveRateCode", p_sRateCode), "OnClickContextMenuRemoveRateCode");
			if (removeRateCodeCmd != null)
			{
				removeRateCodeCmd.ViewAccessId = 35668;
			}
			mcCommands.Add(removeRateCodeCmd);
			result += TreeNodeAddContext(p_nodeID, mcCommands);
			return result;
		}

		/// <summary>
		/// Add commands to the RateTableSetup node.
		/// </summary>
		/// <param name="p_nodeID">Node ID </param>
		/// <param name="p_rateCode">RateCode</param>
		/// <param name="p_displayNodeSource">Node source to display</param>
		/// <returns>Result of the operation.</returns>
		private Result ContextMenuAddRateTableSetup(string p_nodeID, string p_rateCode, string p_displayNodeSource)
		{
			Result result = Result.Success;
			//Context Menu and Code Behind functions
			string ctxCreateChild = NullDefault.StringDefault;
			// When a display node source is given, the create label names that source; otherwise
			// it names the rate code.
			if (p_displayNodeSource.Length > 0)
			{
				ctxCreateChild = GetContextMenu("AddtoRateTableDetail", p_displayNodeSource);
			}
			else
			{
				ctxCreateChild = GetContextMenu(_CREATEContextMenu, p_rateCode);
			}
			MenuCommandCollection menuCommands = new MenuCommandCollection();
			// The handler name must match a code behind method; the menu calls it by name as a
			// string.
			MenuCommand createChildCmd = new MenuCommand (ctxCreateChild, "OnClickContextMenuAddRateTableDetail");	
			if (createChildCmd != null)
			{
				createChildCmd.ViewAccessId=35666;
			}				
			menuCommands.Add(createChildCmd);
			MenuCommand modifyRateTableCmd = new MenuCommand (GetContextMenu("ModifyRateTable", p_rateCode), "OnClickContextMenuModifyRateTableSetup");
			if (modifyRateTableCmd != null)
			{
				modifyRateTableCmd.ViewAccessId=35667;
			}
			menuCommands.Add(modifyRateTableCmd);
			MenuCommand removeRateTableCmd =  new MenuCommand (GetContextMenu("RemoveRateTable", p_rateCode), "OnClickContextMenuRemoveRateTableSetup");
			if (removeRateTableCmd != null)
			{
				removeRateTableCmd.ViewAccessId=35668;
			}
			menuCommands.Add(removeRateTableCmd);
			MenuCommand cloneRateTableCmd =  new MenuCommand (GetContextMenu("CloneRateTable", p_rateCode), "OnClickContextMenuCloneRateTableSetup");
			if (cloneRateTableCmd != null)
			{
				cloneRateTableCmd.ViewAccessId=35666;
			}				
			menuCommands.Add(cloneRateTableCmd);
			result += TreeNodeAddContext(p_nodeID, menuCommands);
			return result;
		}
		#endregion

    }
}
