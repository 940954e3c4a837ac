public class Popup_FreeSolution : Popup
{
	//One bulb, credited as the rewarded video credits it
	public void OnClickClaim()
	{
		Unibiller.CreditBalance("solutions", 1);
		Messenger.Broadcast("UI Event", UIState.RefreshSolutionInventory);
		GameManager.Instance.freeSolutionsAccuired++;
		PopOut();
	}
}
