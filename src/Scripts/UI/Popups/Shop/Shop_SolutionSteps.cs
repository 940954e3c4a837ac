/*
 * Drives the solution page of the shop, where the player spends "solutions" currency to see the
 * current level's solution drawn in part or in full. OnEnable reads the level's step count and the
 * owned flags, picks the layout for one, two or three-plus steps, and shows a buy or show button
 * for each configured step. Each click handler re-reads the balance, then draws an owned solution,
 * sends the player to the lightbulb page when short, or debits the price and draws. Solution types
 * are numbered 0 for medal, 1 for one step, 2 for half way and 3 for full.
 */
using UnityEngine;

using System.Collections.Generic;

public class Shop_SolutionSteps : MonoBehaviour 
{
	public GameObject threeSteps;	
	public GameObject twoSteps;
	public GameObject oneStep;
	public List<SolutionStep> solutionSteps;
	public UILabel solutionInventory;
	
	[System.Serializable]
	public class SolutionStep
	{
		/// <summary>
		/// Matched against "Medal", "OneStep", "HalfWay" and "FullSolve"; any other id is treated
		/// as not owned.
		/// </summary>
		public string id;
		public int price;
		public List<GameObject> buyButtons;
		public List<GameObject> showButtons;
		public List<UILabel> priceLabels;
	}
	
	private int bulbAmount;
	private int steps;
	private bool ownsOneStep;
	private bool ownsHalfWay;
	private bool ownsFullSolve;
	private bool ownsMedal;
	private string solutionAchievement = "ACHIEVEMENT_SOLUTION";
	
	public Popup_Shop shopPopup;

	private void Start()
	{
		Messenger.AddListener<UIState>("UI Event",OnUIEvent);
	}
	
	private void OnEnable()
	{
		if(SolutionManager.Instance && GameManager.Instance)
		{
			// Step and ownership data exist only during gameplay; outside it only the balance
			// label is refreshed.
			if(GameManager.Instance.gameplayManager)
			{
				bulbAmount = (int)Unibiller.GetCurrencyBalance("solutions");
				steps = SolutionManager.Instance.GetCurrentLevelsNumberOfSteps();
				
				oneStep.SetActive(steps==1);
				twoSteps.SetActive(steps==2);
				// Three or more steps share one layout; zero steps shows none of the three.
				threeSteps.SetActive(steps>=3);
		
				ownsOneStep = GameManager.Instance.IsCurrentSolutionPurchased(1);
				ownsHalfWay = GameManager.Instance.IsCurrentSolutionPurchased(2);
				ownsFullSolve = GameManager.Instance.IsCurrentSolutionPurchased(3);
				ownsMedal = GameManager.Instance.IsCurrentSolutionPurchased(0);
				
				for(int i=0; i<solutionSteps.Count; ++i)
				{
					bool solved = false;
					
					if(solutionSteps[i].id == "Medal")
					{
						solved = ownsMedal;
					}
					else if(solutionSteps[i].id == "OneStep")
					{
						solved = ownsOneStep;
					}
					else if(solutionSteps[i].id == "HalfWay")
					{
						solved = ownsHalfWay;
					}
					else if(solutionSteps[i].id == "FullSolve")
					{
						solved = ownsFullSolve;
					}
					
					// Unknown ids reach here with solved false, so they show their buy buttons.
					SetupStep(ref solutionSteps[i].buyButtons, ref solutionSteps[i].showButtons, ref solutionSteps[i].priceLabels, solutionSteps[i].price, solved);
				}
			}
			UpdateSolutionAmount();
		}
	}
	
	public void ClickedOneStepSolution()
	{
		// Re-read at click time because the balance may have changed since OnEnable.
		bulbAmount = (int)Unibiller.GetCurrencyBalance("solutions");
		int price = GetPrice("OneStep");
		
		if(ownsOneStep)
		{
			DrawSolution(1);
		}
		else
		{
			// Short of currency: the UI is unblocked and the shop switches to the lightbulb page
			// instead of buying.
			if(bulbAmount < price)
			{
				UIManager.Instance.UnblockAll();
				shopPopup.GoToState(null, Popup_Shop.ShopState.lightbulbs);
			}
			else
			{
				BuySolution(1, price);
			}
		}
	}
	
	public void ClickedHalfWaySolution()
	{
		bulbAmount = (int)Unibiller.GetCurrencyBalance("solutions");
		int price = GetPrice("HalfWay");
		
		if(ownsHalfWay)
		{
			DrawSolution(2);
		}
		else
		{
			if(bulbAmount < price)
			{
				UIManager.Instance.UnblockAll();
				shopPopup.GoToState(null, Popup_Shop.ShopState.lightbulbs);
			}
			else
			{
				BuySolution(2, price);
			}
		}
	}
	
	public void ClickedFullSolution()
	{
		bulbAmount = (int)Unibiller.GetCurrencyBalance("solutions");
		int price = GetPrice("FullSolve");
		
		if(ownsFullSolve)
		{
			DrawSolution(3);
		}
		else
		{
			if(bulbAmount < price)
			{
				UIManager.Instance.UnblockAll();
				shopPopup.GoToState(null, Popup_Shop.ShopState.lightbulbs);
			}
			else
			{
				BuySolution(3, price);
			}
		}
	}
	
	public void ClickedMedalSolution()
	{
		bulbAmount = (int)Unibiller.GetCurrencyBalance("solutions");
		int price = GetPrice("Medal");
		
		if(ownsMedal)
		{
			DrawSolution(0);
		}
		else
		{
			if(bulbAmount < price)
			{
				UIManager.Instance.UnblockAll();
				shopPopup.GoToState(null, Popup_Shop.ShopState.lightbulbs);
			}
			else
			{
				BuySolution(0, price);
			}
		}
	}
	
	/// <summary>
	/// Returns the first matching step's price; an unknown id logs and yields 0.
	/// </summary>
	private int GetPrice(string solutionId)
	{
		for(int i=0; i<solutionSteps.Count; ++i)
		{
			if(solutionId == solutionSteps[i].id)
			{
				return solutionSteps[i].price;
			}
		}

		Debug.Log("Popup: SolutionSteps, Couldn't find solution type price");
		return 0;
	}

	/// <summary>
	/// Order matters: the debit and purchase record happen before the refresh broadcast, so
	/// listeners such as the lightbulb page read the new balance.
	/// </summary>
	private void BuySolution(int type, int cost)
	{
		GameServiceManager.Instance.UpdateAchievementProgress(solutionAchievement, true);
		
		Unibiller.DebitBalance("solutions", cost);	
		GameManager.Instance.PurchaseCurrentSolution(type);
		
		Messenger.Broadcast<UIState>("UI Event", UIState.RefreshSolutionInventory);
		DrawSolution(type);
	}

	private void DrawSolution(int type)
	{
		// Re-reads the step count into a local that hides the field.
		int steps = SolutionManager.Instance.GetCurrentLevelsNumberOfSteps();
		if(type == 1)
		{
			SolutionManager.Instance.DrawSolutionCheck(1, false);
		}
		else if(type == 2)
		{
			// Half way rounds up: 5 steps draws ceil(2.5) = 3, 4 steps draws 2.
			SolutionManager.Instance.DrawSolutionCheck(Mathf.CeilToInt(steps*0.5f), false);
		}
		else if(type == 3)
		{
			SolutionManager.Instance.DrawSolutionCheck(steps, false);
		}
		else if(type == 0)
		{
			SolutionManager.Instance.DrawSolutionCheck(0, true);
		}
		
		// Every draw closes the shop so the solution is visible on the level.
		shopPopup.OnClickClose();
	}

	/// <summary>
	/// Owned steps hide their buy buttons and show their show buttons; price labels are filled
	/// either way.
	/// </summary>
	private void SetupStep(ref List<GameObject> buyButtons, ref List<GameObject> showButtons, ref List<UILabel> priceLabels, int price, bool owned)
	{
		for(int i=0; i<buyButtons.Count; ++i)
		{
			buyButtons[i].SetActive(!owned);
		}
		for(int i=0; i<showButtons.Count; ++i)
		{
			showButtons[i].SetActive(owned);
		}		
		for(int i=0; i<priceLabels.Count; ++i)
		{
			priceLabels[i].text = string.Empty + price;
		}
	}

	private void UpdateSolutionAmount()
	{
		int currentSolutionAmount = (int)Unibiller.GetCurrencyBalance("solutions");

		string currentSolutionAmountString = "+";
		if(currentSolutionAmount > 0)
		{
			currentSolutionAmountString = string.Empty + currentSolutionAmount;
		}
		
		solutionInventory.text = currentSolutionAmountString;
	}
	
	private void OnUIEvent(UIState purchaseState)
	{
		if(this == null) return;
		
		if(purchaseState == UIState.RefreshSolutionInventory || purchaseState == UIState.RefreshSolutionButton)
		{
			UpdateSolutionAmount();
		}
	}
}
