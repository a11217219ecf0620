/*
 * Process-wide state that Program.Main fills before the form opens, and that request building and
 * dialogs read.
 */
namespace ZENLEREX.Win.Common
{
	/// <summary>
	/// 客户端全局变量
	/// </summary>
	public class StaticVariable
	{
		public static ZENLEREXWebService sZENLEREXWebService;
		public static string BaseSetDataTable = "BaseSetData";
		public static string MessageBoxTitle = "系统提示";
		public static string CompanyID = string.Empty;
		public static string UserID = string.Empty;
	}
}
