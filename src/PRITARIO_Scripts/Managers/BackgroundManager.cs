/*
 * Moves a background camera between named anchor points collected from the children of a root
 * transform, either gliding there over several frames or jumping at once. MoveToPosition and
 * TeleportToPosition look up the anchor by name and set the shared target and move flag. Update
 * then eases the camera toward target each frame and, on arrival, records the anchor name and
 * clears the flag. It also swaps between two logo animators by language and starts the logo
 * animation as the camera nears the "MainMenu" anchor.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BackgroundManager : MonoBehaviour {

	
	#region Callable Methods
	/// <summary>
	/// Every entry is checked, so if two anchors share a name the last one wins; activePositionName
	/// is not changed here but by Update once the camera arrives.
	/// </summary>
	public void MoveToPosition (string positionName) {
		for(int i = 0; i < backgroundPositions.Count; i++) {
			if (positionName == backgroundPositions[i].name) {
				target = GetPos(backgroundPositions[i].transform.position);
				move = true;

				// The main-menu interstitial is requested at most once per component lifetime,
				// guarded by hasShownAd.
				if(positionName == "MainMenu" && !hasShownAd) {
					AdManager.Instance.ShowInterstitial("main-menu");
					hasShownAd = true;
				}

			}
		}
	}

	public void TeleportToPosition (string positionName) {
		for(int i = 0; i < backgroundPositions.Count; i++) {
			if (positionName == backgroundPositions[i].name) {
				Vector3 targetPosition = GetPos(backgroundPositions[i].transform.position);
				activePositionName = backgroundPositions[i].name;
				backgroundCamera.position = targetPosition;
				move = false;
			}
		}
	}

	public void ChangedLanguage (LanguageCode code) {
		SetupLogos(code, true);
	}

	/// <summary>
	/// Start passes false, so at launch only the visible logo is chosen; a language change also
	/// forces the new logo into Idle with Active set.
	/// </summary>
	void SetupLogos(LanguageCode code, bool setToIdle) {
		if (code == LanguageCode.ZH) {
			activeAnimator = chineseLogoAnimator;
		} else {
			activeAnimator = defaultLogoAnimator;
		}

		chineseLogoAnimator.gameObject.SetActive(code == LanguageCode.ZH);
		defaultLogoAnimator.gameObject.SetActive(code != LanguageCode.ZH);

		if(setToIdle) {
			activeAnimator.SetBool("Active", true);
			activeAnimator.Play("Idle");
		}
	}
	#endregion

	#region Private Methods
	/// <summary>
	/// Keeps the camera's current depth so moves only change x and y.
	/// </summary>
	Vector3 GetPos(Vector3 position) {
		return new Vector3(position.x, position.y, backgroundCamera.position.z);
	}

	/// <summary>
	/// Relies on Unity's approximate Vector3 equality against the depth-adjusted anchor positions;
	/// returns null when no anchor matches.
	/// </summary>
	string GetTargetName (Vector3 targetPosition) {
		for(int i = 0; i < backgroundPositions.Count; i++) {
			if (targetPosition == GetPos(backgroundPositions[i].transform.position)) {
				return backgroundPositions[i].name;
			}
		}

		return null;
	}

	void OnApplicationPause (bool paused) {
		if (!paused) {
			NoodleNewsClient.StartSession("google");
		}
	}

	IEnumerator ShowNoodleNewsCreative () {
		yield return new WaitForSeconds(1.0f);

		bool didShowPush = NoodleNewsClient.ShowPushCampaign();
		if (!didShowPush) {
			NoodleNewsClient.ShowCreative();
		}
	}

	IEnumerator CheckNotifications () {
		while(true) {
			yield return new WaitForSeconds(5);
		}
	}
	#endregion
	#region Variables
	public class BackgroundPosition {
		public Transform transform;
		public string name;
	}


	public float speed = 0.2f;
	public Transform backgroundCamera;
	public Transform positionRoot;
	public List<BackgroundPosition> backgroundPositions = new List<BackgroundPosition>();
	public string activePositionName {
		get {
			return m_activePositionName;
		}
		set {
			m_activePositionName = value;
		}
	}

	public Animator defaultLogoAnimator;
	public Animator chineseLogoAnimator;
	public bool movingToTarget;

	bool tokenSent;	
	string m_activePositionName;
	/// <summary>
	/// The setter mirrors the value into the public movingToTarget so other code can read the
	/// motion state.
	/// </summary>
	bool move {
		get {
			return m_move;
		} 
		set {
			movingToTarget = value;
			m_move = value;
		}
	}
	bool hasShownAd;

	Animator activeAnimator;

	bool m_move;
	Vector3 target;
	#endregion

	#region Monobehaviour
	void Awake () {
		if (GameManager.Instance) {
			GameManager.Instance.backgroundManager = this;
		}

		// GetComponentsInChildren returns positionRoot itself, which the check below skips, and
		// descendants at every depth.
		Transform[] positionTransforms = positionRoot.GetComponentsInChildren<Transform>();
		for(int i = 0; i < positionTransforms.Length; i++) {
			if (positionTransforms[i] != positionRoot) {
				BackgroundPosition b = new BackgroundPosition();
				b.name = positionTransforms[i].name;
				b.transform = positionTransforms[i];
				backgroundPositions.Add (b);
			}
		}

		// Must follow the list build, or no anchor named Startup would be found.
		TeleportToPosition("Startup");
	}

	void Start () {
		SetupLogos(Language.CurrentLanguage(), false);
		StartCoroutine(ShowNoodleNewsCreative());
	}

	void Update () {
		if (move) {
			float distance = (target- backgroundCamera.position).magnitude;
			// The step is proportional to the remaining distance, so the camera eases out: with
			// speed 0.2, distance 10 and a 0.02 s frame the step is 0.04, and it shrinks every
			// frame, which is why arrival uses a small tolerance.
			backgroundCamera.position = Vector3.MoveTowards(backgroundCamera.position, target, speed*Time.deltaTime*distance);
			float distToTarget = Vector3.Distance(backgroundCamera.position, target);
			if (distToTarget <= 0.001f) {
				activePositionName = GetTargetName(target);
				move = false;
			} else if (distToTarget <= 0.05f && !UIManager.Instance.camerasEnabled) {
				activePositionName = GetTargetName(target);
				movingToTarget = false;
				UIManager.Instance.UnblockAll();
			}

			// Starts the logo once, when heading to MainMenu and within 0.2 units.
			if (!activeAnimator.GetBool("Active") && GetTargetName(target) == "MainMenu" && distToTarget <= .2f) {
				activeAnimator.SetBool("Active", true);
			}
		} 
	}
	#endregion
}
