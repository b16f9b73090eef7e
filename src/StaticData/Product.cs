/*
 * Shop product rows: a name id, a product type and a Google Play string.
 */
using UnityEngine;
using System;
[System.Serializable]
public class ProductRowData : WRowData {
    public int nameInShop;
    public int productType;//商品类型 1金币 3钻石
    public string googleplay;
}

public class ProductSheetData : WSheetData<ProductRowData> {

}
