/*
 * Builds the Access header table that a request to the web service starts with, stamping the
 * operation code with the current user and company held in StaticVariable.
 */
using System.Data;

namespace ZENLEREX.Win.Common
{
	/// <summary>
	/// 生成发往服务器的请求数据集
	/// </summary>
	public class AccessDataSet
	{
		/// <summary>
		/// 返回只含 Access 表的数据集: 操作对象代码、当前用户和公司, 调用者再加入自己的表
		/// </summary>
		public DataSet CreatInDataSet(string ItemSortCode)
		{
			DataSet dsAccess = new DataSet();
			DataTable dtAccess = dsAccess.Tables.Add("Access");
			dtAccess.Columns.Add("ItemSortCode");
			dtAccess.Columns.Add("UserID");
			dtAccess.Columns.Add("CompanyID");
			dtAccess.Rows.Add(new object[] {ItemSortCode, StaticVariable.UserID, StaticVariable.CompanyID});
			return dsAccess;
		}
	}
}
