/*
 * Input grid whose columns come from a style table and whose data comes from a DataTable matched
 * by column name. It marks at most one row the user has edited, in iChangedRow; when the cursor
 * leaves that row the base grid's BeforeRowChange hook raises RowEditChange so a handler can save
 * it or veto the move. Reloading data or deleting the marked row clears the mark.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;

namespace ZENLEREX.Win.UserControl
{
	/// <summary>
	/// 录入网格: 列由外观数据生成, 离开用户修改过的行时引发 RowEditChange
	/// </summary>
	public class GridInput : C1FlexGrid
	{
		public delegate void RowChangeEventHandler(object sender, RowChangeEventArgs e);

		public class RowChangeEventArgs : EventArgs
		{
			/// <summary>
			/// 被离开的行
			/// </summary>
			public int Row;
			/// <summary>
			/// 置为 true 时光标留在该行, 该行仍算已修改
			/// </summary>
			public bool Cancel = false;

			public RowChangeEventArgs(int Row)
			{
				this.Row = Row;
			}
		}

		public event RowChangeEventHandler RowEditChange;

		/// <summary>
		/// Grid row number, header counted, of the row with an unsaved user edit; -1 when there is
		/// none.
		/// </summary>
		private int iChangedRow = -1;
		private DataTable dtGridDataSource = null;
		private DataTable dtStylesDataColmns = null;

		public GridInputAddColumnsIndex Colmns { get; set; }
		public bool CopyOperation { get; set; }
		/// <summary>
		/// 数据行之后留给新增的空行数
		/// </summary>
		public int DataRows { get; set; }
		/// <summary>
		/// GetGridRowData 返回表的表名
		/// </summary>
		public string DataTableName { get; set; }
		public int FixedRowHeigth { get; set; }
		public string GridStylesCode { get; set; }
		public int OperationState { get; set; }
		public bool Print { get; set; }
		public bool ReferenceDataOperation { get; set; }
		public bool Resume { get; set; }
		public bool ReturnData { get; set; }
		public int RowHeigth { get; set; }
		public string SelectColumnName { get; set; }
		public bool ShowDelete { get; set; }
		public bool ShowErrMessage { get; set; }
		public bool ShowFixedRowInput { get; set; }
		public bool ShowInsert { get; set; }
		public bool ShowSelectColumn { get; set; }
		public bool ShowSumGrid { get; set; }
		public DataTable StylesData { get; set; }
		public DataSet StylesDatas { get; set; }
		public Color SumGridBackColor { get; set; }
		public string SumLabel { get; set; }

		/// <summary>
		/// 网格列的外观: 每行一列 (Name, Caption, Width; Width 为 0 的列隐藏)
		/// </summary>
		public DataTable StylesDataColmns
		{
			get
			{
				return dtStylesDataColmns;
			}
			set
			{
				dtStylesDataColmns = value;
				if(value == null) return;
				Cols.Clear();
				foreach(DataRow drColumn in value.Rows)
				{
					DataGridViewColumn dcColumn = Cols[Cols.Add(drColumn["Name"].ToString(), drColumn["Caption"].ToString())];
					int iWidth = Convert.ToInt32(drColumn["Width"]);
					// A width of 0 or less hides the column and leaves its width at the default.
					dcColumn.Visible = iWidth > 0;
					if(dcColumn.Visible) dcColumn.Width = iWidth;
				}
				// Sizes the grid to the header plus DataRows blank rows; e.g. one fixed row and
				// DataRows = 8 give 9 rows.
				Rows.Count = Rows.Fixed + DataRows;
			}
		}

		/// <summary>
		/// 网格数据: 每条记录一行 (按列名对应), 其后 DataRows 个空行
		/// </summary>
		public DataTable GridDataSource
		{
			get
			{
				return dtGridDataSource;
			}
			set
			{
				dtGridDataSource = value;
				if(value == null) return;
				// 重新装入数据时, 未保存的修改作废
				EndEdit();
				iChangedRow = -1;
				// Shrinking to the header first discards every old data row, so the resize below
				// brings back only empty rows before values are copied in.
				Rows.Count = Rows.Fixed;
				Rows.Count = Rows.Fixed + value.Rows.Count + DataRows;
				// Record i goes to grid row i + Rows.Fixed, the first record to row 1; only
				// columns the table also has are filled, other cells stay empty.
				for(int i = 0; i < value.Rows.Count; i++)
					foreach(DataGridViewColumn dcColumn in Cols)
						if(value.Columns.Contains(dcColumn.Name)) this[i + Rows.Fixed, dcColumn.Name] = value.Rows[i][dcColumn.Name];
			}
		}

		/// <summary>
		/// 返回第 Row 行的单行表, 列名同网格列名, 空单元为 DBNull
		/// </summary>
		public DataTable GetGridRowData(int Row)
		{
			DataTable dtRow = new DataTable(DataTableName);
			foreach(DataGridViewColumn dcColumn in Cols) dtRow.Columns.Add(dcColumn.Name);
			DataRow drRow = dtRow.Rows.Add();
			foreach(DataGridViewColumn dcColumn in Cols) drRow[dcColumn.Name] = this[Row, dcColumn.Name] ?? DBNull.Value;
			return dtRow;
		}

		public void DelRow(int Row)
		{
			EndEdit();
			// Clears the mark when the edited row itself is removed, so no save is raised for it
			// afterwards.
			if(Row == iChangedRow) iChangedRow = -1;
			Rows.Remove(Row);
		}

		protected override void OnCellValueChanged(DataGridViewCellEventArgs e)
		{
			// Adding Rows.Fixed turns the event's zero-based data row index into the grid row
			// numbering that counts the header, the one BeforeRowChange compares against.
			base.OnCellValueChanged(e);
			// 只有用户编辑算修改, 代码写入的单元不算
			if(IsCurrentCellInEditMode) iChangedRow = e.RowIndex + Rows.Fixed;
		}

		protected override bool BeforeRowChange(int OldRow)
		{
			if(OldRow != iChangedRow || RowEditChange == null) return true;
			RowChangeEventArgs e = new RowChangeEventArgs(OldRow);
			RowEditChange(this, e);
			// Without a cancel the edit counts as handled and the mark clears, so leaving the row
			// again raises nothing.
			if(!e.Cancel) iChangedRow = -1;
			return !e.Cancel;
		}
	}
}
