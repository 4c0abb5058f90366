/*
 * Drives the game scene by scene under xunit, with simulated time, named button clicks and checks
 * on what is on screen. The constructor runs before every test. It points persistent data at a new
 * temporary folder, resets the static advertisement, store and push-notification state, and only
 * then starts the scenes. Each test then moves time forward with Program.Wait, presses buttons by
 * GameObject name with Program.Click and reads visible objects through Program.Shown. Tests share
 * static state such as Player flags and GameController.instance, so the assembly turns off
 * parallel runs.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One test a job, then the rules they rest on; each starts the scenes as the start program does.
public class JobTests {

    public JobTests() {
        // A random folder per test means no playerData.json exists until the game or the test
        // writes one, so saves from earlier tests cannot leak in.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Advertisement.ready = true;
        Advertisement.result = ShowResult.Finished;
        Advertisement.shown = 0;
        Store.AnswerPaidForTesting(false);
        OneSignal.initialized = false;
        // Called last so the first scene starts with the reset ad, store and notification state
        // already in place.
        Scenes.Start();
    }

    static void Wait(float seconds) => Program.Wait(seconds);
    /// <summary>
    /// 1.1 seconds is just past the logo-to-menu switch, which the first test pins between 0.9 and
    /// 1.1 seconds.
    /// </summary>
    static void ToMenu() => Wait(1.1f);
    static string Scene => SceneManager.GetActiveScene().name;
    static PlayerData Data => GameController.instance.playerData;
    static T Find<T>() where T : Component => Object.FindObjectOfType<T>();
    static bool Shows(string button) => Program.Shown<Button>().Any(b => b.gameObject.name == button);
    /// <summary>
    /// Uses First, so it throws if no shown Text has that name rather than returning an empty
    /// string.
    /// </summary>
    static string Text(string name) => Program.Shown<Text>().First(t => t.gameObject.name == name).text;
    static int Sprites(string name) => Program.Shown<SpriteRenderer>().Count(s => s.gameObject.name == name);
    static AudioSource Sound(string name) => AudioManager.instance.sounds.First(s => s.name == name).source;
    static string SavePath => Path.Combine(Application.persistentDataPath, "playerData.json");
    /// <summary>
    /// Reads the file again on every call, so it checks what reached disk, not the in-memory Data.
    /// </summary>
    static PlayerData Saved() => JsonUtility.FromJson<PlayerData>(File.ReadAllText(SavePath));

    static LevelController Play() {
        ToMenu();
        Program.Click("play");
        return LevelController.instance;
    }

    [Fact]
    public void LogoOpensMenuAfterAboutASecond() {
        // Checking at 0.9 seconds and again at 1.1 seconds brackets the moment the menu loads.
        Wait(0.9f);
        Assert.Equal("Logo", Scene);
        Wait(0.2f);
        Assert.Equal("Menu", Scene);
    }

    [Fact]
    public void MenuShowsProgressPlaysThemeAndQuitEnds() {
        File.WriteAllText(SavePath, JsonUtility.ToJson(new PlayerData { coinsBank = 7, distanceRecordLevel_1 = 42 }));
        var output = new StringWriter();
        System.Console.SetOut(output);
        // The play command comes after quit, so the Level_1 check below proves that input stops
        // being read once quit is handled.
        System.Console.SetIn(new StringReader("wait 1.1\nquit\nplay\n"));
        Program.Main();
        Assert.Contains("coins: 7 | record: Best result: 42m", output.ToString());
        Assert.DoesNotContain("Level_1", output.ToString());
        Assert.True(Sound("MenuTheme").isPlaying);
    }

    [Fact]
    public void WatchedVideoAddsRewardSavesAndReturnsToMenu() {
        ToMenu();
        Program.Click("freecoins");
        Assert.False(Shows("play"));
        Program.Click("watch");
        Assert.Equal("50", Text("coins"));
        Assert.Equal(1, Saved().freeCoinsButtonClicksToday);
        Assert.Equal(50, Saved().coinsBank);
    }

    [Fact]
    public void FreeCoinsNeedUsesLeftTodayAndAReadyVideoAndOnlyAFinishedOnePays() {
        // The stored day is old, so the test expects yesterday's three uses not to hide the
        // button.
        File.WriteAllText(SavePath, JsonUtility.ToJson(new PlayerData { freeCoinsButtonClicksToday = 3, freeCoinsDay = "2000-01-01" }));
        ToMenu();
        Assert.True(Shows("freecoins"));
        // Three uses in memory for the current day should hide the button once the menu refreshes
        // during the short wait.
        Data.freeCoinsButtonClicksToday = 3;
        Wait(0.1f);
        Assert.False(Shows("freecoins"));
        Data.freeCoinsButtonClicksToday = 0;
        Advertisement.ready = false;
        Wait(0.1f);
        Assert.False(Shows("freecoins"));
        Advertisement.ready = true;
        Wait(0.1f);
        Program.Click("freecoins");
        // Skipped and failed videos can both be clicked, and the final check expects neither of
        // them to add coins or count a use.
        foreach (ShowResult result in new[] { ShowResult.Skipped, ShowResult.Failed }) {
            Advertisement.result = result;
            Assert.True(Program.Click("watch"));
        }
        Assert.Equal(0, Data.coinsBank + Data.freeCoinsButtonClicksToday);
    }

    [Fact]
    public void OnlyAPaidPurchaseMakesTheGameAdFree() {
        ToMenu();
        Program.Click("adfree");
        Assert.False(Data.adFree);
        Store.AnswerPaidForTesting(true);
        Program.Click("adfree");
        Assert.True(Saved().adFree);
        Assert.False(Shows("adfree"));
        // Zero free rounds means an interstitial would be due after this round, so a shown count
        // of zero is caused only by the ad-free flag.
        GameController.instance.roundsDontShowAD = 0;
        Program.Click("play");
        LevelController.instance.killPlayer();
        Assert.Equal(0, Advertisement.shown);
    }

    [Fact]
    public void PushNotificationsAreInitialisedAtStart() {
        ToMenu();
        Assert.True(OneSignal.initialized);
        Assert.Equal(OneSignal.OSInFocusDisplayOption.Notification, OneSignal.inFocusDisplayType);
    }

    [Fact]
    public void RoundStartsWithThemeNoCoinsAndSpawns() {
        Play();
        Assert.Equal("0", Text("coins"));
        Assert.True(Sound("Theme").isPlaying && !Sound("MenuTheme").isPlaying);
        // Five pickups, coins and gems together, are placed at round start. The maces arrive only
        // after about a second.
        Assert.Equal(5, Sprites("Coin") + Sprites("Gem"));
        Wait(1.1f);
        Assert.Equal(2, Program.Shown<Mace>().Count());
    }

    [Fact]
    public void LevelWithoutGameControllerSendsToMenu() {
        SceneManager.LoadScene("Level_1");
        Wait(0.1f);
        Assert.Equal("Menu", Scene);
    }

    [Fact]
    public void DistanceGrowsSpeedRisesASetNumberOfTimesWithThePitchAndNeverDropsToOne() {
        Play();
        Player.isInvulnerable = true;
        // Limits the speed-ups to two. After about 31 seconds the animator speed is 2.4 and the
        // theme pitch is 1.2.
        Find<Player>().amountRepeat = 2;
        Animator animator = Find<Player>().GetComponent<Animator>();
        Wait(5);
        // About five seconds of running gives a distance of 9 or 10.
        Assert.InRange(int.Parse(Text("distance")), 9, 10);
        Wait(26);
        Assert.Equal(2.4f, animator.speed, 3);
        Assert.Equal(1.2f, Sound("Theme").pitch, 3);
        // From a speed of 2, DecreaseSpeed is expected to leave it at 2.
        animator.speed = 2;
        Find<Player>().DecreaseSpeed();
        Assert.Equal(2, animator.speed);
    }

    [Fact]
    public void TapsJumpTwiceATripleOnlyWithItsFlagAndLandingGivesThemBack() {
        Play();
        Rigidbody2D body = Find<Player>().GetComponent<Rigidbody2D>();
        Program.Click("tap");
        Program.Click("tap");
        Assert.True(Player.isDoubleJumped);
        // By now gravity is slowing the rise, so a third tap without the flag lets the upward
        // velocity keep dropping.
        Wait(0.2f);
        float before = body.velocity.y;
        Program.Click("tap");
        Assert.True(body.velocity.y < before);
        Player.isTripleJumpActive = true;
        Program.Click("tap");
        Assert.True(body.velocity.y > before);
        // Three seconds is enough time to land, and landing clears both jump flags.
        Wait(3);
        Assert.False(Player.isJumped || Player.isDoubleJumped);
    }

    [Fact]
    public void HazardsEnterRightHurtOnHitScrollLeftAndLeave() {
        Play();
        Wait(1.05f);
        Mace[] hazards = Program.Shown<Mace>().ToArray();
        // Every mace spawns between half a unit left of and two units right of the camera's outer
        // right point.
        Assert.All(hazards, h => Assert.InRange(h.transform.position.x, CameraController.outerRightPoint - 0.5f, CameraController.outerRightPoint + 2));
        Wait(0.5f);
        // Placing the mace 0.8 below the player counts as a hit from above: the mace's sprite
        // turns off and the player bounces upward.
        hazards[0].transform.position = Find<Player>().transform.position + new Vector3(0, -0.8f);
        Wait(0.05f);
        Assert.False(hazards[0].GetComponent<SpriteRenderer>().enabled);
        Assert.True(Find<Player>().GetComponent<Rigidbody2D>().velocity.y > 0);
        Wait(1.1f);
        Assert.Equal(2, Program.Shown<Image>().Count());
        Player.isInvulnerable = true;
        Wait(12);
        // Unity's null comparison is true once the object has been destroyed, so this shows the
        // mace left the scene.
        Assert.True(hazards[1] == null);
    }

    [Fact]
    public void DamageTakesHeartsFromTheLastOutsideInvulnerabilityAndTheLastEndsTheRound() {
        LevelController level = Play();
        Wait(1.5f);
        level.DamagePlayer(1);
        // The second hit lands 0.1 seconds after the first, inside the invulnerable window, so
        // only one heart is lost.
        Wait(0.1f);
        level.DamagePlayer(1);
        Wait(1.5f);
        Assert.Equal(new[] { true, true, false }, level.hearts.Select(h => h.enabled));
        // While the static flag is set, damage is ignored. Once it is cleared, the next hit takes
        // the middle heart.
        Player.isInvulnerable = true;
        level.DamagePlayer(1);
        Player.isInvulnerable = false;
        level.DamagePlayer(1);
        Wait(1.6f);
        Assert.Equal(new[] { true, false, false }, level.hearts.Select(h => h.enabled));
        level.DamagePlayer(1);
        Assert.True(GameController.instance.gameOver);
    }

    [Fact]
    public void CoinsNeedGroundAndNothingInFrontAndMacesLeaveGround() {
        Play();
        // Turning off the player's physics keeps it still, so only the spawners change the pickup
        // count.
        Find<Player>().GetComponent<Rigidbody2D>().simulated = false;
        GameObject ground = Program.Shown<SpriteRenderer>().First(s => s.gameObject.name == "Ground").gameObject;
        ground.SetActive(false);
        Wait(4.1f);
        Assert.Equal(5, Sprites("Coin") + Sprites("Gem"));
        ground.SetActive(true);
        // On the ground layer and centred at (7, 1.5), the 8 by 4 box covers x from 3 to 11 and y
        // from -0.5 to 3.5. Coins stay blocked and new maces appear above it.
        GameObject block = new GameObject("Block") { layer = ground.layer };
        block.transform.position = new Vector3(7, 1.5f);
        block.AddComponent<BoxCollider2D>().size = new Vector2(8, 4);
        Wait(4.1f);
        Assert.Equal(5, Sprites("Coin") + Sprites("Gem"));
        Assert.True(Program.Shown<Mace>().Last().transform.position.y > 4);
    }

    [Fact]
    public void BoostersAppearAfterARandomDelayThenAfterEachCooldown() {
        LevelController level = Play();
        Player.isInvulnerable = true;
        // With a fixed 20-second cooldown, the second booster must appear between 19.8 and 20.2
        // seconds after the first one.
        level.boosterCooldownMin = level.boosterCooldownMax = 20;
        while (Sprites("Booster") == 0) {
            Wait(0.1f);
        }
        Assert.InRange(Time.timeSinceLevelLoad, level.timeFirstBoosterMin, level.timeFirstBoosterMax);
        Wait(19.8f);
        Assert.Equal(1, Sprites("Booster"));
        Wait(0.4f);
        Assert.Equal(2, Sprites("Booster"));
    }

    [Fact]
    public void CoinsAddDoubledUnderBoosterAndFallingEndsTheRoundSavingOnce() {
        LevelController level = Play();
        Wait(2);
        level.AddCoin();
        level.isDoubleCoins = true;
        // One coin plus two coins doubled gives 1 + 4 = 5.
        level.AddCoin(2);
        // Moving the player below the level makes it fall out and end the round.
        Find<Player>().transform.position = new Vector3(-4, -2);
        Wait(0.1f);
        Assert.False(Shows("tap") || Shows("pause"));
        Assert.Equal("5", level.gameOverCoinText.text);
        Assert.Equal(1, GameController.instance.roundsPlayed);
        Program.Click("restart");
        Assert.Equal(5, Saved().coinsBank);
        // About two seconds of running gives a saved record of 4 metres.
        Assert.Equal(4, Saved().distanceRecordLevel_1);
        Assert.Equal("0", Text("coins"));
    }

    [Fact]
    public void InterstitialAfterTheFreeRoundsThenOnlyWhenTheCooldownIsOver() {
        Play();
        GameController.instance.adCooldown.duration = 1;
        int[] shownAfterEachRound = new int[6];
        for (int round = 0; round < 6; round++) {
            if (round == 4) {
                Wait(1.1f);
            }
            // Rounds 0 and 1 are free, so no ad. Round 2 shows one. Round 3 is still inside the
            // one-second cooldown. Round 4 has waited past the cooldown but has no ready ad. Round
            // 5 shows the second ad.
            Advertisement.ready = round != 4;
            LevelController.instance.killPlayer();
            shownAfterEachRound[round] = Advertisement.shown;
            Program.Click("restart");
        }
        Assert.Equal(new[] { 0, 0, 1, 1, 1, 2 }, shownAfterEachRound);
    }

    [Fact]
    public void PauseStopsTimeAndControlsResumeBringsThemBackMenuSaves() {
        LevelController level = Play();
        Program.Click("pause");
        Assert.Equal(0, Time.timeScale);
        Assert.False(Shows("tap"));
        Program.Click("resume");
        Assert.True(Shows("tap"));
        level.AddCoin(2);
        Program.Click("pause");
        Program.Click("menu");
        Assert.Equal("Menu", Scene);
        Assert.Equal(2, Saved().coinsBank);
    }

    [Fact]
    public void TestingModeSlidesTestAcrossSlowerInTheMiddleAndStartsInvulnerable() {
        ToMenu();
        // Both flags are set before play so the level reads them when it starts.
        GameController.instance.testing = GameController.instance.startInvulnerable = true;
        Program.Click("play");
        Assert.True(Player.isInvulnerable);
        MovingText text = Find<MovingText>();
        Assert.Equal("test", text.GetComponent<Text>().text);
        float x = text.transform.position.x;
        // One Host.Step moves the text 15 units at the start but only 7.5 units half a second
        // later, so it moves at half speed in the middle.
        Wait(Host.Step);
        Assert.Equal(15, x - text.transform.position.x, 3);
        Wait(0.5f);
        x = text.transform.position.x;
        Wait(Host.Step);
        Assert.Equal(7.5f, x - text.transform.position.x, 3);
        Wait(4);
        Assert.True(text == null);
    }

    [Fact]
    public void RubbishSpawnerPlacesOneRandomPieceAtItsPosition() {
        Play();
        RubbishSpawner spawner = Find<RubbishSpawner>();
        // Keeps only sprites whose names match one of the spawner's rubbish prefabs. Exactly one
        // should exist, at the spawner's x.
        SpriteRenderer[] pieces = Program.Shown<SpriteRenderer>().Where(s => spawner.rubbish.Any(r => r.name == s.gameObject.name)).ToArray();
        Assert.Single(pieces);
        Assert.Equal(spawner.transform.position.x, pieces[0].transform.position.x, 3);
    }

    [Fact]
    public void ProgressSurvivesARestartOfTheProgram() {
        LevelController level = Play();
        level.AddCoin(3);
        level.killPlayer();
        // Restarting keeps the same persistent data path, so the menu must show the three coins
        // saved when the player was killed.
        Scenes.Start();
        ToMenu();
        Assert.Equal("3", Text("coins"));
    }
}
