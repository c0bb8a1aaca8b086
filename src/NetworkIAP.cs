using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine.Purchasing.Security;

/// <summary>
/// Sells one non-consumable product through Unity IAP and reports the outcome through the callback
/// given to InitiatePurchaseOfFullGame.
/// </summary>
public class NetworkIAP : GameSingleton<NetworkIAP>, IStoreListener
{
	
	[SerializeField] string m_fullGameProductID;
	
	IStoreController m_Controller;
	IAppleExtensions m_AppleExtensions;
	ISamsungAppsExtensions m_SamsungExtensions;
	
	int m_SelectedItemIndex = -1;
	bool m_PurchaseInProgress;

	bool m_IsSamsungAppsStoreSelected;

	Action<bool, string> m_purchaseCallback;
	private CrossPlatformValidator validator;

	public bool PurchasingInProgress()
	{
		return m_PurchaseInProgress;
	}
	
	public void OnInitialized (IStoreController controller, IExtensionProvider extensions)
	{
		m_Controller = controller;
		m_AppleExtensions = extensions.GetExtension<IAppleExtensions> ();
		m_SamsungExtensions = extensions.GetExtension<ISamsungAppsExtensions> ();
		
		m_AppleExtensions.RegisterPurchaseDeferredListener (OnDeferred);
		
		Debug.Log ("Available items:");
		foreach (var item in controller.products.all) {
			if (item.availableToPurchase) {
				Debug.Log (string.Join (" - ",
				                        new[] {
					item.metadata.localizedTitle,
					item.metadata.localizedDescription,
					item.metadata.isoCurrencyCode,
					item.metadata.localizedPrice.ToString(),
					item.metadata.localizedPriceString,
					item.transactionID
				}));
			}
		}

		// Set default selected item
		if (m_Controller.products.all.Length > 0) {
			// Only the first product is ever selected; with no products the index stays -1.
			m_SelectedItemIndex = 0;
		}
		
		// Update UI
		for (int i = 0; i < m_Controller.products.all.Length; i++) {
			Product product = m_Controller.products.all [i];
			string infoText = string.Format ("{0} - {1}", product.metadata.localizedTitle, product.metadata.localizedPriceString);
		}
	}
	
	public void InitiatePurchaseOfFullGame(Action<bool, string> callback)
	{
		Debug.Log ("Starting purchase");
		// Set before the store call so PurchasingInProgress reads true until ProcessPurchase or
		// OnPurchaseFailed clears it.
		m_PurchaseInProgress = true;
		m_purchaseCallback = callback;
		// Needs OnInitialized to have run first, which sets m_Controller and the selected index.
		m_Controller.InitiatePurchase (m_Controller.products.all[m_SelectedItemIndex]);
	}

	public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs e)
	{
		Debug.Log ("Purchase OK: " + e.purchasedProduct.definition.id);

		m_PurchaseInProgress = false;

		// Receipts are checked only on Android, iPhone and macOS players; other platforms unlock
		// without validation.
		if(Application.platform == RuntimePlatform.Android ||
		   Application.platform == RuntimePlatform.IPhonePlayer ||
		   Application.platform == RuntimePlatform.OSXPlayer)
		{
			
			try
			{
				// On Google Play, result has a single product ID.
				// On Apple stores, receipts contain multiple products.

				var result = validator.Validate(e.purchasedProduct.receipt);
				// For informational purposes, we list the receipt(s)
				Debug.Log("Receipt is valid. Contents:");
				foreach (IPurchaseReceipt productReceipt in result) {
					Debug.Log(productReceipt.productID);
					Debug.Log(productReceipt.purchaseDate);
					Debug.Log(productReceipt.transactionID);

					GooglePlayReceipt google = productReceipt as GooglePlayReceipt;
					if (null != google) {
						Debug.Log(google.purchaseState);
					}

				}
			} catch (IAPSecurityException ) {
				
				// A rejected receipt still returns Complete, so the store stops redelivering it,
				// while the callback gets false.
				Debug.Log("Invalid receipt, not unlocking content");
				if(m_purchaseCallback != null)
				{
					m_purchaseCallback(false, "fail");
				}
				m_PurchaseInProgress = false;
				return PurchaseProcessingResult.Complete;
			}
		}
		
		EnableGame();
		
		// Complete tells Unity IAP the purchase is finished and will not be redelivered to
		// ProcessPurchase.
		return PurchaseProcessingResult.Complete;
	}
	
	public void OnPurchaseFailed (Product item, PurchaseFailureReason r)
	{
		Debug.Log ("Purchase failed: " + item.definition.id);
		Debug.Log (r);
		
		if(m_purchaseCallback != null)
		{
			m_purchaseCallback(false, r.ToString());
		}
		
		m_PurchaseInProgress = false;
	}
	
	public void OnInitializeFailed (InitializationFailureReason error)
	{
		Debug.Log ("Billing failed to initialize!");
		switch (error) {
		case InitializationFailureReason.AppNotKnown:
			Debug.LogError ("Is your App correctly uploaded on the relevant publisher console?");
			break;
		case InitializationFailureReason.PurchasingUnavailable:
			// Ask the user if billing is disabled in device settings.
			Debug.Log ("Billing disabled!");
			break;
		case InitializationFailureReason.NoProductsAvailable:
			// Developer configuration error; check product metadata.
			Debug.Log ("No products available for purchase!");
			break;
		}
	}

	public void Awake ()
	{
		var builder = ConfigurationBuilder.Instance (StandardPurchasingModule.Instance ());
		// Test-store settings: mock Microsoft billing, standard fake-store dialogs, and Samsung in
		// always-succeed mode.
		builder.Configure<IMicrosoftConfiguration> ().useMockBillingSystem = true;
		StandardPurchasingModule.Instance().useFakeStoreUIMode = FakeStoreUIMode.StandardUser;

		// With an empty product ID nothing is registered, so no product can be selected.
		if (!string.IsNullOrEmpty (m_fullGameProductID)) {
			builder.AddProduct (m_fullGameProductID, ProductType.NonConsumable);
		}

		// Write Amazon's JSON description of our products to storage when using Amazon's local sandbox.
		// This should be removed from a production build.
		builder.Configure<IAmazonConfiguration>().WriteSandboxJSON(builder.products);

		builder.Configure<ISamsungAppsConfiguration> ().SetMode (SamsungAppsMode.AlwaysSucceed);

		m_IsSamsungAppsStoreSelected = StandardPurchasingModule.Instance().androidStore == AndroidStore.SamsungApps;
		// Built before Initialize so it exists when the first ProcessPurchase arrives; receipts
		// are checked against this bundle identifier.
		validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.bundleIdentifier);

		// Called last, after every builder setting is in place.
		UnityPurchasing.Initialize (this, builder);
	}
	
	private void OnTransactionsRestored (bool success)
	{
		Debug.Log ("Transactions restored.");
		// Restored transactions unlock through MainGame, not through the purchase callback.
		MainGame.Instance.Unlock();
	}
	
	// iOS Specific
	// This is called as part of Apple's 'Ask to buy' functionality,
	// when a purchase is requested by a minor and referred to a parent
	// for approval.
	//
	// When the purchase is approved or rejected, the normal purchase events
	// will fire.
	private void OnDeferred (Product item)
	{
		Debug.Log ("Purchase deferred: " + item.definition.id);
	}
	
	private void EnableGame ()
	{
		if (m_purchaseCallback != null) {
			m_purchaseCallback(true, null);
		}
	}
}
