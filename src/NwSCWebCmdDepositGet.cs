/*
 * Fetches the purchasable product IDs. Parse builds a new DepositProduct and stores it in GameData
 * only on success, so a failed call keeps the previous list.
 */
using System.Collections.Generic;
using Circle.Common.SCWeb;
using Circle.Data;

/// <summary>
/// 課金商品の一覧（ストアのプロダクトID）を取得して GameData.depositProduct に入れる
/// </summary>
public class NwSCWebCmdDepositGet : NwSCWebCmdBase
{
	public class InParam : NwSCWebData
	{
		public ApiParam api_param;
	}

	public class ApiParam
	{
	}

	protected InParam inParam;

	public NwSCWebCmdDepositGet()
	{
		urlData = new UrlData("/verified/deposit/product/get", false, true, true, false);
	}

	protected override void AddHkeys()
	{
		hkeys.Clear();
	}

	protected override void AddPost()
	{
		inParam = new InParam();
		inParam.api_param = new ApiParam();
		json = SetSCWebData(inParam);
	}

	public override NetworkSCWebError Parse(byte[] bytes)
	{
		LitJson.JsonData json = GetJsonData(bytes, authClass.SharedSecurityKey);
		if (SCWebErrorCode == 0)
		{
			DepositProduct depositProduct = new DepositProduct();
			foreach (LitJson.JsonData item in json["data"]["deposit_product_list"])
			{
				DepositProductList product = new DepositProductList();
				// Only product_id is read from each entry, and entries keep their response order.
				GetStr(ref product.productId, item, "product_id");
				depositProduct.depositProductList.Add(product);
			}
			GameManager.Instance.GameData.depositProduct = depositProduct;
		}
		SetError((NetworkSCWebError)SCWebErrorCode, SCWebErrorMessage);
		// The code and message are logged whether or not the call succeeded.
		UnityEngine.Debug.Log("ERROR CODE=" + SCWebErrorCode + ",MESSAGE=" + SCWebErrorMessage);
		return (NetworkSCWebError)SCWebErrorCode;
	}
}
