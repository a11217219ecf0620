// Stand-in for the application server behind the client's web service: it runs in-process, seeded
// from ServerData.xml beside the program, and keeps its data in memory while the program runs.
// The operation is the last part of the Access table's ItemSortCode; the rest, less a leading
// "<CompanyID>_", names the stored table. Refusals answer an Exception table (Code, Message).
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace ZENLEREX.Win.Common
{
	public class ZENLEREXWebService
	{
		private DataSet dsData = new DataSet();

		public ZENLEREXWebService()
		{
			dsData.ReadXml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerData.xml"));
		}

		public bool Execute(DataSet dsIn, out DataSet dsOut)
		{
			dsOut = new DataSet();
			DataRow drAccess = dsIn.Tables["Access"].Rows[0];
			string sCode = drAccess["ItemSortCode"].ToString();
			string sCompany = drAccess["CompanyID"] + "_";
			if(sCode.StartsWith(sCompany)) sCode = sCode.Substring(sCompany.Length);
			int iLast = sCode.LastIndexOf('_');
			DataTable dtStore = iLast < 0 ? null : dsData.Tables[sCode.Substring(0, iLast)];
			DataRow drIn = dsIn.Tables.Count > 1 ? dsIn.Tables[1].Rows[0] : null;
			try
			{
				switch(sCode.Substring(iLast + 1))
				{
					case "Security":
						if(Match(dsData.Tables["UserRight"], new string[] {"UserID", "Code"}, new object[] {drAccess["UserID"], drIn["Code"]}).Count > 0) return true;
						return Refuse(dsOut, "401", "没有此项权限");
					case "QueryAll":
						DataTable dtResult = dtStore.Clone();
						dtResult.TableName = StaticVariable.BaseSetDataTable;
						dsOut.Tables.Add(dtResult);
						string[] sNames = new string[drIn.Table.Columns.Count];
						for(int i = 0; i < sNames.Length; i++) sNames[i] = drIn.Table.Columns[i].ColumnName;
						foreach(DataRow drFound in Match(dtStore, sNames, drIn.ItemArray)) dtResult.ImportRow(drFound);
						return true;
					case "Insert":
						if(!SortExists(drIn)) return Refuse(dsOut, "206", "指标分类不存在");
						DataTable dtID = dsOut.Tables.Add("CurrentID");
						dtID.Columns.Add("Value");
						dtID.Rows.Add(new object[] {Insert(dtStore, drIn)});
						return true;
					case "Update":
						if(!SortExists(drIn)) return Refuse(dsOut, "206", "指标分类不存在");
						string sID = dtStore.Columns[0].ColumnName;
						foreach(DataRow drFound in Match(dtStore, new string[] {sID}, new object[] {drIn[sID]})) Copy(drIn, drFound);
						return true;
					case "Delete":
						foreach(DataRow drFound in Match(dtStore, new string[] {drIn["Name"].ToString()}, new object[] {drIn["Value"]})) dtStore.Rows.Remove(drFound);
						return true;
					case "AutoFill":
						if(!SortExists(drIn)) return Refuse(dsOut, "206", "指标分类不存在");
						foreach(DataRow drStandard in Match(dsData.Tables["StandardItem"], new string[] {"ItemSortCode"}, new object[] {drIn["ItemSortCode"]}))
							if(Match(dtStore, new string[] {"ItemSortCode", "TallyItemCode"}, new object[] {drIn["ItemSortCode"], drStandard["TallyItemCode"]}).Count == 0) Insert(dtStore, drStandard);
						return true;
				}
				return Refuse(dsOut, "404", "不支持的操作: " + sCode);
			}
			catch(Exception ex)
			{
				return Refuse(dsOut, "500", ex.Message);
			}
		}

		private bool Refuse(DataSet dsOut, string sCode, string sMessage)
		{
			dsOut.Tables.Clear();
			DataTable dtException = dsOut.Tables.Add("Exception");
			dtException.Columns.Add("Code");
			dtException.Columns.Add("Message");
			dtException.Rows.Add(new object[] {sCode, sMessage});
			return false;
		}

		private bool SortExists(DataRow drIn)
		{
			return Match(dsData.Tables["ItemSort"], new string[] {"ItemSortCode"}, new object[] {drIn["ItemSortCode"]}).Count > 0;
		}

		private static List<DataRow> Match(DataTable dtStore, string[] sNames, object[] oValues)
		{
			List<DataRow> lstFound = new List<DataRow>();
			foreach(DataRow dr in dtStore.Rows)
			{
				bool bMatch = true;
				for(int i = 0; i < sNames.Length; i++) bMatch &= dr[sNames[i]].ToString() == oValues[i].ToString();
				if(bMatch) lstFound.Add(dr);
			}
			return lstFound;
		}

		private static string Insert(DataTable dtStore, DataRow drFrom)
		{
			int iID = 0;
			foreach(DataRow dr in dtStore.Rows) iID = Math.Max(iID, Convert.ToInt32(dr[0]));
			DataRow drNew = dtStore.NewRow();
			Copy(drFrom, drNew);
			drNew[0] = (iID + 1).ToString();
			dtStore.Rows.Add(drNew);
			return drNew[0].ToString();
		}

		private static void Copy(DataRow drFrom, DataRow drTo)
		{
			foreach(DataColumn dc in drFrom.Table.Columns)
				if(drTo.Table.Columns.Contains(dc.ColumnName)) drTo[dc.ColumnName] = drFrom[dc];
		}
	}
}
