/*
 * Shows a rewarded Unity Ads video and, when it plays to the end, adds 200 gems to the shared
 * StaticData count and posts the reward to the game server. One instance survives scene loads.
 * Callers should check AdReady before ShowAd, and the outcome arrives later through
 * HandleShowResult.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class AdsUnity : MonoBehaviour
{
    static AdsUnity singleton;
    string placementId = "rewardedVideo";


	void Awake()
	{
		Application.runInBackground = true;

		// The first instance is kept across scene loads, and any later copy destroys its whole
		// GameObject.
		if (singleton == null)
		{
			singleton = this;
			DontDestroyOnLoad(this);
		}
		else
		{
			Destroy(gameObject);
		}
	}

    public bool AdReady()
    {
        return Advertisement.IsReady(placementId);
    }

    public void ShowAd()
    {
        ShowOptions options = new ShowOptions();
        options.resultCallback = HandleShowResult;
        Advertisement.Show(placementId, options);
    }


    void HandleShowResult(ShowResult result)
    {
        if (result == ShowResult.Finished)
        {
            // Gems are credited locally before the server post runs, and a failed post is only
            // logged, so the local count is not rolled back.
            StaticData.nbGem = StaticData.nbGem + 200;
            StartCoroutine(VideoOK());
        }
        else if (result == ShowResult.Skipped)
        {
            Debug.LogWarning("Video was skipped - Do NOT reward the player");

        }
        else if (result == ShowResult.Failed)
        {
            Debug.LogError("Video failed to show");
        }
    }



    IEnumerator VideoOK()
    {
        // The tick value, from 0 to 99999, varies the URL from one request to the next.
        string PostInfoUrl = "https://game-backend.example/megaclash/manageattack.php?tick=" + Random.Range(0, 100000);
        WWWForm form = new WWWForm();
        form.AddField("localID", StaticData.localID);
        form.AddField("type", 3);
        form.AddField("knight", 0);
        form.AddField("archer", 0);
        form.AddField("mage", 0);
        form.AddField("crc", 0);
        form.AddField("redid", 0);
        form.AddField("clashid", 0);

        using (WWW www = new WWW(PostInfoUrl, form))
        {
            yield return www;
            if (www != null && www.error != null)
            {
                Debug.Log(System.DateTime.Now + "#VideoOK:" + www.error);
            }
        }
    }
}
