/*
 * Registers every currency pack as a consumable and the pro-pack as a non-consumable with Unity
 * IAP at Start, then keeps the controller handed back in OnInitialized. Buy calls go through
 * BuyProductID, which needs that controller and only starts a store purchase. Crediting happens
 * later, when the store calls ProcessPurchase, which writes cash, gold or the pro-pack flag into
 * the saved game data and raises the matching event. Failures at either stage are logged and
 * change nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace torrelio.ui.mazemilitia
{
    /// <summary>
    /// The in-app purchase front end: the eight cash and gold packs (consumables) and the pro-pack
    /// (non-consumable) bought through Unity IAP. A pack is credited, and its event raised, only when
    /// the store hands over a completed purchase in ProcessPurchase.
    /// </summary>
    public class IAPurchaser : MonoBehaviour, IStoreListener
    {
        /// <summary>
        /// Set by the first instance to wake; later instances leave it unchanged.
        /// </summary>
        public static IAPurchaser Instance;

        /// <summary>
        /// Raised after the pro-pack flag is saved, so subscribers see the updated profile.
        /// </summary>
        public Action propackPurchased;
        /// <summary>
        /// Raised after a currency pack's cash and gold are added and saved, not for the pro-pack.
        /// </summary>
        public Action inAppItemPurchased;

        public string propackProductID = "propack";

        /// <summary>
        /// The currency packs, in the order of the Buy… methods (InAppType order).
        /// </summary>
        public List<Store> currencyPacks = new List<Store>
        {
            new Store { StoreSpecificProductID = "cash5000gold250", cash = 5000, gold = 250 },
            new Store { StoreSpecificProductID = "cash12000gold600", cash = 12000, gold = 600 },
            new Store { StoreSpecificProductID = "cash32000gold1600", cash = 32000, gold = 1600 },
            new Store { StoreSpecificProductID = "cash80000gold4000", cash = 80000, gold = 4000 },
            new Store { StoreSpecificProductID = "cash200000gold10000", cash = 200000, gold = 10000 },
            new Store { StoreSpecificProductID = "cash500000gold25000", cash = 500000, gold = 25000 },
            new Store { StoreSpecificProductID = "cash1200000gold60000", cash = 1200000, gold = 60000 },
            new Store { StoreSpecificProductID = "cash1600000gold80000", cash = 1600000, gold = 80000 }
        };

        /// <summary>
        /// Null until OnInitialized runs; BuyProductID refuses to buy while it is null.
        /// </summary>
        private IStoreController storeController;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        private void Start()
        {
            InitializePurchasing();
        }

        private void InitializePurchasing()
        {
            // If the store is already initialized, registering the products again is skipped.
            if (storeController != null)
            {
                return;
            }
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            // Product ids are read from currencyPacks at this moment, so changes made to the list
            // after Start are not registered with the store.
            for (int i = 0; i < currencyPacks.Count; i++)
            {
                builder.AddProduct(currencyPacks[i].StoreSpecificProductID, ProductType.Consumable);
            }
            builder.AddProduct(propackProductID, ProductType.NonConsumable);
            UnityPurchasing.Initialize(this, builder);
        }

        /// <summary>
        /// Each Buy… method picks its pack by list position, so reordering currencyPacks changes
        /// which pack a button buys; the method name gives the default contents of that slot.
        /// </summary>
        public void Buy5000Cash250Gold()
        {
            BuyProductID(currencyPacks[0].StoreSpecificProductID);
        }

        public void Buy12000Cash600Gold()
        {
            BuyProductID(currencyPacks[1].StoreSpecificProductID);
        }

        public void Buy32000Cash1600Gold()
        {
            BuyProductID(currencyPacks[2].StoreSpecificProductID);
        }

        public void Buy80000Cash4000Gold()
        {
            BuyProductID(currencyPacks[3].StoreSpecificProductID);
        }

        public void Buy200000Cash10000Gold()
        {
            BuyProductID(currencyPacks[4].StoreSpecificProductID);
        }

        public void Buy500000Cash25000Gold()
        {
            BuyProductID(currencyPacks[5].StoreSpecificProductID);
        }

        public void Buy1200000Cash60000Gold()
        {
            BuyProductID(currencyPacks[6].StoreSpecificProductID);
        }

        public void Buy1600000Cash80000Gold()
        {
            BuyProductID(currencyPacks[7].StoreSpecificProductID);
        }

        public void BuyPropack()
        {
            BuyProductID(propackProductID);
        }

        private void BuyProductID(string productId)
        {
            if (storeController == null)
            {
                DebugHelper.LogError("IAPurchaser: store not initialized, cannot buy " + productId);
                return;
            }
            // A product the store does not know, or cannot sell right now, is logged instead of
            // bought.
            Product product = storeController.products.WithID(productId);
            if (product != null && product.availableToPurchase)
            {
                // This only starts the purchase; the result arrives through ProcessPurchase or
                // OnPurchaseFailed.
                storeController.InitiatePurchase(product);
            }
            else
            {
                DebugHelper.LogError("IAPurchaser: product not available " + productId);
            }
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            storeController = controller;
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            DebugHelper.LogError("IAPurchaser: initialization failed " + error);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            string productId = args.purchasedProduct.definition.id;
            // For the pro-pack, the profile flag is set whether or not it was set before, then the
            // data is saved and propackPurchased is raised.
            if (productId == propackProductID)
            {
                DataManager.Instance.Gamedata.playerProfile.hasPropackPurchased = true;
                DataManager.Instance.SaveGameData(true);
                if (propackPurchased != null)
                {
                    propackPurchased();
                }
            }
            else
            {
                // IndexOf compares against a Store carrying only the product id; -1 means no pack
                // matched and nothing is credited.
                int index = currencyPacks.IndexOf(new Store { StoreSpecificProductID = productId });
                if (index != -1)
                {
                    // Example: the cash12000gold600 pack at index 1 adds 12000 cash and 600 gold,
                    // then saves once.
                    DataManager.Instance.Gamedata.Cash += currencyPacks[index].cash;
                    DataManager.Instance.Gamedata.Gold += currencyPacks[index].gold;
                    DataManager.Instance.SaveGameData(true);
                    if (inAppItemPurchased != null)
                    {
                        inAppItemPurchased();
                    }
                }
                else
                {
                    DebugHelper.LogError("IAPurchaser: unknown product " + productId);
                }
            }
            // Complete is returned in every branch, unknown ids included, which tells Unity IAP
            // the purchase is finished so it is not handed over again.
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            // This is logged only; no currency or flag changes on a failed purchase.
            DebugHelper.LogError("IAPurchaser: purchase of " + product.definition.id + " failed " + failureReason);
        }
    }
}
