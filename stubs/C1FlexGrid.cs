// Stand-in for the C1FlexGrid grid library, which no registry serves: only the members that GridInput
// and the designer code use. Display and editing are handed on to WinForms' DataGridView.
// Row 0 is the fixed header row (the DataGridView's column headers); grid row r is its row r - 1.
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid
{
	public enum AllowMergingEnum { None, Custom }

	public enum AllowSortingEnum { None }

	public enum KeyActionEnum { None }

	/// <summary>
	/// Cell style definitions; the stand-in keeps the DataGridView's own look.
	/// </summary>
	public class CellStyleCollection
	{
		public CellStyleCollection(string Styles)
		{
		}
	}

	public class RowCollection
	{
		private DataGridView dgvGrid;

		internal RowCollection(DataGridView Grid)
		{
			dgvGrid = Grid;
		}

		public int Fixed
		{
			get { return 1; }
		}

		/// <summary>
		/// Rows with the header; ignored while the grid has no columns.
		/// </summary>
		public int Count
		{
			get { return dgvGrid.RowCount + Fixed; }
			set { if(dgvGrid.ColumnCount > 0) dgvGrid.RowCount = value - Fixed; }
		}

		public void Remove(int Row)
		{
			dgvGrid.Rows.RemoveAt(Row - Fixed);
		}
	}

	public class C1FlexGrid : DataGridView
	{
		private RowCollection rcRows;
		private bool bDisposing = false;

		public C1FlexGrid()
		{
			rcRows = new RowCollection(this);
			AllowUserToAddRows = false;
			AllowUserToDeleteRows = false;
			RowHeadersVisible = false;
		}

		public AllowMergingEnum AllowMerging { get; set; }
		public AllowSortingEnum AllowSorting { get; set; }
		public KeyActionEnum KeyActionEnter { get; set; }
		public Image CellButtonImage { get; set; }
		public string ColumnInfo { get; set; }
		public CellStyleCollection Styles { get; set; }

		public new RowCollection Rows
		{
			get { return rcRows; }
		}

		public DataGridViewColumnCollection Cols
		{
			get { return Columns; }
		}

		public bool AllowEditing
		{
			get { return !ReadOnly; }
			set { ReadOnly = !value; }
		}

		/// <summary>
		/// The cursor's row; 0 (the header) when no data row is current.
		/// </summary>
		public int Row
		{
			get { return CurrentCellAddress.Y + Rows.Fixed; }
			set
			{
				int iCol = Col;
				foreach(DataGridViewColumn dcColumn in Columns) if(iCol < 0 && dcColumn.Visible) iCol = dcColumn.Index;
				CurrentCell = value < Rows.Fixed ? null : base[iCol, value - Rows.Fixed];
			}
		}

		public int Col
		{
			get { return CurrentCellAddress.X; }
			set { CurrentCell = base[value, CurrentCellAddress.Y]; }
		}

		/// <summary>
		/// A cell's value; null when it is empty.
		/// </summary>
		public object this[int Row, string Col]
		{
			get
			{
				object oValue = base[Col, Row - Rows.Fixed].Value;
				return oValue == null || oValue.ToString() == "" ? null : oValue;
			}
			set { base[Col, Row - Rows.Fixed].Value = value; }
		}

		/// <summary>
		/// Called before the cursor leaves row OldRow, its pending edit committed; false keeps the cursor there.
		/// </summary>
		protected virtual bool BeforeRowChange(int OldRow)
		{
			return true;
		}

		protected override bool SetCurrentCellAddressCore(int columnIndex, int rowIndex, bool setAnchorCellAddress, bool validateCurrentCellValue, bool throughMouseClick)
		{
			if(rowIndex != CurrentCellAddress.Y && CurrentCellAddress.Y >= 0 && !bDisposing)
			{
				EndEdit();
				if(!BeforeRowChange(CurrentCellAddress.Y + Rows.Fixed)) return false;
			}
			return base.SetCurrentCellAddressCore(columnIndex, rowIndex, setAnchorCellAddress, validateCurrentCellValue, throughMouseClick);
		}

		protected override void Dispose(bool disposing)
		{
			bDisposing = true;
			base.Dispose(disposing);
		}

		protected override void OnColumnAdded(DataGridViewColumnEventArgs e)
		{
			base.OnColumnAdded(e);
			if(AllowSorting == AllowSortingEnum.None) e.Column.SortMode = DataGridViewColumnSortMode.NotSortable;
		}
	}
}
