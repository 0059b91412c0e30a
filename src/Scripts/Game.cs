/*
 * Runs the screen flow: a main menu, then play, then a win or game-over screen. Each screen waits
 * for button input before calling GameStart, which shows the player, the Earth sprite and the
 * score and asks EnemyDictator to spawn enemies. Win and GameOver both deactivate every pooled
 * bullet and stop the dictator before showing their results. Enemies add to the score through
 * AddScore during play.
 */
using UnityEngine;
using System.Collections;
using System;

public class Game : MonoBehaviour
{
	private GameObject mainMenu;
	private GameObject gameOver;
	private GUIText gameOverScoreText;
	private GUIText gameOverTooltip;
	private GUIText scoreText;
	private SpriteRenderer earth;

	public GameObject playerShip;
    private GameObject player;
	private EnemyDictator enemyDictator;
    private int score;

	void Start ()
	{
		// Seeds Unity's random generator from the clock's ticks, cast to int, so each run gets a
		// different seed.
		UnityEngine.Random.seed = (int)DateTime.Now.Ticks;
		enemyDictator = gameObject.GetComponent<EnemyDictator>();
		// The player is created once and then reused across rounds by switching it on and off.
		player = (GameObject)Instantiate(playerShip);
		player.SetActive(false);
		earth = GameObject.FindGameObjectWithTag("Earth").GetComponent<SpriteRenderer>();
		earth.enabled = false;
		mainMenu = GameObject.FindGameObjectWithTag("MainMenu");
		mainMenu.SetActive(false);
		gameOver = GameObject.FindGameObjectWithTag("GameOver");
		gameOverScoreText = GameObject.FindGameObjectWithTag("GameOverScore").GetComponent<GUIText>();
		gameOverTooltip = GameObject.FindGameObjectWithTag("GameOverTooltip").GetComponent<GUIText>();
		gameOver.SetActive(false);
		// The first GUIText found on this object or its children serves as the score display.
		scoreText = GetComponentInChildren<GUIText>();
		scoreText.enabled = false;

		ShowMainMenu();
	}

	public void AddScore(int amount)
	{
		score += amount;
		scoreText.text = "Score: " + score;
	}

	private void ShowMainMenu()
	{
		mainMenu.SetActive(true);
		StartCoroutine("WaitForPlayerInputToStart");
	}

	private IEnumerator WaitForPlayerInputToStart()
	{
		// GetButton is polled each frame, so a button already held down also starts the game.
		while (!Input.GetButton("Fire1"))
		{
			yield return null;
		}
		mainMenu.SetActive(false);
		GameStart(false);
	}

    public void Win()
    {
        earth.enabled = false;
        GameObject.FindGameObjectWithTag("Bullets").GetComponent<ObjectPooler>().SafeDisableAll();
        enemyDictator.GameOver();
        scoreText.enabled = false;
        player.SetActive(false);
        ShowGameWinScreen();
    }

    private void ShowGameWinScreen()
    {
        gameOver.SetActive(true);
        // Each remaining point of Health is worth 100; for example, 3 gives 300, which is added to
        // the kill score in the total.
        int shieldScore = player.GetComponent<PlayerController>().Health * 100;
        gameOverScoreText.text = "Amazing!  Your  score  was  \n\n" +
            "Enemies  killed: " + score + "\nShields  remaining:  " + shieldScore +
            "\n\nTotal:  " + (score + shieldScore);
        gameOverScoreText.alignment = TextAlignment.Left;                                                                                      
        StartCoroutine("WaitForPlayerInputToContinue");
    }

	public void GameOver ()
	{
		earth.enabled = false;
        GameObject.FindGameObjectWithTag("Bullets").GetComponent<ObjectPooler>().SafeDisableAll();
		enemyDictator.GameOver();
		scoreText.enabled = false;
        ShowGameOverScreen();
	}

	private void ShowGameOverScreen()
	{
		gameOver.SetActive(true);
		gameOverScoreText.text = "Too  bad.  Your  score  was  " + score;
		gameOverScoreText.alignment = TextAlignment.Center;
		StartCoroutine("WaitForPlayerInputToContinue");
	}

	private IEnumerator WaitForPlayerInputToContinue()
	{
		gameOverTooltip.enabled = false;
		// Input is not read for two seconds, so a button held at the moment the round ends can't
		// restart the game straight away.
		yield return new WaitForSeconds(2);
		gameOverTooltip.text = "Hit  space  to  try  again\n(or  hit  g  to  enable  god  mode)";
		gameOverTooltip.enabled = true;
		while (!Input.GetButton("Fire1") && !Input.GetButton("Fire2"))
		{
			yield return null;
		}
		gameOver.SetActive(false);
		// God mode is on only if Fire2 is down when the wait ends.
		GameStart(Input.GetButton("Fire2"));
	}

	private void GameStart(bool godmode)
	{
		earth.enabled = true;
		player.GetComponent<PlayerController>().GodMode(godmode);
		player.SetActive(true);
		player.transform.GetChild(0).gameObject.SetActive(true);
		enemyDictator.GameStart();
		// The score resets on every start, so the win and game-over screens show only the last
		// round.
		score = 0;
		scoreText.text = "Score: " + 0;
		scoreText.enabled = true;
	}
}
