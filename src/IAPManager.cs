using UnityEngine;

/// <summary>
/// Initialises the store at start and sells the ad-free purchase; survives scene loads and a
/// second copy destroys itself.
/// </summary>
public class IAPManager : MonoBehaviour {

    public static IAPManager instance;

    public string adFreeProductId = "ad_free";

    private bool initialized = false;

    private void Awake() {
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(gameObject);
        } else if (instance != this) {
            Destroy(gameObject);
        }
    }

    void Start() {
        Store.Initialize(() => initialized = true);
    }

    public bool IsInitialized() {
        return initialized;
    }

    public void BuyAdFree() {
        Store.Purchase(adFreeProductId, OnAdFreePurchased);
    }

    /// <summary>
    /// Only a paid purchase makes the game ad-free, and it is saved right away.
    /// </summary>
    void OnAdFreePurchased(bool paid) {
        if (paid) {
            GameController.instance.playerData.adFree = true;
            GameController.instance.SaveToDevice();
        }
    }
}
