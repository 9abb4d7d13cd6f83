/*
 * Carries one store product id, empty rather than null by default.
 */
namespace Circle.Data
{
	//課金商品リスト/
	public class DepositProductList
	{
		public string productId = string.Empty;                         //ストアのプロダクトID/
	}
}
