/*
 * Keeps at most one level notification scheduled, from the levels' unlock time stamps.
 */
using UnityEngine;
using UnityEngine.iOS;
using System;

public class PushManager : MonoBehaviour
{
	public static PushManager Instance { get; private set; }
	
	void Awake()
	{
		Instance = this;
	}
	
	//Replaces the level notification with one at the soonest level unlock still to come
	public void SetupLevelPush()
	{
		// Clears earlier local notifications before scheduling a new one.
		NotificationServices.CancelAllLocalNotifications();
		
		DateTime soonest = DateTime.MaxValue;
		foreach(GameManager.World world in GameManager.Instance.worlds)
		{
			foreach(GameManager.Level level in world.levels)
			{
				// A level counts if it is unlocked, its stamp is still in the future and
				// GameManager does not yet see it as time-unlocked. The smallest such stamp wins.
				if(level.unlocked && level.unlockTimeStamp > DateTime.UtcNow && level.unlockTimeStamp < soonest && !GameManager.Instance.IsLevelTimeUnlocked(level.levelID))
				{
					soonest = level.unlockTimeStamp;
				}
			}
		}
		
		// MaxValue left over means no level qualified, so nothing is scheduled.
		if(soonest != DateTime.MaxValue)
		{
			LocalNotification notification = new LocalNotification();
			// The stamps are compared with UtcNow, so they are converted to local time for the
			// notification.
			notification.fireDate = soonest.ToLocalTime();
			notification.alertBody = Language.Get("PUSH_LEVEL_UNLOCKED");
			NotificationServices.ScheduleLocalNotification(notification);
		}
	}
}
