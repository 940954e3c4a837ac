// Unibill stand-in (billing that can't be had here; nobody pays): the inventory comes from the TextAsset
// "unibillInventory.json". A purchase is answered a second later as failed (CANNOT_REPURCHASE_NON_CONSUMABLE for a
// non-consumable the store has recorded), a restore as done with what the store has recorded. Only a test's own
// call of RecordPurchase records a purchase. The purchases and the virtual currency balances are kept for real,
// in memory, per device (save folder), across restarts of the game.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

public enum UnibillState { SUCCESS, SUCCESS_WITH_ERRORS, CRITICAL_ERROR }

public class PurchasableItem
{
  public string Id;
  public string name;
  public string localizedPriceString;
  public bool consumable;
}

public class VirtualCurrency
{
  public string currencyId;
  public Dictionary<string, decimal> mappings = new Dictionary<string, decimal>();
}

public class InventoryDatabase
{
  internal readonly List<PurchasableItem> items = new List<PurchasableItem>();
  internal readonly List<VirtualCurrency> currencies = new List<VirtualCurrency>();

  public VirtualCurrency getCurrency(string currencyId) { return currencies.FirstOrDefault(c => c.currencyId == currencyId); }
}

public class Biller
{
  public InventoryDatabase InventoryDatabase = new InventoryDatabase();
}

namespace Unibill
{
  public enum PurchaseFailureReason { BILLING_UNAVAILABLE, CANNOT_REPURCHASE_NON_CONSUMABLE }

  public class PurchaseEvent
  {
    public PurchasableItem PurchasedItem;
    public string Receipt;
  }

  public class PurchaseFailedEvent
  {
    public PurchasableItem PurchasedItem;
    public PurchaseFailureReason Reason;
  }
}

public static class Unibiller
{
  public static event Action<UnibillState> onBillerReady;
  public static event Action<bool> onTransactionsRestored;
  public static event Action<Unibill.PurchaseFailedEvent> onPurchaseFailed;
  public static event Action<Unibill.PurchaseEvent> onPurchaseCompleteEvent;
  /// <summary>
  /// This event is never raised here, whereas Unibill raises it when the store defers a purchase
  /// that is awaiting approval.
  /// </summary>
  public static event Action<PurchasableItem> onPurchaseDeferred;

  private static readonly Dictionary<string, Dictionary<string, decimal>> accounts = new Dictionary<string, Dictionary<string, decimal>>();

  public static Biller biller { get; private set; }

  public static void Initialise()
  {
    biller = new Biller();
    using (JsonDocument inventory = JsonDocument.Parse(((TextAsset)Resources.Load("unibillInventory.json")).text))
    {
      foreach (JsonElement item in inventory.RootElement.GetProperty("items").EnumerateArray())
      {
        biller.InventoryDatabase.items.Add(new PurchasableItem
        {
          Id = item.GetProperty("id").GetString(),
          name = item.GetProperty("name").GetString(),
          localizedPriceString = item.GetProperty("price").GetString(),
          consumable = item.GetProperty("consumable").GetBoolean()
        });
      }
      foreach (JsonProperty currency in inventory.RootElement.GetProperty("currencies").EnumerateObject())
      {
        biller.InventoryDatabase.currencies.Add(new VirtualCurrency
        {
          currencyId = currency.Name,
          mappings = currency.Value.EnumerateObject().ToDictionary(m => m.Name, m => m.Value.GetDecimal())
        });
      }
    }
    onBillerReady?.Invoke(UnibillState.SUCCESS);
  }

  public static PurchasableItem GetPurchasableItemById(string id) { return biller.InventoryDatabase.items.FirstOrDefault(i => i.Id == id); }

  // Purchase counts by item id and balances by "currency:" + id, of this device.
  private static Dictionary<string, decimal> account
  {
    get
    {
      if (!accounts.ContainsKey(Application.persistentDataPath)) accounts[Application.persistentDataPath] = new Dictionary<string, decimal>();
      return accounts[Application.persistentDataPath];
    }
  }

  public static int GetPurchaseCount(string id) { return account.TryGetValue(id, out decimal count) ? (int)count : 0; }
  public static int GetPurchaseCount(PurchasableItem item) { return GetPurchaseCount(item.Id); }

  public static void initiatePurchase(PurchasableItem item, string developerPayload)
  {
    var failed = new Unibill.PurchaseFailedEvent
    {
      PurchasedItem = item,
      Reason = !item.consumable && GetPurchaseCount(item) > 0
        ? Unibill.PurchaseFailureReason.CANNOT_REPURCHASE_NON_CONSUMABLE
        : Unibill.PurchaseFailureReason.BILLING_UNAVAILABLE
    };
    Host.Later(1f, () => onPurchaseFailed?.Invoke(failed));
  }

  public static void restoreTransactions() { Host.Later(1f, () => onTransactionsRestored?.Invoke(true)); }

  // For tests only: the store records a paid purchase of the item and reports it.
  public static void RecordPurchase(string id)
  {
    PurchasableItem item = GetPurchasableItemById(id);
    account[id] = GetPurchaseCount(id) + 1;
    foreach (VirtualCurrency currency in biller.InventoryDatabase.currencies)
      if (currency.mappings.TryGetValue(id, out decimal amount)) CreditBalance(currency.currencyId, amount);
    onPurchaseCompleteEvent?.Invoke(new Unibill.PurchaseEvent { PurchasedItem = item, Receipt = "test receipt " + id });
  }

  public static decimal GetCurrencyBalance(string currencyId) { return account.TryGetValue("currency:" + currencyId, out decimal b) ? b : 0; }
  public static void CreditBalance(string currencyId, decimal amount) { account["currency:" + currencyId] = GetCurrencyBalance(currencyId) + amount; }

  public static bool DebitBalance(string currencyId, decimal amount)
  {
    if (GetCurrencyBalance(currencyId) < amount) return false;
    account["currency:" + currencyId] = GetCurrencyBalance(currencyId) - amount;
    return true;
  }

  internal static void Reset()
  {
    onBillerReady = null;
    onTransactionsRestored = null;
    onPurchaseFailed = null;
    onPurchaseCompleteEvent = null;
    onPurchaseDeferred = null;
    biller = null;
  }
}
