/*
 * Component with no members. GameplayManager passes one to GameManager.
 */
using UnityEngine;

public class EndScreenCamera : MonoBehaviour
{
}
