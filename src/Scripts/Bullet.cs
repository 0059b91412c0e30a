/*
 * Moves a pooled projectile a fixed step along its direction every frame, and deactivates it when
 * it hits a BaseObject or when a timer runs out.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    private Vector2 direction;
    private float speed = 0.24f;
    private float timeTilDestroy = 3;

    private void Update()
    {
        Vector2 myPos = transform.position;
        // The direction is normalized, so only speed sets the step: at 0.24, a bullet moves 0.24
        // units per frame whatever the length of dir.
        myPos += direction.normalized * speed;
        transform.position = new Vector3(myPos.x, myPos.y);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        BaseObject otherScript = other.gameObject.GetComponent<BaseObject>();
        if (otherScript != null)
        {
            otherScript.HitByBullet();
            Disable();
        }
        else
        {
            Debug.LogError("Bullet hit something that isn't a BaseObject.");
        }
    }

    public void SetDirection(Vector2 dir)
    {
        direction = dir;
    }

    public void SetSpeed(float spe)
    {
        speed = spe;
    }

    private void OnEnable()
    {
        // Each activation schedules a deactivation after timeTilDestroy seconds (3), which frees
        // the bullet for reuse.
        Invoke("Disable", timeTilDestroy);
    }

    private void Disable()
    {
        gameObject.SetActive(false);
    }

    private void OnDisable()
    {
        // Clears the pending Disable so an old timer can't cut short the bullet's next use.
        CancelInvoke();
    }
}
