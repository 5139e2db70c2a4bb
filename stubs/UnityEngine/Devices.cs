// Stand-in for Unity's engine (UnityEngine): the devices. The on-screen keyboard is typed into by the player;
// audio keeps what it is told and plays nothing.
namespace UnityEngine
{
    public enum TouchScreenKeyboardType
    {
        Default
    }

    public class TouchScreenKeyboard
    {
        // The keyboard open on the screen, for the player to type into.
        public static TouchScreenKeyboard current;
        public string text;
        public bool done;

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type, bool autocorrection, bool multiline, bool secure, bool alert, string placeholder)
        {
            return current = new TouchScreenKeyboard { text = text };
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1;
        public AudioClip clip;
        public bool loop;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        /// <summary>
        /// Plays nothing in this stub; Unity plays the clip once.
        /// </summary>
        public void PlayOneShot(AudioClip clip)
        {
        }
    }
}
