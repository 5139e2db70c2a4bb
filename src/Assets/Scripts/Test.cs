/*
 * Creates a block of prefab copies when BtnCube is called, and moves every copy forward a fixed
 * step on each physics tick. Start triples the time scale, so ticks come faster in real time.
 */
using UnityEngine;
using System.Collections.Generic;

public class Test : MonoBehaviour
{
    List<unite> listcube = new List<unite>();

    public Transform[] wayponts;
    public Transform prefabcube;

    float dt = 0;

    /// <summary>
    /// Spawns 250 rows of 4 copies, 1000 in all, each turned to -90 degrees about the y axis. Each
    /// call adds another 1000 to the list.
    /// </summary>
    public void BtnCube()
    {
        for (int i = -250; i < 250; i += 2)
        {
            for (int j = 100; j < 108; j += 2)
            {
                unite u = new unite();
                u.tr = Instantiate(prefabcube, new Vector3(j, 1, i), Quaternion.Euler(0, -90, 0));
                listcube.Add(u);
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        Time.timeScale = 3;
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        dt += Time.deltaTime;
        for (int i = 0; i < listcube.Count; i++)
        {
            // Moves by a fixed 0.1 units per tick, so speed follows the physics tick rate and time
            // scale rather than dt.
            listcube[i].tr.position += listcube[i].tr.forward * 0.1f;
        }

        if (dt > 0.1f)
        {
            dt = 0;
        }
    }

    public class unite
    {
        public int pos;
        public Transform tr;
    }
}

public enum Typemvt
{
    idle,
    attacking,
    movetocenter,
    movingtocenter,
    movetotarget,
    movingtotarget,
}
