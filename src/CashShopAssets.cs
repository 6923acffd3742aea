using UnityEngine;

/// <summary>
/// Store catalogue handed to Soomla through IStoreAssets. Everything sold is a lifetime good bought
/// with real money through the platform market. There are no virtual currencies, currency packs or
/// categories. Each good appears three times in this file: an id constant, a static good built from
/// that id, and an entry in GetGoods. All three must be kept in step when a good is added or
/// removed.
/// </summary>
public class CashShopAssets : Soomla.Store.IStoreAssets
{
	/// <summary>
	/// Item ids, numbered 101 to 142 for characters. The same string is passed as the Soomla item
	/// id and as the market product id, so it has to match the product set up in the platform
	/// store. It is also the key under which ownership is recorded, so renaming an id that buyers
	/// already own would leave them without the good. Ids must be unique across all goods in
	/// GetGoods.
	/// </summary>
	public const string CHAR_GOOD_101_ID = "char_good_101";
	public const string CHAR_GOOD_102_ID = "char_good_102";
	public const string CHAR_GOOD_103_ID = "char_good_103";
	public const string CHAR_GOOD_104_ID = "char_good_104";
	public const string CHAR_GOOD_105_ID = "char_good_105";
	public const string CHAR_GOOD_106_ID = "char_good_106";
	public const string CHAR_GOOD_107_ID = "char_good_107";
	public const string CHAR_GOOD_108_ID = "char_good_108";
	public const string CHAR_GOOD_109_ID = "char_good_109";
	public const string CHAR_GOOD_110_ID = "char_good_110";
	public const string CHAR_GOOD_111_ID = "char_good_111";
	public const string CHAR_GOOD_112_ID = "char_good_112";

	public const string CHAR_GOOD_113_ID = "char_good_113";
	public const string CHAR_GOOD_114_ID = "char_good_114";
	public const string CHAR_GOOD_115_ID = "char_good_115";
	public const string CHAR_GOOD_116_ID = "char_good_116";
	public const string CHAR_GOOD_117_ID = "char_good_117";
	public const string CHAR_GOOD_118_ID = "char_good_118";	
	public const string CHAR_GOOD_119_ID = "char_good_119";
	public const string CHAR_GOOD_120_ID = "char_good_120";
	public const string CHAR_GOOD_121_ID = "char_good_121";
	public const string CHAR_GOOD_122_ID = "char_good_122";
	public const string CHAR_GOOD_123_ID = "char_good_123";
	public const string CHAR_GOOD_124_ID = "char_good_124";

	public const string CHAR_GOOD_125_ID = "char_good_125"; 
	public const string CHAR_GOOD_126_ID = "char_good_126";

	public const string CHAR_GOOD_127_ID = "char_good_127"; 
	public const string CHAR_GOOD_128_ID = "char_good_128";

	public const string CHAR_GOOD_129_ID = "char_good_129"; 
	public const string CHAR_GOOD_130_ID = "char_good_130";

	public const string CHAR_GOOD_131_ID = "char_good_131"; 
	public const string CHAR_GOOD_132_ID = "char_good_132";

	public const string CHAR_GOOD_133_ID = "char_good_133"; 
	public const string CHAR_GOOD_134_ID = "char_good_134";

	public const string CHAR_GOOD_135_ID = "char_good_135";
	public const string CHAR_GOOD_136_ID = "char_good_136";

	public const string CHAR_GOOD_137_ID = "char_good_137";
	public const string CHAR_GOOD_138_ID = "char_good_138";

	public const string CHAR_GOOD_139_ID = "char_good_139"; 
	public const string CHAR_GOOD_140_ID = "char_good_140";

	public const string CHAR_GOOD_141_ID = "char_good_141";
	public const string CHAR_GOOD_142_ID = "char_good_142";

	/// <summary>
	/// The one non-character good, kept under its own prefix.
	/// </summary>
	public const string MARKET_GOOD_001_ID = "market_good_001";

	/// <summary>
	/// LifetimeVG means the good is bought once and then kept, rather than counted up on each
	/// purchase. PurchaseWithMarket takes the product id and a price. The amount actually charged
	/// comes from the store listing for that product id, so changing 0.99 here does not by itself
	/// change what buyers pay.
	/// </summary>
	public static Soomla.Store.VirtualGood CHAR_GOOD_101 = new Soomla.Store.LifetimeVG(
		"CHARACTER 101",							// name
		"CHARACTER 101_des", 							// description
		CHAR_GOOD_101_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_101_ID, 0.99)); // the way this virtual good is purchased

	public static Soomla.Store.VirtualGood CHAR_GOOD_102 = new Soomla.Store.LifetimeVG(
		"CHARACTER 102",							// name
		"CHARACTER 102_des", 							// description
		CHAR_GOOD_102_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_102_ID, 0.99)); // the way this virtual good is purchased
	
	public static Soomla.Store.VirtualGood CHAR_GOOD_103 = new Soomla.Store.LifetimeVG(
		"CHARACTER 103",							// name
		"CHARACTER 103_des", 							// description
		CHAR_GOOD_103_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_103_ID, 0.99)); // the way this virtual good is purchased
	
	public static Soomla.Store.VirtualGood CHAR_GOOD_104 = new Soomla.Store.LifetimeVG(
		"CHARACTER 104",							// name
		"CHARACTER 104_des", 							// description
		CHAR_GOOD_104_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_104_ID, 0.99)); // the way this virtual good is purchased

	public static Soomla.Store.VirtualGood CHAR_GOOD_105 = new Soomla.Store.LifetimeVG(
		"CHARACTER 105",							// name
		"CHARACTER 105_des", 							// description
		CHAR_GOOD_105_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_105_ID, 0.99)); // the way this virtual good is purchased

	public static Soomla.Store.VirtualGood CHAR_GOOD_106 = new Soomla.Store.LifetimeVG(
		"CHARACTER 106",							// name
		"CHARACTER 106_des", 							// description
		CHAR_GOOD_106_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_106_ID, 0.99)); // the way this virtual good is purchased
	
	public static Soomla.Store.VirtualGood CHAR_GOOD_107 = new Soomla.Store.LifetimeVG(
		"CHARACTER 107",							// name
		"CHARACTER 107_des", 							// description
		CHAR_GOOD_107_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_107_ID, 0.99)); // the way this virtual good is purchased

	public static Soomla.Store.VirtualGood CHAR_GOOD_108 = new Soomla.Store.LifetimeVG(
		"CHARACTER 108",							// name
		"CHARACTER 108_des", 							// description
		CHAR_GOOD_108_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_108_ID, 0.99)); // the way this virtual good is purchased

	public static Soomla.Store.VirtualGood CHAR_GOOD_109 = new Soomla.Store.LifetimeVG(
		"CHARACTER 109",							// name
		"CHARACTER 109_des", 							// description
		CHAR_GOOD_109_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_109_ID, 0.99)); // the way this virtual good is purchased
	
	public static Soomla.Store.VirtualGood CHAR_GOOD_110 = new Soomla.Store.LifetimeVG(
		"CHARACTER 110",							// name
		"CHARACTER 110_des", 							// description
		CHAR_GOOD_110_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_110_ID, 0.99)); // the way this virtual good is purchased

	public static Soomla.Store.VirtualGood CHAR_GOOD_111 = new Soomla.Store.LifetimeVG(
		"CHARACTER 111",							// name
		"CHARACTER 111_des", 							// description
		CHAR_GOOD_111_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_111_ID, 0.99)); // the way this virtual good is purchased

	public static Soomla.Store.VirtualGood CHAR_GOOD_112 = new Soomla.Store.LifetimeVG(
		"CHARACTER 112",							// name
		"CHARACTER 112_des", 							// description
		CHAR_GOOD_112_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_112_ID, 0.99)); // the way this virtual good is purchased

	public static Soomla.Store.VirtualGood CHAR_GOOD_113 = new Soomla.Store.LifetimeVG(
		"CHARACTER 113",							// name
		"CHARACTER 113_des", 							// description
		CHAR_GOOD_113_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_113_ID, 0.99)); // the way this virtual good is purchased
	
	public static Soomla.Store.VirtualGood CHAR_GOOD_114 = new Soomla.Store.LifetimeVG(
		"CHARACTER 114",							// name
		"CHARACTER 114_des", 							// description
		CHAR_GOOD_114_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_114_ID, 0.99)); // the way this virtual good is purchased

	public static Soomla.Store.VirtualGood CHAR_GOOD_115 = new Soomla.Store.LifetimeVG(
		"CHARACTER 115",							// name
		"CHARACTER 115_des", 							// description
		CHAR_GOOD_115_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_115_ID, 0.99)); // the way this virtual good is purchased

	public static Soomla.Store.VirtualGood CHAR_GOOD_116 = new Soomla.Store.LifetimeVG(
		"CHARACTER 116",							// name
		"CHARACTER 116_des", 							// description
		CHAR_GOOD_116_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_116_ID, 0.99)); // the way this virtual good is purchased
	
	public static Soomla.Store.VirtualGood CHAR_GOOD_117 = new Soomla.Store.LifetimeVG(
		"CHARACTER 117",							// name
		"CHARACTER 117_des", 							// description
		CHAR_GOOD_117_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_117_ID, 0.99)); // the way this virtual good is purchased

	public static Soomla.Store.VirtualGood CHAR_GOOD_118 = new Soomla.Store.LifetimeVG(
		"CHARACTER 118",							// name
		"CHARACTER 118_des", 							// description
		CHAR_GOOD_118_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_118_ID, 0.99)); // the way this virtual good is purchased

	public static Soomla.Store.VirtualGood CHAR_GOOD_119 = new Soomla.Store.LifetimeVG(
		"CHARACTER 119",							// name
		"CHARACTER 119_des", 							// description
		CHAR_GOOD_119_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_119_ID, 0.99)); // the way this virtual good is purchased
	
	public static Soomla.Store.VirtualGood CHAR_GOOD_120 = new Soomla.Store.LifetimeVG(
		"CHARACTER 120",							// name
		"CHARACTER 120_des", 							// description
		CHAR_GOOD_120_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_120_ID, 0.99)); // the way this virtual good is purchased

	public static Soomla.Store.VirtualGood CHAR_GOOD_121 = new Soomla.Store.LifetimeVG(
		"CHARACTER 121",							// name
		"CHARACTER 121_des", 							// description
		CHAR_GOOD_121_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_121_ID, 0.99)); // the way this virtual good is purchased

	public static Soomla.Store.VirtualGood CHAR_GOOD_122 = new Soomla.Store.LifetimeVG(
		"CHARACTER 122",							// name
		"CHARACTER 122_des", 							// description
		CHAR_GOOD_122_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_122_ID, 0.99)); // the way this virtual good is purchased

	public static Soomla.Store.VirtualGood CHAR_GOOD_123 = new Soomla.Store.LifetimeVG(
		"CHARACTER 123",							// name
		"CHARACTER 123_des", 							// description
		CHAR_GOOD_123_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_123_ID, 0.99)); // the way this virtual good is purchased
	
	public static Soomla.Store.VirtualGood CHAR_GOOD_124 = new Soomla.Store.LifetimeVG(
		"CHARACTER 124",							// name
		"CHARACTER 124_des", 							// description
		CHAR_GOOD_124_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_124_ID, 0.99)); // the way this virtual good is purchased

	public static Soomla.Store.VirtualGood CHAR_GOOD_125 = new Soomla.Store.LifetimeVG(
		"CHARACTER 125",							// name
		"CHARACTER 125_des", 							// description
		CHAR_GOOD_125_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_125_ID, 0.99)); // the way this virtual good is purchased

	public static Soomla.Store.VirtualGood CHAR_GOOD_126 = new Soomla.Store.LifetimeVG(
		"CHARACTER 126",							// name
		"CHARACTER 126_des", 							// description
		CHAR_GOOD_126_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_126_ID, 0.99)); // the way this virtual good is purchased
	
	public static Soomla.Store.VirtualGood CHAR_GOOD_127 = new Soomla.Store.LifetimeVG(
		"CHARACTER 127",							// name
		"CHARACTER 127_des", 							// description
		CHAR_GOOD_127_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_127_ID, 0.99)); // the way this virtual good is purchased

	public static Soomla.Store.VirtualGood CHAR_GOOD_128 = new Soomla.Store.LifetimeVG(
		"CHARACTER 128",							// name
		"CHARACTER 128_des", 							// description
		CHAR_GOOD_128_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_128_ID, 0.99)); // the way this virtual good is purchased

	public static Soomla.Store.VirtualGood CHAR_GOOD_129 = new Soomla.Store.LifetimeVG(
		"CHARACTER 129",							// name
		"CHARACTER 129_des", 							// description
		CHAR_GOOD_129_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_129_ID, 0.99)); // the way this virtual good is purchased
	
	public static Soomla.Store.VirtualGood CHAR_GOOD_130 = new Soomla.Store.LifetimeVG(
		"CHARACTER 130",							// name
		"CHARACTER 130_des", 							// description
		CHAR_GOOD_130_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_130_ID, 0.99)); // the way this virtual good is purchased

	public static Soomla.Store.VirtualGood CHAR_GOOD_131 = new Soomla.Store.LifetimeVG(
		"CHARACTER 131",							// name
		"CHARACTER 131_des", 							// description
		CHAR_GOOD_131_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_131_ID, 0.99)); // the way this virtual good is purchased

	public static Soomla.Store.VirtualGood CHAR_GOOD_132 = new Soomla.Store.LifetimeVG(
		"CHARACTER 132",							// name
		"CHARACTER 132_des", 							// description
		CHAR_GOOD_132_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_132_ID, 0.99)); // the way this virtual good is purchased

	public static Soomla.Store.VirtualGood CHAR_GOOD_133 = new Soomla.Store.LifetimeVG(
		"CHARACTER 133",							// name
		"CHARACTER 133_des", 							// description
		CHAR_GOOD_133_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_133_ID, 0.99)); // the way this virtual good is purchased
	
	public static Soomla.Store.VirtualGood CHAR_GOOD_134 = new Soomla.Store.LifetimeVG(
		"CHARACTER 134",							// name
		"CHARACTER 134_des", 							// description
		CHAR_GOOD_134_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_134_ID, 0.99)); // the way this virtual good is purchased

	public static Soomla.Store.VirtualGood CHAR_GOOD_135 = new Soomla.Store.LifetimeVG(
		"CHARACTER 135",							// name
		"CHARACTER 135_des", 							// description
		CHAR_GOOD_135_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_135_ID, 0.99)); // the way this virtual good is purchased

	public static Soomla.Store.VirtualGood CHAR_GOOD_136 = new Soomla.Store.LifetimeVG(
		"CHARACTER 136",							// name
		"CHARACTER 136_des", 							// description
		CHAR_GOOD_136_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_136_ID, 0.99)); // the way this virtual good is purchased

	public static Soomla.Store.VirtualGood CHAR_GOOD_137 = new Soomla.Store.LifetimeVG(
		"CHARACTER 137",							// name
		"CHARACTER 137_des", 							// description
		CHAR_GOOD_137_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_137_ID, 0.99)); // the way this virtual good is purchased
	
	public static Soomla.Store.VirtualGood CHAR_GOOD_138 = new Soomla.Store.LifetimeVG(
		"CHARACTER 138",							// name
		"CHARACTER 138_des", 							// description
		CHAR_GOOD_138_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_138_ID, 0.99)); // the way this virtual good is purchased

	public static Soomla.Store.VirtualGood CHAR_GOOD_139 = new Soomla.Store.LifetimeVG(
		"CHARACTER 139",							// name
		"CHARACTER 139_des", 							// description
		CHAR_GOOD_139_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_139_ID, 0.99)); // the way this virtual good is purchased

	public static Soomla.Store.VirtualGood CHAR_GOOD_140 = new Soomla.Store.LifetimeVG(
		"CHARACTER 140",							// name
		"CHARACTER 140_des", 							// description
		CHAR_GOOD_140_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_140_ID, 0.99)); // the way this virtual good is purchased
	
	public static Soomla.Store.VirtualGood CHAR_GOOD_141 = new Soomla.Store.LifetimeVG(
		"CHARACTER 141",							// name
		"CHARACTER 141_des", 							// description
		CHAR_GOOD_141_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_141_ID, 0.99)); // the way this virtual good is purchased

	/// <summary>
	/// Last character good. A new character needs three things: a new id constant above, a good
	/// built the same way as this one, and an entry in GetGoods. A good whose field exists but is
	/// missing from GetGoods is unknown to the store and cannot be bought.
	/// </summary>
	public static Soomla.Store.VirtualGood CHAR_GOOD_142 = new Soomla.Store.LifetimeVG(
		"CHARACTER 142",							// name
		"CHARACTER 142_des", 							// description
		CHAR_GOOD_142_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(CHAR_GOOD_142_ID, 0.99)); // the way this virtual good is purchased

	/// <summary>
	/// Priced at 2.99, against 0.99 for every character good. As with the others, the id doubles as
	/// the market product id.
	/// </summary>
	public static Soomla.Store.VirtualGood MARKET_GOOD_001 = new Soomla.Store.LifetimeVG(
		"MARKET 001",							// name
		"MARKET 001_des", 							// description
		MARKET_GOOD_001_ID,								// item id
		new Soomla.Store.PurchaseWithMarket(MARKET_GOOD_001_ID, 2.99)); // the way this virtual good is purchased


	/// <summary>
	/// Version of this asset set. Soomla keeps the catalogue it was given and rebuilds it when this
	/// number changes. Raise it whenever ids, prices or the list of goods change, so devices that
	/// stored the old catalogue pick up the new one.
	/// </summary>
	public int GetVersion() {
		return 1;
	}
	
	
	/// <summary>
	/// Returns an empty array, not null. With no virtual currency, nothing can be bought with
	/// coins; every good goes through the market.
	/// </summary>
	public Soomla.Store.VirtualCurrency[] GetCurrencies() {
		return new Soomla.Store.VirtualCurrency[]{
		};
	}

	/// <summary>
	/// Full list given to the store. Every good that should be purchasable must be in this array
	/// exactly once, and the store receives them in this order. A new array is built on each call,
	/// but the goods in it are the shared static objects, so changes to one good are seen
	/// everywhere.
	/// </summary>
	public Soomla.Store.VirtualGood[] GetGoods() {
		return new Soomla.Store.VirtualGood[]{CHAR_GOOD_101, 
			CHAR_GOOD_102, 
			CHAR_GOOD_103, 
			CHAR_GOOD_104, 
			CHAR_GOOD_105, 
			CHAR_GOOD_106, 
			CHAR_GOOD_107, 
			CHAR_GOOD_108, 
			CHAR_GOOD_109, 
			CHAR_GOOD_110, 
			CHAR_GOOD_111, 
			CHAR_GOOD_112, 
			CHAR_GOOD_113, 
			CHAR_GOOD_114, 
			CHAR_GOOD_115, 
			CHAR_GOOD_116, 
			CHAR_GOOD_117, 
			CHAR_GOOD_118, 
			CHAR_GOOD_119, 
			CHAR_GOOD_120, 
			CHAR_GOOD_121, 
			CHAR_GOOD_122, 
			CHAR_GOOD_123, 
			CHAR_GOOD_124, 
			CHAR_GOOD_125, 
			CHAR_GOOD_126, 
			CHAR_GOOD_127, 
			CHAR_GOOD_128, 
			CHAR_GOOD_129, 
			CHAR_GOOD_130, 
			CHAR_GOOD_131, 
			CHAR_GOOD_132, 
			CHAR_GOOD_133, 
			CHAR_GOOD_134, 
			CHAR_GOOD_135, 
			CHAR_GOOD_136, 
			CHAR_GOOD_137, 
			CHAR_GOOD_138, 
			CHAR_GOOD_139, 
			CHAR_GOOD_140, 
			CHAR_GOOD_141, 
			CHAR_GOOD_142, 
			MARKET_GOOD_001
		};
	}
	
	/// <summary>
	/// No currency packs, which fits having no currencies. This returns an empty array, not null.
	/// </summary>
	public Soomla.Store.VirtualCurrencyPack[] GetCurrencyPacks() {
		return new Soomla.Store.VirtualCurrencyPack[]{
		};
	}
	
	/// <summary>
	/// No categories, so goods are not grouped. This returns an empty array, not null.
	/// </summary>
	public Soomla.Store.VirtualCategory[] GetCategories() {
		return new Soomla.Store.VirtualCategory[]{
		};
	}
}
