using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BigGustave;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the scene that the example builds, frame by frame. Each test starts on a fresh scene at the main menu.
/// </summary>
public class GameTests
{
    private readonly StringWriter log = new StringWriter();

    public GameTests()
    {
        Console.SetOut(log);
        GameScene.Build();
        Run(1);
    }

    private static void Run(int frames, params string[] input)
    {
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame(input);
        }
    }

    private static void StartGame(string button = "Fire1")
    {
        Run(1, button);
        Run(1);
    }

    private static GameObject Tagged(string tag) => GameObject.FindGameObjectWithTag(tag);

    private static T Field<T>(object owner, string name) =>
        (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);

    private static PlayerController Player => Tagged("Player")?.GetComponent<PlayerController>();

    private static EnemyDictator Dictator => Tagged("GameController").GetComponent<EnemyDictator>();

    private static List<GameObject> Pool(string tag) => Field<List<GameObject>>(Tagged(tag).GetComponent<ObjectPooler>(), "pool");

    private static int Formation => Field<int>(Dictator, "formationCount");

    private static List<List<GameObject>> Files => Field<List<List<GameObject>>>(Dictator, "enemies");

    private static List<EnemyController> LiveEnemies =>
        Pool("Enemies").Where(enemy => enemy.activeInHierarchy && enemy.collider2D.enabled).Select(enemy => enemy.GetComponent<EnemyController>()).ToList();

    private static string Shown(string tag)
    {
        var text = Tagged(tag)?.GetComponent<GUIText>();
        return text != null && text.enabled ? text.text : null;
    }

    private static string Score
    {
        get
        {
            var text = Tagged("GameController").GetComponentInChildren<GUIText>();
            return text.enabled ? text.text : null;
        }
    }

    /// <summary>
    /// Holds an enemy still, straight above Earth, in the ship's line of fire.
    /// </summary>
    private static EnemyController Park(float radius)
    {
        var enemy = LiveEnemies[0];
        enemy.SpeedMultiplier = 0;
        enemy.Angle = Mathf.PI / 2;
        enemy.Radius = radius;
        return enemy;
    }

    /// <summary>
    /// Kills every second live enemy first, so that the survivors stay spread across the files.
    /// </summary>
    private static void Kill(int count)
    {
        var live = LiveEnemies;
        foreach (var enemy in live.Where((enemy, i) => i % 2 == 1).Concat(live.Where((enemy, i) => i % 2 == 0)).Take(count))
        {
            enemy.HitByBullet();
        }
    }

    [Fact]
    public void FireAtTheMainMenuStartsAGame()
    {
        Assert.False(Tagged("Earth").GetComponent<SpriteRenderer>().enabled);
        Assert.Null(Score);
        Assert.Null(Tagged("GameOver"));
        Assert.StartsWith("Hit  space  to  start", Shown("MainMenu"));

        Run(1, "Fire1");
        Assert.Null(Tagged("MainMenu"));
        Assert.True(Tagged("Earth").GetComponent<SpriteRenderer>().enabled);
        Assert.Equal(0, Player.transform.position.x, 4);
        Assert.Equal(1.5, Player.transform.position.y, 4);
        Assert.Equal(55, LiveEnemies.Count);
        Assert.Equal("Score: 0", Score);
    }

    [Fact]
    public void TheHorizontalAxisMovesTheShipRoundItsOrbitFacingAlongIt()
    {
        StartGame();
        Run(10, "Horizontal=1");
        double angle = Math.PI / 2 - 10 * 0.13;
        var ship = Player.transform;
        Assert.Equal(1.5 * Math.Cos(angle), ship.position.x, 3);
        Assert.Equal(1.5 * Math.Sin(angle), ship.position.y, 3);
        //Facing along the orbit: a quarter turn clockwise from straight out.
        Assert.Equal(Math.Sin((angle - Math.PI / 2) / 2), ship.rotation.z, 3);
        Assert.Equal(Math.Cos((angle - Math.PI / 2) / 2), ship.rotation.w, 3);
    }

    [Fact]
    public void FireShootsWhiteBulletsOutwardsAtMostOncePerFireInterval()
    {
        Run(1, "Fire1");
        var ship = Player.transform;
        var shots = new List<(int frame, GameObject bullet, float height)>();
        for (int frame = 1; frame <= 60; frame++)
        {
            Run(1, "Fire1");
            var shot = Pool("Bullets").FirstOrDefault(bullet => bullet.activeInHierarchy && bullet.transform.position.Equals(ship.position));
            if (shot != null)
            {
                shots.Add((frame, shot, shot.transform.position.y));
            }
        }
        Assert.Equal(2, shots.Count);
        Assert.InRange(shots[0].frame, 24, 26);
        Assert.InRange(shots[1].frame - shots[0].frame, 24, 26);
        var (_, first, startHeight) = shots[0];
        Assert.Equal(LayerMask.NameToLayer("PlayerBullets"), first.layer);
        Assert.Equal(Color.white, first.GetComponent<SpriteRenderer>().color);
        Assert.Equal(startHeight + 0.24f * (60 - shots[0].frame), first.transform.position.y, 3);
    }

    [Fact]
    public void ABulletFliesStraightForThreeSecondsAndLogsWhatIsNotABaseObject()
    {
        var rock = new GameObject("Rock") { layer = LayerMask.NameToLayer("Enemies") };
        rock.transform.position = new Vector3(2, 0);
        rock.AddComponent<CircleCollider2D>().radius = 0.1f;
        var bullet = Tagged("Bullets").GetComponent<ObjectPooler>().GetPooledObject();
        bullet.GetComponent<Bullet>().SetDirection(new Vector2(1, 0));
        bullet.SetActive(true);

        Run(20);
        Assert.Contains("Error: Bullet hit something that isn't a BaseObject.", log.ToString());
        Assert.Equal(20 * 0.24, bullet.transform.position.x, 3);
        Assert.Equal(0, bullet.transform.position.y);
        Run(150);
        Assert.True(bullet.activeInHierarchy);
        Run(20);
        Assert.False(bullet.activeInHierarchy);
    }

    [Fact]
    public void TheDictatorBringsTheEnemiesInFiresReversesAdvancesAndChangesFormation()
    {
        StartGame();
        Player.CancelInvoke("EnableCollider");
        var enemy = LiveEnemies[0];
        Run(60);
        Assert.True(enemy.Radius < 10);
        var shot = Pool("Bullets").Single(bullet => bullet.activeInHierarchy);
        Assert.Equal(LayerMask.NameToLayer("EnemyBullets"), shot.layer);
        Assert.Equal(Color.red, shot.GetComponent<SpriteRenderer>().color);
        Vector2 from = shot.transform.position;
        Run(1);
        Vector2 to = shot.transform.position;
        Assert.Equal(from.x / from.y, to.x / to.y, 3);
        Assert.True(Math.Abs(to.y) < Math.Abs(from.y));

        Assert.Equal(1, enemy.SpeedMultiplier);
        Run(7 * 60);
        Assert.Equal(-1, enemy.SpeedMultiplier);
        Assert.InRange(enemy.Radius, 4.5f, 4.7f);
        Assert.DoesNotContain("Time to change!", log.ToString());
        Run(9 * 60);
        Assert.Contains("Time to change!", log.ToString());
    }

    [Fact]
    public void FormationsChangeAfterSixteenKillsOrInTimeEndingTheOldOneFirst()
    {
        StartGame();
        Player.CancelInvoke("EnableCollider");
        //Each live enemy's strafe direction, turned round on every second file.
        Func<int> twists = () => Files.SelectMany((file, i) => file.Where(enemy => enemy.collider2D.enabled)
            .Select(enemy => Math.Sign(enemy.GetComponent<EnemyController>().SpeedMultiplier) * (i % 2 == 0 ? -1 : 1))).Distinct().Count();
        Assert.Equal(2, twists());
        foreach (int formation in new[] { 1, 2, 3 })
        {
            Kill(16);
            Run(121);
            Assert.Equal(formation, Formation);
            Assert.Equal(formation == 2 ? 1 : 2, twists());
        }
        Run(13 * 60);
        Assert.Equal(3, Formation);
        Run(4 * 60);
        Assert.Equal(0, Formation);
    }

    [Fact]
    public void EnemiesSpeedUpAsKillsPassAThresholdThatHalves()
    {
        StartGame();
        Player.CancelInvoke("EnableCollider");
        foreach (var (kills, speed) in new[] { (27, 1.8), (12, 1.8), (1, 2.6), (6, 3.4), (3, 4.2), (3, 5.4), (1, 7.0), (1, 9.0) })
        {
            Kill(kills);
            Run(121);
            Assert.All(LiveEnemies, enemy => Assert.Equal(speed, Math.Abs(enemy.SpeedMultiplier), 3));
        }
    }

    [Fact]
    public void SurvivorsAreReshuffledIntoAFullRectangleAsTheyFall()
    {
        Dictator.changeInterval = 1;
        StartGame();
        Player.CancelInvoke("EnableCollider");
        Dictator.CancelInvoke("Advance");
        Run(10);
        //Surround and Classic reshuffle: the first, fourth, fifth and eighth changes.
        foreach (var (kills, changes, files, ranks) in new[] { (33, 1, 4, 7), (6, 3, 4, 5), (6, 1, 4, 3), (5, 3, 4, 2) })
        {
            Kill(kills);
            int formation = (Formation + changes) % 4;
            for (int frame = 0; Formation != formation; frame++)
            {
                Assert.True(frame < 15 * 60);
                Run(1);
            }
            Run(1);
            Assert.Equal(files, Files.Count);
            Assert.All(Files, file => Assert.Equal(ranks, file.Count));
            Assert.Equal(LiveEnemies.Count, Files.Sum(file => file.Count(enemy => enemy.collider2D.enabled)));
        }
    }

    [Fact]
    public void APlayerBulletMakesAnEnemyExplodeAndVanishAndScores()
    {
        StartGame();
        var enemy = Park(3);
        Run(40, "Fire1");
        Assert.False(enemy.collider2D.enabled);
        Assert.True(enemy.gameObject.activeInHierarchy);
        Assert.Equal("Score: 10", Score);
        Assert.Equal(54, Field<int>(Dictator, "aliveEnemyCount"));
        Run(30);
        Assert.False(enemy.gameObject.activeInHierarchy);
    }

    [Fact]
    public void KillingTheLastEnemyShowsTheWinScreen()
    {
        StartGame();
        Kill(55);
        Run(1);
        Assert.Equal("Amazing!  Your  score  was  \n\nEnemies  killed: 550\nShields  remaining:  300\n\nTotal:  850", Shown("GameOverScore"));
        Assert.Null(Player);
        Assert.Empty(LiveEnemies);
    }

    [Fact]
    public void EnemyBulletsTakeShieldsUntilTheShipIsDestroyed()
    {
        StartGame();
        Dictator.CancelInvoke("Fire");
        var enemy = Park(3);
        var ship = Player;
        Run(60);
        enemy.Fire();
        Run(10);
        Assert.Equal(2, ship.Health);
        enemy.Fire();
        Run(10);
        enemy.Fire();
        Run(10);
        Assert.Equal(0, ship.Health);
        Assert.Null(Shown("GameOverScore"));

        Run(60);
        Assert.Equal("Too  bad.  Your  score  was  0", Shown("GameOverScore"));
        Assert.Null(Player);
        Assert.DoesNotContain(Pool("Enemies").Concat(Pool("Bullets")), found => found.activeInHierarchy);
    }

    [Fact]
    public void AnEnemyTouchingTheShipEndsTheGame()
    {
        StartGame();
        Run(70);
        Park(1.5f);
        Run(2);
        Assert.Equal(0, Player.Health);
        Run(60);
        Assert.Equal("Too  bad.  Your  score  was  0", Shown("GameOverScore"));
    }

    [Fact]
    public void AnEnemyInsideTheGameOverRadiusEndsTheGame()
    {
        StartGame();
        var enemy = LiveEnemies[0];
        enemy.Radius = 1.25f;
        enemy.NewTargetRadius(1);
        Assert.Equal(0, Player.Health);
        Run(61);
        Assert.Equal("Too  bad.  Your  score  was  0", Shown("GameOverScore"));
    }

    [Fact]
    public void AfterTheEndFireTriesAgainAndFire2InGodMode()
    {
        StartGame();
        Kill(1);
        Run(70);
        Park(1.5f);
        Run(65);
        Assert.Equal("Too  bad.  Your  score  was  10", Shown("GameOverScore"));
        Assert.Null(Shown("GameOverTooltip"));
        Run(125);
        Assert.Equal("Hit  space  to  try  again\n(or  hit  g  to  enable  god  mode)", Shown("GameOverTooltip"));

        StartGame("Fire2");
        Assert.Equal(999, Player.Health);
        Assert.Equal("Score: 0", Score);
        Run(70);
        Park(1.5f);
        Run(65);
        Assert.Equal("Too  bad.  Your  score  was  0", Shown("GameOverScore"));
        Run(121);
        StartGame("Fire1");
        Assert.Equal(3, Player.Health);
    }

    [Fact]
    public void APoolHandsOutInactiveObjectsGrowsWhenAllAreInUseOrGivesNull()
    {
        var pooler = Tagged("Bullets").GetComponent<ObjectPooler>();
        var pool = Pool("Bullets");
        for (int i = 0; i < 20; i++)
        {
            var bullet = pooler.GetPooledObject();
            Assert.False(bullet.activeInHierarchy);
            bullet.SetActive(true);
        }
        var grown = pooler.GetPooledObject();
        Assert.Equal(40, pool.Count);
        Assert.Same(pool[20], grown);
        pool.ForEach(bullet => bullet.SetActive(true));
        pooler.willGrow = false;
        Assert.Null(pooler.GetPooledObject());

        pooler.SafeDisableAll();
        Assert.True(pool[0].activeInHierarchy);
        Run(1);
        Assert.DoesNotContain(pool, bullet => bullet.activeInHierarchy);
    }

    [Fact]
    public void ScreenshotSavesThePngOfTheScreenAsRecordingDoesEveryInterval()
    {
        Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
        GameScene.Build();
        Run(1, "Screenshot");
        var shot = Png.Open(Directory.GetFiles("ScreenCaptures", "0.png", SearchOption.AllDirectories).Single());
        Assert.Equal((Screen.width, Screen.height), (shot.Width, shot.Height));
        Run(89);
        Assert.Single(Directory.GetFiles("ScreenCaptures", "*.png", SearchOption.AllDirectories));
        Run(2);
        Assert.Equal(2, Directory.GetFiles("ScreenCaptures", "*.png", SearchOption.AllDirectories).Length);
    }

    [Fact]
    public void MathsUtilsAndPopulateArePublicCalls()
    {
        Vector3 point = MathsUtils.GetCoordinateOnCircle(new Vector2(1, 1), 2, Mathf.PI / 2);
        Assert.Equal(1, point.x, 5);
        Assert.Equal(3, point.y, 5);
        Vector2 perpendicular = MathsUtils.GetPerpendicular(new Vector2(1, 2));
        Assert.Equal((2f, -1f), (perpendicular.x, perpendicular.y));
        Quaternion facing = MathsUtils.GetOrientationInDirectionOfMovement(new Vector2(0, 1));
        Assert.Equal(Math.Sin(Math.PI / 4), facing.z, 5);
        Assert.Equal(Math.Cos(Math.PI / 4), facing.w, 5);
        var list = new List<int>();
        list.Populate(7, 3);
        Assert.Equal(new[] { 7, 7, 7 }, list);
    }
}
