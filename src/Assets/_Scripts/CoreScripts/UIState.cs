/// <summary>
/// UI events. Popup_FreeSolution broadcasts RefreshSolutionInventory as a UI Event.
/// </summary>
public enum UIState
{
  RefreshWorldSelect,
  RefreshSolutionInventory,
  RefreshSolutionButton,
  BoughtCustomizationItem,
  BoughtPremium,
  UnlockedAllWorlds,
  ActiveProduct
}
