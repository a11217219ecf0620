using System;
using System.Collections.Generic;
using System.Data;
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
			Input(frm).Focus();
			Input(frm).TextBoxText = sSort;
			Grid(frm).Focus();
			Application.DoEvents();
		}

		private static void Click(Zalrotro_TallyItem frm, string sTag)
		{
			ToolBarButton tbbButton = frm.toolBarBase.Buttons.Cast<ToolBarButton>().First(b => (string)b.Tag == sTag);
			typeof(ToolBar).GetMethod("OnButtonClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(frm.toolBarBase, new object[] {new ToolBarButtonClickEventArgs(tbbButton)});
		}

		// Types sText into a cell through the grid's cell editor.
		private static void Edit(GridInput grid, int iRow, string sCol, string sText)
		{
			grid.Row = iRow;
			grid.Col = grid.Cols[sCol].Index;
			grid.BeginEdit(true);
			grid.EditingControl.Text = sText;
		}

		private static List<string> Column(GridInput grid, string sCol)
		{
			List<string> lstValues = new List<string>();
			for(int i = grid.Rows.Fixed; i < grid.Rows.Count; i++)
				if(grid[i, sCol] != null) lstValues.Add(grid[i, sCol].ToString());
			return lstValues;
		}

		// Runs act; each modal window it opens is handed to onModal (default: its message is kept) and closed.
		private static List<string> Modal(Action act, Action<Form> onModal = null)
		{
			List<string> lstMessages = new List<string>();
			Timer tmr = new Timer();
			tmr.Interval = 200;
			tmr.Tick += delegate
			{
				foreach(Form frm in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
				{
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
	}
}
