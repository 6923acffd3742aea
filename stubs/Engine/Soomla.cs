// Stand-in for Soomla's store (Soomla.Store): the goods the game declares, the store events and the store's calls.
// Billing answers unpaid: BuyItem raises OnMarketPurchaseCancelled and never OnMarketPurchase; only a test's own call
// to StoreEvents.RaiseMarketPurchase raises OnMarketPurchase.
using System.Collections.Generic;

namespace Soomla.Store
{
    public interface IStoreAssets
    {
        int GetVersion();
        VirtualCurrency[] GetCurrencies();
        VirtualGood[] GetGoods();
        VirtualCurrencyPack[] GetCurrencyPacks();
        VirtualCategory[] GetCategories();
    }

    public abstract class VirtualItem
    {
        protected VirtualItem(string name, string description, string itemId) { ItemId = itemId; }
        public string ItemId { get; private set; }
    }

    public abstract class PurchaseType { }

    public class PurchaseWithMarket : PurchaseType
    {
        public PurchaseWithMarket(string productId, double price) { }
    }

    public abstract class PurchasableVirtualItem : VirtualItem
    {
        protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId) { }
    }

    public abstract class VirtualGood : PurchasableVirtualItem
    {
        protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType) { }
    }

    public class LifetimeVG : VirtualGood
    {
        public LifetimeVG(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType) { }
    }

    public class VirtualCurrency : VirtualItem
    {
        public VirtualCurrency(string name, string description, string itemId) : base(name, description, itemId) { }
    }

    public class VirtualCurrencyPack : PurchasableVirtualItem
    {
        public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType) { }
    }

    public class VirtualCategory
    {
        public VirtualCategory(string name, List<string> goodItemIds) { }
    }

    public static class StoreEvents
    {
        public delegate void Action();

        public static Action OnSoomlaStoreInitialized = delegate { };
        public static System.Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase = delegate { };
        public static System.Action<PurchasableVirtualItem> OnMarketPurchaseCancelled = delegate { };

        // The tests' hook for a paid purchase: the market's receipt reaches the game's handlers
        // (payload as the game reads it: "originalJson", "signature", "orderId", "purchaseToken").
        public static void RaiseMarketPurchase(PurchasableVirtualItem pvi, string purchaseToken, Dictionary<string, string> payload)
        {
            if (OnMarketPurchase != null) OnMarketPurchase(pvi, purchaseToken, payload);
        }
        internal static void RaiseMarketPurchaseCancelled(PurchasableVirtualItem pvi)
        {
            if (OnMarketPurchaseCancelled != null) OnMarketPurchaseCancelled(pvi);
        }
    }

    public static class SoomlaStore
    {
        static IStoreAssets s_pAssets;
        public static bool Initialized { get; private set; }

        public static bool Initialize(IStoreAssets storeAssets)
        {
            s_pAssets = storeAssets;
            Initialized = true;
            if (StoreEvents.OnSoomlaStoreInitialized != null) StoreEvents.OnSoomlaStoreInitialized();
            return true;
        }
        public static void StartIabServiceInBg() { }
        public static void StopIabServiceInBg() { }

        // The declared good with this id; an id the assets lack gets a bare good of that id.
        public static PurchasableVirtualItem GetItem(string itemId)
        {
            if (s_pAssets != null)
                foreach (VirtualGood pGood in s_pAssets.GetGoods()) if (pGood.ItemId == itemId) return pGood;
            return new LifetimeVG(itemId, "", itemId, new PurchaseWithMarket(itemId, 0));
        }
    }

    public static class StoreInventory
    {
        // Billing answers unpaid: the purchase is cancelled.
        public static void BuyItem(string itemId)
        {
            UnityEngine.Debug.Log("StoreInventory.BuyItem " + itemId + ": no billing here, cancelled");
            StoreEvents.RaiseMarketPurchaseCancelled(SoomlaStore.GetItem(itemId));
        }
    }
}
