/// <summary>
/// Forwards the achievement display notice to GameServiceManager's BannerShown.
/// </summary>
public class AchievementShown : UnityEngine.MonoBehaviour
{
  public void AchievementDisplayed()
  {
    GameServiceManager.Instance.BannerShown();
  }
}
