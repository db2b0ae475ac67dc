using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The store listener for the no-ads product, a component on ThirdPartyHelper's object: it
/// initialises the store at start and shows or hides the no-ads button from what is owned.
/// </summary>
public class MyStore : MonoBehaviour, IStoreListener {
  const string noAdsProduct = "no_ads";

  IStoreController controller;
  IExtensionProvider extensions;

  void Start() {
    ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
    builder.AddProduct(noAdsProduct, ProductType.NonConsumable);
    UnityPurchasing.Initialize(this, builder);
  }

  public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
    this.controller = controller;
    this.extensions = extensions;

    ThirdPartyHelper.instance.NoAdsRenewed(controller.products.WithID(noAdsProduct).hasReceipt);
    GameManager.instance.uiManager.StoreIntialized();
  }

  public void OnInitializeFailed(InitializationFailureReason error) {
    Debug.Log("Store initialisation failed: " + error);
  }

  public void BuyNonConsumable() {
    if (controller == null) {
      Debug.Log("Purchase failed: the store is not initialised");
      return;
    }

    controller.InitiatePurchase(controller.products.WithID(noAdsProduct));
  }

  public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
    if (e.purchasedProduct.definition.id == noAdsProduct) {
      ThirdPartyHelper.instance.NoAdsPurchased(e.purchasedProduct.definition.id);
      // Hides the no-ads button now that ads are removed.
      GameManager.instance.uiManager.StoreIntialized();
    }

    return PurchaseProcessingResult.Complete;
  }

  public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
    Debug.Log("Purchase of " + product.definition.id + " failed: " + failureReason);
  }

  public void RestorePurchases() {
    if (extensions == null) {
      Debug.Log("Restore failed: the store is not initialised");
      return;
    }

    // A restored no-ads product goes through ProcessPurchase before this answers.
    extensions.GetExtension<IGooglePlayStoreExtensions>().RestoreTransactions(result => {
      GameManager.instance.uiManager.settings.ShowMessage(ThirdPartyHelper.instance.no_ads ? "Purchases restored" : "Nothing to restore");
    });
  }
}
