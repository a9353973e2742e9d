/*
 * Initializes the Unity Ads service when the component starts and shows ads on request; only an ad
 * watched to the end counts in StaticData.ads and adds bonusGems to StaticData.bonus, so a skipped
 * or failed one gives nothing.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class AdsUnity : MonoBehaviour
{
    public string gameId = "megaclash";
    public int bonusGems = 10;

    void Start()
    {
        Advertisement.Initialize(gameId);
    }

    public bool AdReady()
    {
        return Advertisement.IsReady();
    }

    public void ShowAd()
    {
        ShowOptions options = new ShowOptions();
        options.resultCallback = HandleShowResult;
        Advertisement.Show(options);
    }

    void HandleShowResult(ShowResult result)
    {
        if (result == ShowResult.Finished)
        {
            StaticData.ads += 1;
            StaticData.bonus += bonusGems;
        }
    }
}
