using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

/// <summary>
/// Edits the username or email, chosen by type, through the touch keyboard and mirrors the text
/// into the attached Text. OpenKeyboard only raises a flag. Update then opens the keyboard and
/// polls it each frame until it is done. The entry is then filtered, stored in StaticData and
/// saved.
/// </summary>
public class Keyboardz : MonoBehaviour
{
    // Variables

    // On Screen Keyboard object
    private TouchScreenKeyboard keyboard;
    /// <summary>
    /// "name" or "email"; any other value shows "Unknow" and stores nothing.
    /// </summary>
    public string type = string.Empty;

    private string tempString;
    private string tempKey;

    private bool keyboardOpen;
    private bool keyboardAskOpen;
    /// <summary>
    /// Lets the first Update fill the field once with the stored value or a placeholder.
    /// </summary>
    private bool init = true;

    private Text txtInput;

    void Start()
    {
        keyboardAskOpen = false;
        keyboardOpen = false;
        txtInput = GetComponent<Text>();
    }

    // Touching input field opens keyboard
    public void OpenKeyboard()
    {
        SoundControler.playClic = true;
        keyboardAskOpen = true;

        // In the Windows editor there is no touch keyboard, so fixed values are stored and saved
        // with SaveData(0).
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            StaticData.username = "Dev";
            StaticData.email = "dev@mail.example";
            StaticData.SaveData(0);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (init)
        {
            init = false;
            if (type.Equals("name"))
            {
                tempString = StaticData.username;
                if (tempString.Length == 0)
                {
                    tempString = "Enter your name";
                }
            }
            else if (type.Equals("email"))
            {
                tempString = StaticData.email;
                if (tempString.Length == 0)
                {
                    tempString = "myemail@email.com";
                }
            }
            else
            {
                tempString = "Unknow";
            }
            txtInput.text = tempString;
        }

        if (keyboardAskOpen)
        {
            KeyboardMethod();
        }
    }


    void KeyboardMethod()
    {
        // Checks if keyboard is open
        if (!keyboardOpen)
        {
            // The keyboard always opens empty rather than with the stored value.
            tempString = string.Empty;

            // Opens keyboard if none is currently open
            keyboard = TouchScreenKeyboard.Open(tempString, TouchScreenKeyboardType.Default, false, false, false, false, "Default Keyboard");
            keyboardOpen = true;
            txtInput.text = tempString;
        }

        if (keyboard.done)
        {
            if (keyboard.text.Length > 0)
            {
                tempKey = keyboard.text;
                // Keeps only letters, digits, '@', '.' and spaces, e.g. "Jo_hn!" becomes "John".
                tempKey = Regex.Replace(tempKey, "[^a-zA-Z0-9@. ]", string.Empty);

                if (type.Equals("name"))
                {
                    // Names are cut to 20 characters before trimming, so a stored name never
                    // exceeds 20.
                    if (tempKey.Length > 20)
                        tempKey = tempKey.Substring(0, 20);
                }

                tempKey = tempKey.Trim();

                // At least two characters must remain; a shorter entry clears the field and
                // nothing is stored or saved.
                if (tempKey.Length > 1)
                {
                    if (type.Equals("name"))
                    {
                        StaticData.username = tempKey;
                    }
                    else if (type.Equals("email"))
                    {
                        StaticData.email = tempKey;
                    }
                    txtInput.text = tempKey;
                    StaticData.SaveData(2);
                }
                else
                {
                    txtInput.text = string.Empty;
                }
                tempString = string.Empty;
            }
            // Both flags reset even for empty input, so the next OpenKeyboard opens a fresh
            // keyboard.
            keyboardOpen = false;
            keyboardAskOpen = false;
        }
        else
        {
            // Shows the text live while the user types.
            txtInput.text = keyboard.text;
        }
    }
}
