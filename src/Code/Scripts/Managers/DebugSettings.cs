/*
 * Holds one inspector flag, reached through the Instance set in Awake.
 */
using UnityEngine;

public class DebugSettings : MonoBehaviour
{
	public static DebugSettings Instance { get; private set; }
	
	public bool showDebugSettingsButton;
	
	void Awake()
	{
		Instance = this;
	}
}
