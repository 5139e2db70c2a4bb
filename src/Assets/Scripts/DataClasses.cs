/*
 * Plain data holders for units, towers, walls, arrows and upgrade timers, with no behaviour of
 * their own.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AI;

public class Units{

	public Vector3 pos=new Vector3(999,0,999);
	public int distance;
	public ControlUnit target; 
	public Transform tr; 
	public bool toDelete; 
	public ControlUnit _controlUnit;
	public long wait;
	public int waitBeforeNavmesh;
}

public class Towers
{
	public Quaternion rot;
	public Vector3 pos;
	public long wait;
	public Vector3 firePosition=new Vector3(999,0,999);
}

public class Walls
{
	/// <summary>
	/// A wall is stored as a 2D segment between these two points.
	/// </summary>
	public Vector2 pos1;
	public Vector2 pos2;
}


public class Arrows
{
	public int deleteAfter=100;
	public bool toDelete;
	public Vector3 pos;
	public Transform tr;
}

public class Upgrade{

	public int timeLeft;
	public Text txtButton;
}
