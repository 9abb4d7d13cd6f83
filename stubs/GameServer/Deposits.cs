// Part of the game server stand-in: the products sold for real money (their store product ids).
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>The store product ids of the real-money products on sale.</summary>
        public readonly List<string> DepositProductIds = new List<string> { "jewel_120", "jewel_600", "jewel_1200" };

        void AddDepositApis()
        {
            // {} -> deposit_product_list [{product_id}]
            apis["/verified/deposit/product/get"] = param =>
            {
                var data = Object();
                data["deposit_product_list"] = ArrayOf(DepositProductIds.Select(id =>
                {
                    var product = Object();
                    product["product_id"] = id;
                    return product;
                }));
                return data;
            };
        }
    }
}
