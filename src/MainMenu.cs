/*
 * Menu screen that shows banked coins and the distance record. Each frame it shows or hides the
 * free-coins and ad-free buttons based on saved player data and on whether ads or purchases are
 * ready.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour {

    public Text coins;
    public Text distanceRecord;
    public GameObject freeCoinsButton;
    public GameObject buyADFreeButton;
    public int freeCoinsMayBePressedTimes = 3;

    private void Start() {
        AudioManager.instance.Stop("Theme");
        AudioManager.instance.Play("MenuTheme");
        UpdateShownData();
    }

    // Update is called once per frame
    void Update() {
        // Free coins stay offered until today's click count reaches freeCoinsMayBePressedTimes,
        // and only while a rewarded video is ready.
        if (GameController.instance.playerData.freeCoinsButtonClicksToday < freeCoinsMayBePressedTimes && UnityEngine.Advertisements.Advertisement.IsReady("rewardedVideo")) {
            freeCoinsButton.SetActive(true);
        } else {
            freeCoinsButton.SetActive(false);
        }

        if (GameController.instance.playerData.adFree == false && IAPManager.instance.IsInitialized()) {
            buyADFreeButton.SetActive(true);
        } else {
            buyADFreeButton.SetActive(false);
        }
    }

    public void PlayGame() {
        // Loads the scene that follows the menu in build order.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }

    public void QuitGame() {
        print("QUIT!");
        Application.Quit();
    }

    public void UpdateShownData () {
        // UnityAdsButton also calls this after a reward to refresh the coin count.
        coins.text = GameController.instance.playerData.coinsBank.ToString();
        distanceRecord.text = "Best result: " + GameController.instance.playerData.distanceRecordLevel_1.ToString()+"m";
    }
}
