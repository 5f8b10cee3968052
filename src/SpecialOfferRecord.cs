/*
 * Serializable list of sku and tag pairs, empty rather than null when created.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class SpecialOfferRecord {
    [Serializable]
    public class Item
    {
        public string sku;
        public string tag;
    }

    public List<Item> items = new List<Item>();
}
