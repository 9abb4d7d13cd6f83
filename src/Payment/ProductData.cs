/*
 * Turns Google Play SKU records, or identical placeholder entries, into ProductData objects and
 * returns them sorted by num, smallest first. The SKU constructor trims the title at its last
 * space. It takes num from the first digit group in the price text, where commas are allowed. Both
 * list builders share one comparer that is created when first needed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Prime31;

namespace Payment
{
    // 商品データ
    public class ProductData
    {
        public string productId;        // プロダクトＩＤ
        public string title;            // 商品名
        public string description;      // 説明
        public string price;            // 価格（日本語形式文字列）

        public int num;                 //アイテム数量

        public ProductData()
        {
            productId = "ProductID";
            title = "賞品名";
            description = "説明";
            price = "900";
            num = 100;
        }

        public ProductData(GoogleSkuInfo sku)
        {
            productId = sku.productId;
            // Drops everything from the last space onward, so a title of Coins 100 becomes Coins.
            title = sku.title.Substring(0, sku.title.LastIndexOf(" "));
            description = sku.description;
            price = sku.price;

            // For a price of ¥1,200 the match is 1,200 and num becomes 1200. When nothing matches,
            // num keeps its default of 0.
            Match match = Regex.Match(price, @"\b\d{1,3}(,\d{3})*\b");
            if (match.Success)
            {
                num = int.Parse(match.Value.Replace(",", string.Empty));
            }
        }
    }

    // 商品データ管理
    public class ProductDataManager
    {
        public class ProductSortClass : IComparer<ProductData>
        {
            public virtual int Compare(ProductData dataA, ProductData dataB)
            {
                // Sorts by num, smallest first. List.Sort is not stable, so products with equal
                // num may come back in any order.
                if (dataA.num < dataB.num) return -1;
                if (dataA.num > dataB.num) return 1;
                return 0;
            }
        }
        static ProductSortClass sortClass;

        // ダミーデータ取得
        public static List<ProductData> GetProductList(int dummyNum)
        {
            List<ProductData> productList = new List<ProductData>();

            for (int i = 0; i < dummyNum; i++)
            {
                productList.Add(new ProductData());
            }

            if (sortClass == null)
            {
                sortClass = new ProductSortClass();
            }

            productList.Sort(sortClass);

            return productList;
        }


        // ストアアイテム取得
        public static List<ProductData> GetProductList(List<GoogleSkuInfo> skus)
        {
            List<ProductData> productList = new List<ProductData>();

            foreach (GoogleSkuInfo sku in skus)
            {
                productList.Add(new ProductData(sku));
            }

            if (sortClass == null)
            {
                sortClass = new ProductSortClass();
            }

            productList.Sort(sortClass);

            return productList;
        }
    }
}
