/*
 * Switches a child ZapperLine named "Line" and this object's Animation on or off together,
 * Activate turning both off and Deactivate both on, and re-enables just the animation on restart
 * or died gameplay events.
 */
using UnityEngine;

public class ZapperOverride : MonoBehaviour {

	ZapperLine zapper;
	Animation zapperAnimation;
	
	void Awake () {
		Messenger.AddListener<GameplayState>("Gameplay Event", OnGameEvent);
		zapper = transform.FindChild("Line").GetComponent<ZapperLine>();
		zapperAnimation = GetComponent<Animation>();
	}

	void Activate () {
		zapper.enabled = false;
		zapperAnimation.enabled = false;
	}

	void Deactivate () {
		zapper.enabled = true;
		zapperAnimation.enabled = true;
	}

	void Toggle () {
		if (zapper.enabled) {
			zapper.enabled = false;
			zapperAnimation.enabled = false;
		} else {
			zapper.enabled = true;
			zapperAnimation.enabled = true;
		}
	}

	void OnGameEvent(GameplayState state) {
		// Unity reports a destroyed component as null, so a broadcast arriving after destruction
		// is ignored.
		if (this == null) {
			return;
		}
		switch(state) {
			case GameplayState.restart:
			case GameplayState.died:
				zapperAnimation.enabled = true;
				break;
		}
	}

}
