/// <summary>
/// Gameplay events broadcast by GameplayManager.SetState. Restart and restartComplete also trigger
/// extra steps there.
/// </summary>
public enum GameplayState
{
  start,
  gameOver,
  restart,
  restartComplete,
  died
}
