/*
 * Runs both the home castle screen and the attack battle, choosing between them in Start from the
 * static isMyHome flag. At home it spawns the player's stored units, counts down castle upgrades
 * and turns a held train button into repeated unit purchases, syncing counts with a server through
 * form posts. In battle it builds the red towers and units; attack buttons then spawn blue units
 * and start background threads. Every 50 ms, under lockLists, those threads compute arrow hits,
 * tower targets and engagements from cached positions. Each frame the CheckUnit coroutine applies
 * those decisions on the main thread, and Update detects the end of the battle and reports it.
 */
using System.Collections;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using System.Threading;
using UnityEngine.SceneManagement;

public class Controler : MonoBehaviour
{
	/// <summary>
	/// Static so it survives scene loads: ManageAttack sets it false before loading a battle scene
	/// and BtnMenu sets it true again. Start and Update branch on it.
	/// </summary>
	public static bool isMyHome = true;
	public static int nbNav = 10;
	public Transform prefabRed, prefabRed2;
	public Transform prefabBlue, prefabBlue2;
	/// <summary>
	/// In battle mode nbRed and nbBlue cache the list counts; starting at -1 makes the first Update
	/// differ from any real count.
	/// </summary>
	int unit, nbRed = -1, nbBlue = -1;
	public Transform[] waypoints;
	public Transform prefabDeadBlue, prefabDeadRed;
	public Transform prefabArrow;

	public Text txtNameRed, txtNameBlue;
	public GameObject panelClash, panelMenu;
	public GameObject trees;
	public GameObject[] btnAds;
	public Transform panelUnits, panelShop, panelUpgrade, panelCastle, panelWin, panelLost, panelSetting, panelRanking, panelGems;
	public Text[] txtNbGem, txtNbKnigh, txtNbArcher, txtNbTank, txtGain, txtTroups, txtMaxTroups;
	public Image FadeIn;

	/// <summary>
	/// Last values written to the counter texts; starting at -1 forces the first Update to write
	/// them whenever the counts are zero or more.
	/// </summary>
	int nbGem = -1, nbKnight = -1, nbArcher = -1, nbTank = -1;
	public Button btnClash;
	/// <summary>
	/// Seconds, in scaled time, between purchase rounds while a train button is held. Each round
	/// shrinks it by 0.1 until it is near 0.2; BtnUp and BtnExit reset it to 1.
	/// </summary>
	float waitToBuy = 1f;
	/// <summary>
	/// Both start at 10 so the first frame already passes the 3-second tick and the purchase delay.
	/// </summary>
	float dtClick = 10f, dt = 10f;


	bool isInCombat;
	public Text txtUpgradeTime, txtUpgradePrice;
	public Text txtUpgradeDetail1, txtUpgradeDetail2;
	public Text txtUpgradeWhat, txtCastleTime, txtCastleTroups;

	int redTower;
	public Transform[] towers;

	int myNbUnit;
	public Text txtCastleLevel;

	Thread[] _thread;

	long timeT;
	public static int counter;
	/// <summary>
	/// Units entries pair a transform with its ControlUnit. The threads read only the cached pos,
	/// which CheckUnit copies from the transform each frame.
	/// </summary>
	public System.Collections.Generic.List<Units> listRed = new System.Collections.Generic.List<Units> ();
	public System.Collections.Generic.List<Units> listBlue = new System.Collections.Generic.List<Units> ();
	public System.Collections.Generic.List<Towers> listTowers = new System.Collections.Generic.List<Towers> ();
	public System.Collections.Generic.List<Arrows> listRedArrows = new System.Collections.Generic.List<Arrows> ();
	public System.Collections.Generic.List<Arrows> listBlueArrows = new System.Collections.Generic.List<Arrows> ();
	public System.Collections.Generic.List<Walls> listWalls = new System.Collections.Generic.List<Walls> ();
	// Held by the collision threads and by the main loop while they read or change the lists.
	readonly object lockLists = new object ();
	/// <summary>
	/// Opacity of the black fade overlay on a 0-255 scale; Update moves it by 10 per frame.
	/// </summary>
	public int alpha = 255;

	AdsUnity ads;
	public GameObject btnUpgradeCastle, btnUpgradeKnight, btnUpgradeArcher, btnUpgradeMage;
	int redNbUnit;
	/// <summary>
	/// Set to 10 on each purchase and lowered once per 3-second tick, so the clash button stays
	/// disabled until ten ticks pass without a new purchase.
	/// </summary>
	int waitForUnitReady = -1;
	/// <summary>
	/// Update refreshes timeThread on every battle frame. A thread stops once now is more than 10 s
	/// past it, so the threads end when the battle loop stops refreshing it.
	/// </summary>
	long timeThread, now;
	/// <summary>
	/// Number of collision threads started; each one scans its own slice of listBlue.
	/// </summary>
	int nbThread;
	public static int oldCounter;

	/// <summary>
	/// Set by BtnUpgrade from the button's argument and sent as the object field by ManageUpgrade.
	/// </summary>
	string typeUpgrade = "Castle";

	/// <summary>
	/// Pending upgrade timers. Update lowers each timeLeft once per 3-second tick and removes the
	/// entry once it drops below 1.
	/// </summary>
	System.Collections.Generic.List<Upgrade> listUpgrade = new System.Collections.Generic.List<Upgrade> ();

	/// <summary>
	/// Hides every tower so that UpdateTower or InitRedCastle enable only as many as the level
	/// allows.
	/// </summary>
	void Awake ()
	{

		for (int i = 0; i < towers.Length; i++) {
			towers [i].gameObject.SetActive (false);
		}
	}

	void Start ()
	{
		// Keeps frames running without focus, so Update keeps refreshing timeThread and the
		// collision threads do not time out.
		Application.runInBackground = true;
		// The screen starts fully black; fadein is false, so Update fades it out from alpha 255 in
		// about 26 frames.
		FadeIn.color = new Color (0, 0, 0, 1);

		txtNameBlue.text = StaticData.username; 

		trees.SetActive (true);

		btnClash.interactable = false;
		ads = GameObject.Find ("Ads").GetComponent<AdsUnity> ();

		// Time.deltaTime is scaled by timeScale, so every deltaTime timer and movement runs three
		// times faster than real time; the 3-second tick in Update is about one real second.
		Time.timeScale = 3f;

	

		// false closes every panel without the click sound.
		ClosePanel (false);
	
		if (isMyHome) {
		
			StartCoroutine (InitMyCastle ());
		
			StaticData.typeMusic = 1;

			panelClash.SetActive (false);
			panelMenu.SetActive (true);
			for (int i = 0; i < txtMaxTroups.Length; i++) {
				txtMaxTroups [i].text = "/ " + StaticData.maxTroups;
			}
			
			// Shows the troop capacity gained at the next level, MaxTroups(level + 1) minus
			// MaxTroups(level).
			txtCastleTroups.text = "Troups : +" + (StaticData.MaxTroups (StaticData.myLevel + 1) - StaticData.MaxTroups (StaticData.myLevel));
			txtCastleLevel.text ="level "+ StaticData.myLevel;
			

		} else {
			// listWalls is filled once here, before any attack can start the threads that read it
			// for line of sight.
			CalculateWalls ();

			StaticData.typeMusic = 2;
			panelClash.SetActive (true);
			panelMenu.SetActive (false);


			StartCoroutine (InitRedCastle ());
			// CheckUnit runs from the first battle frame and keeps looping until threadEnabled
			// turns false.
			StartCoroutine (CheckUnit ());
		}

		// Ad buttons start hidden; Update shows them once the ad reports ready.
		for (int i = 0; i < btnAds.Length; i++) {
			btnAds [i].SetActive (false);
		}
	}


	/// <summary>
	/// Spawns one home unit at grid cell (x, y), at 1.7 world units per cell; for example (3, -2)
	/// lands at (5.1, 0, -3.4). Type 1 gets 45 life and any other type 20. A moveToX of 1000 leaves
	/// the unit where it spawned; any other value makes it walk to that cell with moveTime 120.
	/// myNbUnit numbers the unit's name and drives the troop text.
	/// </summary>
	void CreateUnitBlue (int x, int y, int type, int moveToX, int moveToZ)
	{
		
		Units u = new Units ();
		int life = 0;
		Transform go;
		if (type == 1) {
			life = 45;
			go = Instantiate (prefabBlue, new Vector3 (x * 1.7f, 0f, y * 1.7f), Quaternion.Euler (0, 0, 0));
		} else {
			life = 20;
			go = Instantiate (prefabBlue2, new Vector3 (x * 1.7f, 0f, y * 1.7f), Quaternion.Euler (0, 0, 0));
		}
		u._controlUnit = go.GetComponent<ControlUnit> ();
		u._controlUnit.life = life;
		if (moveToX != 1000) {
			u._controlUnit.MoveTo (moveToX * 1.7f, moveToZ * 1.7f);
			u._controlUnit.moveTime = 120;
		}
		u.tr = go;
		u.tr.name = "Blue" + myNbUnit;
		listBlue.Add (u);
		myNbUnit++;
		for (int i = 0; i < txtTroups.Length; i++) {
			txtTroups [i].text = "" + (myNbUnit);
		}
	}

	/// <summary>
	/// Spawns one red unit at grid cell (x, y) with the same scale and life rules as
	/// CreateUnitBlue, but without a move order. It adds to listRed without the lock; its only
	/// caller, InitRedCastle, runs before any attack starts the threads.
	/// </summary>
	void CreateUnitRed (int x, int y, int type)
	{
		
		Units u = new Units ();
		Transform go;
		int life = 0;
		if (type == 1) {
			life = 45;
			go = Instantiate (prefabRed, new Vector3 (x * 1.7f, 0f, y * 1.7f), Quaternion.Euler (0, 0, 0));
		} else {
			life = 20;
			go = Instantiate (prefabRed2, new Vector3 (x * 1.7f, 0f, y * 1.7f), Quaternion.Euler (0, 0, 0));
		}
		u._controlUnit = go.GetComponent<ControlUnit> ();
		u.tr = go;
		u._controlUnit.life = life;
		u.tr.name = "Red" + redNbUnit;
		redNbUnit++;
		listRed.Add (u);
	}

	/// <summary>
	/// Places nb blue units in a square of cells around (xMin, yMin), filled row by row until nb
	/// are placed. size is floor(sqrt(nb)); both loops run from center - size/2 to center + size/2
	/// + 1. For nb = 100, size is 10, so 12 x 12 = 144 cells are walked and the first 100 get
	/// units; for nb = 0 nothing is placed.
	/// </summary>
	void CreateAttackUnit (int xMin, int yMin, int nb, int type)
	{
		int nbOut = 0;
		int life = 0;
		int size = (int)Mathf.Sqrt (nb);
		for (int y = yMin - size / 2; y < yMin + size / 2 + 2; y++) {
			for (int x = xMin - size / 2; x < xMin + size / 2 + 2; x++) {
				if (nbOut < nb) {

					Units u = new Units ();
					Transform go;
					if (type == 1) {
						life = 45;
						go = Instantiate (prefabBlue, new Vector3 (x * 1.7f, 0f, y * 1.7f), Quaternion.Euler (0, 90, 0));
					} else {
						life = 20;
						go = Instantiate (prefabBlue2, new Vector3 (x * 1.7f, 0f, y * 1.7f), Quaternion.Euler (0, 90, 0));
					}
	
					unit++;
					u._controlUnit = go.GetComponent<ControlUnit> ();
					u._controlUnit.life = life;
					// A very large moveTime, unlike the 120 given to home units that walk to a
					// cell.
					u._controlUnit.moveTime = 9999999;
					u.tr = go;
		
					u.tr.name = "blue" + nbOut;
					// Taken under the lock because BtnAttack may already have started the threads
					// that read listBlue.
					lock (lockLists) {
						listBlue.Add (u);
					}
					nbOut++;
				}
			}
		}
	}

	/// <summary>
	/// Turns each object tagged Walls into a 2D segment pos1-pos2 on the ground, where each point's
	/// y holds world z. The half-length is 10 * scale / 1.5 along the wall's direction. Any other
	/// rotation leaves both points as the new Walls object had them.
	/// </summary>
	void CalculateWalls ()
	{
		GameObject[] go = GameObject.FindGameObjectsWithTag ("Walls");
		for (int i = 0; i < go.Length; i++) {
			Walls w = new Walls ();
			// Example: a wall at x 4, z 8 with rotation 0 and localScale.z 3 has half-length 20,
			// so pos1 is (4, -12) and pos2 is (4, 28).
			if (Mathf.Round (go [i].transform.rotation.eulerAngles.y) == 0 || Mathf.Round (go [i].transform.rotation.eulerAngles.y) == 180 || Mathf.Round (go [i].transform.rotation.eulerAngles.y) == 360) {
				w.pos2.x = go [i].transform.position.x;
				w.pos2.y = go [i].transform.position.z + 10 * go [i].transform.localScale.z / 1.5f;

				w.pos1.x = go [i].transform.position.x;
				w.pos1.y = go [i].transform.position.z - 10 * go [i].transform.localScale.z / 1.5f;

			} else if (Mathf.Round (go [i].transform.rotation.eulerAngles.y) == 45 || Mathf.Round (go [i].transform.rotation.eulerAngles.y) == 225 || Mathf.Round (go [i].transform.rotation.eulerAngles.y) == -135) {
				
				// Diagonal walls offset both axes by the same half-length.
				w.pos2.x = go [i].transform.position.x + 10 * go [i].transform.localScale.z / 1.5f;
				w.pos2.y = go [i].transform.position.z + 10 * go [i].transform.localScale.z / 1.5f;

				w.pos1.x = go [i].transform.position.x - 10 * go [i].transform.localScale.z / 1.5f;
				w.pos1.y = go [i].transform.position.z - 10 * go [i].transform.localScale.z / 1.5f;
				

			} else if (Mathf.Round (go [i].transform.rotation.eulerAngles.y) == 90 || Mathf.Round (go [i].transform.rotation.eulerAngles.y) == 270 || Mathf.Round (go [i].transform.rotation.eulerAngles.y) == -90) {
				
				// At 90 or 270 degrees the half-length comes from localScale.x rather than
				// localScale.z.
				w.pos2.x = go [i].transform.position.x + 10 * go [i].transform.localScale.x / 1.5f;
				w.pos2.y = go [i].transform.position.z;

				w.pos1.x = go [i].transform.position.x - 10 * go [i].transform.localScale.x / 1.5f;
				w.pos1.y = go [i].transform.position.z;

			} else if (Mathf.Round (go [i].transform.rotation.eulerAngles.y) == -45 || Mathf.Round (go [i].transform.rotation.eulerAngles.y) == 135 || Mathf.Round (go [i].transform.rotation.eulerAngles.y) == 315) {
				w.pos2.x = go [i].transform.position.x + 10 * go [i].transform.localScale.z / 1.5f;
				w.pos2.y = go [i].transform.position.z - 10 * go [i].transform.localScale.z / 1.5f;

				w.pos1.x = go [i].transform.position.x - 10 * go [i].transform.localScale.z / 1.5f;
				w.pos1.y = go [i].transform.position.z + 10 * go [i].transform.localScale.z / 1.5f;

			}
			listWalls.Add (w);
		}
	}

	/// <summary>
	/// Shared stop flag for every collision thread and for the CheckUnit loop.
	/// </summary>
	bool threadEnabled = true;
	/// <summary>
	/// Above 4 cores it starts cores - 2 threads, with 2 to 4 cores it starts cores - 1, and with
	/// one core it starts 1. For example, 8 cores give 6 threads. Each thread gets its index as the
	/// start argument.
	/// </summary>
	void StartThread ()
	{
		threadEnabled = true;
		if (SystemInfo.processorCount > 1) {
			if (SystemInfo.processorCount > 4) {
				nbThread = SystemInfo.processorCount - 2;
			} else {
				nbThread = SystemInfo.processorCount - 1;
			}

			for (int i = 0; i < nbThread; i++) {
				new Thread (ThreadCollision).Start (i);
			}
		} else {
			nbThread = 1;
			new Thread (ThreadCollision).Start (0);
		}
	}

	/// <summary>
	/// Worker loop that sleeps 50 ms, then, holding lockLists, checks arrow hits, tower targets and
	/// unit engagements for its slice of listBlue. It only writes flags, life, targets, states and
	/// tower fire positions; CheckUnit acts on them on the main thread.
	/// </summary>
	void ThreadCollision (object num)
	{
		Thread.Sleep (100);
		int threadNum = (int)num;
		int min = 0;
		int max = 0;

		float d;
		float yy = 0;
		float ua;
		float ub;

		// Resets the staleness clock so a thread started long after the last Update does not stop
		// at once.
		timeThread = System.DateTime.UtcNow.Ticks;
		while (threadEnabled) {
			Thread.Sleep (50);
			try {

			
				now = System.DateTime.UtcNow.Ticks;
				// A tick is 100 ns, so 100000000 ticks is 10 s without an Update refresh. Clearing
				// the shared flag stops every thread and the CheckUnit loop.
				if (now - timeThread > 100000000) {
					threadEnabled = false;
				}

				counter++;
				lock (lockLists) {
				// Even split of listBlue: for 25 units and 4 threads each gets 25 / 4 = 6, so the
				// slices are 0-5, 6-11 and 12-17, and the last thread takes 18-24. With no more
				// units than threads, every thread scans the whole list.
				if (listBlue.Count > nbThread) {
					min = (listBlue.Count / nbThread) * threadNum;
					max = (listBlue.Count / nbThread) * (threadNum + 1);
					if (threadNum == nbThread - 1) {
						max = listBlue.Count;
					}
				} else {
					min = 0;
					max = listBlue.Count;
				}

				// A red arrow whose squared distance to a blue unit is under 2 (about 1.41 units)
				// takes 10 life and is flagged toDelete. The break and the toDelete check keep one
				// arrow from hitting twice.
				for (int j = 0; j < listRedArrows.Count; j++) {					
					for (int i = min; i < max; i++) {						
						
						if (!listRedArrows [j].toDelete) {
							d = Mathf.Pow (listBlue [i].pos.x - listRedArrows [j].pos.x, 2f) + Mathf.Pow (listBlue [i].pos.z - listRedArrows [j].pos.z, 2f);
							if (d < 2) {
								listBlue [i]._controlUnit.life -= 10;
								listRedArrows [j].toDelete = true;
								break;
							}
						}
					}
				}

				// Blue arrows are tested against every red unit in each thread; the toDelete flag
				// still limits each arrow to one hit.
				for (int j = 0; j < listBlueArrows.Count; j++) {					
					for (int i = 0; i < listRed.Count; i++) {						
						
						if (!listBlueArrows [j].toDelete) {
							d = Mathf.Pow (listRed [i].pos.x - listBlueArrows [j].pos.x, 2f) + Mathf.Pow (listRed [i].pos.z - listBlueArrows [j].pos.z, 2f);
							if (d < 2) {
								listRed [i]._controlUnit.life -= 10;
								listBlueArrows [j].toDelete = true;
								break;
							}
						}
					}
				}

				// Each tower picks a target at most once per second: the first blue unit in the
				// slice within squared distance 600, about 24.5 units. The chosen point goes in
				// firePosition, where CheckUnit fires an arrow at it.
				for (int j = 0; j < listTowers.Count; j++) {					
					if (now - listTowers [j].wait > System.TimeSpan.TicksPerSecond) {
						listTowers [j].wait = now;
						for (int i = min; i < max; i++) {
							d = Mathf.Pow (listBlue [i].pos.x - listTowers [j].pos.x, 2f) + Mathf.Pow (listBlue [i].pos.z - listTowers [j].pos.z, 2f);
							
							if (d < 600) {
								listTowers [j].firePosition = listBlue [i].pos;
								break;
							}
						}
					}
				}


				// Squared distance under 2.25 (1.5 units) is contact: both sides switch to
				// attacking, each at most once per second by its own wait stamp. The break ends
				// the search at the first red unit in contact.
				for (int i = min; i < max; i++) {
					
					for (int j = 0; j < listRed.Count; j++) {
					
						d = Mathf.Pow (listBlue [i].pos.x - listRed [j].pos.x, 2f) + Mathf.Pow (listBlue [i].pos.z - listRed [j].pos.z, 2f);
						
						if (d < 2.25f) {
							if (now - listBlue [i].wait > System.TimeSpan.TicksPerSecond) {
								listBlue [i].wait = now;
								listBlue [i].target = listRed [j]._controlUnit;
								listBlue [i]._controlUnit.mvt = Typemvt.attacking;
							}

							if (now - listRed [j].wait > System.TimeSpan.TicksPerSecond) {
								listRed [j].wait = now;
								listRed [j].target = listBlue [i]._controlUnit;
								listRed [j]._controlUnit.mvt = Typemvt.attacking;
							}
							break;
						} else if (d < 200) {
							int nb = 0;
							for (int k = 0; k < listWalls.Count; k++) {

								yy = (listRed [j].pos.z - listBlue [i].pos.z) * (listWalls [k].pos2.x - listWalls [k].pos1.x) - (listRed [j].pos.x - listBlue [i].pos.x) * (listWalls [k].pos2.y - listWalls [k].pos1.y);
								if (yy != 0) {
									ua = ((listRed [j].pos.x - listBlue [i].pos.x) * (listWalls [k].pos1.y - listBlue [i].pos.z) - (listRed [j].pos.z - listBlue [i].pos.z) * (listWalls [k].pos1.x - listBlue [i].pos.x)) / yy;
									ub = ((listWalls [k].pos2.x - listWalls [k].pos1.x) * (listWalls [k].pos1.y - listBlue [i].pos.z) - (listWalls [k].pos2.y - listWalls [k].pos1.y) * (listWalls [k].pos1.x - listBlue [i].pos.x)) / yy;
									if (ua >= 0 && ua <= 1 && ub >= 0 && ub <= 1) {
										nb++;
									}
								}
							}
							// With a clear line, a blue unit already moving to a target is
							// redirected: type 1 walks to this red unit, other types start
							// attacking, at most once per second. An idle red unit responds the
							// same way toward this blue unit.
							if (nb == 0) {
								if (listBlue [i]._controlUnit.mvt == Typemvt.movingtotarget) {

									if (listBlue [i]._controlUnit.type == 1) {
										listBlue [i].target = listRed [j]._controlUnit;
										listBlue [i]._controlUnit.mvt = Typemvt.movetotarget;
									} else {
										if (now - listBlue [i].wait > System.TimeSpan.TicksPerSecond) {
											listBlue [i].wait = now;
											listBlue [i].target = listRed [j]._controlUnit;
											listBlue [i]._controlUnit.mvt = Typemvt.attacking;
										}
									}
								}
								if (listRed [j]._controlUnit.mvt == Typemvt.idle) {
									if (listRed [j]._controlUnit.type == 1) {
										listRed [j].target = listBlue [i]._controlUnit;
										listRed [j]._controlUnit.mvt = Typemvt.movetotarget;
									} else {
										if (now - listRed [j].wait > System.TimeSpan.TicksPerSecond) {
											listRed [j].wait = now;
											listRed [j].target = listBlue [i]._controlUnit;
											listRed [j]._controlUnit.mvt = Typemvt.attacking;
										}
									}
								}
							}

						}
					}
				}
				}
			} catch (System.Exception e) {
				UnityEngine.Debug.Log (System.DateTime.Now + " Thread Exception" + e.Message);
			}
		}
	}

	/// <summary>
	/// Main-thread half of the battle, run once per frame under lockLists. It spawns tower and
	/// archer arrows, moves and expires arrows, refreshes cached positions, removes dead units and
	/// steps each unit's Typemvt state. Lists are walked backward so RemoveAt never skips an
	/// element.
	/// </summary>
	IEnumerator CheckUnit ()
	{

		while (threadEnabled) {
			lock (lockLists) {
			for (int i = 0; i < listTowers.Count; i++) {
				
				// An x of 999 marks a tower with no pending shot; it is set back right after the
				// arrow spawns.
				if (listTowers [i].firePosition.x != 999) {
					Arrows arr = new Arrows ();					
					arr.tr = Instantiate (prefabArrow, listTowers [i].pos, listTowers [i].rot);
					arr.tr.LookAt (listTowers [i].firePosition);
					listRedArrows.Add (arr);
					nbArrows++;
					SoundControler.playBow = true;
					listTowers [i].firePosition.x = 999;
				}
			}

			for (int i = listRedArrows.Count - 1; i > -1; i--) {
				// deleteAfter counts frames, so an arrow expires after a fixed number of frames
				// whether or not it hits.
				listRedArrows [i].deleteAfter--;
				if (listRedArrows [i].deleteAfter < 0) {
					Destroy (listRedArrows [i].tr.gameObject);
					listRedArrows.RemoveAt (i);
				} else {
					// Arrows fly 10 units per scaled second. pos is then copied so the threads can
					// test hits.
					listRedArrows [i].tr.position += listRedArrows [i].tr.forward * Time.deltaTime * 10f;
					listRedArrows [i].pos = listRedArrows [i].tr.position;
					if (listRedArrows [i].toDelete) {
						Destroy (listRedArrows [i].tr.gameObject);
						listRedArrows.RemoveAt (i);
					}
				}
			}

			for (int i = listBlueArrows.Count - 1; i > -1; i--) {
				listBlueArrows [i].deleteAfter--;
				if (listBlueArrows [i].deleteAfter < 0) {
					Destroy (listBlueArrows [i].tr.gameObject);
					listBlueArrows.RemoveAt (i);
				} else {
					listBlueArrows [i].tr.position += listBlueArrows [i].tr.forward * Time.deltaTime * 10f;
					listBlueArrows [i].pos = listBlueArrows [i].tr.position;
					if (listBlueArrows [i].toDelete) {
						Destroy (listBlueArrows [i].tr.gameObject);
						listBlueArrows.RemoveAt (i);
					}
				}
			}

			// Red units are processed only while blue ones exist, because the idle case moves
			// toward listBlue[0].
			if (listBlue.Count > 0) {
				for (int i = listRed.Count - 1; i > -1; i--) {
					listRed [i].pos.x = listRed [i].tr.position.x;
					listRed [i].pos.z = listRed [i].tr.position.z;
					if (listRed [i]._controlUnit.life < 1) {
						lastPos = listRed [i].tr.position;
						Instantiate (prefabDeadRed, lastPos, Quaternion.Euler (90, Random.Range (-90, 90), 0));

						if (listRed [i]._controlUnit.type == 1) {
							nbRedKnightKilled++;
						} else if (listRed [i]._controlUnit.type == 2) {
							nbRedArcherKilled++;
						}
						Destroy (listRed [i].tr.gameObject);
						listRed.RemoveAt (i);
						// totalRed is a float, so the bar shrinks fractionally: 30 of 40 red units
						// left gives a scale of 0.75.
						scaleRedLife.x=listRed.Count / totalRed;
						lifeRed.localScale=scaleRedLife;
					} else {
						switch (listRed [i]._controlUnit.mvt) {
						case Typemvt.idle:
							if (listRed [i]._controlUnit.attacked) {
								listRed [i]._controlUnit.MoveTo (listBlue [0].tr.position.x, listBlue [0].tr.position.z);
								listRed [i]._controlUnit.mvt = Typemvt.movingtotarget;
							}
							break;
						case Typemvt.movetocenter:
							listRed [i]._controlUnit.MoveTo (0f, 0f);
							listRed [i]._controlUnit.mvt = Typemvt.movingtocenter;
							break;
						case Typemvt.movetotarget:
							// target is a ControlUnit, and Unity's == reports a destroyed one as
							// null, so a unit whose target died falls back to idle.
							if (listRed [i].target == null) {
								listRed [i]._controlUnit.mvt = Typemvt.idle;
							} else {
								listRed [i]._controlUnit.MoveTo (listRed [i].target.transform.position.x, listRed [i].target.transform.position.z);
								listRed [i]._controlUnit.mvt = Typemvt.movingtotarget;
							}
							break;
						case Typemvt.movingtotarget:
							if (listRed [i].target == null) {
								listRed [i]._controlUnit.mvt = Typemvt.idle;
							} else {
								listRed [i]._controlUnit.attacked = true;
								// The counter is reset to 10 and the path is redone once it goes
								// below 0, so a moving unit recomputes its path every 11 frames.
								listRed [i].waitBeforeNavmesh--;
								if (listRed [i].waitBeforeNavmesh < 0) {
									listRed [i].waitBeforeNavmesh = 10;
									listRed [i]._controlUnit.MoveTo (listRed [i].target.transform.position.x, listRed [i].target.transform.position.z);
								}
							}
							break;
						case Typemvt.movingtocenter:
							break;
						// A type 1 unit stays in attacking and takes 8 life from its target each
						// frame while the target exists. Other types fire one arrow, then return
						// to idle until the threads set attacking again.
						case Typemvt.attacking:
							if (listRed [i].target == null) {
								listRed [i]._controlUnit.mvt = Typemvt.idle;
							} else {
								if (listRed [i]._controlUnit.type == 1) {
									listRed [i].target.life -= 8;
									SoundControler.playHit = true;
								} else {
									Arrows arr = new Arrows ();
									listRed [i].tr.LookAt (listRed [i].target.transform.position);
									arr.tr = Instantiate (prefabArrow, listRed [i].tr.position, listRed [i].tr.rotation);
									arr.tr.LookAt (listRed [i].target.transform.position);
									listRedArrows.Add (arr);
									nbArrows++;
									listRed [i]._controlUnit.mvt = Typemvt.idle;
									SoundControler.playBow = true;
								}
							}
							break;
						}
					}
				}
			} else {
				// With no blue units left, every red unit forgets its target and stops.
				for (int i = listRed.Count - 1; i > -1; i--) {
					listRed [i]._controlUnit.attacked = false;
					listRed [i].target = null;
					listRed [i]._controlUnit.StopAgent ();
				}
			}
			// Blue units are processed only while red ones exist, because movetocenter picks a
			// random red unit as target.
			if (listRed.Count > 0) {
				for (int i = listBlue.Count - 1; i > -1; i--) {
					listBlue [i].pos.x = listBlue [i].tr.position.x;
					listBlue [i].pos.z = listBlue [i].tr.position.z;
					if (listBlue [i]._controlUnit.life < 1) {

						lastPos = listBlue [i].tr.position;
						Instantiate (prefabDeadBlue, lastPos, Quaternion.Euler (90, Random.Range (-90, 90), 0));
						Destroy (listBlue [i].tr.gameObject);
						listBlue.RemoveAt (i);

						// The blue bar counts the units still in reserve plus those on the field,
						// over the reserve recorded at battle start.
						scaleBlueLife.x=(StaticData.nbKnight + StaticData.nbMage + StaticData.nbArcher + listBlue.Count) / totalBlue;
						lifeBlue.localScale=scaleBlueLife;
					} else {
						switch (listBlue [i]._controlUnit.mvt) {
						case Typemvt.idle:
							// Idle blue units go through movetocenter, which picks a random red
							// target on the next frame; movingtotarget then paths to it when the
							// 11-frame counter runs out.
							listBlue [i]._controlUnit.mvt = Typemvt.movetocenter;
							break;
						case Typemvt.movetocenter:
							listBlue [i].target = listRed [Random.Range (0, listRed.Count)]._controlUnit;
							listBlue [i]._controlUnit.mvt = Typemvt.movingtotarget;
							break;
						case Typemvt.movetotarget:
							if (listBlue [i].target == null) {
								listBlue [i]._controlUnit.mvt = Typemvt.idle;
							} else {
								listBlue [i]._controlUnit.MoveTo (listBlue [i].target.transform.position.x, listBlue [i].target.transform.position.z);
								listBlue [i]._controlUnit.mvt = Typemvt.movingtotarget;
							}
							break;
						case Typemvt.movingtotarget:
							if (listBlue [i].target == null) {
								listBlue [i]._controlUnit.mvt = Typemvt.idle;
							} else {
								listBlue [i].waitBeforeNavmesh--;
								if (listBlue [i].waitBeforeNavmesh < 0) {
									listBlue [i].waitBeforeNavmesh = 10;
									listBlue [i]._controlUnit.MoveTo (listBlue [i].target.transform.position.x, listBlue [i].target.transform.position.z);
								}
							}
							break;
						case Typemvt.movingtocenter:
							break;
						case Typemvt.attacking:
							if (listBlue [i].target == null) {
								listBlue [i]._controlUnit.mvt = Typemvt.idle;
							} else {
								if (listBlue [i]._controlUnit.type == 1) {
									listBlue [i].target.life -= 8;
									SoundControler.playHit = true;
								} else {
									Arrows arr = new Arrows ();
									listBlue [i].tr.LookAt (listBlue [i].target.transform.position);
									arr.tr = Instantiate (prefabArrow, listBlue [i].tr.position, listBlue [i].tr.rotation);
									arr.tr.LookAt (listBlue [i].target.transform.position);
									listBlueArrows.Add (arr);
									nbArrows++;
									listBlue [i]._controlUnit.mvt = Typemvt.idle;
									SoundControler.playBow = true;
								}
							}
							break;
						}
					}
				}
			} else {
				for (int i = listBlue.Count - 1; i > -1; i--) {
					listBlue [i].target = null;
					listBlue [i]._controlUnit.StopAgent ();
				}
			}
			}

			// endGame ends this loop and, through the shared flag, the collision threads.
			if (endGame) {
				threadEnabled = false;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Only logs the blue life bar's lossyScale.
	/// </summary>
	public void InitGame ()
	{
		UnityEngine.Debug.Log ("anchoredPosition:" + lifeBlue.lossyScale);
	}

	/// <summary>
	/// Runs the fade overlay and quits on Escape. At home it runs a 3-second tick and held-button
	/// purchases; in battle it checks for the end of the fight. In both modes it refreshes the
	/// counter texts when their values change.
	/// </summary>
	void Update ()
	{
		// BtnClash sets fadein, and alpha rises 10 per frame to darken the screen before the
		// battle scene loads.
		if (fadein) {
			FadeIn.color = new Color (0, 0, 0, alpha / 255f);
			alpha += 10;
		} else if (alpha >= 0) {
			FadeIn.color = new Color (0, 0, 0, alpha / 255f);
			alpha -= 10;
			if (alpha < 5) {
				FadeIn.gameObject.SetActive (false);
			}
		}

		if (Input.GetKeyDown (KeyCode.Escape)) {
			Application.Quit();
		}

		dtClick += Time.deltaTime;

		if (isMyHome) {
			dt += Time.deltaTime;
			if (dt > 3) {
				if (ads.AdReady () && !btnAdsEnabled) {
					btnAdsEnabled = true;
					for (int i = 0; i < btnAds.Length; i++) {
						btnAds [i].SetActive (true);
					}
				} else if (!ads.AdReady () && btnAdsEnabled) {
					btnAdsEnabled = false;
					for (int i = 0; i < btnAds.Length; i++) {
						btnAds [i].SetActive (false);
					}
				}
				waitForUnitReady--;
				if (waitForUnitReady > 0) {
					btnClash.interactable = false;
				} else {
					if (StaticData.nbKnight + StaticData.nbArcher + StaticData.nbMage > 0) {
						btnClash.interactable = true;
					}
				}

				// ManageUser is refreshed only when no train button is held and more than 10 s of
				// real clock time have passed since the last request.
				if (unitClicked == 0) {
					if (System.DateTime.Now.Ticks - StaticData.lastManageUser > 100000000)
					{
						StartCoroutine (ManageUser ());
					}

				}
				dt = 0f;

				for (int i = listUpgrade.Count - 1; i > -1; i--) {
					listUpgrade [i].timeLeft--;
					listUpgrade [i].txtButton.text = "Upgrade ready in\n" + StaticData.FormatTime (listUpgrade [i].timeLeft);
					if (listUpgrade [i].timeLeft < 1) {
						listUpgrade [i].txtButton.text = string.Empty;
						listUpgrade.RemoveAt (i);
					}
				}
			}

			// The first round after BtnDown happens at once because dtClick is set to 1. The
			// interval then shrinks 1, 0.9, 0.8 and so on; after about nine rounds it falls below
			// 0.2, and each later round tries 21 purchases.
			if (dtClick >= waitToBuy && unitClicked > 0) {
				if (CanCreateUnit ()) {

					dtClick = 0f;
					if (waitToBuy > 0.2f) {
						waitToBuy -= 0.1f;
					}

					int nbLoop = 1;
					if (waitToBuy < 0.2f) {
						nbLoop = 21;
					}
				
					if (StaticData.nbGem > 0 && unitClicked > 0) {
						SoundControler.playClic = true;
						for (int j = 0; j < nbLoop; j++) {
							// Type 1 costs 1 gem and type 2 costs 2. The gem count must be
							// strictly above the price, so 2 gems buy a type 1 unit but not a type
							// 2.
							int price = 0;
							if (unitClicked == 1) {
								price = 1;
							} else if (unitClicked == 2) {
								price = 2;
							}
						
							if (CanCreateUnit () && StaticData.nbGem > price) {
								waitForUnitReady = 10;
							
								if (unitClicked == 1) {
									StaticData.nbKnight++;
									// Purchases add up in nbKnightToBuy and nbArcherToBuy until
									// BtnUp or BtnExit sends them through BuyUnit.
									nbKnightToBuy++;
								} if (unitClicked == 2) {
									StaticData.nbArcher++;
									nbArcherToBuy++;
								}
								StaticData.nbGem -= price;
							
								// Pos sets posX and posY for the next unit number; CreateUnitBlue
								// gets them as the cell the new unit walks to.
								FindNextPos.Pos (myNbUnit + 1);

								// Levels 5 to 9 spawn new units at x from -40 to -31, other levels
								// at 30 to 39; the int Random.Range excludes its upper bound.
								if (StaticData.myLevel > 4 && StaticData.myLevel < 10) {
									CreateUnitBlue (Random.Range (-40, -30), Random.Range (-20, 20), unitClicked, FindNextPos.posX, FindNextPos.posY);
								} else {
									CreateUnitBlue (Random.Range (30, 40), Random.Range (-20, 20), unitClicked, FindNextPos.posX, FindNextPos.posY);
								}
							
							
						
							}
						}
					}
				}
			}
		} else {
			if (nbRed != listRed.Count) {
				nbRed = listRed.Count;

			}

			if (nbBlue != listBlue.Count) {
				nbBlue = listBlue.Count;
				
			}

			// && binds tighter than ||, so the battle ends either when the blue reserve and field
			// are both empty or when every red unit is gone, even with blue units left in reserve.
			if (!endGame && attackStarted && (StaticData.nbKnight == 0 && StaticData.nbArcher == 0 && StaticData.nbTank == 0 && listBlue.Count == 0 || listRed.Count == 0)) {
				if (ads.AdReady () && !btnAdsEnabled) {
					btnAdsEnabled = true;
					for (int i = 0; i < btnAds.Length; i++) {
						btnAds [i].SetActive (true);
					}
					UnityEngine.Debug.Log (System.DateTime.Now + "#Ads ready");
				} else if (!ads.AdReady () && btnAdsEnabled) {	
					UnityEngine.Debug.Log (System.DateTime.Now + "#Ads not ready");
					btnAdsEnabled = false;
					for (int i = 0; i < btnAds.Length; i++) {
						btnAds [i].SetActive (false);
					}
				}

				attackStarted = false;
				endGame = true;
				if (listRed.Count == 0) {
					//VICTOIRE
					StartCoroutine (ManageAttack (1));
					for (int i = 0; i < txtGain.Length; i++) {
						// Victory pays 2 gems per red unit killed: 12 knights and 5 archers give
						// 34 gems.
						txtGain [i].text = (nbRedKnightKilled + nbRedArcherKilled) * 2 + " x ";
					}
					panelWin.gameObject.SetActive (true);
					StaticData.nbGem += (nbRedKnightKilled + nbRedArcherKilled) * 2;
				} else {
					//PERDU
					panelLost.gameObject.SetActive (true);
					StartCoroutine (ManageAttack (2));
				}
			}
			// Refreshed every battle frame; once frames stop, the threads exit within about 10 s.
			timeThread = System.DateTime.UtcNow.Ticks;
		}

		if (nbGem != StaticData.nbGem) {
			nbGem = StaticData.nbGem;
			for (int i = 0; i < txtNbGem.Length; i++) {
				txtNbGem [i].text = "x " + StaticData.nbGem;
			}
		}
		if (nbKnight != StaticData.nbKnight) {
			nbKnight = StaticData.nbKnight;
			for (int i = 0; i < txtNbKnigh.Length; i++) {
				txtNbKnigh [i].text = "x " + StaticData.nbKnight;
			}
		}

		if (nbArcher != StaticData.nbArcher) {
			nbArcher = StaticData.nbArcher;
			for (int i = 0; i < txtNbArcher.Length; i++) {
				txtNbArcher [i].text = "x " + StaticData.nbArcher;
			}
		}
	}

	/// <summary>
	/// True only while stored knights, archers and mages together stay below both 1000 and
	/// maxTroups.
	/// </summary>
	bool CanCreateUnit ()
	{
		if (StaticData.nbKnight + StaticData.nbArcher + StaticData.nbMage < 1000 && StaticData.nbKnight + StaticData.nbArcher + StaticData.nbMage < StaticData.maxTroups) {
			return true;
		}
		return false;
	}

	#region BTN
	public void BtnEnd ()
	{
		ClosePanel (true);
		panelWin.gameObject.SetActive (false);
		panelLost.gameObject.SetActive (false);
	}

	public void BtnEndBonus ()
	{
		ClosePanel (true);
		panelWin.gameObject.SetActive (false);
		panelLost.gameObject.SetActive (false);
		ads.ShowAd ();
	}

	public void BtnTrain (int type)
	{
		ClosePanel (true);
		panelUnits.gameObject.SetActive (true);
	}

	public void BtnShop (int type)
	{
		ClosePanel (true);
		panelShop.gameObject.SetActive (true);
	}

	public void BtnCastle (int type)
	{
		ClosePanel (true);
		panelCastle.gameObject.SetActive (true);
	}

	public void BtnSettings ()
	{

		ClosePanel (true);
		panelSetting.gameObject.SetActive (true);
	}

	public void BtnBuyGems ()
	{
		ClosePanel (true);
		panelGems.gameObject.SetActive (true);
	}

	/// <summary>
	/// The first attack with red units present starts the threads, once per battle. Each press
	/// sends up to 100 units of the chosen type from the reserve. For example, with 250 knights,
	/// 100 are sent, 150 stay and nbKnightToBuy becomes -100, so BuyUnit reports them as removed.
	/// </summary>
	public void BtnAttack (int type)
	{
		if (!attackStarted && listRed.Count > 0) {
			attackStarted=true;
			if (!endGame) {
				StartThread ();
			}
		}
		ClosePanel (true);
		if (type == 1) {
			if (StaticData.nbKnight >= 100) {
				units = 100;
				StaticData.nbKnight -= units;
				nbKnightToBuy = -units;
			} else {
				units = StaticData.nbKnight;
				StaticData.nbKnight = 0;
				nbKnightToBuy = -units;
			}
		}
		if (type == 2) {
			if (StaticData.nbArcher >= 100) {
				units = 100;
				StaticData.nbArcher -= units;
				nbArcherToBuy = -units;
			} else {
				units = StaticData.nbArcher;
				StaticData.nbArcher = 0;
				nbArcherToBuy = -units;
			}
		}
		StartCoroutine (BuyUnit ());

		// The spawn side follows the opponent's level, x -40 for levels 5 to 9 and 40 otherwise,
		// matching the sides used at home.
		if (StaticData.redLevel > 4 && StaticData.redLevel < 10) {
			CreateAttackUnit (-40, Random.Range (-20, 20), units, type);
		} else {
			CreateAttackUnit (40, Random.Range (-20, 20), units, type);
		}
	}

	public void BtnClosePanel ()
	{
		ClosePanel (true);
	}

	/// <summary>
	/// Hides the dialog panels and rewrites the blue name; the click sound plays only when sound is
	/// true.
	/// </summary>
	public void ClosePanel (bool sound)
	{
		if (sound) {
			SoundControler.playClic = true;
		}

		txtNameBlue.text = StaticData.username; 
		panelUnits.gameObject.SetActive (false);
		panelShop.gameObject.SetActive (false);
		panelWin.gameObject.SetActive (false);
		panelLost.gameObject.SetActive (false);
		panelSetting.gameObject.SetActive (false);
		panelCastle.gameObject.SetActive (false);
		panelUpgrade.gameObject.SetActive (false);
		panelGems.gameObject.SetActive (false);
	}

	int units;
	int upgradeTime, upgradePrice;

	/// <summary>
	/// Requires gems at or above the price, unlike unit purchases, which need strictly more. Only a
	/// castle upgrade adds a countdown and charges gems; ManageUpgrade is posted whenever the gem
	/// check passes.
	/// </summary>
	public void BtnValidUpgrade ()
	{
		if (StaticData.nbGem >= upgradePrice) {
			ClosePanel (true);
			Upgrade up = new Upgrade ();
			up.timeLeft = upgradeTime;

			if (typeUpgrade.Equals ("castle")) {
				txtCastleTime.transform.parent.gameObject.SetActive (true);
				up.txtButton = txtCastleTime.GetComponent <Text> ();
				up.txtButton.text = "Upgrade ready in\n" + StaticData.FormatTime (up.timeLeft);
				listUpgrade.Add (up);
				btnUpgradeCastle.SetActive (false);
				StaticData.nbGem -= upgradePrice;
			}
			StartCoroutine (ManageUpgrade ());
		}

	}

	/// <summary>
	/// Fills the upgrade panel from StaticData for the current level, then shows it; other type
	/// values open the panel with its texts unchanged.
	/// </summary>
	public void BtnUpgrade (string type)
	{
		typeUpgrade = type;

		if (typeUpgrade.Equals ("castle")) {
			
			upgradeTime = StaticData.TimeToUpgrade (StaticData.myLevel);
			upgradePrice = StaticData.Price (StaticData.myLevel);

			txtUpgradeWhat.text = "Upgrade to level " + (StaticData.myLevel + 1);
			txtUpgradeDetail1.text = "Troups capacity : " + StaticData.MaxTroups (StaticData.myLevel) + "+" + (StaticData.MaxTroups (StaticData.myLevel + 1) - StaticData.MaxTroups (StaticData.myLevel));
			txtUpgradeDetail2.text = "Towers capacity : " + StaticData.MaxTower (StaticData.myLevel) + "+" + (StaticData.MaxTower (StaticData.myLevel + 1) - StaticData.MaxTower (StaticData.myLevel));
			                                                txtUpgradeTime.text = "Upgrade time : " + StaticData.FormatTime (upgradeTime);
			txtUpgradePrice.text = "" + upgradePrice;
		}

		ClosePanel (true);
		panelUpgrade.gameObject.SetActive (true);
	}

	public void BtnRestart ()
	{
		SoundControler.playClic = true;
		// Both lists are cleared before reloading scene 0.
		listBlue.Clear ();
		listRed.Clear ();
		Application.LoadLevel (0);
	}

	/// <summary>
	/// Setting dtClick to 1 lets the next Update buy at once, since waitToBuy is at most 1.
	/// </summary>
	public void BtnDown (int type)
	{
		unitClicked = type;
		dtClick = 1f;
	}

	/// <summary>
	/// Stops buying, resets the interval and sends the purchases gathered while the button was
	/// held.
	/// </summary>
	public void BtnUp (int type)
	{
		unitClicked = 0;
		waitToBuy = 1f;
		StartCoroutine (BuyUnit ());
		dtClick = 1f;
	}

	public void BtnExit (int type)
	{
		unitClicked = 0;
		waitToBuy = 1f;
		StartCoroutine (BuyUnit ());
		dtClick = 1f;
	}
	#endregion
	/// <summary>
	/// Needs at least one stored unit. It saves, starts the fade to black and asks for an opponent;
	/// the scene loads only once ManageAttack gets a reply.
	/// </summary>
	public void BtnClash ()
	{
		SoundControler.playClic = true;
		if (StaticData.nbKnight + StaticData.nbArcher + StaticData.nbMage > 0) {
			StaticData.SaveData (0);
			fadein = true;
			FadeIn.gameObject.SetActive (true);
			alpha = 0;
			StartCoroutine (ManageAttack (0));


		}
	}

	public void BtnMenu ()
	{
		SoundControler.playClic = true;
		StaticData.SaveData (0);
		Controler.isMyHome = true;
		// -1 differs from any level the reply can hold, so ManageUser always loads the home scene
		// for the returned level.
		StaticData.myLevelOld = -1;
		StartCoroutine (ManageUser ());


	}

	public void BtnAds ()
	{
		BtnClosePanel ();
		SoundControler.playClic = true;
		ads.ShowAd ();
	}

	/// <summary>
	/// type 0 asks for an opponent, 1 reports a victory and 2 a defeat, with the red kill counts.
	/// The reply must end with '*' and is split on '*'. For type 0 the red fields are stored, and
	/// the scene follows redLevel: below 5 loads scene 1, below 10 scene 2 and below 17 scene 3, so
	/// level 7 loads scene 2.
	/// </summary>
	IEnumerator ManageAttack (int type)
	{
		string PostInfoUrl = "https://api.game-server.example/megaclash/manageattack.php?tick=" + Random.Range (0, 100000);
		WWWForm form = new WWWForm ();
		form.AddField ("localID", StaticData.localID);
		form.AddField ("type", type);
		form.AddField ("knight", nbRedKnightKilled);
		form.AddField ("archer", nbRedArcherKilled);
		form.AddField ("tank", nbRedTankKilled);
		form.AddField("crc",0);
		form.AddField("redid",StaticData.redId);
		form.AddField("clashid",StaticData.clashId);
		form.AddField("fps", ""+FPS.moyFPS);
		form.AddField("processorCount", ""+UnityEngine.SystemInfo.processorCount);


		WWW www = new WWW (PostInfoUrl, form);
		yield return www;
		if (www != null) {
			if (www.error != null) {
				UnityEngine.Debug.Log (System.DateTime.Now + "#ManageAttack:" + www.error);
				//Lost connexion
			} else {
				if (www.text.TrimEnd ().EndsWith ("*")) {
					string[] results = www.text.Split ('*');
					if (results.Length > 1) {
						int.TryParse (results [0], out StaticData.redKnight);
						int.TryParse (results [1], out StaticData.redArcher);
						int.TryParse (results [2], out StaticData.redMage);
						int.TryParse (results [3], out StaticData.redLevel);
						int.TryParse (results [4], out StaticData.redId);
						StaticData.redName=	results [5];
						int.TryParse (results [6], out StaticData.clashId);
						if (type == 0) {
							Controler.isMyHome = false;
							if (StaticData.redLevel < 5) { 
								SceneManager.LoadScene (1);
							} else if (StaticData.redLevel < 10) {
								SceneManager.LoadScene (2);
							} else if (StaticData.redLevel < 17) {
								SceneManager.LoadScene (3);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Stamps the request time first, so Update's 10-second check spaces the calls. bonus is sent,
	/// then zeroed. A '*'-terminated reply updates gems, unit counts, level and castle time, and a
	/// scene is loaded only when the level changed.
	/// </summary>
	IEnumerator ManageUser ()
	{
		StaticData.lastManageUser = System.DateTime.Now.Ticks;
		string PostInfoUrl = "https://api.game-server.example/megaclash/manageuser.php?tick=" + UnityEngine.Random.Range (0, 100000);

		WWWForm form = new WWWForm ();
		form.AddField ("localID", StaticData.localID);
		form.AddField ("username", StaticData.username);
		form.AddField ("email", StaticData.email);

		form.AddField ("ads", StaticData.ads);

		form.AddField ("bonus", StaticData.bonus);
		form.AddField ("deviceModel", UnityEngine.SystemInfo.deviceModel);
		form.AddField ("appversion", Application.version);
		form.AddField ("version", StaticData.version);
		StaticData.bonus = 0;

		WWW www = new WWW (PostInfoUrl, form);
		yield return www;

		if (www != null) {
			if (www.error != null) {
				UnityEngine.Debug.Log (System.DateTime.Now + "#ManageUser:" + www.error);
				//Lost connexion
			} else {
				if (www.text.TrimEnd ().EndsWith ("*")) {
					string[] results = www.text.Split ('*');
					if (results.Length > 1) {
						int.TryParse (results [0], out StaticData.nbGem);
						int.TryParse (results [1], out StaticData.nbKnight);
						int.TryParse (results [2], out StaticData.nbArcher);
						int.TryParse (results [3], out StaticData.nbMage);
						int.TryParse (results [4], out StaticData.myLevel);
						int.TryParse (results [5], out StaticData.castleTime);
						if (StaticData.myLevelOld != StaticData.myLevel) {
							StaticData.myLevelOld = StaticData.myLevel;
							if (StaticData.myLevel < 5) { 
								SceneManager.LoadScene (1);
							} else if (StaticData.myLevel < 10) {
								SceneManager.LoadScene (2);
							} else if (StaticData.myLevel < 17) {
								SceneManager.LoadScene (3);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Posts a buy of the object named by typeUpgrade for this localID.
	/// </summary>
	IEnumerator ManageUpgrade ()
	{
		string PostInfoUrl = "https://api.game-server.example/megaclash/manageupgrade.php?tick=" + UnityEngine.Random.Range (0, 100000);

		WWWForm form = new WWWForm ();
		form.AddField ("type", "buy");
		form.AddField ("localID", StaticData.localID);
		form.AddField ("object", typeUpgrade);
		StaticData.bonus = 0;

		WWW www = new WWW (PostInfoUrl, form);
		yield return www;

		if (www != null) {
			if (www.error != null) {
				UnityEngine.Debug.Log (System.DateTime.Now + "#ManageUpgrade:" + www.error);
				//Lost connexion
			} else {
				if (www.text.TrimEnd ().EndsWith ("*")) {
					string[] results = www.text.Split ('*');
					if (results.Length > 1) {
					}
				}
			}
		}

	}

	/// <summary>
	/// Enables the first MaxTower(myLevel) towers in the towers array.
	/// </summary>
	void UpdateTower ()
	{
		for (int i = 0; i < StaticData.MaxTower (StaticData.myLevel); i++) {
			towers [i].gameObject.SetActive (true);
		}
	}

	/// <summary>
	/// Resets the troop texts, enables the towers and spawns every stored knight, then archer, in
	/// place (1000 means no move order). A positive castleTime resumes the upgrade countdown and
	/// hides the upgrade button.
	/// </summary>
	IEnumerator InitMyCastle ()
	{
		for (int i = 0; i < txtTroups.Length; i++) {
			txtTroups [i].text = "0";
		}
		
		UpdateTower ();
		for (int i = 0; i < StaticData.nbKnight; i++) {
			
			FindNextPos.Pos (myNbUnit + 1);
			CreateUnitBlue (FindNextPos.posX, FindNextPos.posY, 1, 1000, 1000);
		}
		for (int i = 0; i < StaticData.nbArcher; i++) {
			
			FindNextPos.Pos (myNbUnit + 1);
			CreateUnitBlue (FindNextPos.posX, FindNextPos.posY, 2, 1000, 1000);
		}

		StaticData.maxTroups = StaticData.MaxTroups (StaticData.myLevel);

		if (StaticData.castleTime <= 0) {
			txtCastleTime.transform.parent.gameObject.SetActive (false);
			btnUpgradeCastle.SetActive (true);
		} else {
			txtCastleTime.transform.parent.gameObject.SetActive (true);
			btnUpgradeCastle.SetActive (false);
			Upgrade up = new Upgrade ();
			up.timeLeft = StaticData.castleTime;
			up.txtButton = txtCastleTime.GetComponent <Text> ();
			up.txtButton.text = StaticData.FormatTime (up.timeLeft);
			listUpgrade.Add (up);
		}
		yield return null;
	}

	bool btnAdsEnabled;

	/// <summary>
	/// Enables MaxTower(redLevel) towers, recording each fire point 4 units above the tower. It
	/// then spawns archers, then knights, at position numbers counting up from 10. It records the
	/// totals used as denominators for both life bars.
	/// </summary>
	IEnumerator InitRedCastle ()
	{
		txtNameRed.text = StaticData.redName;
		
		redTower = StaticData.MaxTower (StaticData.redLevel);
		int nextPos = 10;
		for (int j = 0; j < redTower; j++) {
			towers [j].gameObject.SetActive (true);
			Towers to = new Towers ();
			to.pos = towers [j].position + new Vector3 (0f, 4, 0f);
			to.rot = towers [j].rotation;
			listTowers.Add (to);
		}
		
		for (int i = 0; i < StaticData.redArcher; i++) {
			FindNextPos.Pos (nextPos);
			CreateUnitRed (FindNextPos.posX, FindNextPos.posY, 2);
			nextPos++;
		}
		for (int i = 0; i < StaticData.redKnight; i++) {
			FindNextPos.Pos (nextPos);
			CreateUnitRed (FindNextPos.posX, FindNextPos.posY, 1);
			nextPos++;
		}


		totalRed = listRed.Count;
		scaleRedLife.x=listRed.Count / totalRed;
		lifeRed.localScale=scaleRedLife;
		// The blue total is the reserve before any attack, so sending units does not shrink the
		// blue bar.
		totalBlue = StaticData.nbKnight + StaticData.nbArcher + StaticData.nbMage;

		yield return null;
	}



	int idred;


	/// <summary>
	/// Posts only when some pending delta is nonzero. The deltas are zeroed before the request, so
	/// purchases made while it is in flight add up for the next post.
	/// </summary>
	IEnumerator BuyUnit ()
	{
		UnityEngine.Debug.Log ("BuyUnit ");
		if (nbKnightToBuy != 0 || nbArcherToBuy != 0 || nbTankToBuy != 0) {
			string PostInfoUrl = "https://api.game-server.example/megaclash/manageunit.php?tick=" + UnityEngine.Random.Range (0, 100000);

			WWWForm form = new WWWForm ();
			form.AddField ("localID", StaticData.localID);
			form.AddField ("knight", nbKnightToBuy);
			form.AddField ("archer", nbArcherToBuy);
			form.AddField ("tank", nbTankToBuy);
			nbKnightToBuy = 0;
			nbArcherToBuy = 0;
			nbTankToBuy = 0;
			WWW www = new WWW (PostInfoUrl, form);
			yield return www;

			if (www != null) {
				if (www.error != null) {
					UnityEngine.Debug.Log (System.DateTime.Now + "#BuyUnit:" + www.error);
					//Lost connexion
				} else {
					if (www.text.TrimEnd ().EndsWith ("*")) {

					}
				}
			}
		}
	}

	/// <summary>
	/// Signed counts not yet sent: positive for purchases, negative for units sent into battle.
	/// </summary>
	int nbKnightToBuy, nbArcherToBuy, nbTankToBuy;
	/// <summary>
	/// Type of the train button being held; 0 when none is held.
	/// </summary>
	private int unitClicked;
	private int nbRedKnightKilled, nbRedArcherKilled, nbRedTankKilled;

	/// <summary>
	/// attackStarted keeps StartThread to one call per battle; endGame makes the end-of-battle
	/// branch run once and stops CheckUnit.
	/// </summary>
	private bool attackStarted, endGame;

	private bool fadein;

	private Vector3 lastPos;
	int nbArrows;

	public RectTransform lifeBlue, lifeRed;
	/// <summary>
	/// Floats so the life bar ratios divide fractionally.
	/// </summary>
	float totalRed, totalBlue;

	Typemvt lastmbt;
	/// <summary>
	/// Reused scale vectors; only x changes before each one is assigned to its bar.
	/// </summary>
	Vector3 scaleRedLife =new Vector3(1f,1f,1f);
	Vector3 scaleBlueLife =new Vector3(1f,1f,1f);





}
