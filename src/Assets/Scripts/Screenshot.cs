using UnityEngine;
using System;

public class Screenshot : MonoBehaviour
{
    public int scale;
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.P))
        {
            Application.CaptureScreenshot(DateTime.Now.Ticks + ".png", scale);
        }
    }
}
