/*
 * Base form for input screens: a style XML file named by a style code supplies the input boxes
 * placed above the grid, the grid's columns and the F1 help text. Edits in the boxes surface
 * through the form's own InputTextTextChangedLeave event. Printing turns the grid's non-blank rows
 * into text lines, drawn in equal-width columns across pages, using page settings kept per style
 * code in a static table that setup, preview and print share.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using ZENLEREX.Win.Common;
using ZENLEREX.Win.UserControl;

namespace ZENLEREX.Win.Frm
{
	/// <summary>
	/// 录入窗体基类: 按外观编码生成录入控件和网格列, 打印网格, F1 显示帮助
	/// </summary>
	public class FrmBaseInput : Form
	{
		/// <summary>
		/// 各外观编码的页面设置, 程序运行期间保留
		/// </summary>
		private static Hashtable htPageSettings = new Hashtable();
		private DataSet dsStyles = new DataSet();

		/// <summary>
		/// 录入控件的文本改变后焦点离开时引发, sender 为该录入控件
		/// </summary>
		public event EventHandler InputTextTextChangedLeave;

		public bool StateExplain { get; set; }

		public FrmBaseInput()
		{
			// Lets the form see F1 even while a child control such as the grid has focus.
			KeyPreview = true;
		}

		/// <summary>
		/// 读取外观文件 Styles/StylesCode.xml: 在工具栏与网格之间生成录入控件 (下移 InputTop), 给网格加列
		/// </summary>
		public void CommonlyInputInitialize(string StylesCode, int InputTop)
		{
			dsStyles.ReadXml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Styles/" + StylesCode + ".xml"));
			int iLeft = 10;
			foreach(DataRow drInput in dsStyles.Tables["InputControls"].Rows)
			{
				MyInputText mitInput = new MyInputText(drInput["Name"].ToString(), drInput["Caption"].ToString());
				// Boxes sit in one row, each 10 pixels after the last; with MyInputText's
				// 190-pixel width the second box starts at x = 210.
				mitInput.Location = new Point(iLeft, 50 + InputTop);
				mitInput.TextChangedLeave += new EventHandler(InputText_TextChangedLeave);
				Controls.Add(mitInput);
				iLeft += mitInput.Width + 10;
			}
			GridInput giGrid = (GridInput)CommonFunction.FindControl(this, dsStyles.Tables["Grid"].Rows[0]["Name"].ToString());
			giGrid.GridStylesCode = StylesCode;
			giGrid.StylesDatas = dsStyles;
			giGrid.StylesDataColmns = dsStyles.Tables["GridColumns"];
		}

		private void InputText_TextChangedLeave(object sender, EventArgs e)
		{
			if(InputTextTextChangedLeave != null) InputTextTextChangedLeave(sender, e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if(e.KeyCode == Keys.F1 && dsStyles.Tables.Contains("Help"))
				MessageWindow.Show(dsStyles.Tables["Help"].Rows[0]["Text"].ToString(), StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		/// <summary>
		/// 页面设置, 所选设置留给该外观编码的预览和打印
		/// </summary>
		public void PrintSetupOperation(string StylesCode)
		{
			PageSetupDialog psdSetup = new PageSetupDialog();
			// The dialog edits the shared instance for this code, so its choices carry over to
			// later preview and print.
			psdSetup.PageSettings = PageSettingsOf(StylesCode);
			psdSetup.ShowDialog(this);
		}

		public void PrintViewOperation(string StylesCode, GridInput Grid)
		{
			PrintPreviewDialog ppdView = new PrintPreviewDialog();
			ppdView.Document = CreatPrintDocument(StylesCode, Grid);
			// Mono 的预览不转横向页面: 预览时把纸张转过来
			ppdView.Document.QueryPageSettings += delegate(object sender, QueryPageSettingsEventArgs e)
			{
				if(!e.PageSettings.Landscape) return;
				PaperSize psPaper = e.PageSettings.PaperSize;
				// Swapping width and height and clearing Landscape keeps the page wide on screen:
				// A4 at 827 x 1169 hundredths of an inch becomes a 1169 x 827 portrait page.
				// Portrait pages pass through untouched.
				e.PageSettings.PaperSize = new PaperSize(psPaper.PaperName, psPaper.Height, psPaper.Width);
				e.PageSettings.Landscape = false;
			};
			ppdView.ShowDialog(this);
		}

		public void PrintOperation(string StylesCode, GridInput Grid)
		{
			CreatPrintDocument(StylesCode, Grid).Print();
		}

		private static PageSettings PageSettingsOf(string StylesCode)
		{
			if(htPageSettings[StylesCode] == null) htPageSettings[StylesCode] = new PageSettings();
			return (PageSettings)htPageSettings[StylesCode];
		}

		/// <summary>
		/// 打印网格可见列的标题, 再打印每个有数据的行, 一页放不下时分页
		/// </summary>
		private PrintDocument CreatPrintDocument(string StylesCode, GridInput Grid)
		{
			ArrayList alColumns = new ArrayList();
			foreach(DataGridViewColumn dcColumn in Grid.Cols) if(dcColumn.Visible) alColumns.Add(dcColumn);
			ArrayList alLines = new ArrayList();
			for(int iRow = 0; iRow < Grid.Rows.Count; iRow++)
			{
				string[] sCells = new string[alColumns.Count];
				bool bData = false;
				for(int i = 0; i < sCells.Length; i++)
				{
					DataGridViewColumn dcColumn = (DataGridViewColumn)alColumns[i];
					// Fixed rows print column captions instead of cell values, so the header
					// becomes the first line; the grid indexer gives null for empty cells, so
					// blank spare rows are left out.
					object oCell = iRow < Grid.Rows.Fixed ? dcColumn.HeaderText : Grid[iRow, dcColumn.Name];
					sCells[i] = Convert.ToString(oCell);
					bData |= oCell != null;
				}
				if(bData) alLines.Add(sCells);
			}

			PrintDocument pdGrid = new PrintDocument();
			pdGrid.DocumentName = StylesCode;
			pdGrid.DefaultPageSettings = PageSettingsOf(StylesCode);
			// Shared by every PrintPage call so each page resumes at the next unprinted line;
			// BeginPrint resets it so printing the same document again starts from the top.
			int iLine = 0;
			pdGrid.BeginPrint += delegate { iLine = 0; };
			pdGrid.PrintPage += delegate(object sender, PrintPageEventArgs e)
			{
				// Mono 打印到打印机时把 1/100 英寸的坐标当作点 (1/72 英寸) 来画: 缩回原来大小
				if(!pdGrid.PrintController.IsPreview && Type.GetType("Mono.Runtime") != null) e.Graphics.ScaleTransform(0.72f, 0.72f);
				float fHeight = Font.GetHeight(e.Graphics) * 1.5f;
				// Lines are drawn while one more fits above the bottom margin: a 1000-unit margin
				// height with 20-unit rows gives 50 lines per page.
				for(float fTop = e.MarginBounds.Top; iLine < alLines.Count && fTop + fHeight <= e.MarginBounds.Bottom; iLine++, fTop += fHeight)
				{
					string[] sCells = (string[])alLines[iLine];
					for(int i = 0; i < sCells.Length; i++)
						e.Graphics.DrawString(sCells[i], Font, Brushes.Black, e.MarginBounds.Left + i * e.MarginBounds.Width / sCells.Length, fTop);
				}
				e.HasMorePages = iLine < alLines.Count;
			};
			return pdGrid;
		}
	}
}
