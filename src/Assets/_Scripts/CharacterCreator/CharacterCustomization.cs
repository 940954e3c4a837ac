/*
 * Keeps a hat on the character in step with customization choices, through listeners for change
 * and gameplay messages. On Start it also replays any equipped hat from CustomizationManager, so
 * the character shows it without waiting for a message. A change destroys the current hat, then
 * loads the named prefab from Resources unless the id is "none". The new hat is parented here and
 * scaled onto headJoint with this object's layer and sortOrder. Gameplay start and game over scale
 * the existing hat in and out.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterCustomization : MonoBehaviour {
    public Transform headJoint;

    public int sortOrder = 0;

    LayerMask layerMask;

    Hat currentHat;

    void Start()
    {
        layerMask = gameObject.layer;
        Messenger.AddListener<CustomizationManager.CustomizationType, string>("Customization Changed", OnCustomizationChange);
        Messenger.AddListener<GameplayState>("Gameplay Event", OnGameEvent);

        if (CustomizationManager.Instance)
        {
            List<CustomizationManager.ItemAndType> allEquipped = CustomizationManager.Instance.GetEquippedItems();
            for (int i = 0; i < allEquipped.Count; i++)
            {
                if (allEquipped[i].itemType == CustomizationManager.CustomizationType.hat)
                {
                    OnCustomizationChange(CustomizationManager.CustomizationType.hat, allEquipped[i].itemResourceId);
                }
            }
        }
    }

    void OnCustomizationChange(CustomizationManager.CustomizationType type, string itemId)
    {
        // The listeners stay registered after this component is destroyed, so a message can still
        // arrive; Unity's overloaded null check makes the call return early.
        if (this == null)
        {
            return;
        }

        if (type == CustomizationManager.CustomizationType.hat)
        {
            if (currentHat)
            {
                currentHat.DestroyHat();
            }

            // The item id doubles as the Resources path of the hat prefab; "none" leaves the
            // character without a new hat.
            if (itemId != "none")
            {
                GameObject go = Instantiate(Resources.Load(itemId, typeof(GameObject))) as GameObject;
                currentHat = go.GetComponent<Hat>();
                currentHat.transform.parent = this.transform;
                currentHat.transform.localScale = Vector3.one;
                currentHat.ScaleIn(headJoint, layerMask, sortOrder);
            }
        }
    }

    void OnGameEvent(GameplayState state)
    {
        if (this == null)
        {
            return;
        }

        if (state == GameplayState.start)
        {
            if (currentHat)
            {
                currentHat.ScaleIn();
            }
        }
        else if (state == GameplayState.gameOver)
        {
            if (currentHat)
            {
                currentHat.ScaleOut();
            }
        }
    }
}
