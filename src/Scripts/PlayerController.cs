/*
 * Drives the player: while Health is above zero, horizontal input sets SpeedMultiplier and Fire1
 * fires, then firing stays blocked until a delayed CanFire call; base.Update then applies the
 * movement. Enabling resets angle and health and starts with the collider and firing both off.
 * Each Health change is pushed to the first child's Animator.
 */
using UnityEngine;

public class PlayerController : BaseObject
{
	private bool godmode;
	public float fireInterval = 0.4f;
	private bool canFire = true;
	private int startingHealth = 3;

	public int Health { get; private set; }

	protected override void Update()
	{
		// Input Handling
		if (Health > 0)
		{
			SpeedMultiplier = Input.GetAxis("Horizontal");
			if (Input.GetButton("Fire1") && canFire)
			{
				Fire();
				canFire = false;
				// Holding Fire1 therefore fires at most once per fireInterval seconds, since only
				// CanFire reopens firing.
				Invoke("CanFire", fireInterval);
			}
		}
		else
		{
			SpeedMultiplier = 0;
		}

		// Deal with transform
		base.Update();
	}

	public void GodMode(bool gm)
	{
		godmode = gm;
	}

	private void OnEnable()
	{
		Angle = MathsUtils.HALFPI;
		collider2D.enabled = false;
		// For one second after enabling, contacts raise no OnTriggerEnter2D, so enemies can't kill
		// the player at once.
		Invoke("EnableCollider", 1);
		// A GodMode call only takes effect at the next enable.
		Health = godmode ? 999 : startingHealth;

		canFire = false;
		Invoke("CanFire", fireInterval);
	}

	private void EnableCollider()
	{
		collider2D.enabled = true;
	}

    private void OnTriggerEnter2D(Collider2D other)
	{
		if (other != null && other.gameObject.CompareTag("Enemy"))
	    {
			Health = 0;
			transform.GetChild(0).gameObject.GetComponent<Animator>().SetInteger("Health", Health);
		}
	}

	public void EnemyBreachedRadius()
	{
		Health = 0;
		transform.GetChild(0).gameObject.GetComponent<Animator>().SetInteger("Health", Health);
	}

	protected override void CustomiseBullet(GameObject bullet)
	{
		bullet.layer = LayerMask.NameToLayer("PlayerBullets");
		bullet.GetComponent<SpriteRenderer>().color = Color.white;
	}

	public override void HitByBullet()
	{
		Health--;
		transform.GetChild(0).gameObject.GetComponent<Animator>().SetInteger("Health", Health);
		transform.GetChild(0).gameObject.GetComponent<Animator>().SetTrigger("HitByBullet");
	}

	public void GameOver()
	{
		GameObject.FindGameObjectWithTag("GameController").GetComponent<Game>().GameOver();

		// Disable PlayerController when animation has finished.
		DisableWhenDeathAnimationCompletes();
	}

	private void CanFire()
	{
		canFire = true;
	}
}
