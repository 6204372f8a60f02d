using UnityEngine;

// Marks a spot on the deck where holes go
public class HolePlaceholder : MonoBehaviour {
}
