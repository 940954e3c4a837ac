/*
 * Switches a world entry in a scrolling list on and off depending on whether its own box collider
 * overlaps the scroll area's collider, checked every frame. When it comes into view, its child
 * colliders and Root object are enabled, the icon texture is loaded and the progress fill counts
 * up; when it leaves, they are disabled and the icon is unloaded.
 */
using UnityEngine;

using System.Collections.Generic;

public class WorldInfo : MonoBehaviour
{
	public UITexture icon;
	public GameObject playButton;
	public GameObject lockedRoot;
	public UILabel starsNeeded;
	
	public GameObject allStarsCollected;
	public GameObject allMedalsCollected;

	public CountUpFill countUpFill;
	public float worldProgress;
	
	public string iconTextureName;
	
	private GameObject root;
	
	private BoxCollider visibilityCollider;
	private BoxCollider scrollCollider;
	private List<Collider> worldColliders = new List<Collider>();
	
	/// <summary>
	/// Starts true, so an entry already overlapping at Start keeps its current state and does not
	/// load its icon or count up here.
	/// </summary>
	private bool active = true;
	
	private void Start()
	{
		Collider[] allColliders = GetComponentsInChildren<Collider>();
		root = transform.FindChild("Root").gameObject;		
		visibilityCollider = GetComponent<BoxCollider>();		
		// The scroll area is the collider on the grandparent transform.
		scrollCollider = transform.parent.parent.GetComponent<BoxCollider>();
		
		foreach(Collider c in allColliders)
		{
			// The collider on this object is left out so it stays enabled and keeps being tested
			// for overlap.
			if(c.gameObject != gameObject)
			{
				worldColliders.Add(c);
			}
		}
		
		CheckColliders();
	}
	
	private void Update()
	{
		CheckColliders();
	}
	
	private void CheckColliders()
	{
		// Only a change in overlap triggers work, so the loading and unloading runs once per
		// transition.
		bool activate = visibilityCollider.bounds.Intersects(scrollCollider.bounds);
		if(activate && !active)
		{
			SetCollidersEnabled(true);
		}
		else if(!activate && active)
		{
			SetCollidersEnabled(false);
		}
	}
	
	private void SetCollidersEnabled(bool enabled)
	{
		for(int i=0; i<worldColliders.Count; ++i)
		{
			worldColliders[i].enabled = enabled;
		}
		root.SetActive(enabled);
		active = enabled;

		if(countUpFill && enabled)
		{
			countUpFill.CountUpToTarget(worldProgress);
		}

		if(enabled)
		{
			if(icon && !string.IsNullOrEmpty(iconTextureName))
			{
				icon.mainTexture = Resources.Load(iconTextureName) as Texture;
			}
		}
		else
		{
			if(icon)
			{
				// The reference is cleared before the texture is unloaded, and only when a texture
				// is present.
				Texture2D iconTexture = (Texture2D)icon.mainTexture;
				if(iconTexture)
				{
					icon.mainTexture = null;					
					Resources.UnloadAsset(iconTexture);
				}
			}
		}
	}
}
