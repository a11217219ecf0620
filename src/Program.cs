using System;
using System.Configuration;
using System.Windows.Forms;
using ZENLEREX.Win.Common;

namespace ZENLEREX.Client.Zalrotro
{
	/// <summary>
	/// 程序入口: 从 App.config 读取用户和公司, 打开统计指标窗体
	/// </summary>
	public class Program
	{
		[STAThread]
		public static void Main()
		{
			// AppSettings gives null for a missing key, so an absent UserID or CompanyID is sent
			// as null.
			StaticVariable.UserID = ConfigurationManager.AppSettings["UserID"];
			StaticVariable.CompanyID = ConfigurationManager.AppSettings["CompanyID"];
			StaticVariable.sZENLEREXWebService = new ZENLEREXWebService();
			Application.Run(new Zalrotro_TallyItem());
		}
	}
}
