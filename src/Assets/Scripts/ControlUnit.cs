/*
 * Holds a unit's navigation settings and lets other code send it to a ground point or halt it by
 * switching its NavMeshAgent on and off.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.AI;

public class ControlUnit : MonoBehaviour {


    public NavMeshAgent agent;
    public NavMeshObstacle obs;
    public bool defender;
    public bool attacked;
    public int type;
    public bool navmesh;
    public Vector3 moveTo;
	public int moveTime=1;
	public int life;

	public Typemvt mvt;

	void Start () {
		StartCoroutine (DisabledNavMesh());

	}


	IEnumerator DisabledNavMesh()
	{
		agent.enabled = true;
		yield return new WaitForSeconds (moveTime);



	}


	public void MoveTo(float x, float z)
	{
		// The agent is switched back on first, since StopAgent may have disabled it.
		agent.enabled = true;
		agent.SetDestination (new Vector3 (x, 0, z));

	}

	public void StopAgent()
	{
		agent.enabled = false;
	}


}
