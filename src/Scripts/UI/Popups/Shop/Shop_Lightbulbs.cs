/*
 * Drives the lightbulb page of the shop, where the in-game "solutions" currency is bought in packs
 * or earned by watching a rewarded video. Start fills each pack's amount and price labels from the
 * billing catalogue and stores the product id per pack. The pack buttons buy by index, and Update
 * polls the ad service every frame to switch the free-video button between ready, playing and
 * unavailable. The balance label is refreshed on enable and on refresh events broadcast by other
 * shop pages.
 */
using UnityEngine;

using System.Collections.Generic;

public class Shop_Lightbulbs : MonoBehaviour 
{
	public GameObject withAd;	
	public GameObject withoutAd;

	public BoxCollider freePackCollider;

	public UILabel videoAvailableLabel;
	public UILabel noVideoAvailableLabel;
	public UISprite videoButtonSprite;
	public UILabel bulbInventory;
	public Animator showAdAnimator;
	
	public List<SolutionPack> solutionPacks;
	[System.Serializable]
	public class SolutionPack
	{
		public List<UILabel> amountLabel;
		public List<UILabel> priceLabel;
		
		[HideInInspector]
		public string itemID;
	}
	
	private void Start()
	{
		Messenger.AddListener<UIState>("UI Event",OnUIEvent);
		
		withAd.SetActive(true);
		withoutAd.SetActive(false);
		
		for(int i=0; i<solutionPacks.Count; ++i)
		{
			// Pack index 0 maps to the product ending in "solution1", index 1 to "solution2", and
			// so on.
			string itemID = TransactionManager.Instance.uniqueID + "solution" + (i+1);
			string priceLabel = Unibiller.GetPurchasableItemById(itemID).localizedPriceString;

			solutionPacks[i].itemID = itemID;
			
			VirtualCurrency solutionCurrency = Unibiller.biller.InventoryDatabase.getCurrency("solutions");
			// How much currency this product grants, as mapped in the billing inventory; it is
			// shown unchanged on every amount label.
			decimal amount = solutionCurrency.mappings[itemID];
			for(int j=0; j<solutionPacks[i].amountLabel.Count; j++)
			{
				solutionPacks[i].amountLabel[j].text = string.Empty + amount;
			}
			
			if (!string.IsNullOrEmpty(priceLabel))
			{
				for(int j=0; j<solutionPacks[i].priceLabel.Count; j++)
				{
					solutionPacks[i].priceLabel[j].text = priceLabel;
				}
			}
		}
	}

	private void OnEnable()
	{
		if(GameManager.Instance)
		{
			UpdateSolutionAmount();
		}
	}
	
	private void Update()
	{
		UpdateFreePackButton();
	}

	private void UpdateFreePackButton()
	{
		if(AdManager.Instance)
		{
			// Three cases: a video is ready and none is playing, so the button is white and
			// clickable; a rewarded ad is playing, so the button stays clickable but greyed while
			// the animator shows the playing state; otherwise the collider is off and the no-video
			// label shows.
			if(AdManager.Instance.VideoAvailable() && !AdManager.Instance.ShowingRewardedAd())
			{
				showAdAnimator.SetBool("ShowingAd", false);
				
				noVideoAvailableLabel.enabled = false;
				freePackCollider.enabled = true;
				videoAvailableLabel.enabled = true;			
				videoButtonSprite.color = Color.white;			
			}
			else
			{
				if(AdManager.Instance.ShowingRewardedAd())
				{
					showAdAnimator.SetBool("ShowingAd", true);
					
					noVideoAvailableLabel.enabled = false;
					freePackCollider.enabled = true;
					videoAvailableLabel.enabled = true;			
					videoButtonSprite.color = Color.grey;		
				}
				else
				{
					showAdAnimator.SetBool("ShowingAd", false);
	
					noVideoAvailableLabel.enabled = true;
					freePackCollider.enabled = false;
					videoAvailableLabel.enabled = false;		
					videoButtonSprite.color = Color.grey;		
				}
			}
		}
	}
	
	public void OnClickBuyPack1()
	{
		if(GameManager.Instance.isConnectionVerified())
		{
			// Needs at least three packs configured, as packs 1 to 3 read indices 0 to 2.
			TransactionManager.Instance.InitiatePurchase(solutionPacks[0].itemID);
		}
		else
		{
			UIManager.Instance.PopIn("CheckConnection", false);
		}
	}
	
	public void OnClickBuyPack2()
	{
		if(GameManager.Instance.isConnectionVerified())
		{
			TransactionManager.Instance.InitiatePurchase(solutionPacks[1].itemID);
		}
		else
		{
			UIManager.Instance.PopIn("CheckConnection", false);
		}
	}
	
	public void OnClickBuyPack3()
	{
		if(GameManager.Instance.isConnectionVerified())
		{
			TransactionManager.Instance.InitiatePurchase(solutionPacks[2].itemID);
		}
		else
		{
			UIManager.Instance.PopIn("CheckConnection", false);
		}
	}
	
	public void OnClickWatchVideo()
	{
		AdManager.Instance.PlayVideoAd(AdManager.RewardedVideoType.lightbulb);
	}
	
	private void UpdateSolutionAmount()
	{
		int currentSolutionAmount = (int)Unibiller.GetCurrencyBalance("solutions");

		// A zero or negative balance shows "+" instead of a number.
		if(currentSolutionAmount > 0)
		{
			bulbInventory.text = string.Empty + currentSolutionAmount;
		}
		else
		{
			bulbInventory.text = "+";
		}
	}

	private void OnUIEvent(UIState purchaseState)
	{
		// Unity reports a destroyed component as null, so a broadcast reaching a destroyed page
		// returns here.
		if(this == null) return;
		
		if(purchaseState == UIState.RefreshSolutionInventory || purchaseState == UIState.RefreshSolutionButton)
		{
			UpdateSolutionAmount();
		}
	}
}
