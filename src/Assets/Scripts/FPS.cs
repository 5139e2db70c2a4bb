/*
 * Shows a smoothed frame rate on the attached Text once per second, with the lowest and average
 * rates gathered after the first 100 frames and the per-second change of Controler.counter. The
 * values are static, so resetFPS can clear them from any script; Start calls it once.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPS : MonoBehaviour
{
    private Text txtValue;

    static float lowFPS = 10000;
    static float dt = 0.0f;
    static float fps = 0.0f;
    public static float moyFPS = 0.0f;
    static int nbFPS = 0;

    float deltaTime = 0.0f;

    public static void resetFPS()
    {
        nbFPS = 0;
        moyFPS = 0;
        lowFPS = 10000;
        fps = 0;
        dt = 0;
    }

    void Start()
    {
        txtValue = GetComponent<Text>();
        resetFPS();
    }

    void Update()
    {
        // Moving average with weight 0.1, e.g. 0.02 s smoothed and a 0.03 s frame gives 0.021 s,
        // about 47.6 FPS.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
        fps = 1.0f / deltaTime;

        nbFPS = nbFPS + 1;
        // deltaTime starts at zero, so early readings are far too high; the first 100 frames are
        // left out of low and average.
        if (nbFPS > 100)
        {
            if (lowFPS > fps)
            {
                lowFPS = fps;
            }
            if (moyFPS == 0)
            {
                moyFPS = fps;
            }
            // Running mean that weights the old average by nbFPS - 1 frames.
            moyFPS = ((moyFPS * (nbFPS - 1)) + fps) / nbFPS;
        }

        dt += Time.deltaTime;
        if (dt > 1.0f)
        {
            txtValue.text = string.Format("{0:0} FPS LOW:{1:0} AVG:{2:0} {3:0}", fps, lowFPS, Mathf.Round(moyFPS), Controler.counter - Controler.oldCounter);
            Controler.oldCounter = Controler.counter;
            dt = 0;
        }
    }
}
