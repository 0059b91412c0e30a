using UnityEngine;
using System.Collections;

/// <summary>
/// Base class for player, enemies.  
/// 
/// Objects move along a circular path in a 2D plane, with a centre at Vector2(0,0).
/// </summary>
public abstract class BaseObject : MonoBehaviour
{
    [HideInInspector]
    public float SpeedMultiplier;
    /// <summary>
    /// Whether the object fires away from the centre rather than towards it.
    /// </summary>
    public bool faceOutwards;
    public float MaxStrafeVelocity = 0.13f;
    public float Radius = 1.5f;
    [HideInInspector]
    public float Angle = MathsUtils.HALFPI;
    private ObjectPooler bulletPool;
    public float bulletSpeed = 0.24f;

    private void Awake()
    {
        bulletPool = GameObject.FindGameObjectWithTag("Bullets").GetComponent<ObjectPooler>();
        transform.position = MathsUtils.GetCoordinateOnCircle(Vector2.zero, Radius, Angle);
        // Faces along the tangent of the circle, which is the perpendicular of the vector from the
        // centre.
        transform.rotation = MathsUtils.GetOrientationInDirectionOfMovement(MathsUtils.GetPerpendicular(transform.position));
    }

    protected virtual void Update()
    {
        // Moves by a fixed angle each frame, with no scaling by frame time. A negative
        // SpeedMultiplier strafes the other way and zero holds the object still.
        Angle -= SpeedMultiplier * MaxStrafeVelocity;
        transform.position = MathsUtils.GetCoordinateOnCircle(Vector2.zero, Radius, Angle);
        transform.rotation = MathsUtils.GetOrientationInDirectionOfMovement(MathsUtils.GetPerpendicular(transform.position));
    }

    /// <summary>
    /// Hit directly by a bullet, or run into something really hard?
    /// </summary>
    public abstract void HitByBullet();

    protected void DisableWhenDeathAnimationCompletes()
    {
        StartCoroutine("DisableAtEndOfFrame");
    }
    public void SafeDisable()
    {
        StartCoroutine("DisableAtEndOfFrame");
    }
    /// <summary>
    /// For safely disabling objects at the end of the frame so that they don't get lost between animations.
    /// </summary>
    private IEnumerator DisableAtEndOfFrame()
    {
        yield return new WaitForEndOfFrame();
        gameObject.SetActive(false);
    }

    public void Fire()
    {
        GameObject bullet = bulletPool.GetPooledObject();
        bullet.transform.position = transform.position;
        bullet.transform.rotation = transform.rotation;
        // The position is the vector from the centre, and negating it points at the centre. Bullet
        // normalises it, so its length does not matter.
        Vector2 dir = transform.position;
        if (!faceOutwards)
        {
            dir *= -1;
        }
        bullet.GetComponent<Bullet>().SetDirection(dir);
        bullet.GetComponent<Bullet>().SetSpeed(bulletSpeed);
        // Customised before activation, so the layer and colour are already set when the bullet
        // becomes active.
        CustomiseBullet(bullet);
        bullet.SetActive(true);
    }

    /// <summary>
    /// Lets each kind of object customise its bullets before they are fired.
    /// </summary>
	protected abstract void CustomiseBullet(GameObject bullet);
}
