/*
 * Drives a pay-what-you-want supporter flow with a free tier product, a group of paid tiers, and
 * purchase, review and thanks panels. Button sets are toggled from the paid product's status and
 * from whether a review was left. Purchase tiers map 0 to the free product and higher numbers to
 * paid entries.
 */
using System.Collections.Generic;
using GardeVik.Data;
using GardeVik.UI;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

namespace GardeVik.Platform
{
  
  public class PayWhatYouWantUI : Singleton<PayWhatYouWantUI>
  {
    public ProductAsset FreeSupporterProduct;
    public ProductGroupAsset PaySupporterProduct;
    
    public Button[] PuchaseButtons;
    public Button[] ObtrusivePurchaseButtons;
    public Button[] ThankYouButtons;

    public BoolDataSource LeftReview;

    public TransitionPanel PurchasePanel;
    public TransitionPanel ReviewPanel;
    public TransitionPanel ThanksPanel;
    
    public bool AllowObtrusiveButtons = true;

    /// <summary>
    /// Obtrusive buttons show while allowed and the supporter either does not own the paid product
    /// or has not reviewed. Owning it and having reviewed hides them.
    /// </summary>
    private bool ObtrusiveButonVisibility
    {
      get
      {
        return 
            AllowObtrusiveButtons 
            && (
              PaySupporterProduct.Status != ProductStatus.Owned 
              || !LeftReview.Value
            );
      }
    }
    
    // Whether we should show a Review screen prior to the thank you screen
    public bool PromptReviewBeforeThanks;
    
    
    // Start is called before the first frame update
    void Start()
    {
      // When the paid status changes to Owned, for example after a purchase completes, the
      // purchase panel closes and the thanks panel opens.
      DataBinding.Subscribe<int>(() =>
        {
          UpdateButtonVisibility();
          if(PaySupporterProduct.Status == ProductStatus.Owned)
          {
            PurchasePanel.HidePanel();
            ThanksPanel.ShowPanel();
          }
        }
        , () => (int) PaySupporterProduct.Status
      );
      UpdateButtonVisibility();

      DataBinding.Subscribe<int>(UpdateUI, () => (int) PaySupporterProduct.Status);
      DataBinding.Subscribe<bool>(UpdateUI, () => LeftReview.Value);
      UpdateUI();
    }
    
    private void UpdateButtonVisibility()
    {
      var status = PaySupporterProduct.Status;
      
      for(int i = 0; i < PuchaseButtons.Length; i++)
        PuchaseButtons[i].gameObject.SetActive(status == ProductStatus.Available);

      for (int i = 0; i < ThankYouButtons.Length; i++)
        ThankYouButtons[i].gameObject.SetActive(status == ProductStatus.Owned);
    }

    // Update is called once per frame
    void Update()
    {
      // Obtrusive visibility is also refreshed every frame, so changes to AllowObtrusiveButtons
      // take effect without any subscription.
      UpdateUI();
    }

    void UpdateUI()
    {
      for (int i = 0; i < ObtrusivePurchaseButtons.Length; i++)
          ObtrusivePurchaseButtons[i].gameObject.SetActive(ObtrusiveButonVisibility);
    }
    
    public void AutoPurchaseScreen()
    {
      if(FreeSupporterProduct.Status == ProductStatus.Available && PaySupporterProduct.Status == ProductStatus.Available)
      {
        PurchaseScreen();
      }
    }

    public void PurchaseScreen()
    {
        // When the store is not ready, the purchase panel is skipped and only an unreviewed user
        // sees the review panel; otherwise nothing opens.
        if (Singleton<GameStore>.Instance.StoreInitialized)
          PurchaseScreen(false);
        else if (!LeftReview.Value)
          ReviewPanel.ShowPanel();
    }

    public void PurchaseScreen(bool noThanks)
    {
      // Owners go to thanks if they reviewed, else to review; everyone else sees the purchase
      // panel.
      if (PaySupporterProduct.Status == ProductStatus.Owned)
      {
        if(LeftReview.Value) ThanksPanel.ShowPanel();
        else ReviewPanel.ShowPanel();
      }
      else
      {
        PurchasePanel.ShowPanel();
      }
    }

    public void PurchaseLevel(int level)
    {
      // Analytics records the tier before clamping, so a negative input is logged as given.
      Analytics.CustomEvent("PurchaseAtTier", new Dictionary<string, object>
          {
            { "tier", level }
          }
        );
      
      // Level 0 or below buys the free product; level 3 buys paid group entry 2.
      level = Mathf.Max(0, level);
      PurchasePanel.HidePanel();

      if (level == 0)
      {
        FreeSupporterProduct.Purchase();
        if(!LeftReview.Value) ReviewPanel.ShowPanel();
      }
      else
      {
        PaySupporterProduct.Purchase(level - 1);
      }
    }

    public void RestoreTransactions()
    {
      Singleton<GameStore>.Instance.RestoreTransactions();
    }
    
    public void ThanksScreen()
    {
      if (PromptReviewBeforeThanks)
      {
        PurchaseScreen();
        return;
      }
      
      ThanksPanel.ShowPanel();
    }
  }
}
