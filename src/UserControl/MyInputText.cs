/*
 * Caption label plus text box that raises TextChangedLeave only when focus leaves the box after
 * its text changed, not on every keystroke and not on leaving it unchanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZENLEREX.Win.UserControl
{
	/// <summary>
	/// 带标题的录入框; 文本改变后焦点离开时引发 TextChangedLeave
	/// </summary>
	public class MyInputText : System.Windows.Forms.UserControl
	{
		private Label lblCaption = new Label();
		private TextBox txtInput = new TextBox();
		private bool bTextChanged = false;

		public event EventHandler TextChangedLeave;

		public MyInputText(string Name, string Caption)
		{
			this.Name = Name;
			lblCaption.Text = Caption;
			lblCaption.Location = new Point(0, 4);
			lblCaption.Width = 60;
			txtInput.Location = new Point(60, 0);
			txtInput.Width = 120;
			// Text set through TextBoxText also fires TextChanged, so the next leave reports it as
			// well.
			txtInput.TextChanged += delegate { bTextChanged = true; };
			txtInput.Leave += new EventHandler(txtInput_Leave);
			Controls.Add(lblCaption);
			Controls.Add(txtInput);
			Size = new Size(190, 24);
		}

		public string TextBoxText
		{
			get { return txtInput.Text; }
			set { txtInput.Text = value; }
		}

		public new bool Focus()
		{
			return txtInput.Focus();
		}

		private void txtInput_Leave(object sender, EventArgs e)
		{
			if(!bTextChanged) return;
			// Reset before raising so each change is reported once.
			bTextChanged = false;
			if(TextChangedLeave != null) TextChangedLeave(this, e);
		}
	}
}
