using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lives in the Menu scene and survives scene loads; holds the round state and the player's saved
/// data. A second copy destroys itself so instance stays unique.
/// </summary>
public class GameController : MonoBehaviour {

    public static GameController instance;

    public bool gameOver;
    public bool testing;
    public bool startInvulnerable;
    public int roundsPlayed;
    public int roundsDontShowAD;
    public Cooldown adCooldown;
    public PlayerData playerData;
    public GameObject movingTextPrefab;

    private void Awake() {
        if(instance == null) {
            instance = this;
            DontDestroyOnLoad(gameObject);
            LoadFromDevice();
        } else if (instance != this) {
            Destroy(gameObject);
        }
    }

    void Update() {
        // The free coins button's daily count starts again at 0 on a new day.
        string today = System.DateTime.Today.ToString("yyyy-MM-dd");
        if (playerData.freeCoinsDay != today) {
            playerData.freeCoinsDay = today;
            playerData.freeCoinsButtonClicksToday = 0;
        }
    }

    string SavePath() {
        return Path.Combine(Application.persistentDataPath, "playerData.json");
    }

    void LoadFromDevice() {
        playerData = File.Exists(SavePath()) ? JsonUtility.FromJson<PlayerData>(File.ReadAllText(SavePath())) : new PlayerData();
    }

    public void SaveToDevice() {
        File.WriteAllText(SavePath(), JsonUtility.ToJson(playerData));
    }

    /// <summary>
    /// Keeps the best distance of a level; level 1 is the only one with a record.
    /// </summary>
    public void UpdateLevelRecord(int level, int distance) {
        if (level == 1 && distance > playerData.distanceRecordLevel_1) {
            playerData.distanceRecordLevel_1 = distance;
        }
    }

    public void ShowMovingTextOnScreen(string text) {
        GameObject movingText = Instantiate(movingTextPrefab, FindObjectOfType<Canvas>().transform);
        movingText.GetComponent<Text>().text = text;
    }
}
