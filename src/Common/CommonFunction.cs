/*
 * Shared client helpers: a permission check that sends a Security request through the global web
 * service and shows the refusal text from its Exception table, and a control search by name
 * through all nested children.
 */
using System.Data;
using System.Windows.Forms;

namespace ZENLEREX.Win.Common
{
	/// <summary>
	/// 公用函数
	/// </summary>
	public class CommonFunction
	{
		/// <summary>
		/// 向服务器检查当前用户是否拥有权限 RightCode; ShowMessage 为 true 时无权限给出提示
		/// </summary>
		public static bool Security(string RightCode, bool ShowMessage)
		{
			DataSet dsSecurity = new AccessDataSet().CreatInDataSet("Security");
			DataTable dtRight = dsSecurity.Tables.Add("Right");
			dtRight.Columns.Add("Code");
			dtRight.Rows.Add(new object[] {RightCode});
			DataSet dsReturn;
			// A true result means the right is held; otherwise the first Exception row of the
			// answer carries the text that is shown.
			if(StaticVariable.sZENLEREXWebService.Execute(dsSecurity, out dsReturn)) return true;
			if(ShowMessage)
				MessageWindow.Show(dsReturn.Tables["Exception"].Rows[0]["Message"].ToString(), StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			return false;
		}

		/// <summary>
		/// 不给提示的权限检查
		/// </summary>
		public static bool Security(string RightCode)
		{
			return Security(RightCode, false);
		}

		/// <summary>
		/// 在 Parent 及其所有子控件中按名称查找控件, 找不到返回 null
		/// </summary>
		public static Control FindControl(Control Parent, string Name)
		{
			Control[] ctlFound = Parent.Controls.Find(Name, true);
			return ctlFound.Length > 0 ? ctlFound[0] : null;
		}
	}
}
