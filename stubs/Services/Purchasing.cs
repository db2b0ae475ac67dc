// Stand-in for Unity IAP (UnityEngine.Purchasing) against a store that is never paid: it answers
// on a later frame, a purchase fails unpaid, a restore brings back the owned products, and only a
// test's own call completes a purchase. Owned products are kept in a readable JSON file beside the
// preferences (in memory without one).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing {
  public enum ProductType { NonConsumable }
  public enum InitializationFailureReason { }
  public enum PurchaseFailureReason { PaymentDeclined }
  public enum PurchaseProcessingResult { Complete }

  public interface IStoreListener {
    void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    void OnInitializeFailed(InitializationFailureReason error);
    PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
    void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
  }

  public interface IStoreController {
    ProductCollection products { get; }
    void InitiatePurchase(Product product);
  }

  public interface IStoreExtension { }

  public interface IExtensionProvider {
    T GetExtension<T>() where T : IStoreExtension;
  }

  public interface IGooglePlayStoreExtensions : IStoreExtension {
    void RestoreTransactions(Action<bool> callback);
  }

  public class StandardPurchasingModule {
    public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
  }

  public class ConfigurationBuilder {
    internal List<ProductDefinition> products = new List<ProductDefinition>();

    public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

    public ConfigurationBuilder AddProduct(string id, ProductType type) {
      products.Add(new ProductDefinition { id = id, type = type });
      return this;
    }
  }

  public class ProductDefinition {
    internal ProductType type;

    public string id { get; internal set; }
  }

  public class Product {
    public ProductDefinition definition { get; internal set; }
    public bool hasReceipt { get; internal set; }
  }

  public class ProductCollection {
    internal Product[] all;

    public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
  }

  public class PurchaseEventArgs {
    public Product purchasedProduct { get; internal set; }
  }

  public static class UnityPurchasing {
    static IStoreListener listener;
    static Store store;
    static List<string> owned;

    /// <summary>The ids of the owned products, read on the first use of a launch.</summary>
    static List<string> Owned() {
      return owned ?? (owned = Stored.Read<List<string>>(".purchases"));
    }

    public static void Initialize(IStoreListener storeListener, ConfigurationBuilder builder) {
      listener = storeListener;
      store = new Store { products = new ProductCollection { all = builder.products.Select(d => new Product { definition = d, hasReceipt = Owned().Contains(d.id) }).ToArray() } };
      Console.WriteLine("[store] initialize with " + string.Join(", ", store.products.all.Select(p => p.definition.id + " (" + p.definition.type + ", " + (p.hasReceipt ? "owned" : "not owned") + ")")));
      ConsolePlayer.Later(() => listener.OnInitialized(store, store));
    }

    /// <summary>
    /// A test's own purchase that the store completes: the product is owned from now on, also on
    /// later launches, and the listener processes it at once. Call it once the store has initialised.
    /// </summary>
    internal static void CompletePurchase(string productId) {
      if (!Owned().Contains(productId)) owned.Add(productId);
      Stored.Write(".purchases", owned);
      Product product = store.products.WithID(productId);
      product.hasReceipt = true;
      Console.WriteLine("[store] purchase of " + productId + " completed");
      listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
    }

    class Store : IStoreController, IExtensionProvider, IGooglePlayStoreExtensions {
      public ProductCollection products { get; internal set; }

      public void InitiatePurchase(Product product) {
        Console.WriteLine("[store] purchase " + product.definition.id + ": unpaid, fails");
        ConsolePlayer.Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
      }

      public T GetExtension<T>() where T : IStoreExtension { return (T)(IStoreExtension)this; }

      public void RestoreTransactions(Action<bool> callback) {
        Product[] restored = products.all.Where(p => p.hasReceipt).ToArray();
        Console.WriteLine("[store] restore transactions: " + (restored.Length == 0 ? "nothing to restore" : "restores " + string.Join(", ", restored.Select(p => p.definition.id))));
        ConsolePlayer.Later(() => {
          foreach (Product product in restored) listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
          callback(true);
        });
      }
    }
  }
}
