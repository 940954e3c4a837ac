/*
 * Registers itself and its cameras with GameManager at Start and broadcasts each state as a
 * Gameplay Event. A restart also starts the restart transition, and restartComplete counts one
 * more restart of the level.
 */
using UnityEngine;

public class GameplayManager : MonoBehaviour
{
	public Camera backgroundCamera;
	public EndScreenCamera endScreenCamera;
	
	void Start()
	{
		GameManager.Instance.SetupIngameManagers(this, backgroundCamera, endScreenCamera);
	}
	
	public void SetState(GameplayState state)
	{
		Messenger.Broadcast<GameplayState>("Gameplay Event", state);
		
		if(state == GameplayState.restart)
		{
			UIManager.Instance.Transition(TransitionManager.TransitionType.restart, this);
		}
		else if(state == GameplayState.restartComplete)
		{
			GameManager.Instance.currentLevelRestarts += 1;
		}
	}
}
