/// <summary>
/// What is saved to the device; freeCoinsDay is the day the free coins clicks belong to.
/// </summary>
[System.Serializable]
public class PlayerData {
    public int coinsBank;
    public int distanceRecordLevel_1;
    public int freeCoinsButtonClicksToday;
    public string freeCoinsDay;
    public bool adFree;
}
