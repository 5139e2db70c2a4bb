// Stand-in for Unity's engine: its UI, navigation and ads parts. The ads service is not reached:
// an ad is always ready and is watched to its end.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = string.Empty;
    }

    public class Image : Behaviour
    {
        public Color color;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }
}

namespace UnityEngine.AI
{
    // No path finding: while enabled, it walks its object straight to the destination.
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        Vector3 destination;
        bool moving;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return moving = true;
        }

        void Update()
        {
            Vector3 d = destination - transform.position;
            float distance = Mathf.Sqrt(d.x * d.x + d.z * d.z), step = speed * Time.deltaTime;
            if (moving && distance > step)
            {
                transform.position += new Vector3(d.x, 0, d.z) * (step / distance);
            }
            else if (moving)
            {
                transform.position = new Vector3(destination.x, transform.position.y, destination.z);
                moving = false;
            }
        }
    }

    public class NavMeshObstacle : Behaviour
    {
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public System.Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool IsReady(string placementId)
        {
            return true;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            // Calls the callback at once, inside Show; the Unity Ads service reports the result
            // later, after the ad closes.
            options.resultCallback(ShowResult.Finished);
        }
    }
}
