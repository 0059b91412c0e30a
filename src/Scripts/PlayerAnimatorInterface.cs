using UnityEngine;

/// <summary>
/// Waits for animation events to hit the animator script on the player's ship, and pass them on to base controller scripts.
/// </summary>
public class PlayerAnimatorInterface : MonoBehaviour
{
    /// <summary>
    /// Called by name from an animation event. Requires a PlayerController on the parent.
    /// </summary>
    private void InterfaceGameOver()
    {
        transform.parent.gameObject.GetComponent<PlayerController>().GameOver();
    }

}
