/*
 * Button that plays a rewarded video and is clickable only while its placement is ready. A fully
 * watched video banks rewardAmount coins, counts a daily free-coins click, saves, and returns to
 * the refreshed main menu.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

[RequireComponent (typeof(Button))]
public class UnityAdsButton : MonoBehaviour {

    Button m_Button;
    public string placementId = "rewardedVideo";
    public Text coins;
    public int rewardAmount;
    public MainMenu mainMenu;
    public GameObject rewarderADAcceptation;

    void Start() {
        m_Button = GetComponent<Button>();
        if (m_Button) m_Button.onClick.AddListener(ShowAd);
    }

    void Update() {
        if (m_Button) m_Button.interactable = Advertisement.IsReady(placementId);
    }

    void ShowAd() {
        ShowOptions options = new ShowOptions ();
        options.resultCallback = HandleShowResult;

        Advertisement.Show(placementId, options);
    }

    void HandleShowResult (ShowResult result) {
        // Only a finished video pays; skipped or failed shows give nothing.
        if (result == ShowResult.Finished) {
            Debug.Log ("Video completed - Offer a reward to the player");
            AddRewardCoins(rewardAmount);

        }else if (result == ShowResult.Skipped) {
            Debug.LogWarning ("Video was skipped - Do NOT reward the player");

        } else if (result == ShowResult.Failed) {
            Debug.LogError ("Video failed to show");
        }
    }

    void AddRewardCoins(int amountToAdd) {
        GameController.instance.playerData.coinsBank += amountToAdd;
        // MainMenu checks this count against its daily limit, and saving right away stores it
        // together with the coins.
        GameController.instance.playerData.freeCoinsButtonClicksToday += 1;
        GameController.instance.SaveToDevice();
        rewarderADAcceptation.SetActive(false);
        mainMenu.gameObject.SetActive(true);
        mainMenu.UpdateShownData();
    }
}
