/*
 * xUnit tests that drive the tally item form through its controls: they set user and company as
 * Program.Main does, type into the category box and grid cells, click toolbar buttons through
 * ToolBar's protected OnButtonClick, and catch modal message boxes with a timer. Open builds a
 * fresh service, so data seeded from ServerData.xml starts over, and parallel runs are switched
 * off because the tests share StaticVariable and the message loop.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ZENLEREX.Client.Zalrotro;
using ZENLEREX.Win.Common;
using ZENLEREX.Win.UserControl;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZENLEREX.Client.Tests
{
	public class TallyItemTests
	{
		// The form as Program.Main sets it up, shown, for user sUser.
		private static Zalrotro_TallyItem Open(string sUser)
		{
			StaticVariable.UserID = sUser;
			StaticVariable.CompanyID = "Z001";
			// A new service reloads the seed file, so changes made by an earlier test do not carry
			// over.
			StaticVariable.sZENLEREXWebService = new ZENLEREXWebService();
			Zalrotro_TallyItem frm = new Zalrotro_TallyItem();
			frm.Show();
			Application.DoEvents();
			return frm;
		}

		private static GridInput Grid(Form frm)
		{
			return (GridInput)CommonFunction.FindControl(frm, "gridInputAddRow");
		}

		private static MyInputText Input(Form frm)
		{
			return (MyInputText)CommonFunction.FindControl(frm, "ItemSortCode");
		}

		// Types a category into the input and leaves it, as a user would.
		private static void Query(Form frm, string sSort)
		{
			// Focus first, then set the text, then move focus to the grid: leaving the box after a
			// change is what makes MyInputText raise TextChangedLeave for the form to act on.
			Input(frm).Focus();
			Input(frm).TextBoxText = sSort;
			Grid(frm).Focus();
			Application.DoEvents();
		}

		private static void Click(Zalrotro_TallyItem frm, string sTag)
		{
			ToolBarButton tbbButton = frm.toolBarBase.Buttons.Cast<ToolBarButton>().First(b => (string)b.Tag == sTag);
			// Invokes the protected OnButtonClick by reflection, which raises ButtonClick as a
			// real click would.
			typeof(ToolBar).GetMethod("OnButtonClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(frm.toolBarBase, new object[] {new ToolBarButtonClickEventArgs(tbbButton)});
		}

		// Types sText into a cell through the grid's cell editor.
		private static void Edit(GridInput grid, int iRow, string sCol, string sText)
		{
			// Setting Row moves the cursor, so leaving an edited row here already triggers the
			// grid's row-change save.
			grid.Row = iRow;
			grid.Col = grid.Cols[sCol].Index;
			// BeginEdit and then writing the editing control's text mirrors typing; the value is
			// committed when the cursor leaves the cell.
			grid.BeginEdit(true);
			grid.EditingControl.Text = sText;
		}

		private static IEnumerable<Control> All(Control ctl)
		{
			return ctl.Controls.Cast<Control>().SelectMany(c => new[] {c}.Concat(All(c)));
		}

		private static List<string> Column(GridInput grid, string sCol)
		{
			List<string> lstValues = new List<string>();
			// Starts after the header and skips empty cells, so spare blank rows do not appear in
			// the result.
			for(int i = grid.Rows.Fixed; i < grid.Rows.Count; i++)
				if(grid[i, sCol] != null) lstValues.Add(grid[i, sCol].ToString());
			return lstValues;
		}

		// Runs act; each modal window it opens is handed to onModal (default: its message is kept) and closed.
		private static List<string> Modal(Action act, Action<Form> onModal = null)
		{
			List<string> lstMessages = new List<string>();
			// A Forms timer ticks through the message loop, which keeps running while
			// MessageBox.Show or ShowDialog blocks, so it can reach the modal window.
			Timer tmr = new Timer();
			tmr.Interval = 200;
			tmr.Tick += delegate
			{
				foreach(Form frm in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
				{
					// By default the box's text is read from its private msgbox_text field.
					if(onModal != null) onModal(frm);
					else lstMessages.Add((string)frm.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(frm));
					frm.Close();
				}
			};
			tmr.Start();
			try { act(); Application.DoEvents(); }
			finally { tmr.Stop(); }
			return lstMessages;
		}

		[Fact]
		public void OpenScreen_GivesInputAndColumns_GuestReadOnly()
		{
			using(Zalrotro_TallyItem frm = Open("admin"))
			{
				GridInput grid = Grid(frm);
				Assert.NotNull(Input(frm));
				Assert.Equal(new[] {"TallyItemID", "ItemSortCode", "TallyItemCode", "TallyItemName"}, grid.Cols.Cast<DataGridViewColumn>().Select(c => c.Name));
				Assert.False(grid.Cols["TallyItemID"].Visible);
				Assert.Equal(9, grid.Rows.Count);
				Assert.True(grid.AllowEditing);
			}
			using(Zalrotro_TallyItem frm = Open("guest"))
			{
				Assert.False(Grid(frm).AllowEditing);
				Assert.False(frm.toolBarBase.Buttons.Cast<ToolBarButton>().First(b => (string)b.Tag == "DelButton").Enabled);
			}
		}

		[Fact]
		public void Query_ShowsCategoryItems_AutoFillOnlyWithCategory()
		{
			using(Zalrotro_TallyItem frm = Open("admin"))
			{
				ToolBarButton tbbAuto = frm.toolBarBase.Buttons.Cast<ToolBarButton>().First(b => (string)b.Tag == "AutoButton");
				Query(frm, "01");
				Assert.Equal(new[] {"0101", "0102"}, Column(Grid(frm), "TallyItemCode"));
				Assert.True(tbbAuto.Enabled);
				Query(frm, "02");
				Assert.Equal(new[] {"0201"}, Column(Grid(frm), "TallyItemCode"));
				Assert.Null(Grid(frm)[2, "TallyItemID"]);
				Query(frm, "");
				Assert.Empty(Column(Grid(frm), "TallyItemCode"));
				Assert.False(tbbAuto.Enabled);
			}
		}

		[Fact]
		public void Query_Refused_KeepsGridAndShowsMessage()
		{
			using(Zalrotro_TallyItem frm = Open("admin"))
			{
				Query(frm, "01");
				// A column the stored table lacks makes the service's row match throw, which comes
				// back as a refusal with one message.
				DataTable dtBad = new DataTable("DefineQuery");
				dtBad.Columns.Add("NoSuchColumn");
				dtBad.Rows.Add(new object[] {"x"});
				Assert.Single(Modal(() => frm.QueryOperation(dtBad)));
				Assert.Equal(new[] {"0101", "0102"}, Column(Grid(frm), "TallyItemCode"));
			}
		}

		[Fact]
		public void AutoFill_AddsStandardItems_RefusedForUnknownCategory()
		{
			using(Zalrotro_TallyItem frm = Open("admin"))
			{
				Query(frm, "01");
				Click(frm, "AutoButton");
				// AutoFill adds the missing standard item of category 01, here 0103, after the
				// existing 0101 and 0102.
				Assert.Equal(new[] {"0101", "0102", "0103"}, Column(Grid(frm), "TallyItemCode"));
				Query(frm, "99");
				Assert.Equal(new[] {"指标分类不存在"}, Modal(() => Click(frm, "AutoButton")));
			}
		}

		[Fact]
		public void AutoFill_WithoutCompanyRight_DoesNothing()
		{
			using(Zalrotro_TallyItem frm = Open("clerk"))
			{
				Query(frm, "01");
				// No message and no change: without the right AutoFill does nothing, which the
				// requery of 02 and then 01 confirms against stored data.
				Assert.Empty(Modal(() => Click(frm, "AutoButton")));
				Query(frm, "02");
				Query(frm, "01");
				Assert.Equal(new[] {"0101", "0102"}, Column(Grid(frm), "TallyItemCode"));
			}
		}

		[Fact]
		public void SaveRow_InsertsNewRowAndUpdatesStoredRow()
		{
			using(Zalrotro_TallyItem frm = Open("admin"))
			{
				GridInput grid = Grid(frm);
				Query(frm, "01");
				// Row 3 is the first blank row after 0101 and 0102; filling it and then moving to
				// row 1 saves it as a new record, whose ID comes back as 4.
				Edit(grid, 3, "ItemSortCode", "01");
				Edit(grid, 3, "TallyItemCode", "0109");
				Edit(grid, 1, "TallyItemName", "原煤");
				Assert.Equal("4", grid[3, "TallyItemID"]);
				// Moving off row 1 saves the name change as an update; querying 02 and then 01
				// reloads from the service to show both saves were stored.
				grid.Row = 2;
				Query(frm, "02");
				Query(frm, "01");
				Assert.Equal(new[] {"0101", "0102", "0109"}, Column(grid, "TallyItemCode"));
				Assert.Equal("原煤", grid[1, "TallyItemName"]);
			}
		}

		[Fact]
		public void SaveRow_Refused_KeepsCursorOnRow()
		{
			using(Zalrotro_TallyItem frm = Open("admin"))
			{
				GridInput grid = Grid(frm);
				Query(frm, "01");
				Edit(grid, 1, "TallyItemName", "x");
				Edit(grid, 1, "ItemSortCode", "99");
				// The move is vetoed with the service's refusal text, so the cursor stays on row 1
				// in the column last edited.
				Assert.Equal(new[] {"指标分类不存在"}, Modal(() => grid.Row = 2));
				Assert.Equal(1, grid.Row);
				Assert.Equal(grid.Cols["ItemSortCode"].Index, grid.Col);
				// a refused insert leaves the column where it was
				Edit(grid, 1, "ItemSortCode", "01");
				grid.Row = 3;
				Edit(grid, 3, "ItemSortCode", "99");
				Edit(grid, 3, "TallyItemName", "y");
				Assert.Single(Modal(() => grid.Row = 4));
				Assert.Equal(3, grid.Row);
				Assert.Equal(grid.Cols["TallyItemName"].Index, grid.Col);
				// with no category entered the edit is refused and focus goes to the input
				Edit(grid, 3, "ItemSortCode", "01");
				// Clearing the category box makes the form refuse the row with its own message and
				// move focus to that box.
				Input(frm).TextBoxText = "";
				Assert.Equal(new[] {"\"指标分类\"不能为空！"}, Modal(() => grid.Row = 4));
				Assert.Equal(3, grid.Row);
				Assert.True(Input(frm).ContainsFocus);
			}
		}

		[Fact]
		public void DeleteRow_RemovesNewAndStoredRows_NotTheHeader()
		{
			using(Zalrotro_TallyItem frm = Open("admin"))
			{
				GridInput grid = Grid(frm);
				Query(frm, "01");
				int iCount = grid.Rows.Count;
				grid.Row = 0;
				Click(frm, "DelButton");
				Assert.Equal(iCount, grid.Rows.Count);
				// Deleting the new row 3 drops one grid row; deleting stored row 1 removes 0101,
				// which the reload confirms.
				Edit(grid, 3, "TallyItemCode", "0109");
				Click(frm, "DelButton");
				Assert.Equal(iCount - 1, grid.Rows.Count);
				grid.Row = 1;
				Click(frm, "DelButton");
				Assert.Equal(new[] {"0102"}, Column(grid, "TallyItemCode"));
				Query(frm, "02");
				Query(frm, "01");
				Assert.Equal(new[] {"0102"}, Column(grid, "TallyItemCode"));
			}
		}

		[Fact]
		public void Exit_SavesPendingEditAndCloses()
		{
			Zalrotro_TallyItem frm = Open("admin");
			Query(frm, "02");
			Edit(Grid(frm), 2, "ItemSortCode", "02");
			Edit(Grid(frm), 2, "TallyItemCode", "0203");
			Click(frm, "ExitButton");
			Assert.True(frm.IsDisposed);
			// Reuses the service left by Open, so the second form sees what the first saved on
			// exit.
			using(Zalrotro_TallyItem frmAgain = new Zalrotro_TallyItem())
			{
				frmAgain.Show();
				Query(frmAgain, "02");
				Assert.Equal(new[] {"0201", "0203"}, Column(Grid(frmAgain), "TallyItemCode"));
			}
		}

		[Fact]
		public void Print_SetupPreviewAndPrint()
		{
			using(Zalrotro_TallyItem frm = Open("admin"))
			{
				Query(frm, "01");
				// Picks landscape in the page setup dialog by its label and confirms with OK, so
				// the setting is kept for this style code.
				Modal(() => Click(frm, "PrintSetButton"), f =>
				{
					All(f).OfType<RadioButton>().First(r => r.Text == "L&andscape").Checked = true;
					All(f).OfType<Button>().First(b => b.Text == "OK").PerformClick();
				});
				Modal(() => Click(frm, "PrintViewButton"), f =>
				{
					// Renders the preview document again into a controller whose pages can be
					// inspected; an image wider than tall shows the landscape swap took effect.
					PreviewPrintController ppcPreview = new PreviewPrintController();
					((PrintPreviewDialog)f).Document.PrintController = ppcPreview;
					((PrintPreviewDialog)f).Document.Print();
					PreviewPageInfo[] ppiPages = ppcPreview.GetPreviewPageInfo();
					Assert.Single(ppiPages);
					Assert.True(ppiPages[0].Image.Width > ppiPages[0].Image.Height);
				});
				string sPdf = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
				DateTime dtStart = DateTime.Now.AddSeconds(-1);
				Click(frm, "PrintButton");
				string[] sNew = new string[0];
				// The print job is expected as a new PDF under the PDF folder in the user's home;
				// up to 120 polls of half a second wait for a file written since just before the
				// click.
				for(int i = 0; i < 120 && sNew.Length == 0; i++)
				{
					System.Threading.Thread.Sleep(500);
					if(Directory.Exists(sPdf)) sNew = Directory.GetFiles(sPdf, "*.pdf").Where(p => File.GetLastWriteTime(p) >= dtStart).ToArray();
				}
				System.Threading.Thread.Sleep(1000);
				// pdftotext with - as output writes the text to standard output, which is searched
				// for a column caption and an item name.
				Process prcText = Process.Start(new ProcessStartInfo("pdftotext", "\"" + sNew.Single() + "\" -") {RedirectStandardOutput = true, UseShellExecute = false});
				string sText = prcText.StandardOutput.ReadToEnd();
				Assert.Contains("指标名称", sText);
				Assert.Contains("掘进进尺", sText);
			}
		}

		[Fact]
		public void Help_F1ShowsScreenHelp()
		{
			using(Zalrotro_TallyItem frm = Open("admin"))
			{
				// 0x100 is WM_KEYDOWN; feeding it to the grid's WndProc makes the key travel as a
				// real one would, through the form's KeyPreview to FrmBaseInput.OnKeyDown.
				Message msgF1 = Message.Create(Grid(frm).Handle, 0x100, (IntPtr)Keys.F1, IntPtr.Zero);
				MethodInfo miWndProc = typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);
				List<string> lstMessages = Modal(() => miWndProc.Invoke(Grid(frm), new object[] {msgF1}));
				Assert.StartsWith("统计指标", lstMessages.Single());
			}
		}
	}
}
