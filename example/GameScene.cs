/*
 * Creates every scene object the game's scripts look up, sets which layers collide, and then
 * switches on the scene's roots. Make leaves each root inactive, so the components added and
 * fields set afterwards are all in place before the object first becomes active, which is when the
 * engine sends Awake and OnEnable. Children stay active themselves and turn on with their root.
 * The bullet, enemy and player objects are never switched on here; they are only handed by
 * reference to the poolers, the enemy dictator and the game.
 */
using UnityEngine;

/// <summary>
/// Builds the scene that the scripts expect, as Unity would load it: each object is configured before it first becomes active.
/// </summary>
public static class GameScene
{
    public static void Build()
    {
        Engine.NewScene();
        int playerLayer = LayerMask.NameToLayer("Player");
        int enemyLayer = LayerMask.NameToLayer("Enemies");
        int playerBullets = LayerMask.NameToLayer("PlayerBullets");
        int enemyBullets = LayerMask.NameToLayer("EnemyBullets");
        //Player bullets meet only enemies, enemy bullets only the ship.
        foreach (int layer in new[] { 0, playerLayer, enemyLayer, playerBullets, enemyBullets })
        {
            // Layer 0 and both bullet layers are in the list too, so player bullets also ignore
            // the default layer and one another; the pair of bullet layers is ignored twice, once
            // from each side.
            if (layer != enemyLayer)
            {
                Physics2D.IgnoreLayerCollision(playerBullets, layer);
            }
            if (layer != playerLayer)
            {
                Physics2D.IgnoreLayerCollision(enemyBullets, layer);
            }
        }

        var bullet = Make("Bullet", "Untagged");
        bullet.layer = playerBullets;
        bullet.AddComponent<Bullet>();
        bullet.AddComponent<SpriteRenderer>();
        bullet.AddComponent<CircleCollider2D>().radius = 0.05f;

        var enemy = Make("Enemy", "Enemy");
        enemy.layer = enemyLayer;
        enemy.AddComponent<EnemyController>();
        // A bullet's radius of 0.05 plus this 0.15 means a bullet hits an enemy once their centres
        // are less than 0.2 units apart.
        enemy.AddComponent<CircleCollider2D>().radius = 0.15f;
        // Setting the HitByBullet trigger starts a clip that sends SafeDisable to this enemy
        // object half a second later.
        enemy.AddComponent<Animator>().AddClip("HitByBullet", "SafeDisable", 0.5f);
        enemy.AddComponent<SpriteRenderer>().color = new Color(0, 1, 0);

        var playerShip = Make("Player", "Player");
        playerShip.layer = playerLayer;
        playerShip.AddComponent<PlayerController>().faceOutwards = true;
        playerShip.AddComponent<CircleCollider2D>().radius = 0.15f;
        playerShip.AddComponent<SpriteRenderer>();
        var ship = Make("Ship", "Untagged", playerShip);
        // When the Health parameter drops below 1, this animator sends InterfaceGameOver to the
        // Ship's components one second later, which is where PlayerAnimatorInterface receives it.
        ship.AddComponent<Animator>().AddClip("Health", 1, "InterfaceGameOver", 1);
        ship.AddComponent<PlayerAnimatorInterface>();

        var bullets = Make("Bullets", "Bullets");
        bullets.AddComponent<ObjectPooler>().pooledObject = bullet;
        var enemies = Make("Enemies", "Enemies");
        enemies.AddComponent<ObjectPooler>().pooledObject = enemy;
        var gameController = Make("GameController", "GameController");
        gameController.AddComponent<Game>().playerShip = playerShip;
        gameController.AddComponent<EnemyDictator>().enemy1 = enemy;
        Make("Score", "Untagged", gameController).AddComponent<GUIText>();
        var earth = Make("Earth", "Earth");
        earth.AddComponent<SpriteRenderer>().color = new Color(0.2f, 0.4f, 1);
        var mainMenu = Make("MainMenu", "MainMenu");
        mainMenu.AddComponent<GUIText>().text = "Hit  space  to  start\n(hold  it  to  fire,  steer  with  the  arrows)";
        var gameOver = Make("GameOver", "GameOver");
        Make("GameOverScore", "GameOverScore", gameOver).AddComponent<GUIText>();
        Make("GameOverTooltip", "GameOverTooltip", gameOver).AddComponent<GUIText>();
        var camera = Make("Main Camera", "MainCamera");
        camera.AddComponent<ScreenCapture>();

        foreach (var loaded in new[] { bullets, enemies, gameController, earth, mainMenu, gameOver, camera })
        {
            loaded.SetActive(true);
        }
    }

    /// <summary>
    /// A new object, inactive until the scene is loaded, or a child of one.
    /// </summary>
    private static GameObject Make(string name, string tag, GameObject parent = null)
    {
        var made = new GameObject(name) { tag = tag };
        if (parent == null)
        {
            made.SetActive(false);
        }
        else
        {
            made.transform.parent = parent.transform;
        }
        return made;
    }
}
