/*
 * Wraps the Android in-app purchase client in a coroutine-driven state machine that hands callers
 * GooglePlayTask handles. Each operation (connect, connect step, inventory reset, purchase,
 * consume) owns one task field: CreateNewAsyncTask fills it only when empty, and FinishAsyncTask
 * records the outcome, calls Finish and empties it, so a second request while one is pending gets
 * null. Connecting runs in a fixed order: client connect, product detail retrieval, then inventory
 * parsing that unlocks player classes and consumes leftover gem packs. Each native callback is
 * subscribed just before its request and unsubscribed first thing in its handler. Gems are
 * credited only when a consume completes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Beldavik
{
    public class BillingService : MonoBehaviour, IBillingService
    {
        /// <summary>
        /// FakeDisconnected is set only by Disconnect; because Connect starts the connect sequence
        /// only from Disconnected, a later Connect from FakeDisconnected returns to Connected
        /// without talking to the client.
        /// </summary>
        private enum State
        {
            Disconnected = 0,
            Connected,
            Connecting,
            FakeDisconnected
        }

        /// <summary>
        /// Task handed out by Connect; it stays set for the whole connect sequence, so overlapping
        /// Connect calls get null.
        /// </summary>
        private GooglePlayTask m_masterConnectTask;
        /// <summary>
        /// Shared by ConnectClient and RetriveProductDetails. This works because OnConnect waits
        /// for each to finish, which empties the field, before starting the next.
        /// </summary>
        private GooglePlayTask m_secondaryConnectTask;
        private GooglePlayTask m_resetInventoryTask;
        private GooglePlayTask m_purchaseTask;
        /// <summary>
        /// A gem pack purchase keeps m_purchaseTask open until this consume finishes, so both tasks
        /// complete together in OnProductConsumed.
        /// </summary>
        private GooglePlayTask m_consumeTask;
        private State m_state;
        /// <summary>
        /// Loaded in Awake; supplies every product ID, gem pack size and icon this class compares
        /// against or returns.
        /// </summary>
        private OnlineProductID m_onlineProductID;

        /// <summary>
        /// Reads straight through to the client's inventory, so the list holds whatever product
        /// details the client last retrieved.
        /// </summary>
        public List<GoogleProductTemplate> Products
        {
            get { return AndroidInAppPurchaseManager.Client.Inventory.Products; }
        }

        private void Awake()
        {
            m_state = State.Disconnected;
            // The path is relative to a Resources folder; every product ID check below reads from
            // this asset.
            m_onlineProductID = Resources.Load<OnlineProductID>("Data/online_product_id");
        }

        public GooglePlayTask Connect()
        {
            // Returns null while a connect is already pending, so callers must handle a null task.
            if(m_masterConnectTask != null)
            {
                return null;
            }

            GooglePlayTask task = CreateNewAsyncTask(ref m_masterConnectTask);
            // From Connected or FakeDisconnected the task is finished at once as a success, with
            // no call to the client.
            if (m_state == State.Disconnected)
            {
                StartCoroutine(OnConnect());
            }
            else
            {
                m_state = State.Connected;
                // FinishAsyncTask empties the field, but the local variable still holds the task,
                // so the caller receives an already completed handle.
                FinishAsyncTask(true, null, ref m_masterConnectTask);
            }
            return task;
        }

        public void Disconnect()
        {
            // Only the state changes; nothing on the client is closed, which is why Connect can
            // later return to Connected without reconnecting.
            if(m_state == State.Connected)
            {
                // Fake disconnected for debug testing in editor.
                m_state = State.FakeDisconnected;
            }
        }

        /// <summary>
        /// Steps run strictly in order, each waited on by yielding its task. On either failure the
        /// state returns to Disconnected and the master task carries that step's error text.
        /// </summary>
        private IEnumerator OnConnect()
        {
            m_state = State.Connecting;
            GooglePlayTask task = ConnectClient();
            yield return task;

            if (task.Success == false)
            {
                m_state = State.Disconnected;
                FinishAsyncTask(false, task.Error, ref m_masterConnectTask);
                yield break;
            }

            // Starting this step needs the secondary task field to be empty, which it is because
            // the connect step just finished and cleared it.
            task = RetriveProductDetails();
            yield return task;

            if (task.Success == false)
            {
                m_state = State.Disconnected;
                FinishAsyncTask(false, task.Error, ref m_masterConnectTask);
                yield break;
            }

            // Inventory parsing runs before the state becomes Connected, so IsProductPurchased
            // still answers false while it runs.
            yield return StartCoroutine(ParseInventory());

            m_state = State.Connected;
            FinishAsyncTask(true, null, ref m_masterConnectTask);
        }

        private GooglePlayTask ConnectClient()
        {
            if(m_secondaryConnectTask == null)
            {
                // Subscribing before calling Connect means the handler is in place even if the
                // result is raised during that call.
                GooglePlayTask task = CreateNewAsyncTask(ref m_secondaryConnectTask);
                AndroidInAppPurchaseManager.ActionBillingSetupFinished += HandleConnectionResult;
                AndroidInAppPurchaseManager.Client.Connect();
                return task;
            }
            return null;
        }

        private void HandleConnectionResult(BillingResult result)
        {
            // Unsubscribing first keeps a later connect attempt from adding a second handler, so
            // one result never finishes two tasks.
            AndroidInAppPurchaseManager.ActionBillingSetupFinished -= HandleConnectionResult;
            if (result.IsSuccess)
            {
                FinishAsyncTask(true, null, ref m_secondaryConnectTask);
            }
            else
            {
                // The error text is the fixed prefix plus the client's printed response code.
                FinishAsyncTask(false, "Connection to billing service failed: " + BillingResponseCodes.Print(result.Response), ref m_secondaryConnectTask);
            }
        }

        private GooglePlayTask RetriveProductDetails()
        {
            if(m_secondaryConnectTask == null)
            {
                GooglePlayTask task = CreateNewAsyncTask(ref m_secondaryConnectTask);
                AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += HandleRetrieveProductsResult;
                AndroidInAppPurchaseManager.Client.RetrieveProducDetails();
                return task;
            }
            return null;
        }

        private void HandleRetrieveProductsResult(BillingResult result)
        {
            AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= HandleRetrieveProductsResult;
            if (result.IsSuccess)
            {
                FinishAsyncTask(true, null, ref m_secondaryConnectTask);
            }
            else
            {
                FinishAsyncTask(false, "Failed to retreive user products: " + BillingResponseCodes.Print(result.Response), ref m_secondaryConnectTask);
            }
        }

        private IEnumerator ParseInventory()
        {
            // Always check for non-consumables first - they probably won't be used up in editor like gem packs.
            // In editor, since we can buy gem packs unlimited times, if we make it out of editor with a bunch
            // of gem packs in our inventory, ParseInventory would take forever.
            if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(m_onlineProductID.RangerClassID))
            {
                UnlockPlayerClass(PlayerClassType.Ranger);
            }

            if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(m_onlineProductID.MageClassID))
            {
                UnlockPlayerClass(PlayerClassType.Mage);
            }

            // Each owned gem pack is consumed and waited on before the next check, because
            // ConsumeProduct accepts only one pending consume at a time; the gems are credited in
            // OnProductConsumed.
            if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(m_onlineProductID.SmallGemPackID))
            {
                yield return ConsumeProduct(m_onlineProductID.SmallGemPackID);
            }

            if(AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(m_onlineProductID.MediumGemPackID))
            {
                yield return ConsumeProduct(m_onlineProductID.MediumGemPackID);
            }

            if(AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(m_onlineProductID.LargeGemPackID))
            {
                yield return ConsumeProduct(m_onlineProductID.LargeGemPackID);
            }
        }

        /// <summary>
        /// Answers false without asking the client unless the state is Connected, so it also
        /// answers false while FakeDisconnected or Connecting.
        /// </summary>
        public bool IsProductPurchased(string productID)
        {
            bool isPurchased = false;
            if(m_state == State.Connected)
            {
                isPurchased = AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(productID);
            }
            Debug.LogFormat("*** BillingService.IsProductPurchased: {0} | {1} ***", productID, isPurchased);
            return isPurchased;
        }

        /// <summary>
        /// Only the two class unlocks count as non-consumable; any other ID, including an unknown
        /// one, is reported as consumable.
        /// </summary>
        public bool IsProductNonConsumable(string productID)
        {
            return productID == m_onlineProductID.RangerClassID ||
                productID == m_onlineProductID.MageClassID;
        }

        public GooglePlayTask ClearInventory()
        {
            // Returns null while a reset is already running.
            if(m_resetInventoryTask == null)
            {
                GooglePlayTask task = CreateNewAsyncTask(ref m_resetInventoryTask);
                Debug.Log("*** BillingService.ClearInventory: Start ***");
                StartCoroutine(ClearInventoryAsync());
                return task;
            }
            return null;
        }

        /// <summary>
        /// Consumes every owned product one at a time, class unlocks included, without checking the
        /// connection state. It ends by finishing the reset task as a success whatever each consume
        /// reported.
        /// </summary>
        private IEnumerator ClearInventoryAsync()
        {
            if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(m_onlineProductID.RangerClassID))
            {
                Debug.LogFormat("*** BillingService.ClearInventory: {0} ***", m_onlineProductID.RangerClassID);
                yield return ConsumeProduct(m_onlineProductID.RangerClassID);
            }

            if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(m_onlineProductID.MageClassID))
            {
                Debug.LogFormat("*** BillingService.ClearInventory: {0} ***", m_onlineProductID.MageClassID);
                yield return ConsumeProduct(m_onlineProductID.MageClassID);
            }

            if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(m_onlineProductID.SmallGemPackID))
            {
                Debug.LogFormat("*** BillingService.ClearInventory: {0} ***", m_onlineProductID.SmallGemPackID);
                yield return ConsumeProduct(m_onlineProductID.SmallGemPackID);
            }

            if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(m_onlineProductID.MediumGemPackID))
            {
                Debug.LogFormat("*** BillingService.ClearInventory: {0} ***", m_onlineProductID.MediumGemPackID);
                yield return ConsumeProduct(m_onlineProductID.MediumGemPackID);
            }

            if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(m_onlineProductID.LargeGemPackID))
            {
                Debug.LogFormat("*** BillingService.ClearInventory: {0} ***", m_onlineProductID.LargeGemPackID);
                yield return ConsumeProduct(m_onlineProductID.LargeGemPackID);
            }

            Debug.Log("*** BillingService.ClearInventory: Finished ***");
            FinishAsyncTask(true, null, ref m_resetInventoryTask);
        }

        public GooglePlayTask PurchaseProduct(string productID)
        {
            // Refused with null while another purchase is pending or when the state is not
            // Connected.
            if(m_purchaseTask == null && m_state == State.Connected)
            {
                GooglePlayTask task = CreateNewAsyncTask(ref m_purchaseTask);
                AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
                Debug.LogFormat("*** BillingService.PurchaseProduct: {0} ***", productID);
                AndroidInAppPurchaseManager.Client.Purchase(productID);
                return task;
            }
            return null;
        }

        /// <summary>
        /// Class unlocks finish the purchase task here. Gem packs leave it open so it finishes with
        /// the consume's outcome in OnProductConsumed. An SKU matching none of these branches
        /// finishes nothing here.
        /// </summary>
        private void OnProductPurchased(BillingResult result)
        {
            AndroidInAppPurchaseManager.ActionProductPurchased -= OnProductPurchased;
            if (result.IsSuccess)
            {
                Debug.LogFormat("*** BillingService.OnProductPurchased: {0} ***", result.Purchase.SKU);
                if(result.Purchase.SKU == m_onlineProductID.RangerClassID)
                {
                    UnlockPlayerClass(PlayerClassType.Ranger);
                    FinishAsyncTask(true, null, ref m_purchaseTask);
                }
                else if(result.Purchase.SKU == m_onlineProductID.MageClassID)
                {
                    UnlockPlayerClass(PlayerClassType.Mage);
                    FinishAsyncTask(true, null, ref m_purchaseTask);
                }
                else if(result.Purchase.SKU == m_onlineProductID.SmallGemPackID)
                {
                    ConsumeProduct(m_onlineProductID.SmallGemPackID);
                }
                else if(result.Purchase.SKU == m_onlineProductID.MediumGemPackID)
                {
                    ConsumeProduct(m_onlineProductID.MediumGemPackID);
                }
                else if(result.Purchase.SKU == m_onlineProductID.LargeGemPackID)
                {
                    ConsumeProduct(m_onlineProductID.LargeGemPackID);
                }
            }
            else
            {
                Debug.Log("*** BillingService.OnProductPurchased: Failed ***");
                // The client's result message becomes the task's error text.
                FinishAsyncTask(false, result.Message, ref m_purchaseTask);
            }
        }

        /// <summary>
        /// Returns null and sends no consume request when a consume is already pending.
        /// </summary>
        private GooglePlayTask ConsumeProduct(string productID)
        {
            if(m_consumeTask == null)
            {
                GooglePlayTask task = CreateNewAsyncTask(ref m_consumeTask);
                AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;
                Debug.LogFormat("*** BillingService.ConsumeProduct: {0} ***", productID);
                AndroidInAppPurchaseManager.Client.Consume(productID);
                return task;
            }
            return null;
        }

        /// <summary>
        /// Finishes the consume task and any open purchase task with the same outcome, because a
        /// gem pack purchase is complete only once its consume is. When no purchase is open, the
        /// second call does nothing.
        /// </summary>
        private void OnProductConsumed(BillingResult result)
        {
            AndroidInAppPurchaseManager.ActionProductConsumed -= OnProductConsumed;
            if (result.IsSuccess == false)
            {
                Debug.Log("*** BillingService.OnProductConsumed: Failed ***");
                FinishAsyncTask(false, result.Message, ref m_consumeTask);
                FinishAsyncTask(false, result.Message, ref m_purchaseTask);
            }
            else
            {
                Debug.LogFormat("*** BillingService.OnProductConsumed: {0} ***", result.Purchase.SKU);
                // A consumed class unlock (from ClearInventory) matches none of these branches and
                // credits no gems.
                if(result.Purchase.SKU == m_onlineProductID.SmallGemPackID)
                {
                    // Example: if SmallGemPackSize is 100 and the player holds 20 gems, they end
                    // with 120.
                    CurrencyService.Gems += m_onlineProductID.SmallGemPackSize;
                }
                else if (result.Purchase.SKU == m_onlineProductID.MediumGemPackID)
                {
                    CurrencyService.Gems += m_onlineProductID.MediumGemPackSize;
                }
                else if (result.Purchase.SKU == m_onlineProductID.LargeGemPackID)
                {
                    CurrencyService.Gems += m_onlineProductID.LargeGemPackSize;
                }

                FinishAsyncTask(true, null, ref m_consumeTask);
                FinishAsyncTask(true, null, ref m_purchaseTask);
            }
        }

        /// <summary>
        /// Updates the live PlayerClassManager when a player exists. The flag is written to cloud
        /// storage either way, under a key such as Player.Ranger, so the unlock persists even with
        /// no player loaded.
        /// </summary>
        private void UnlockPlayerClass(PlayerClassType playerClass)
        {
            Debug.Log("*** BillingService.UnlockPlayerClass ***");
            PlayerController playerController = PlayerController.GetInstance();
            if(playerController != null)
            {
                PlayerClassManager playerClassManager = playerController.GetComponent<PlayerClassManager>();
                playerClassManager.UnlockPlayerClass(playerClass);
            }

            Beldavik.Saving.SaveSystem.CloudStorage.SetBool(string.Format("Player.{0}", playerClass), true);
        }

        private void LockPlayerClass(PlayerClassType playerClass)
        {
            Debug.Log("*** BillingService.LockPlayerClass ***");
            // Only the cloud flag is written; a loaded PlayerClassManager keeps its current state.
            Beldavik.Saving.SaveSystem.CloudStorage.SetBool(string.Format("Player.{0}", playerClass), false);
        }

        public Sprite GetProductIcon(string productID)
        {
            return m_onlineProductID.GetIconByID(productID);
        }

        /// <summary>
        /// Stores and returns a new task only when the slot is empty. When the slot is taken it
        /// returns null and leaves the existing task untouched, which is how every entry point here
        /// rejects overlapping requests.
        /// </summary>
        private GooglePlayTask CreateNewAsyncTask(ref GooglePlayTask task)
        {
            if (task == null)
            {
                task = new GooglePlayTask();
                return task;
            }
            return null;
        }

        /// <summary>
        /// Does nothing on an empty slot. Emptying the field after Finish lets the next request of
        /// that kind start, while callers' own references keep the finished task with its Success
        /// and Error.
        /// </summary>
        private void FinishAsyncTask(bool success, string error, ref GooglePlayTask task)
        {
            if (task != null)
            {
                task.Success = success;
                task.Error = error;
                task.Finish();
                task = null;
            }
        }
    }
}
