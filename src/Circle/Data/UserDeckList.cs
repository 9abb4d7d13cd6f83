namespace Circle.Data
{
public class UserDeckList
{
	/// <summary>
	/// トランザクションuserDeckid
	/// </summary>
	public int trnUserDeckId;
	
	/// <summary>
	///  マスターカード識別子配列
	/// </summary>
	public int[] mstCardIds = new int[6];
}
}
