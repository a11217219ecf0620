namespace ZENLEREX.Win.UserControl
{
	/// <summary>
	/// 录入网格新增行的列索引 (GridInput.Colmns 的类型; 本窗体设为 null, 不用其成员)
	/// </summary>
	public class GridInputAddColumnsIndex
	{
	}
}
