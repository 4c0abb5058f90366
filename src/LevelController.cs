/*
 * Runs one round of the endless runner. It counts distance from Player.deltaSpeed, spawns maces,
 * saws, coin rows and random boosters on timers, and tracks coins and health. Hazards call
 * DamagePlayer and KnockPlayer through the static instance, coin pickups call AddCoin, and the
 * pause menu toggles the controls. Death comes from DamagePlayer draining HP or from falling below
 * y = -1 in Update. killPlayer then freezes the player, shows the game-over menu, saves and may
 * show an ad. SaveLevelProgress runs from killPlayer, Restart and LoadMenu but commits coins and
 * distance only the first time per scene load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelController : MonoBehaviour {

    /// <summary>
    /// Mace and PauseMenu reach the level through this static reference.
    /// </summary>
    public static LevelController instance;

    [Header("UI")]
    public GameObject player;
    public LayerMask groundLayer;
    public GameObject gameOverMenu;
    public GameObject pauseButton;
    public GameObject tapButton;
    public Text distanceText;
    public Text coinText;
    public GameObject coinDynamic;
    public GameObject coinKinematic;
    public GameObject gemKinematic;
    public GameObject macePrefab;
    public GameObject sawPrefab;
    public Image[] hearts;
    public Text gameOverCoinText;
    /// <summary>
    /// Seconds after a hit during which DamagePlayer ignores further damage.
    /// </summary>
    public float timePlayerInvulnerableSinceLastDmg;

    [Header("Boosters")]
    public GameObject[] boostersPickable;
    /// <summary>
    /// Bounds in seconds for the first booster. Random.Range with ints excludes the max, so 10 and
    /// 20 give 10 to 19.
    /// </summary>
    public int timeFirstBoosterMin;
    public int timeFirstBoosterMax;
    public int boosterCooldownMin;
    public int boosterCooldownMax;
    public int boosterActiveBaseTime;

    [Header("CoinsSpawnFirstFloor")]
    public bool isCoinsSpawnsOnFirstFloor;
    public float coinsOnFirstFloorSpawnRepeatRate;
    public int coinsOnFirstFloorAmountInOnePack;
    /// <summary>
    /// Percent chance per spawned item. It is compared against an int from 0 to 99, so 30 means 30
    /// of the 100 values give a gem.
    /// </summary>
    [Range(0, 100)]
    public float chanceGemInsteadOfCoinOnFirstFloor;


    [Header("CoinsSpawnSecondFloor")]
    public bool isCoinsSpawnsOnSecondFloor;
    public int coinsOnSecondFloorAmountInOnePack;
    [Range(0, 100)]
    public float chanceGemInsteadOfCoinOnSecondFloor;

    [HideInInspector] public bool isDoubleCoins;

    [HideInInspector] private Rigidbody2D playerRb2D;

    /// <summary>
    /// Starts at 3, the same count killPlayer removes from the hearts.
    /// </summary>
    private float playerHP = 3;
    private int coinsCollected = 0;
    private float distancePassed = 0;
    /// <summary>
    /// Time.timeSinceLevelLoad of the last hit that got through.
    /// </summary>
    private float timeSinceLastDmg = 0;
    private float boosterSpawnedTime = 0;
    private float boosterRandomedCooldown = 0;
    private bool boosterCanBeSpawned = true;
    /// <summary>
    /// Guards SaveLevelProgress, so a death followed by Restart or LoadMenu banks coins only once.
    /// </summary>
    private bool levelProgressSaved = false;

    private int coinsSpawnedOnFirstFloor = 0;
    [HideInInspector] public int coinsSpawnedOnSecondFloor = 0;
    [HideInInspector] public int coinsSpawnedByCloud = 0;

    /// <summary>
    /// If the menu's GameController is absent the level reloads the menu and stays disabled until
    /// it does; a second LevelController destroys itself so instance stays unique.
    /// </summary>
    private void Awake() {
      if(GameController.instance == null) {
        print("GameController.instance is null, loading Menu");
        SceneManager.LoadScene("Menu");
        enabled = false;
      }
      if(instance == null) {
        instance = this;
      } else if (instance != this) {
        Destroy(gameObject);
      }
    }

    void Start() {
        // Clears the shared gameOver and static pause flags left set by a previous round, since
        // spawning and distance stop while gameOver is true.
        GameController.instance.gameOver = false;
        AudioManager.instance.Stop("MenuTheme");
        AudioManager.instance.Play("Theme");
        AudioManager.instance.pitchReset("Theme");
        PauseMenu.gameIsPaused = false;
        levelProgressSaved = false;

        coinText.text = coinsCollected.ToString();

        // Mace from 1 s and then every 7 s, saw every 10 s. Both invokes keep firing after death,
        // but their methods do nothing once gameOver is set.
        InvokeRepeating("SpawnMace", 1, 7);
        InvokeRepeating("SpawnSaw", 1, 10);

        playerRb2D = player.GetComponent<Rigidbody2D>();

        // boosterSpawnedTime is still 0, so the first booster waits this many seconds after level
        // load.
        boosterRandomedCooldown = Random.Range(timeFirstBoosterMin, timeFirstBoosterMax);

        StartCoroutine(SpawnKinematicCoinsOnFirstFloor(coinsOnFirstFloorAmountInOnePack, coinsOnFirstFloorSpawnRepeatRate));

        if(GameController.instance.testing) {
            GameController.instance.ShowMovingTextOnScreen("test");
        }
    }

    private void Update() {
        // The gameOver check keeps killPlayer from running again on every later frame.
        if(player.transform.position.y < -1 && GameController.instance.gameOver == false) {
            killPlayer();
        }

        if(!GameController.instance.gameOver) {
            // deltaSpeed is animator speed times frame time, so distance grows faster as the
            // player speeds up. The text shows whole units.
            distancePassed += Player.deltaSpeed;
            distanceText.text = Mathf.Floor(distancePassed).ToString();
        }


        // Fires once the random cooldown has passed since the last booster. SpawnBoosterPickable
        // then resets both the timestamp and the cooldown.
        if (boosterCanBeSpawned && Time.timeSinceLevelLoad > boosterSpawnedTime + boosterRandomedCooldown) {
            SpawnBoosterPickable();
        }
    }

    public void Restart() {
        SaveLevelProgress();
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void LoadMenu() {
        SaveLevelProgress();
        SceneManager.LoadScene("Menu");
        // Restores time flow in case the menu was reached from the pause menu, which sets
        // timeScale to 0.
        Time.timeScale = 1f;
    }

    public void AddCoin(int amountToAdd = 1) {
        int multiplier = 1;
        if (isDoubleCoins) {
            multiplier = 2;
        }
        // With double coins active, a 1-coin pickup adds 2.
        amountToAdd *= multiplier;
        coinsCollected += amountToAdd;
        coinText.text = coinsCollected.ToString();

        AudioManager.instance.Play("CoinCollect");
    }

    void SpawnDynamicCoin() {
        Vector2 coinSpawnPoint = new Vector2(1, 5);
        // Each force component is an int from 200 to 499, so the coin always flies up and to the
        // right from (1, 5).
        Vector2 coinForce = new Vector2(Random.Range(200, 500), Random.Range(200, 500));
        GameObject newCoin = Instantiate(coinDynamic);
        newCoin.transform.position = coinSpawnPoint;
        newCoin.GetComponent<Rigidbody2D>().AddForce(coinForce);
    }

    public IEnumerator SpawnKinematicCoinsOnFirstFloor(int amount, float repeatRate) {
        // Both conditions are checked only after each wait, and the loop ends the first time it
        // wakes with the flag cleared or the game over.
        while(isCoinsSpawnsOnFirstFloor && GameController.instance.gameOver == false) {

            // Each pack starts 5 units inside the right camera edge, at height 0.
            Vector2 coinSpawnPoint = new Vector2(CameraController.outerRightPoint-5, 0);
            for (int i = 0; i < amount; i++) {
                if(i > 0) {
                    // The step happens even when the previous spot was skipped, so a rejected spot
                    // leaves a gap in the row.
                    coinSpawnPoint += Vector2.right * Random.Range(0.8f, 1.2f);
                }
                // Casts from the bottom of the coin sprite, so a hit within 2 units below means
                // there is ground under the coin.
                Vector2 raycastPos = coinSpawnPoint + Vector2.down * coinKinematic.GetComponent<SpriteRenderer>().bounds.size.y/2;
                if (Physics2D.Raycast(raycastPos, Vector3.down, 2, groundLayer)) { //checking if this pos is on ground
                    if (Physics2D.Raycast(coinSpawnPoint, Vector3.left, 0.5f, groundLayer)) { //if obstacle in front of them, skip this position
                        continue;
                    } else {
                        GameObject newCoin;
                        if(chanceGemInsteadOfCoinOnFirstFloor > Random.Range(0, 100)) {
                            newCoin = Instantiate(gemKinematic);
                        } else {
                            newCoin = Instantiate(coinKinematic);
                        }
                        newCoin.transform.position = coinSpawnPoint;
                        // Counted only in testing mode.
                        if(GameController.instance.testing) {
                            coinsSpawnedOnFirstFloor++;
                        }
                    }
                }
            }
            // WaitForSeconds follows scaled time, so spawning halts while paused.
            yield return new WaitForSeconds(repeatRate);
        }
    }

    void SpawnMace() {
        if(GameController.instance.gameOver == false) {
            Instantiate(macePrefab);
        }
    }

    void SpawnSaw() {
        if(GameController.instance.gameOver == false) {
            Instantiate(sawPrefab);
        }
    }

    void SpawnBoosterPickable() {
        if(GameController.instance.gameOver == false && boosterCanBeSpawned) {
            // Random.Range with an int max excludes it, so every index from 0 to Length-1 is
            // equally likely.
            int boosterIndex = Random.Range(0, boostersPickable.Length);
            Instantiate(boostersPickable[boosterIndex]);
            boosterSpawnedTime = Time.timeSinceLevelLoad;
            boosterRandomedCooldown = Random.Range(boosterCooldownMin, boosterCooldownMax);
        }
    }

    public void killPlayer() {
        disableControls();
        GameController.instance.gameOver = true;
        // Turning off simulation stops physics and collisions on the player, so no further hits or
        // falls register.
        playerRb2D.simulated = false;
        gameOverMenu.SetActive(true);
        // Clears up to three remaining hearts, whatever HP was left.
        RemoveHearts(3);
        AudioManager.instance.Stop("Theme");
        AudioManager.instance.Play("PlayerDeath");
        // The final true leaves the player sprite hidden after five flashes.
        StartCoroutine(FlashSprite(player.GetComponent<SpriteRenderer>(), 5, 0.1f, true, false));
        gameOverCoinText.text = coinsCollected.ToString();
        SaveLevelProgress();

        // Incremented before the ad check, which compares this count.
        GameController.instance.roundsPlayed += 1;

        if (GameController.instance.playerData.adFree == false) {
            // An ad shows on the first round after roundsDontShowAD free rounds, without checking
            // the cooldown, and on any later round once adCooldown is finished. With
            // roundsDontShowAD 2, round 3 shows an ad and later rounds need the cooldown. The
            // cooldown restarts only when an ad actually shows.
            if ((GameController.instance.roundsPlayed == GameController.instance.roundsDontShowAD + 1) || ((GameController.instance.roundsPlayed > GameController.instance.roundsDontShowAD) && (GameController.instance.adCooldown.IsFinished()))) {
                if (UnityEngine.Advertisements.Advertisement.IsReady()) {
                    UnityEngine.Advertisements.Advertisement.Show();
                    GameController.instance.adCooldown.Start();
                } else {
                    Debug.Log("Advertisement wasn't ready to be shown");
                }
            } else {
                Debug.Log("Advertisement cooldown");
            }
        }
    }

    public void DamagePlayer(float dmg) {
        // With a 1.5 s window and a hit at 10 s, hits before 11.5 s do nothing.
        if(Player.isInvulnerable == true || timeSinceLastDmg + timePlayerInvulnerableSinceLastDmg > Time.timeSinceLevelLoad) {
            return;
        }
        timeSinceLastDmg = Time.timeSinceLevelLoad;
        playerHP -= dmg;
        // On death killPlayer clears the hearts, so RemoveHearts here runs only for hits that
        // don't kill.
        if (playerHP <= 0) {
            killPlayer();
        } else {
            RemoveHearts(dmg);
            AudioManager.instance.Play("PlayerHurt");
            StartCoroutine(FlashSprite(player.GetComponent<SpriteRenderer>(), 5, 0.1f, false, false));
        }
    }

    public void RemoveHearts(float dmg) {
        // Walks back from the last heart and flashes out one enabled heart per damage point.
        // FlashImage disables each heart at the end.
        for(int i = hearts.Length-1; i >= 0; i--) {
            if (hearts[i].enabled) {
                StartCoroutine(FlashImage(hearts[i], false, 5, 0.1f, false));
                dmg -= 1;
                if (dmg <= 0) {
                    break;
                }
            }
        }
    }

    public void KnockPlayer(Vector2 knock, int forceMultiplicator = 150) {
        // Clearing velocity first makes the push the same whatever the player was doing. Only the
        // vertical part of knock is used.
        playerRb2D.velocity = Vector2.zero;
        if (knock.y > 0) {
            // Upward knocks are doubled: knock.y 0.5 with the default gives 0.5 × 300 = 150 force.
            forceMultiplicator *= 2;
        }
        playerRb2D.AddForce(new Vector2(0, knock.y* forceMultiplicator));
    }

    public IEnumerator FlashSprite(SpriteRenderer rend, int amount = 5, float waitTime = 0.1f, bool disableSprite = false, bool destroy = false) {
        // Each cycle hides and then shows for waitTime, so the defaults take 5 × 2 × 0.1 = 1 s of
        // scaled time.
        for(int i = 0; i < amount; i++) {
            rend.enabled = false;
            yield return new WaitForSeconds(waitTime);
            rend.enabled = true;
            yield return new WaitForSeconds(waitTime);
        }
        if (disableSprite) {
            rend.enabled = false;
        }
        if (destroy) {
            Destroy(rend.gameObject);
        }
    }

    public IEnumerator FlashImage(Image img, bool enabledAtEnd = false, int amount = 5, float waitTime = 0.1f, bool destroy = false) {
        for (int i = 0; i < amount; i++) {
            img.enabled = false;
            yield return new WaitForSeconds(waitTime);
            img.enabled = true;
            yield return new WaitForSeconds(waitTime);
        }
        
        // Heart images end disabled by default, and RemoveHearts relies on that to mark a lost
        // heart.
        img.enabled = enabledAtEnd;
        if (destroy) {
            Destroy(img.gameObject);
        }
    }

    public IEnumerator DefferedDestroy(GameObject obj, float seconds) {
        // Realtime wait, so the object is destroyed even while timeScale is 0.
        yield return new WaitForSecondsRealtime(seconds);
        Destroy(obj);
    }

    public void disableControls() {
      pauseButton.SetActive(false);
      tapButton.SetActive(false);
    }

    public void enableControls() {
      pauseButton.SetActive(true);
      tapButton.SetActive(true);
    }

    void SaveLevelProgress() {
        if(levelProgressSaved == false) {
            GameController.instance.playerData.coinsBank += coinsCollected;
            // Distance is truncated to whole units.
            GameController.instance.UpdateLevelRecord(1, (int)distancePassed);
            GameController.instance.SaveToDevice();
            levelProgressSaved = true;
        }
    }
}
