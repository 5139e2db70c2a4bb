/*
 * At start, loads stored data and picks a quality level for the platform. It then posts the
 * player's fields to a server and reads the '*'-separated reply. The reply fills gems, unit
 * counts, level and castle time, and a scene is loaded according to level.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;

public class Init : MonoBehaviour
{
    void Start()
    {
        StaticData.Init();

        if (Application.platform == RuntimePlatform.Android)
        {
            if (SystemInfo.processorCount > 0)
            {
                // Cores times frequency as a rough power score, e.g. 4 × 2000 = 8000, which is
                // below 10000 and gives the lowest quality level.
                if (SystemInfo.processorCount * SystemInfo.processorFrequency < 10000)
                {
                    QualitySettings.SetQualityLevel(0);
                }
            }
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            QualitySettings.SetQualityLevel(2);
        }

        // Example of WWWForm POST
        StartCoroutine(ManageUser());
    }

    IEnumerator ManageUser()
    {
        StaticData.lastManageUser = System.DateTime.Now.Ticks;
        Debug.Log(DateTime.Now + "#Init#ManageUser");
        // The random tick query value makes the URL differ from call to call.
        string PostInfoUrl = "https://game.example/megaclash/manageuser.php?tick=" + UnityEngine.Random.Range(0, 100000);
        WWWForm form = new WWWForm();
        form.AddField("localID", StaticData.localID);
        form.AddField("username", StaticData.username);
        form.AddField("email", StaticData.email);
        form.AddField("ads", StaticData.ads);
        form.AddField("bonus", StaticData.bonus);
        form.AddField("deviceModel", SystemInfo.deviceModel);
        form.AddField("appversion", Application.version);
        form.AddField("version", StaticData.version);
        // Bonus is cleared once it is in the form, before any reply, so it is sent only once
        // whether or not the request succeeds.
        StaticData.bonus = 0;

        WWW www = new WWW(PostInfoUrl, form);

        // Wait until the download is complete
        yield return www;

        if (www != null)
        {
            if (www.error != null)
            {
                Debug.Log(DateTime.Now + "#Init#ManageUser:" + www.error);

            }
            else if (www.text.TrimEnd().EndsWith("*"))
            {
                string[] content = www.text.Split('*');
                if (content.Length > 1)
                {
                    // TryParse writes 0 into the field when a value does not parse.
                    int.TryParse(content[0], out StaticData.nbGem);
                    int.TryParse(content[1], out StaticData.nbKnight);
                    int.TryParse(content[2], out StaticData.nbArcher);
                    int.TryParse(content[3], out StaticData.nbMage);
                    int.TryParse(content[4], out StaticData.myLevel);
                    int.TryParse(content[5], out StaticData.castleTime);

                    StaticData.myLevelOld = StaticData.myLevel;


                    // Levels below 5 load scene 1, 5 to 9 load scene 2 and 10 to 16 load scene 3;
                    // level 17 and above stays in this scene.
                    if (StaticData.myLevel < 5)
                    {
                        SceneManager.LoadScene(1);
                    }
                    else if (StaticData.myLevel < 10)
                    {
                        SceneManager.LoadScene(2);
                    }
                    else if (StaticData.myLevel < 17)
                    {
                        SceneManager.LoadScene(3);
                    }
                }
            }
        }
    }
}
