using UnityEngine;

/// <summary>
/// Holds the vehicle the player is getting into, as AICharacterControl picks it.
/// </summary>
public class Options : MonoBehaviour
{
    public GameObject Player;
}
