/*
 * A data-entry form that keeps a grid of records for the category typed into the input control
 * named "ItemSortCode", and sends each change to the server through
 * StaticVariable.sZENLEREXWebService. On load it sets the server operation codes and the input
 * style code, then builds the inputs with CommonlyInputInitialize, and turns off editing and
 * deletion when the edit permission check fails. When the base form raises its input
 * change-and-leave event, the grid is queried again and the auto button is enabled only if the
 * category is not blank. When the grid leaves an edited row, that row is inserted or updated, and
 * a failed save cancels the move. Toolbar clicks are dispatched on the button Tag to delete, help,
 * exit, auto-fill and print actions.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

using C1.Win.C1FlexGrid;
using ZENLEREX.Win.Common;
using ZENLEREX.Win.Frm;
using ZENLEREX.Win.UserControl;

namespace ZENLEREX.Client.Zalrotro
{
	/// <summary>
	/// Zalrotro_TallyItem 的摘要说明。
	/// </summary>
	public class Zalrotro_TallyItem : ZENLEREX.Win.Frm.FrmBaseInput
	{
		private System.Windows.Forms.Panel panel1;
		public System.Windows.Forms.ToolBar toolBarBase;
		private System.Windows.Forms.ToolBarButton PrintSetButton;
		private System.Windows.Forms.ToolBarButton PrintButton;
		private System.Windows.Forms.ToolBarButton PrintViewButton;
		private System.Windows.Forms.ToolBarButton toolBarButton;
		public System.Windows.Forms.ImageList imageListBase;
		private System.Windows.Forms.ToolBarButton DelButton;
		private System.Windows.Forms.ToolBarButton toolBarButton1;
		private System.Windows.Forms.ToolBarButton SysHelpButton;
		private System.Windows.Forms.ToolBarButton ExitButton;
		private System.Windows.Forms.Panel panel2;
		/// <summary>
		/// The single data grid: queries fill it, and saves and deletes read the current row and
		/// its ID column from it.
		/// </summary>
		private ZENLEREX.Win.UserControl.GridInput gridInputAddRow;

		/// <summary> 
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public Zalrotro_TallyItem()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
		}
		private System.Windows.Forms.ToolBarButton toolBarButton2;
		/// <summary>
		/// Starts disabled in InitializeComponent; only TextAutoFill enables it again, once a
		/// category has been entered.
		/// </summary>
		private System.Windows.Forms.ToolBarButton AutoButton;
		/// <summary> 
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ZENLEREX.Client.Zalrotro.Zalrotro_TallyItem));
            this.panel1 = new System.Windows.Forms.Panel();
            this.toolBarBase = new System.Windows.Forms.ToolBar();
            this.PrintSetButton = new System.Windows.Forms.ToolBarButton();
            this.PrintButton = new System.Windows.Forms.ToolBarButton();
            this.PrintViewButton = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton = new System.Windows.Forms.ToolBarButton();
            this.DelButton = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
            this.AutoButton = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
            this.SysHelpButton = new System.Windows.Forms.ToolBarButton();
            this.ExitButton = new System.Windows.Forms.ToolBarButton();
            this.imageListBase = new System.Windows.Forms.ImageList(this.components);
            this.panel2 = new System.Windows.Forms.Panel();
            this.gridInputAddRow = new ZENLEREX.Win.UserControl.GridInput();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridInputAddRow)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panel1.BackgroundImage")));
            this.panel1.Controls.Add(this.toolBarBase);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(656, 42);
            this.panel1.TabIndex = 13;
            // 
            // toolBarBase
            // 
            this.toolBarBase.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.toolBarBase.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
            this.toolBarBase.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.PrintSetButton,
            this.PrintButton,
            this.PrintViewButton,
            this.toolBarButton,
            this.DelButton,
            this.toolBarButton1,
            this.AutoButton,
            this.toolBarButton2,
            this.SysHelpButton,
            this.ExitButton});
            this.toolBarBase.ButtonSize = new System.Drawing.Size(37, 39);
            this.toolBarBase.Divider = false;
            this.toolBarBase.Dock = System.Windows.Forms.DockStyle.None;
            this.toolBarBase.DropDownArrows = true;
            this.toolBarBase.ImageList = this.imageListBase;
            this.toolBarBase.Location = new System.Drawing.Point(10, 1);
            this.toolBarBase.Name = "toolBarBase";
            this.toolBarBase.ShowToolTips = true;
            this.toolBarBase.Size = new System.Drawing.Size(657, 43);
            this.toolBarBase.TabIndex = 13;
            this.toolBarBase.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBarBase_ButtonClick);
            // 
            // PrintSetButton
            // 
            this.PrintSetButton.ImageIndex = 1;
            this.PrintSetButton.Tag = "PrintSetButton";
            this.PrintSetButton.Text = "设置";
            this.PrintSetButton.ToolTipText = "打印设置";
            // 
            // PrintButton
            // 
            this.PrintButton.ImageIndex = 0;
            this.PrintButton.Tag = "PrintButton";
            this.PrintButton.Text = "打印";
            this.PrintButton.ToolTipText = "打印当前表格内容";
            // 
            // PrintViewButton
            // 
            this.PrintViewButton.ImageIndex = 2;
            this.PrintViewButton.Tag = "PrintViewButton";
            this.PrintViewButton.Text = "预览";
            this.PrintViewButton.ToolTipText = "打印预览";
            // 
            // toolBarButton
            // 
            this.toolBarButton.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // DelButton
            // 
            this.DelButton.ImageIndex = 5;
            this.DelButton.Tag = "DelButton";
            this.DelButton.Text = "删行";
            // 
            // toolBarButton1
            // 
            this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // AutoButton
            // 
            this.AutoButton.Enabled = false;
            this.AutoButton.ImageIndex = 13;
            this.AutoButton.Tag = "AutoButton";
            this.AutoButton.Text = "自动";
            // 
            // toolBarButton2
            // 
            this.toolBarButton2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // SysHelpButton
            // 
            this.SysHelpButton.ImageIndex = 9;
            this.SysHelpButton.Tag = "SysHelpButton";
            this.SysHelpButton.Text = "帮助";
            this.SysHelpButton.ToolTipText = "系统帮助信息(F1)";
            // 
            // ExitButton
            // 
            this.ExitButton.ImageIndex = 10;
            this.ExitButton.Tag = "ExitButton";
            this.ExitButton.Text = "退出";
            // 
            // imageListBase
            // 
            this.imageListBase.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageListBase.ImageSize = new System.Drawing.Size(20, 20);
            this.imageListBase.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListBase.ImageStream")));
            this.imageListBase.TransparentColor = System.Drawing.Color.FromArgb(((System.Byte)(213)), ((System.Byte)(221)), ((System.Byte)(231)));
            // 
            // panel2
            // 
            this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.panel2.Controls.Add(this.gridInputAddRow);
            this.panel2.Location = new System.Drawing.Point(0, 80);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(656, 344);
            this.panel2.TabIndex = 17;
            // 
            // gridInputAddRow
            // 
            this.gridInputAddRow.AllowMerging = C1.Win.C1FlexGrid.AllowMergingEnum.Custom;
            this.gridInputAddRow.AllowSorting = C1.Win.C1FlexGrid.AllowSortingEnum.None;
            this.gridInputAddRow.BackColor = System.Drawing.SystemColors.Window;
            this.gridInputAddRow.CellButtonImage = ((System.Drawing.Image)(resources.GetObject("gridInputAddRow.CellButtonImage")));
            this.gridInputAddRow.Colmns = ((ZENLEREX.Win.UserControl.GridInputAddColumnsIndex)(null));
            this.gridInputAddRow.ColumnInfo = "5,1,0,0,0,75,Columns:";
            this.gridInputAddRow.CopyOperation = false;
            this.gridInputAddRow.DataRows = 8;
            this.gridInputAddRow.DataTableName = "";
            this.gridInputAddRow.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridInputAddRow.FixedRowHeigth = 21;
            this.gridInputAddRow.ForeColor = System.Drawing.SystemColors.WindowText;
            this.gridInputAddRow.GridDataSource = ((System.Data.DataTable)(null));
            this.gridInputAddRow.GridStylesCode = "";
            this.gridInputAddRow.KeyActionEnter = C1.Win.C1FlexGrid.KeyActionEnum.None;
            this.gridInputAddRow.Location = new System.Drawing.Point(0, 0);
            this.gridInputAddRow.Name = "gridInputAddRow";
            this.gridInputAddRow.OperationState = 0;
            this.gridInputAddRow.Print = false;
            this.gridInputAddRow.ReferenceDataOperation = false;
            this.gridInputAddRow.Resume = true;
            this.gridInputAddRow.ReturnData = true;
            this.gridInputAddRow.RowHeigth = 21;
            this.gridInputAddRow.Rows.Count = 9;
            this.gridInputAddRow.SelectColumnName = "";
            this.gridInputAddRow.ShowDelete = false;
            this.gridInputAddRow.ShowErrMessage = false;
            this.gridInputAddRow.ShowFixedRowInput = false;
            this.gridInputAddRow.ShowInsert = false;
            this.gridInputAddRow.ShowSelectColumn = false;
            this.gridInputAddRow.ShowSumGrid = false;
            this.gridInputAddRow.Size = new System.Drawing.Size(656, 344);
            this.gridInputAddRow.Styles = new C1.Win.C1FlexGrid.CellStyleCollection("Fixed{BackColor:Control;ForeColor:ControlText;Border:Flat,1,ControlDark,Bot" +
                "h;}\tHighlight{BackColor:Highlight;ForeColor:HighlightText;}\tSearch{BackColor:Hi" +
                "ghlight;ForeColor:HighlightText;}\tFrozen{BackColor:Beige;}\tEmptyArea{BackColor" +
                ":AppWorkspace;Border:Flat,1,ControlDarkDark,Both;}\tGrandTotal{BackColor:Black;F" +
                "oreColor:White;}\tSubtotal0{BackColor:ControlDarkDark;ForeColor:White;}\tSubtota" +
                "l1{BackColor:ControlDarkDark;ForeColor:White;}\tSubtotal2{BackColor:ControlDarkD" +
                "ark;ForeColor:White;}\tSubtotal3{BackColor:ControlDarkDark;ForeColor:White;}\tSu" +
                "btotal4{BackColor:ControlDarkDark;ForeColor:White;}\tSubtotal5{BackColor:Control" +
                "DarkDark;ForeColor:White;}\t");
            this.gridInputAddRow.StylesData = ((System.Data.DataTable)(null));
            this.gridInputAddRow.StylesDataColmns = ((System.Data.DataTable)(null));
            this.gridInputAddRow.StylesDatas = ((System.Data.DataSet)(null));
            this.gridInputAddRow.SumGridBackColor = System.Drawing.Color.Empty;
            this.gridInputAddRow.SumLabel = "";
            this.gridInputAddRow.TabIndex = 16;
            this.gridInputAddRow.RowEditChange += new ZENLEREX.Win.UserControl.GridInput.RowChangeEventHandler(this.gridInputAddRow_RowEditChange);
            // 
            // Zalrotro_TallyItem
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(234)), ((System.Byte)(236)), ((System.Byte)(243)));
            this.ClientSize = new System.Drawing.Size(656, 429);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Name = "Zalrotro_TallyItem";
            this.StateExplain = false;
            this.InputTextTextChangedLeave += new System.EventHandler(this.Zalrotro_TallyItem_InputTextTextChangedLeave);
            this.Load += new System.EventHandler(this.Zalrotro_TallyItem_Load);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridInputAddRow)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion
		private string _InputControlsStylesCode = string.Empty;
		private string _QueryConditionCode = string.Empty;
		private string _QueryConditionName = string.Empty;
		private string _QueryConditionCodeText = string.Empty;
		private string _QueryConditionNameText = string.Empty;
		private string _ServerQueryOperationItemSortCode = string.Empty;
		private string _ServerInsertOperationItemSortCode = string.Empty;
		private string _ServerUpdateOperationItemSortCode = string.Empty;
		private string _ServerDelOperationItemSortCode = string.Empty;
		/// <summary>
		/// Holds the name of both the grid column and the table key; SaveRow checks this cell to
		/// choose insert or update, and DeleteRowOperation uses it as the delete condition.
		/// </summary>
		private string _OperationColumnID = string.Empty;


		/// <summary>
		/// 控件组外观编码
		/// </summary>
		[Category("新增"),Description("控件组外观编码")]
		public string InputControlsStylesCode
		{
			get
			{
				return _InputControlsStylesCode; 
			}
			set
			{
				_InputControlsStylesCode = value;
			}
		}

		/// <summary>
		/// 操作表唯一ID标识,要求网格列ID与表中ID名称相同
		/// </summary>
		[Category("新增"),Description("操作表唯一ID标识,要求网格列ID与表中ID名称相同")]
		public string OperationColumnID
		{
			get
			{
				return _OperationColumnID;
			}
			set
			{
				_OperationColumnID = value;
			}
		}

		/// <summary>
		/// 查询条件代码
		/// </summary>
		[Category("新增"),Description("查询条件代码")]
		public string QueryConditionCode
		{
			get
			{
				return _QueryConditionCode; 
			}
			set
			{
				_QueryConditionCode = value;
			}
		}


		/// <summary>
		/// 查询条件名称
		/// </summary>
		[Category("新增"),Description("查询条件名称")]
		public string QueryConditionName
		{
			get
			{
				return _QueryConditionName;
			}
			set
			{
				_QueryConditionName = value;
			}
		}
		/// <summary>
		/// 查询条件代码内容
		/// </summary>
		[Category("新增"),Description("查询条件代码内容")]
		public string QueryConditionCodeText
		{
			get
			{
				return _QueryConditionCodeText;
			}
			set
			{
				_QueryConditionCodeText = value;
			}
		}
		/// <summary>
		/// 查询条件名称内容
		/// </summary>
		[Category("新增"),Description("查询条件名称内容")]
		public string QueryConditionNameText
		{
			get
			{
				return _QueryConditionNameText;
			}
			set
			{
				_QueryConditionNameText = value;
			}
		}


		/// <summary>
		/// Server端进行查询操作的对象代码
		/// </summary>
		[Category("新增"),Description("Server端进行查询操作的对象代码")]
		public string ServerQueryOperationItemSortCode
		{
			get
			{
				return _ServerQueryOperationItemSortCode;
			}
			set
			{
				_ServerQueryOperationItemSortCode = value;
			}
		}

		/// <summary>
		/// Server端进行插入操作的对象代码
		/// </summary>
		[Category("新增"),Description("Server端进行插入操作的对象代码")]
		public string ServerInsertOperationItemSortCode
		{
			get
			{
				return _ServerInsertOperationItemSortCode;
			}
			set
			{
				_ServerInsertOperationItemSortCode = value;
			}
		}

		/// <summary>
		/// Server端进行修改操作的对象代码
		/// </summary>
		[Category("新增"),Description("Server端进行修改操作的对象代码")]
		public string ServerUpdateOperationItemSortCode
		{
			get
			{
				return _ServerUpdateOperationItemSortCode;
			}
			set
			{
				_ServerUpdateOperationItemSortCode = value;
			}
		}

		/// <summary>
		/// Server端进行删除操作的对象代码
		/// </summary>
		[Category("新增"),Description("Server端进行删除操作的对象代码")]
		public string ServerDelOperationItemSortCode
		{
			get
			{
				return _ServerDelOperationItemSortCode;
			}
			set
			{
				_ServerDelOperationItemSortCode = value;
			}
		}

		private void Zalrotro_TallyItem_Load(object sender, System.EventArgs e)
		{
			// These codes must be assigned before CommonlyInputInitialize, because its first
			// argument is InputControlsStylesCode and later calls read the operation codes.
			OperationColumnID = "TallyItemID";
			ServerQueryOperationItemSortCode = "Zalrotro_TallyItem_QueryAll";
			ServerInsertOperationItemSortCode = "Zalrotro_TallyItem_Insert";
			ServerUpdateOperationItemSortCode = "Zalrotro_TallyItem_Update";
			ServerDelOperationItemSortCode = "Zalrotro_TallyItem_Delete";
			InputControlsStylesCode = "Zalrotro_TallyItem";
			this.CommonlyInputInitialize(InputControlsStylesCode,0);

			// Without the edit permission, grid editing and the delete button are turned off;
			// AutoFillOption runs its own check against a company-prefixed code.
			if(!SecurityOperation())
			{
				gridInputAddRow.AllowEditing = false;
				DelButton.Enabled = false;
			}
        }

		/// <summary>
		/// 查询函数
		/// </summary>
		public void QueryOperation(DataTable dtDefineQuery)
		{
			// The request dataset starts from the query operation code, and the caller's table is
			// appended to it. A DataTable can belong to only one DataSet, so a table that already
			// belongs to another one throws here. On success the returned table named by
			// StaticVariable.BaseSetDataTable replaces the grid source; on failure the first
			// message in the "Exception" table is shown and the grid keeps its old data.
			AccessDataSet adsAccess =new AccessDataSet();
			DataSet dsAccess = adsAccess.CreatInDataSet(ServerQueryOperationItemSortCode);
	
			dsAccess.Tables.Add(dtDefineQuery);

			DataSet dsReturn = new DataSet();
			if(StaticVariable.sZENLEREXWebService.Execute(dsAccess,out dsReturn))
				gridInputAddRow.GridDataSource = dsReturn.Tables[StaticVariable.BaseSetDataTable];
			else
				MessageWindow.Show(dsReturn.Tables["Exception"].Rows[0]["Message"].ToString().Trim(),StaticVariable.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Warning);
		}

        private void toolBarBase_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			// Buttons are matched by their Tag string. The separators have no Tag, so they return
			// here.
			if(e.Button.Tag == null) return;
			switch(e.Button.Tag.ToString())
			{
				case "DelButton":
					DeleteRowOperation();
					break;
				case "SysHelpButton":
					// Help is reached by sending an F1 keystroke rather than calling a help
					// method.
					SendKeys.Send("{F1}");
					break;
				case "ExitButton":
					gridInputAddRow.Row = 0;
					this.Close();
					break;
				case "AutoButton":
					AutoFillOption();
					break;
				case "PrintSetButton":
					PrintSetButtonOperation();
					break;
				case "PrintButton":
					PrintButtonOperation();
					break;
				case "PrintViewButton":
					PrintViewButtonOperation();
					break;
			}
		}

		/// <summary>
		/// All three print actions pass InputControlsStylesCode, so the print settings follow the
		/// same style code that built the inputs.
		/// </summary>
		private void PrintSetButtonOperation()
		{
			this.PrintSetupOperation(InputControlsStylesCode);
		}
		private void PrintViewButtonOperation()
		{
			this.PrintViewOperation(InputControlsStylesCode,gridInputAddRow);
		}
		private void PrintButtonOperation()
		{
			this.PrintOperation(InputControlsStylesCode,gridInputAddRow);
		}

		/// <summary>
		/// Setting e.Cancel and putting the grid back on e.Row keeps the user on a row that was not
		/// saved. A blank category blocks the save before any server call is made.
		/// </summary>
		private void gridInputAddRow_RowEditChange(object sender, ZENLEREX.Win.UserControl.GridInput.RowChangeEventArgs e)
		{
			if(!TextNotEmpty())
			{
				e.Cancel = true;
				gridInputAddRow.Row = e.Row;
			}
			else
			{
				if(!SaveRow(e.Row))
				{
					e.Cancel = true;
					gridInputAddRow.Row = e.Row;
					// ErrorCode is set only in SaveRow's update branch, so a failed insert never
					// moves the column. When the code is "206", focus goes to the "ItemSortCode"
					// column, which must exist in the grid, and the code is cleared.
					if(ErrorCode == "206")
					{
						gridInputAddRow.Col = gridInputAddRow.Cols["ItemSortCode"].Index;
						ErrorCode = "";
					}
				}
			}
		}

		/// <summary>
		/// State shared between SaveRow, which writes it when an update fails, and
		/// gridInputAddRow_RowEditChange, which reads it. A code other than "206" stays here until
		/// the next failed update overwrites it.
		/// </summary>
		private string ErrorCode = "";
		/// <summary>
		/// 保存改变的行数据到数据库中
		/// </summary>
		/// <param name="CurrentRow">改变行的行数</param>
		/// <returns>成功返回true,失败返回false</returns>
		private bool SaveRow(int CurrentRow)
		{
			// An empty ID cell means the row was never saved. Example: a new row with an empty
			// TallyItemID is inserted, and the first "Value" in the returned "CurrentID" table is
			// written back into that cell, so the next edit of the same row takes the update
			// branch.
			if (gridInputAddRow[CurrentRow, OperationColumnID] == null )
			{
				AccessDataSet adsInsert =new AccessDataSet();
				DataSet dsInsert = adsInsert.CreatInDataSet(ServerInsertOperationItemSortCode);
		
				dsInsert.Tables.Add(gridInputAddRow.GetGridRowData(CurrentRow));

				DataSet dsReturn = new DataSet();
				if(StaticVariable.sZENLEREXWebService.Execute(dsInsert,out dsReturn))
				{
					gridInputAddRow[CurrentRow, OperationColumnID] = dsReturn.Tables["CurrentID"].Rows[0]["Value"].ToString();
					return true;
				}
				else
				{
					MessageWindow.Show(dsReturn.Tables["Exception"].Rows[0]["Message"].ToString().Trim(),StaticVariable.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Warning);
					return false;
				}

			}
			else
			{
				AccessDataSet adsUpdate =new AccessDataSet();
				DataSet dsUpdate = adsUpdate.CreatInDataSet(ServerUpdateOperationItemSortCode);
		
				dsUpdate.Tables.Add(gridInputAddRow.GetGridRowData(CurrentRow));

				DataSet dsReturn = new DataSet();
				// An update returns nothing that is written back to the grid; only success or
				// failure matters here.
				bool bReturn = StaticVariable.sZENLEREXWebService.Execute(dsUpdate,out dsReturn);
				if(bReturn)
				{
					return true;
				}
				else
				{
					MessageWindow.Show(dsReturn.Tables["Exception"].Rows[0]["Message"].ToString().Trim(),StaticVariable.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Warning);
					// The "Code" column of the exception is read only on this path, so
					// RowEditChange can react to it.
					ErrorCode = dsReturn.Tables["Exception"].Rows[0]["Code"].ToString().Trim();
					return false;
				}

			}
		}

		private void DeleteRowOperation()
		{
			// Nothing happens when the grid has only fixed rows or the current row is the last
			// fixed row. Example: with Fixed = 1 and Rows.Count = 1 there are no data rows, and
			// Row = 0 is the header.
			if (gridInputAddRow.Rows.Count == gridInputAddRow.Rows.Fixed || gridInputAddRow.Row == gridInputAddRow.Rows.Fixed-1) return;
			
			// A row that was never saved has no server record, so it is only removed from the
			// grid.
			if (gridInputAddRow[gridInputAddRow.Row, OperationColumnID] == null)
			{
				gridInputAddRow.DelRow(gridInputAddRow.Row);
				return;
			}

			AccessDataSet adsDel =new AccessDataSet();
			DataSet dsDel = adsDel.CreatInDataSet(ServerDelOperationItemSortCode);
			// The delete condition is a one-row "QueryCondition" table of Name/Value pairs that
			// holds the ID column name and its value. The grid row is removed only after the
			// server reports success.
			DataTable dtDel = new DataTable("QueryCondition");
			dtDel.Columns.Add("Name");
			dtDel.Columns.Add("Value");
			DataRow drDel = dtDel.NewRow();
			drDel["Name"] = OperationColumnID;
			drDel["Value"] = gridInputAddRow[gridInputAddRow.Row, OperationColumnID];
			dtDel.Rows.Add(drDel);
			dsDel.Tables.Add(dtDel);
			
			DataSet dsReturn = new DataSet();
			bool bReturn = StaticVariable.sZENLEREXWebService.Execute(dsDel,out dsReturn);
			if(bReturn)
			{
				gridInputAddRow.DelRow(gridInputAddRow.Row);
			}
			else
				MessageWindow.Show(dsReturn.Tables["Exception"].Rows[0]["Message"].ToString().Trim(),StaticVariable.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Warning);
		}

		private bool SecurityOperation()
		{
			// This is the fixed code with the second argument false; AutoFillOption uses a
			// company-prefixed code through the one-argument overload.
			string ItemSortCode = "Zalrotro_TallyItem_Edit";
			return ZENLEREX.Win.Common.CommonFunction.Security(ItemSortCode, false);
		}

		private void AddQueryCode()
		{
			// The category input is looked up by name and cast to MyInputText. Its trimmed text
			// becomes the only "ItemSortCode" condition, so a blank category is still queried,
			// with an empty value.
			MyInputText ControlItemSortCode = (MyInputText)ZENLEREX.Win.Common.CommonFunction.FindControl(this,"ItemSortCode");
			DataTable dtDefineQuery = new DataTable("DefineQuery");
			dtDefineQuery.Columns.Add("ItemSortCode");
			DataRow drDefineQuery = dtDefineQuery.NewRow();
			drDefineQuery["ItemSortCode"] = ControlItemSortCode.TextBoxText.ToString().Trim();
			dtDefineQuery.Rows.Add(drDefineQuery);
			if(dtDefineQuery != null) QueryOperation(dtDefineQuery);
		}

		private void Zalrotro_TallyItem_InputTextTextChangedLeave(object sender, System.EventArgs e)
		{
			// Each change-and-leave event queries the grid again and sets the auto button state.
			TextAutoFill();
		}

		/// <summary>
		/// This returns true when the category is filled. When the category is blank it shows an
		/// error and moves focus to the input.
		/// </summary>
		private bool TextNotEmpty()
		{
			// The control is found by name on each call, so the current text is read at the moment
			// the row is checked.
			string TextItemSortCode = ((MyInputText)ZENLEREX.Win.Common.CommonFunction.FindControl(this,"ItemSortCode")).TextBoxText.ToString().Trim();
			if(TextItemSortCode == "" || TextItemSortCode == null)
			{
				MessageWindow.Show("\"指标分类\"不能为空！",StaticVariable.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Error);
				((MyInputText)ZENLEREX.Win.Common.CommonFunction.FindControl(this,"ItemSortCode")).Focus();
				return false;
			}
			else return true;
		}

		/// <summary>
		/// The permission check and the server operation both use codes prefixed with
		/// StaticVariable.CompanyID. The category text is sent as a "QueryCondition" table.
		/// </summary>
		private void AutoFillOption()
		{
			if(!ZENLEREX.Win.Common.CommonFunction.Security(StaticVariable.CompanyID + "_Zalrotro_TallyItem_Edit")) return;
			string TextItemSortCode = ((MyInputText)ZENLEREX.Win.Common.CommonFunction.FindControl(this,"ItemSortCode")).TextBoxText.ToString().Trim();
			string ItemSortCode = StaticVariable.CompanyID + "_Zalrotro_TallyItem_AutoFill";

			DataTable dtDefineQuery = new DataTable("QueryCondition");
			dtDefineQuery.Columns.Add("ItemSortCode");
			DataRow drDefineQuery = dtDefineQuery.NewRow();
			drDefineQuery["ItemSortCode"] = TextItemSortCode;
			dtDefineQuery.Rows.Add(drDefineQuery);

			AccessDataSet adsAction =new AccessDataSet();
			DataSet dsAction = adsAction.CreatInDataSet(ItemSortCode);
			dsAction.Tables.Add(dtDefineQuery);
			DataSet dsReturn;
			if(StaticVariable.sZENLEREXWebService.Execute(dsAction,out dsReturn))
			{
				// The condition table is removed from the request dataset before that dataset is
				// disposed, on both paths. On success AddQueryCode queries again so the grid shows
				// the server's current rows.
				dsAction.Tables.Remove(dtDefineQuery);
				dsAction.Dispose();
				AddQueryCode();
			}
			else
			{
				dsAction.Tables.Remove(dtDefineQuery);
				dsAction.Dispose();
				// Unlike the other failure paths, the message is taken from the first returned
				// table by position, not from a table named "Exception".
				MessageBox.Show(dsReturn.Tables[0].Rows[0]["Message"].ToString(),StaticVariable.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Warning);
			}
		}

		private bool AutoConditon()
		{
			// Returns true when the category text is not blank after trimming; only TextAutoFill
			// uses it.
			string TextItemSortCode = ((MyInputText)ZENLEREX.Win.Common.CommonFunction.FindControl(this,"ItemSortCode")).TextBoxText.ToString().Trim();
			if(TextItemSortCode == "" || TextItemSortCode == null) return false;
			else return true;
		}

		private void TextAutoFill()
		{
			// The query runs first, and then the auto button is enabled only for a non-blank
			// category, so auto-fill cannot be sent with an empty category.
			AddQueryCode();
			if(!AutoConditon())
				AutoButton.Enabled = false;
			else
				AutoButton.Enabled = true;
		}

	}
}
