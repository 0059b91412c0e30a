/*
 * Moves one enemy around its circle: the base Update strafes it each frame, while coroutines step
 * Radius and Angle towards targets set from outside. SpeedMultiplier scales the strafing and every
 * radial or angular step, so zeroing it on a hit freezes the enemy. The collider's enabled flag
 * marks whether the enemy is alive, and EnemyDictator checks that flag. Repeated Invoke calls
 * drive the wobble and restore the temporary speed boosts.
 */
using UnityEngine;
using System.Collections;

public class EnemyController : BaseObject
{
    private float targetRadius;
    private float targetAngle;
    private float gameOverRadius = 1.2f;
    /// <summary>
    /// How quickly the enemy moves towards the player.
    /// </summary>
    private float radiusChangeSpeed = 0.01f;
    private float angleChangeSpeed = 0.01f;
    private float wobbleDir = 1;
    private float wobbleAmount = 0.7f;

    void Start()
    {
        SpeedMultiplier = 1;
        targetAngle = Angle;
    }

    protected override void Update()
    {
        // Shifts the target at the same rate as Angle, so a pending angle target keeps its offset
        // while the formation strafes.
        targetAngle -= SpeedMultiplier * MaxStrafeVelocity;
        base.Update();
    }

    private void OnEnable()
    {
        // A hit disables the collider, so a reused enemy must turn it back on to be hittable and
        // counted as alive.
        collider2D.enabled = true;
        //For issue #28:
        radiusChangeSpeed = 0.08f;
        // The radial speed stays at 0.08 for three seconds after activation, then drops back to
        // 0.01.
        Invoke("ResetRadiusChangeSpeed", 3.0f);
    }

    private void OnDisable()
    {
        CancelInvoke("PartFileWobble");
    }

    public void AngleSpeedBoost(float time)
    {
        angleChangeSpeed = 0.02f;
        Invoke("ResetAngleChangeSpeed", time);
    }

    private void ResetAngleChangeSpeed()
    {
        angleChangeSpeed = 0.01f;
    }

    private void ResetRadiusChangeSpeed()
    {
        radiusChangeSpeed = 0.01f;
    }

    protected override void CustomiseBullet(GameObject bullet)
    {
        bullet.layer = LayerMask.NameToLayer("EnemyBullets");
        bullet.GetComponent<SpriteRenderer>().color = Color.red;
    }

    public override void HitByBullet()
    {
        collider2D.enabled = false;
        // With a multiplier of zero, strafing stops and any running radius or angle coroutine
        // moves by zero each frame.
        SpeedMultiplier = 0;
        targetRadius = Radius;
        GetComponent<Animator>().SetTrigger("HitByBullet");
        GameObject.FindGameObjectWithTag("GameController")
            .GetComponent<Game>().AddScore(10);
        GameObject.FindGameObjectWithTag("GameController")
            .GetComponent<EnemyDictator>().EnemyKilled();
        CancelInvoke("PartFileWobble");
    }

    public void ReverseStrafeDirection()
    {
        SpeedMultiplier *= -1;
    }

    public void ChangeRadius(float amount)
    {
        // Subtracting means a positive amount moves the enemy inwards. Each call starts another
        // coroutine.
        targetRadius -= amount;
        StartCoroutine("MoveToTargetRadius");
    }

    public void NewTargetRadius(float target)
    {
        targetRadius = target;
        StartCoroutine("MoveToTargetRadius");
    }

    public void NewTargetAngle(float target)
    {
        targetAngle = target;
        StartCoroutine("MoveToTargetAngle");
    }

    private IEnumerator MoveToTargetAngle()
    {
        if (targetAngle < Angle) //Movement towards the player is negative
        {
            while (targetAngle < Angle)
            {
                // Abs makes the comparison with the target pick the direction, not the strafe
                // sign. For example, 0.01 × |−1.8| gives 0.018 radians per frame.
                Angle -= angleChangeSpeed * Mathf.Abs(SpeedMultiplier);
                yield return null;
            }
        }
        else
        {
            while (targetAngle >= Angle)
            {
                Angle += angleChangeSpeed * Mathf.Abs(SpeedMultiplier);
                yield return null;
            }
        }
    }

    private IEnumerator MoveToTargetRadius()
    {
        if (targetRadius < Radius) //Movement towards the player is negative
        {
            while (targetRadius < Radius)
            {
                Radius -= radiusChangeSpeed * Mathf.Abs(SpeedMultiplier);
                // Once the enemy falls below 1.2, the player is told and the coroutine stops.
                if (Radius < gameOverRadius)
                {
                    GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>()
                        .EnemyBreachedRadius();
                    break;
                }
                yield return null;
            }
        }
        else
        {
            while (targetRadius >= Radius)
            {
                Radius += radiusChangeSpeed * Mathf.Abs(SpeedMultiplier);
                yield return null;
            }
        }
    }

    public void FileWobble(float wobAmount, float wobbleInterval, float delay)
    {
        wobbleAmount = wobAmount;
        // The first wobble comes after delay and then repeats every wobbleInterval seconds until
        // it is cancelled.
        InvokeRepeating("PartFileWobble", delay, wobbleInterval);
    }

    private void PartFileWobble()
    {
        // The sign alternates on each call: with 0.5 and a multiplier of 1, the target moves +0.5,
        // then −0.5, and so oscillates around where it started.
        targetRadius += wobbleAmount * wobbleDir * Mathf.Abs(SpeedMultiplier);
        wobbleDir *= -1;
        StartCoroutine("MoveToTargetRadius");
    }

    public void EndFileWobble()
    {
        CancelInvoke("PartFileWobble");
    }
}
