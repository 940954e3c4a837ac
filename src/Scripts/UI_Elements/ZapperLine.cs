using UnityEngine;

public class ZapperLine : MonoBehaviour {
	
}
