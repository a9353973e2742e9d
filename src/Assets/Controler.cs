/*
 * Runs both the home-castle screen and the battle scene, and Start picks between them with the
 * static isMyHome flag. At home, Update toggles the ad buttons, counts down pending upgrades and
 * syncs with the server at intervals. It also turns a held button into knight purchases, which
 * BuyUnit reports to the server. In battle, background threads running ThreadCollision find hits
 * and targets, while the CheckUnit coroutine spawns and moves arrows, removes dead units and
 * advances each unit's movement state; both sides hold a lock on listBlue. Server replies are
 * '*'-separated fields parsed into StaticData.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

public class Controler : MonoBehaviour
{
    public Transform prefabRed;
    public Transform prefabRed2;

    public Transform prefabBlue;
    public Transform prefabBlue2;
    /// <summary>
    /// Static, so it survives scene loads: ManageAttack sets it false before loading a battle scene
    /// and BtnMenu sets it back to true, and Start branches on it.
    /// </summary>
    public static bool isMyHome = true;
    /// <summary>
    /// listBlue also serves as the lock object shared by every collision thread, CheckUnit and
    /// CreateAttackUnit. The collision threads read listRed, listTowers and listRedArrows inside
    /// that same lock.
    /// </summary>
    public List<Units> listRed = new List<Units>();
    public List<Units> listBlue = new List<Units>();
    public List<Towers> listTowers = new List<Towers>();
    public List<Arrows> listRedArrows = new List<Arrows>();
    public List<Arrows> listBlueArrows = new List<Arrows>();
    /// <summary>
    /// Pending upgrades whose timeLeft drops by one on each home tick in Update; an entry is
    /// removed once timeLeft falls below 1.
    /// </summary>
    List<Upgrade> listUpgrade = new List<Upgrade>();

    int unit = 0;
    /// <summary>
    /// Cached copies of the red and blue list sizes, refreshed each battle frame.
    /// </summary>
    int nbRed;
    int nbBlue;


    public Transform prefabDeadBlue;
    public Transform prefabDeadRed;
    public Transform prefabArrow;
    public Text txtNameRed;
    public Text txtNameBlue;

    public GameObject btnAds1;
    public GameObject btnAds2;
    public GameObject panelClash;


    public GameObject panelMenu;

    public GameObject trees;
    public Transform panelUnits;
    public Transform panelShop;
    public Transform panelUpgrade;
    public Transform panelCastle;
    public Transform panelWin;
    public Transform panelLost;
    public Transform panelSetting;
    public Transform panelRanking;
    public Transform panelGems;

    public static int nbNav = 10;


    /// <summary>
    /// Several text fields can show the same value. The -1 start of nbGem and nbKnight differs from
    /// the counts, so the first Update writes every text.
    /// </summary>
    public Text[] txtNbGem;
    public Text[] txtNbKnigh;
    public Text[] txtGain;
    public Text[] txtTroups;
    public Text[] txtMaxTroups;
    int nbGem = -1;
    int nbKnight = -1;

    public Image FadeIn;

    public Button btnClash;

    public Text txtUpgradeTime;
    public Text txtUpgradePrice;
    public Text txtUpgradeDetail1;
    public Text txtUpgradeDetail2;
    public Text txtUpgradeWhat;

    public Text txtCastleTime;
    public Text txtCastleTroups;

    int redTower = 0;
    /// <summary>
    /// Fade-in counter. Update lowers it by 10 per frame from 255, so it reaches 5 after 25 frames,
    /// and the next frame sets it to -5 and hides the overlay.
    /// </summary>
    public int alpha = 255;

    /// <summary>
    /// Scene tower objects. Awake hides them all, and only the first MaxTower(level) entries are
    /// shown again.
    /// </summary>
    public Transform[] towers;
    /// <summary>
    /// Count of home blue units. It names each new unit and is the index passed to FindNextPos for
    /// its cell.
    /// </summary>
    int myNbUnit = 0;
    public Text txtCastleLevel;


    Thread[] _thread;
    /// <summary>
    /// Shared stop flag read by every collision thread and by CheckUnit; clearing it ends both
    /// loops.
    /// </summary>
    bool threadEnabled = true;
    long timeT = 0;
    /// <summary>
    /// Incremented once per collision-thread pass.
    /// </summary>
    public static int counter = 0;
    AdsUnity ads;
    /// <summary>
    /// Set by BtnUpgrade. The upgrade branches run only when it equals "castle", and string.Equals
    /// is case-sensitive.
    /// </summary>
    string typeUpgrade = "Castle";

    public GameObject btnUpgradeCastle;
    public GameObject btnUpgradeKnight;
    public GameObject btnUpgradeArcher;
    public GameObject btnUpgradeMage;

    /// <summary>
    /// Countdown in home ticks. Buying sets it to 7, and the Clash button stays disabled while it
    /// is above 0, so it re-enables on the seventh tick after the last buy.
    /// </summary>
    int waitForUnitReady = -1;
    int redNbUnit = 0;
    /// <summary>
    /// Watchdog timestamp: each battle frame Update stores the current UTC ticks here. A collision
    /// thread stops everything once it is more than 100,000,000 ticks old, which is 10 seconds at
    /// 100 ns per tick.
    /// </summary>
    long timeThread = 0;

    long now = 0;
    /// <summary>
    /// Number of collision threads; each thread uses it to size its slice of listBlue.
    /// </summary>
    int nbThread = 0;

    public static int oldCounter = 0;


    void Awake()
    {
        // Hides every tower before Start, so only the towers that InitRedCastle or UpdateTower
        // activate are visible.
        for (int t = 0; t < towers.Length; t++) towers[t].gameObject.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {
        // this prevents any slowdown of the thread if the app goes in the background
        Application.runInBackground = true;
        // The screen starts fully black, and Update fades it out through alpha.
        FadeIn.color = new Color(0, 0, 0, 1);
        txtNameBlue.text = StaticData.username;

        trees.SetActive(true);
        btnClash.interactable = false;
        // A time scale of 3 triples Time.deltaTime, so Update's 3-second tick passes in about one
        // real second and arrows move three times as fast.
        Time.timeScale = 3;
        // Hides all overlay panels without playing the click sound.
        ClosePanel(false);
        // The ad component is looked up by the object name "Ads"; Update polls AdReady on it at
        // home.
        ads = GameObject.Find("Ads").GetComponent<AdsUnity>();
        if (isMyHome)
        {
            StartCoroutine(InitMyCastle());
            StaticData.typeMusic = 1;
            panelClash.SetActive(false);
            panelMenu.SetActive(true);
            for (int t = 0; t < txtMaxTroups.Length; t++) txtMaxTroups[t].text = "/ " + StaticData.maxTroups;
            // Shows the troop gain of the next level, MaxTroups(level+1) minus MaxTroups(level).
            txtCastleTroups.text = "Troups : +" + (StaticData.MaxTroups(StaticData.myLevel + 1) - StaticData.MaxTroups(StaticData.myLevel));
            txtCastleLevel.text = "level " + StaticData.myLevel;
        }
        else
        {
            StaticData.typeMusic = 2;
            panelClash.SetActive(true);
            panelMenu.SetActive(false);
            // StartCoroutine runs InitRedCastle up to its single yield at once, so listRed and
            // listTowers are filled before CheckUnit and the threads start.
            StartCoroutine(InitRedCastle());
            StartCoroutine(CheckUnit());
            StartThread();
        }
    }

    /// <summary>
    /// Spawns a home unit at grid cell (x, y), scaled by 1.7 world units, so cell (3, -2) lands at
    /// (5.1, 0, -3.4). A moveToX of 1000 means stay put, as InitMyCastle passes. Any other value
    /// walks the unit to the target cell with moveTime 120.
    /// </summary>
    void CreateUnitBlue(int x, int y, int type, int moveToX, int moveToZ)
    {
        Units unit = new Units();
        Transform q;
        if (type == 1) q = Instantiate(prefabBlue, new Vector3(x * 1.7f, 0, y * 1.7f), Quaternion.Euler(0, 0, 0));
        else q = Instantiate(prefabBlue, new Vector3(x * 1.7f, 0, y * 1.7f), Quaternion.Euler(0, 0, 0));
        unit._controlUnit = q.GetComponent<ControlUnit>();
        if (moveToX != 1000)
        {
            unit._controlUnit.MoveTo(moveToX * 1.7f, moveToZ * 1.7f);
            unit._controlUnit.moveTime = 120;
        }

        unit._controlUnit.type = type;
        unit.tr = q;

        unit._controlUnit.life = 45;
        // Uses myNbUnit before the increment, so the first unit is named "Blue0".
        unit.tr.name = "Blue" + myNbUnit;

        listBlue.Add(unit);
        myNbUnit++;

        for (int t = 0; t < txtTroups.Length; t++) txtTroups[t].text = "" + myNbUnit;
    }

    /// <summary>
    /// Spawns a defender on the same 1.7-unit grid with no movement order; defenders are numbered
    /// by redNbUnit.
    /// </summary>
    void CreateUnitRed(int x, int y, int type)
    {
        Units unit = new Units();
        Transform q;
        if (type == 1) q = Instantiate(prefabRed, new Vector3(x * 1.7f, 0, y * 1.7f), Quaternion.Euler(0, 0, 0));
        else q = Instantiate(prefabRed, new Vector3(x * 1.7f, 0, y * 1.7f), Quaternion.Euler(0, 0, 0));
        unit._controlUnit = q.GetComponent<ControlUnit>();
        unit.tr = q;
        unit._controlUnit.life = 45;
        unit.tr.name = "Red" + redNbUnit;
        redNbUnit++;
        listRed.Add(unit);
    }

    /// <summary>
    /// Lays out nb attackers in a block around cell (xMin, yMin), filled row by row. With nbMax =
    /// floor(sqrt(nb)), each axis spans nbMax/2 below to nbMax/2+1 above. For nb = 100, nbMax is 10
    /// and the block is 12 by 12, so 8 full rows plus 4 units are placed. For nb = 0 nothing is
    /// created.
    /// </summary>
    void CreateAttackUnit(int xMin, int yMin, int nb, int type)
    {
        int nbCreated = 0;
        int nbMax = (int)Mathf.Sqrt(nb);

        for (int z = yMin - (nbMax / 2); z < (yMin + (nbMax / 2) + 2); z++)
            for (int j = xMin - (nbMax / 2); j < (xMin + (nbMax / 2) + 2); j++)
            {
                if (nbCreated < nb)
                {
                    Transform q;
                    // Type 1 uses prefabBlue and any other type prefabBlue2; all attackers face 90
                    // degrees about Y.
                    if (type == 1) q = Instantiate(prefabBlue, new Vector3(j * 1.7f, 0, z * 1.7f), Quaternion.Euler(0, 90, 0));
                    else q = Instantiate(prefabBlue2, new Vector3(j * 1.7f, 0, z * 1.7f), Quaternion.Euler(0, 90, 0));
                    unit++;

                    Units newUnit = new Units();
                    newUnit._controlUnit = q.GetComponent<ControlUnit>();
                    newUnit._controlUnit.moveTime = 9999999;
                    newUnit._controlUnit.life = 45;
                    newUnit._controlUnit.type = type;
                    newUnit.tr = q;
                    newUnit.tr.name = "blue" + nbCreated;
                    // Added under the lock because collision threads may already be iterating
                    // listBlue.
                    lock (listBlue) listBlue.Add(newUnit);
                    nbCreated++;
                }
            }
    }

    /// <summary>
    /// Chooses the worker count from the core count: more than 4 cores gives cores minus 2 (8 cores
    /// make 6 threads), 2 to 4 cores give cores minus 1, and a single core gives one thread. Each
    /// worker receives its index.
    /// </summary>
    void StartThread()
    {
        threadEnabled = true;

        if (SystemInfo.processorCount > 1)
        {
            if (SystemInfo.processorCount > 4) nbThread = SystemInfo.processorCount - 2;
            else nbThread = SystemInfo.processorCount - 1;
            for (int t = 0; t < nbThread; t++)
            {
                Thread _thread = new Thread(ThreadCollision);
                _thread.Start(t);
            }
        }
        else
        {
            nbThread = 1;
            Thread _thread = new Thread(ThreadCollision);
            _thread.Start(0);
        }
    }

    /// <summary>
    /// Worker loop. Each pass works on its own slice of listBlue, and the whole pass holds the
    /// listBlue lock, so workers take turns with each other and with CheckUnit. The thread stops
    /// when threadEnabled is cleared.
    /// </summary>
    void ThreadCollision(object t)
    {
        float dist = 0;
        int index = (int)t;
        int xMin = 0;
        int xMax = 0;

        // Seeds the watchdog so a freshly started thread is not stopped at once.
        timeThread = DateTime.UtcNow.Ticks;
        while (threadEnabled)
        {
            try
            {
                lock (listBlue)
                {
                    now = DateTime.UtcNow.Ticks;
                    // If the main thread has not refreshed timeThread for over 10 seconds, this
                    // clears the shared flag, which ends every worker and CheckUnit.
                    if ((now - timeThread) > 100000000) threadEnabled = false;
                    counter++;
                    if (listBlue.Count > nbThread)
                    {
                        // Slice bounds: each thread takes Count/nbThread units and the last thread
                        // also takes the remainder. For 103 units and 4 threads the slices are
                        // 0-25, 25-50, 50-75 and 75-103.
                        xMin = (listBlue.Count / nbThread) * index;
                        xMax = (listBlue.Count / nbThread) * (index + 1);
                        if (index == nbThread - 1) xMax = listBlue.Count;
                    }
                    else
                    {
                        // With no more units than threads, thread 0 takes the whole list and the
                        // others get an empty range.
                        xMin = 0;
                        xMax = listBlue.Count;
                        if (index > 0) xMax = 0;
                    }

                    for (var i = 0; i < listRedArrows.Count; i++) // archer arrows
                    {
                        for (var j = xMin; j < xMax; j++)
                        {
                            // Squared distance in the XZ plane, compared with squared thresholds
                            // to avoid a square root.
                            dist =
                            Mathf.Pow((listBlue[j].pos.x - listRedArrows[i].pos.x), 2)
                          + Mathf.Pow((listBlue[j].pos.z - listRedArrows[i].pos.z), 2);
                            // A hit is within 1 unit. It deals 14 damage and flags the arrow for
                            // CheckUnit to destroy, and the break stops that arrow at one unit in
                            // this slice.
                            if (dist < 1)
                            {
                                listBlue[j]._controlUnit.life -= 14;
                                listRedArrows[i].toDelete = true;
                                break;
                            }
                        }
                    }
                    for (var i = 0; i < listTowers.Count; i++) // archer arrows
                    {
                        // A tower may fire every 6,000,000 ticks, or 0.6 seconds. The timer
                        // restarts even when no blue unit is near.
                        if ((now - listTowers[i].wait) > 6000000)
                        {
                            listTowers[i].wait = now;
                            for (var j = xMin; j < xMax; j++)
                            {
                                dist =
                                Mathf.Pow((listBlue[j].pos.x - listTowers[i].pos.x), 2)
                              + Mathf.Pow((listBlue[j].pos.z - listTowers[i].pos.z), 2);
                                // Squared range 600 is about 24.5 units. The tower aims at the
                                // first blue unit in the slice, and CheckUnit turns firePosition
                                // into an arrow.
                                if (dist < 600)
                                {
                                    listTowers[i].firePosition = listBlue[j].pos;
                                    break;
                                }
                            }
                        }
                    }

                    for (var j = xMin; j < xMax; j++)
                    {
                        for (var i = 0; i < listRed.Count; i++)
                        {
                            dist =
                            Mathf.Pow((listBlue[j].pos.x - listRed[i].pos.x), 2)
                            + Mathf.Pow((listBlue[j].pos.z - listRed[i].pos.z), 2);
                            // Melee contact is within 1.5 units, squared 2.25. Each side changes
                            // its attack target at most once per second (10,000,000 ticks), and
                            // the break keeps a blue unit on the first red in reach.
                            if (dist < 2.25f)
                            {
                                if ((now - listBlue[j].wait) > 10000000f)
                                {
                                    listBlue[j].wait = now;
                                    listBlue[j].target = listRed[i]._controlUnit;
                                    listBlue[j]._controlUnit.mvt = Typemvt.attacking;
                                }
                                if ((now - listRed[i].wait) > 10000000f)
                                {
                                    listRed[i].wait = now;
                                    listRed[i].target = listBlue[j]._controlUnit;
                                    listRed[i]._controlUnit.mvt = Typemvt.attacking;
                                }
                                break;
                            }
                            else
                            {
                                // Within 10 units, squared 100, a chasing blue switches to this
                                // red and an idle red is drawn toward this blue. Setting
                                // movetotarget makes CheckUnit issue the MoveTo.
                                if (dist < 100 && listBlue[j]._controlUnit.mvt == Typemvt.movingtotarget)
                                {
                                    listBlue[j].target = listRed[i]._controlUnit;
                                    listBlue[j]._controlUnit.mvt = Typemvt.movetotarget;
                                }
                                if (dist < 100 && listRed[i]._controlUnit.mvt == Typemvt.idle)
                                {
                                    listRed[i].target = listBlue[j]._controlUnit;
                                    listRed[i]._controlUnit.mvt = Typemvt.movetotarget;
                                }
                            }
                        }
                    }
                }
                // Sleeps outside the lock so CheckUnit and the other workers can take it.
                Thread.Sleep(50);
            }
            catch (Exception e)
            {
                // An exception ends only the current pass; the loop keeps running.
                Debug.Log(DateTime.Now + " Thread Exception" + e.Message);
            }
        }
    }


    /// <summary>
    /// Main-thread battle step, run once per frame while threadEnabled holds. Each frame's work
    /// holds the listBlue lock so the workers see consistent lists.
    /// </summary>
    IEnumerator CheckUnit()
    {
        while (threadEnabled)
        {
            lock (listBlue)
            {

                for (var i = 0; i < listTowers.Count; i++) // archer arrows
                {
                    // An x of 999 means no pending shot. After spawning the arrow it is reset, so
                    // each tower shot makes exactly one arrow.
                    if (listTowers[i].firePosition.x != 999)
                    {
                        Arrows toCreate = new Arrows();
                        toCreate.tr = Instantiate(prefabArrow, listTowers[i].pos, listTowers[i].rot);
                        toCreate.tr.LookAt(listTowers[i].firePosition);
                        listRedArrows.Add(toCreate);
                        nbArrows++;
                        SoundControler.playBow = true;
                        listTowers[i].firePosition.x = 999;
                    }
                }

                // Walks backwards so RemoveAt does not skip entries. An arrow lives 50 frames and
                // moves 10 units per scaled second, and its position is copied to pos for the
                // workers.
                for (var i = listRedArrows.Count - 1; i > -1; i--) // archer arrows
                {
                    listRedArrows[i].deleteAfter -= 1;
                    if (listRedArrows[i].deleteAfter < 0)
                    {
                        Destroy(listRedArrows[i].tr.gameObject);
                        listRedArrows.RemoveAt(i);
                    }
                    else
                    {
                        listRedArrows[i].tr.position = listRedArrows[i].tr.position + listRedArrows[i].tr.forward * Time.deltaTime * 10;
                        listRedArrows[i].pos = listRedArrows[i].tr.position;
                        if (listRedArrows[i].toDelete)
                        {
                            Destroy(listRedArrows[i].tr.gameObject);
                            listRedArrows.RemoveAt(i);
                        }
                    }
                }
                if (listBlue.Count > 0)
                {
                    for (var d = listRed.Count - 1; d > -1; d--)
                    {
                        // Copies the transform position into pos, because the workers read pos
                        // rather than the Unity transform.
                        listRed[d].pos.x = listRed[d].tr.position.x;
                        listRed[d].pos.z = listRed[d].tr.position.z;
                        if (listRed[d]._controlUnit.life < 1)
                        {
                            lastPos = listRed[d].tr.position;
                            Instantiate(prefabDeadRed, lastPos, Quaternion.Euler(90, UnityEngine.Random.Range(-90, 90), 0));
                            Destroy(listRed[d].tr.gameObject);
                            listRed.RemoveAt(d);
                            nbRedKilled++;
                            // totalRed is a float, so this yields a fraction: with 40 defenders at
                            // the start and 30 left, the red bar scales to 0.75.
                            scaleRedLife.x = listRed.Count / totalRed;
                            lifeRed.localScale = scaleRedLife;
                        }
                        else
                        {
                            // Red movement states. Idle units that were attacked chase the first
                            // blue unit. movetotarget issues a MoveTo and becomes movingtotarget,
                            // which re-issues the path every 11 frames. attacking deals 8 damage
                            // per frame. Destroyed ControlUnit targets compare equal to null
                            // through Unity's overloaded equality.
                            switch (listRed[d]._controlUnit.mvt)
                            {
                                case Typemvt.idle:
                                    if (listRed[d]._controlUnit.attacked)
                                    {
                                        listRed[d]._controlUnit.MoveTo(listBlue[0].tr.position.x, listBlue[0].tr.position.z);
                                        listRed[d]._controlUnit.mvt = Typemvt.movingtotarget;
                                    }
                                    break;
                                case Typemvt.movetocenter:
                                    listRed[d]._controlUnit.MoveTo(0, 0);
                                    listRed[d]._controlUnit.mvt = Typemvt.movingtocenter;
                                    break;
                                case Typemvt.movetotarget:
                                    if (listRed[d].target == null) listRed[d]._controlUnit.mvt = Typemvt.idle;
                                    else
                                    {
                                        listRed[d]._controlUnit.MoveTo(listRed[d].target.transform.position.x, listRed[d].target.transform.position.z);
                                        listRed[d]._controlUnit.mvt = Typemvt.movingtotarget;
                                    }
                                    break;
                           
                                case Typemvt.movingtotarget:
                                    if (listRed[d].target == null) listRed[d]._controlUnit.mvt = Typemvt.idle;
                                    else
                                    {
                                        // Marks the unit as attacked, so after falling back to
                                        // idle it chases the first blue unit instead of staying
                                        // put.
                                        listRed[d]._controlUnit.attacked = true;
                                        listRed[d].waitBeforeNavmesh -= 1;
                                        // waitBeforeNavmesh drops from 10 and refreshes the path
                                        // once it passes below 0, which is every 11 frames.
                                        if (listRed[d].waitBeforeNavmesh < 0)
                                        {
                                            listRed[d].waitBeforeNavmesh = 10;
                                            listRed[d]._controlUnit.MoveTo(listRed[d].target.transform.position.x, listRed[d].target.transform.position.z);
                                        }
                                    }
                                    break;
                                case Typemvt.movingtocenter:
                                    break;
                                case Typemvt.attacking:
                                    if (listRed[d].target == null) listRed[d]._controlUnit.mvt = Typemvt.idle;
                                    else
                                    {
                                        listRed[d].target.life -= 8;
                                        SoundControler.playHit = true;
                                    }
                                    break;
                            }
                        }
                    }
                }
                else
                {// no blue left, so go to idle
                    // With no attackers left, every defender forgets its target and halts.
                    for (var d = listRed.Count - 1; d > -1; d--)
                    {
                        listRed[d]._controlUnit.attacked = false;
                        listRed[d].target = null;
                        listRed[d]._controlUnit.StopAgent();
                    }
                }
                if (listRed.Count > 0)
                {
                    for (var d = listBlue.Count - 1; d > -1; d--)
                    {
                        listBlue[d].pos.x = listBlue[d].tr.position.x;
                        listBlue[d].pos.z = listBlue[d].tr.position.z;
                        if (listBlue[d]._controlUnit.life < 1)
                        {
                            lastPos = listBlue[d].tr.position;
                            Instantiate(prefabDeadBlue, lastPos, Quaternion.Euler(90, UnityEngine.Random.Range(-90, 90), 0));
                            Destroy(listBlue[d].tr.gameObject);
                            listBlue.RemoveAt(d);
                            // The blue bar counts reserves still at home plus units on the field.
                            // With 150 in total, 100 sent and 50 kept, losing one unit gives
                            // 149/150.
                            scaleBlueLife.x = (StaticData.nbKnight + StaticData.nbMage + StaticData.nbArcher + listBlue.Count) / totalBlue;
                            lifeBlue.localScale = scaleBlueLife;
                        }
                        else
                        {
                            switch (listBlue[d]._controlUnit.mvt)
                            {
                                // Blue states: idle goes to movetocenter. movetocenter picks a
                                // random red as target (Random.Range with ints excludes the upper
                                // bound) and goes straight to movingtotarget, whose countdown
                                // issues the first MoveTo.
                                case Typemvt.idle:
                                    listBlue[d]._controlUnit.mvt = Typemvt.movetocenter;
                                    break;
                                case Typemvt.movetocenter:
                                    listBlue[d].target = listRed[UnityEngine.Random.Range(0, listRed.Count)]._controlUnit;
                                    listBlue[d]._controlUnit.mvt = Typemvt.movingtotarget;
                                    break;
                                case Typemvt.movetotarget:
                                    if (listBlue[d].target == null) listBlue[d]._controlUnit.mvt = Typemvt.idle;
                                    else
                                    {
                                        listBlue[d]._controlUnit.MoveTo(listBlue[d].target.transform.position.x, listBlue[d].target.transform.position.z);
                                        listBlue[d]._controlUnit.mvt = Typemvt.movingtotarget;
                                    }
                                    break;
                                case Typemvt.movingtotarget:
                                    if (listBlue[d].target == null) listBlue[d]._controlUnit.mvt = Typemvt.idle;
                                    else
                                    {
                                        listBlue[d].waitBeforeNavmesh -= 1;
                                        if (listBlue[d].waitBeforeNavmesh < 0)
                                        {
                                            listBlue[d].waitBeforeNavmesh = 10;
                                            listBlue[d]._controlUnit.MoveTo(listBlue[d].target.transform.position.x, listBlue[d].target.transform.position.z);
                                        }
                                    }
                                    break;
                                case Typemvt.movingtocenter:
                                    break;
                                case Typemvt.attacking:
                                    if (listBlue[d].target == null) listBlue[d]._controlUnit.mvt = Typemvt.idle;
                                    else
                                    {
                                        listBlue[d].target.life -= 8;
                                        SoundControler.playHit = true;
                                    }
                                    break;
                            }
                        }
                    }
                }
                else
                {// no red left, so go to idle
                    // With no defenders left, every attacker drops its target and halts.
                    for (var d = listBlue.Count - 1; d > -1; d--)
                    {
                        listBlue[d].target = null;
                        listBlue[d]._controlUnit.StopAgent();
                    }
                }
                // Once Update declares the end of the game, clearing the flag ends this loop and
                // the worker threads.
                if (endGame) threadEnabled = false;
            }
            yield return null;
        }
    }

    public void InitGame()
    {
        Debug.Log("anchoredPosition:" + lifeBlue.lossyScale);

    }
    /// <summary>
    /// Defenders killed in this battle; a win pays 2 gems per kill and the count is sent to the
    /// server.
    /// </summary>
    int nbRedKilled = 0;
    int nbArrows = 0;
    Typemvt lastmbt = Typemvt.idle;
    Vector3 lastPos = Vector3.zero;

    public RectTransform lifeBlue;
    public RectTransform lifeRed;

    int idred = 0;
    bool attackStarted = false;
    bool endGame = false;
    bool btnAdsEnabled = false;
    Vector3 scaleRedLife = new Vector3(1, 1, 1);
    Vector3 scaleBlueLife = new Vector3(1, 1, 1);
    /// <summary>
    /// Knight count change not yet reported. Purchases make it positive and an attack makes it
    /// negative, and BuyUnit sends it and resets it to zero.
    /// </summary>
    int nbKnightToBuy = 0;
    int unitClicked = 0;

    int units = 0;
    int upgradeTime = 0;
    int upgradePrice = 0;
    /// <summary>
    /// Hold-to-buy timing. dtClick counts scaled seconds since the last purchase pass, and
    /// waitToBuy is the delay between passes, which shrinks while the button stays held.
    /// </summary>
    float waitToBuy = 1;
    float dtClick = 10;
    float dt = 10;
    /// <summary>
    /// Floats, so the life-bar divisions produce fractions instead of integer results.
    /// </summary>
    float totalRed = 0;
    float totalBlue = 0;

    // Update is called once per frame
    void Update()
    {
        // Fades the black overlay out over about 26 frames, then hides it.
        if (alpha >= 0)
        {
            FadeIn.color = new Color(0, 0, 0, alpha / 255f);
            alpha -= 10;
            if (alpha < 5) FadeIn.gameObject.SetActive(false);
        }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
        dtClick += Time.deltaTime;
        if (isMyHome)
        {
            dt += Time.deltaTime;
            // Home tick, once per 3 scaled seconds.
            if (dt > 3)
            {
                // Shows or hides the ad buttons only when readiness changes, so the log line fires
                // once per change.
                if (ads.AdReady() && btnAdsEnabled == false)
                {
                    btnAdsEnabled = true;
                    btnAds1.SetActive(true);
                    btnAds2.SetActive(true);
                    Debug.Log(DateTime.Now + "#Ads ready");
                }
                else if (ads.AdReady() == false && btnAdsEnabled == true)
                {
                    Debug.Log(DateTime.Now + "#Ads not ready");
                    btnAdsEnabled = false;
                    btnAds1.SetActive(false);
                    btnAds2.SetActive(false);
                }
                waitForUnitReady -= 1;
                if (waitForUnitReady > 0) btnClash.interactable = false;
                else
                {
                    if (StaticData.nbKnight + StaticData.nbArcher + StaticData.nbMage > 0)
                        btnClash.interactable = true;
                }
                // The server sync is skipped while a buy button is held, and it runs at most every
                // 10 seconds (100,000,000 ticks of DateTime.Now).
                if (unitClicked == 0)
                {
                    if ((DateTime.Now.Ticks - StaticData.lastManageUser) > 100000000) StartCoroutine(ManageUser());
                }

                dt = 0;
                for (int t = listUpgrade.Count - 1; t > -1; t--)
                {
                    listUpgrade[t].timeLeft -= 1;
                    listUpgrade[t].txtButton.text = "Upgrade ready in\n" + StaticData.FormatTime(listUpgrade[t].timeLeft);
                    if (listUpgrade[t].timeLeft < 1)
                    {
                        listUpgrade[t].txtButton.text = "";
                        listUpgrade.RemoveAt(t);
                    }
                }
            }
            // Each purchase pass resets dtClick and trims waitToBuy by 0.1 from 1. Once waitToBuy
            // drops below 0.2, each pass buys up to 21 knights, each costing one gem and limited
            // by CanCreateUnit.
            if (dtClick >= waitToBuy)
            {
                if (unitClicked > 0)
                {
                    if (CanCreateUnit())
                    {
                        dtClick = 0;
                        if (waitToBuy > 0.2f) waitToBuy -= 0.1f;
                        int nb = 1;
                        if (waitToBuy < 0.2f)
                            nb = 21;
                        if (StaticData.nbGem > 0 && unitClicked == 1)
                        {
                            SoundControler.playClic = true;
                            for (int c = 0; c < nb; c++)
                                if (CanCreateUnit() && StaticData.nbGem > 0)
                                {
                                    waitForUnitReady = 7;
                                    StaticData.nbKnight += 1;
                                    StaticData.nbGem -= 1;
                                    nbKnightToBuy += 1;
                                    // FindNextPos gives the home cell for the next unit index.
                                    // Units spawn in a random band at x 30 to 40, or -40 to -30
                                    // for levels 5 to 9, and walk to that cell.
                                    FindNextPos.Pos(myNbUnit + 1);
                                    if (StaticData.myLevel > 4 && StaticData.myLevel < 10)
                                        CreateUnitBlue(UnityEngine.Random.Range(-40, -30), UnityEngine.Random.Range(-20, 20), 1, FindNextPos.posX, FindNextPos.posY);
                                    else
                                        CreateUnitBlue(UnityEngine.Random.Range(30, 40), UnityEngine.Random.Range(-20, 20), 1, FindNextPos.posX, FindNextPos.posY);
                                }
                        }
                    }
                }
            }
        }
        else
        {
            if (nbRed != listRed.Count) nbRed = listRed.Count;
            if (nbBlue != listBlue.Count) nbBlue = listBlue.Count;
            // The battle ends when the player has no reserve knights and no blue units on the
            // field, or when every defender is dead. A win is reported as type 1 and pays 2 gems
            // per kill, and a loss is reported as type 2.
            if (!endGame && attackStarted)
                if ((StaticData.nbKnight == 0 && listBlue.Count == 0) || listRed.Count == 0)
                {
                    attackStarted = false;
                    endGame = true;
                    if (listRed.Count == 0)
                    {
                        StartCoroutine(ManageAttack(1));
                        for (int t = 0; t < txtGain.Length; t++) txtGain[t].text = "x " + (nbRedKilled * 2);
                        panelWin.gameObject.SetActive(true);
                        StaticData.nbGem += (nbRedKilled * 2);
                    }
                    else
                    {
                        panelLost.gameObject.SetActive(true);
                        StartCoroutine(ManageAttack(2));
                    }
                }
            // Refreshes the watchdog every frame; if frames stop for over 10 seconds, the workers
            // shut down.
            timeThread = DateTime.UtcNow.Ticks;
        }
        // Rewrites the counters only when the cached value differs from StaticData.
        if (nbGem != StaticData.nbGem)
        {
            nbGem = StaticData.nbGem;
            for (int t = 0; t < txtNbGem.Length; t++) txtNbGem[t].text = "x " + StaticData.nbGem;
        }
        if (nbKnight != StaticData.nbKnight)
        {
            nbKnight = StaticData.nbKnight;
            for (int t = 0; t < txtNbKnigh.Length; t++) txtNbKnigh[t].text = "x " + StaticData.nbKnight;
        }
    }
    /// <summary>
    /// True only while the player's total troops are below both the hard cap of 1000 and the
    /// castle's maxTroups.
    /// </summary>
    bool CanCreateUnit()
    {
        if ((StaticData.nbKnight + StaticData.nbArcher + StaticData.nbMage) < 1000
        && (StaticData.nbKnight + StaticData.nbArcher + StaticData.nbMage) < StaticData.maxTroups)
            return true;
        return false;
    }

    public void BtnEnd()
    {
        ClosePanel(true);
        panelWin.gameObject.SetActive(false);
        panelLost.gameObject.SetActive(false);
    }

    public void BtnEndBonus()
    {
        ClosePanel(true);
        panelWin.gameObject.SetActive(false);
        panelLost.gameObject.SetActive(false);
        // Same as BtnEnd but also shows an ad.
        ads.ShowAd();
    }

    public void BtnTrain(int type)
    {
        ClosePanel(true);
        panelUnits.gameObject.SetActive(true);

    }
    public void BtnShop(int type)
    {
        ClosePanel(true);
        panelShop.gameObject.SetActive(true);

    }
    public void BtnCastle(int type)
    {
        ClosePanel(true);
        panelCastle.gameObject.SetActive(true);

    }
    public void BtnSettings()
    {
        ClosePanel(true);
        panelSetting.gameObject.SetActive(true);
    }
    public void BtnBuyGems()
    {
        ClosePanel(true);
        panelGems.gameObject.SetActive(true);
    }
    /// <summary>
    /// Sends at most 100 knights per press and spends them from the reserve at once. The negative
    /// nbKnightToBuy reports the removal. BuyUnit runs up to its first yield right away, so the
    /// form captures the count before it is reset. Against red levels 5 to 9 the block spawns at x
    /// = -40, otherwise at x = 40.
    /// </summary>
    public void BtnAttack(int type)
    {
        if (attackStarted == false && listRed.Count > 0)
            attackStarted = true;
        ClosePanel(true);
        if (StaticData.nbKnight >= 100)
        {
            units = 100;
            StaticData.nbKnight -= units;
            nbKnightToBuy = -units;
            StartCoroutine(BuyUnit());
            if (StaticData.redLevel > 4 && StaticData.redLevel < 10)
                CreateAttackUnit(-40, UnityEngine.Random.Range(-20, 20), units, 1);
            else
                CreateAttackUnit(40, UnityEngine.Random.Range(-20, 20), units, 1);
        }
        else
        {
            units = StaticData.nbKnight;

            StaticData.nbKnight = 0;
            nbKnightToBuy = -units;
            StartCoroutine(BuyUnit());
            if (StaticData.redLevel > 4 && StaticData.redLevel < 10)
                CreateAttackUnit(-40, UnityEngine.Random.Range(-20, 20), units, 1);
            else
                CreateAttackUnit(40, UnityEngine.Random.Range(-20, 20), units, 1);
        }

    }
    public void BtnClosePanel()
    {
        ClosePanel(true);
    }

    /// <summary>
    /// Hides the overlay panels; panelClash, panelMenu and panelRanking are left as they are.
    /// </summary>
    public void ClosePanel(bool sound)
    {
        if (sound) SoundControler.playClic = true;
        txtNameBlue.text = StaticData.username;
        panelUnits.gameObject.SetActive(false);
        panelShop.gameObject.SetActive(false);
        panelWin.gameObject.SetActive(false);
        panelLost.gameObject.SetActive(false);

        panelSetting.gameObject.SetActive(false);

        panelCastle.gameObject.SetActive(false);
        panelUpgrade.gameObject.SetActive(false);
        panelGems.gameObject.SetActive(false);
    }

    /// <summary>
    /// Charges gems and starts the on-screen countdown only for the "castle" type. ManageUpgrade is
    /// posted for any type once the gem check passes.
    /// </summary>
    public void BtnValidUpgrade()
    {
        if (StaticData.nbGem >= upgradePrice)
        {
            ClosePanel(true);
            Upgrade u = new Upgrade();
            u.timeLeft = upgradeTime;


            if (typeUpgrade.Equals("castle"))
            {
                txtCastleTime.transform.parent.gameObject.SetActive(true);
                u.txtButton = txtCastleTime.GetComponent<Text>();
                u.txtButton.text = "Upgrade ready in\n" + StaticData.FormatTime(u.timeLeft);
                listUpgrade.Add(u);
                btnUpgradeCastle.SetActive(false);
                StaticData.nbGem -= upgradePrice;
            }

            StartCoroutine(ManageUpgrade());
        }

    }

    /// <summary>
    /// Fills the confirmation panel for a castle upgrade with the current and next-level troop and
    /// tower capacities, the time and the price, then opens it.
    /// </summary>
    public void BtnUpgrade(string type)
    {
        typeUpgrade = type;
        if (typeUpgrade.Equals("castle"))
        {
            upgradeTime = StaticData.TimeToUpgrade(StaticData.myLevel);
            upgradePrice = StaticData.Price(StaticData.myLevel);
            txtUpgradeWhat.text = "Upgrade to level " + (StaticData.myLevel + 1);
            txtUpgradeDetail1.text = "Troups capacity : " + StaticData.MaxTroups(StaticData.myLevel) + "+" + (StaticData.MaxTroups(StaticData.myLevel + 1) - StaticData.MaxTroups(StaticData.myLevel));
            txtUpgradeDetail2.text = "Towers capacity : " + StaticData.MaxTower(StaticData.myLevel) + "+" + (StaticData.MaxTower(StaticData.myLevel + 1) - StaticData.MaxTower(StaticData.myLevel));
            txtUpgradeTime.text = "Upgrade time : " + StaticData.FormatTime(upgradeTime);
            txtUpgradePrice.text = "" + upgradePrice;
        }
        ClosePanel(true);
        panelUpgrade.gameObject.SetActive(true);
    }


    public void BtnRestart()
    {
        SoundControler.playClic = true;
        listBlue.Clear();
        listRed.Clear();

        // Clears both unit lists and reloads scene 0.
        Application.LoadLevel(0);
    }



    /// <summary>
    /// Pressing a buy button sets dtClick to 1, so the next Update meets dtClick &gt;= waitToBuy
    /// and buys right away.
    /// </summary>
    public void BtnDown(int type)
    {
        unitClicked = type;
        dtClick = 1;
    }

    /// <summary>
    /// Releasing stops buying, resets the acceleration and sends the accumulated purchases to the
    /// server.
    /// </summary>
    public void BtnUp(int type)
    {
        unitClicked = 0;

        waitToBuy = 1;
        StartCoroutine(BuyUnit());
        dtClick = 1;
    }

    public void BtnExit(int type)
    {
        unitClicked = 0;
        waitToBuy = 1;
        StartCoroutine(BuyUnit());
        dtClick = 1;
    }

    /// <summary>
    /// Saves, then asks the server for an opponent with type 0; ManageAttack loads the battle scene
    /// when the reply arrives.
    /// </summary>
    public void BtnClash()
    {
        SoundControler.playClic = true;
        if ((StaticData.nbKnight + StaticData.nbArcher + StaticData.nbMage) > 0)
        {
            StaticData.SaveData(0);
            StartCoroutine(ManageAttack(0));
        }
    }

    public void BtnMenu()
    {
        SoundControler.playClic = true;
        StaticData.SaveData(0);
        isMyHome = true;
        // Setting myLevelOld to -1 makes ManageUser's level comparison fail, so the home scene for
        // the current level is loaded.
        StaticData.myLevelOld = -1;
        StartCoroutine(ManageUser());
    }

    public void BtnAds()
    {
        BtnClosePanel();
        SoundControler.playClic = true;
        ads.ShowAd();
    }


    /// <summary>
    /// Posts a battle request (type 0) or result (1 win, 2 loss) with a random tick in the query. A
    /// valid reply ends with '*' and carries 7 '*'-separated fields: red knights, archers, mages,
    /// level, id, name and clash id. For type 0 it loads scene 1 for red levels below 5, scene 2
    /// for 5 to 9, and scene 3 for 10 to 16.
    /// </summary>
    IEnumerator ManageAttack(int type)
    {
        string url2 = "https://cyravan.example/megaclash/manageattack.php";
        string PostInfoUrl = url2 + "?tick=" + UnityEngine.Random.Range(0, 100000);
        WWWForm form = new WWWForm();
        form.AddField("localID", StaticData.localID);
        form.AddField("type", type);
        form.AddField("knight", nbRedKilled);
        form.AddField("archer", 0);
        form.AddField("mage", 0);
        form.AddField("crc", 0);
        form.AddField("redid", StaticData.redId);
        form.AddField("clashid", StaticData.clashId);
        form.AddField("fps", "" + FPS.moyFPS);
        form.AddField("processorCount", "" + SystemInfo.processorCount);

        WWW www = new WWW(PostInfoUrl, form);
        yield return www;
        if (www != null)
        {
            if (www.error != null)
            {
                Debug.Log("#ManageAttack:" + www.error);
            }
            else
            {
                if (www.text.TrimEnd().EndsWith("*"))
                {
                    string[] data = www.text.Split('*');
                    if (data.Length > 1)
                    {
                        int.TryParse(data[0], out StaticData.redKnight);
                        int.TryParse(data[1], out StaticData.redArcher);
                        int.TryParse(data[2], out StaticData.redMage);
                        int.TryParse(data[3], out StaticData.redLevel);
                        int.TryParse(data[4], out StaticData.redId);
                        StaticData.redName = data[5];
                        int.TryParse(data[6], out StaticData.clashId);
                        if (type == 0)
                        {
                            isMyHome = false;
                            if (StaticData.redLevel < 5) Application.LoadLevel(1);
                            else if (StaticData.redLevel < 10) Application.LoadLevel(2);
                            else if (StaticData.redLevel < 17) Application.LoadLevel(3);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stamps lastManageUser before the request, so Update's 10-second gate counts from the start.
    /// The bonus is sent and then zeroed. The reply's first 6 fields overwrite gems, troop counts,
    /// level and castle time, and the scene reloads only when the level changed.
    /// </summary>
    IEnumerator ManageUser()
    {
        StaticData.lastManageUser = DateTime.Now.Ticks;
        string url2 = "https://cyravan.example/megaclash/manageuser.php";
        string PostInfoUrl = url2 + "?tick=" + UnityEngine.Random.Range(0, 100000);
        WWWForm form = new WWWForm();
        form.AddField("localID", StaticData.localID);
        form.AddField("username", StaticData.username);
        form.AddField("email", StaticData.email);
        form.AddField("ads", StaticData.ads);
        form.AddField("bonus", StaticData.bonus);

        form.AddField("deviceModel", SystemInfo.deviceModel);
        form.AddField("appversion", Application.version);
        form.AddField("version", StaticData.version);

        StaticData.bonus = 0;
        WWW www = new WWW(PostInfoUrl, form);
        yield return www;
        if (www != null)
        {
            if (www.error != null)
            {
                Debug.Log(DateTime.Now + "#ManageUser:" + www.error);

            }
            else
            {
                if (www.text.TrimEnd().EndsWith("*"))
                {
                    string[] data = www.text.Split('*');
                    if (data.Length > 1)
                    {
                        int.TryParse(data[0], out StaticData.nbGem);
                        int.TryParse(data[1], out StaticData.nbKnight);
                        int.TryParse(data[2], out StaticData.nbArcher);
                        int.TryParse(data[3], out StaticData.nbMage);
                        int.TryParse(data[4], out StaticData.myLevel);
                        int.TryParse(data[5], out StaticData.castleTime);
                        if (StaticData.myLevelOld != StaticData.myLevel)
                        {
                            StaticData.myLevelOld = StaticData.myLevel;
                            if (StaticData.myLevel < 5) Application.LoadLevel(1);
                            else if (StaticData.myLevel < 10) Application.LoadLevel(2);
                            else if (StaticData.myLevel < 17) Application.LoadLevel(3);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Posts a buy request for typeUpgrade and logs the reply text.
    /// </summary>
    IEnumerator ManageUpgrade()
    {
        string url2 = "https://cyravan.example/megaclash/manageupgrade.php";
        string PostInfoUrl = url2 + "?tick=" + UnityEngine.Random.Range(0, 100000);
        WWWForm form = new WWWForm();
        form.AddField("type", "buy");
        form.AddField("localID", StaticData.localID);
        form.AddField("object", typeUpgrade);

        StaticData.bonus = 0;
        WWW www = new WWW(PostInfoUrl, form);
        yield return www;
        if (www != null)
        {
            if (www.error != null)
            {
                Debug.Log(DateTime.Now + "#ManageUpgrade:" + www.error);

            }
            else
            {
                Debug.Log(DateTime.Now + "#ManageUpgrade:" + www.text + "/");
                if (www.text.TrimEnd().EndsWith("*"))
                {
                    string[] data = www.text.Split('*');
                    if (data.Length > 1)
                    {
                    }
                }
            }
        }
    }

    void UpdateTower()
    {
        // Activates the first MaxTower(myLevel) tower objects for the home castle.
        for (int t = 0; t < StaticData.MaxTower(StaticData.myLevel); t++) towers[t].gameObject.SetActive(true);
    }

    /// <summary>
    /// Rebuilds the home castle. It places one blue unit per stored knight directly on its cell,
    /// with 1000 meaning no walk, and sets the troop cap. A positive castleTime resumes the upgrade
    /// countdown in place of the upgrade button.
    /// </summary>
    IEnumerator InitMyCastle()
    {
        for (int t = 0; t < txtTroups.Length; t++) txtTroups[t].text = "0";
        UpdateTower();
        for (int t = 0; t < StaticData.nbKnight; t++)
        {
            FindNextPos.Pos(myNbUnit + 1);
            CreateUnitBlue(FindNextPos.posX, FindNextPos.posY, 1, 1000, 1000);
        }
        StaticData.maxTroups = StaticData.MaxTroups(StaticData.myLevel);
        if (StaticData.castleTime <= 0)
        {
            txtCastleTime.transform.parent.gameObject.SetActive(false);
            btnUpgradeCastle.SetActive(true);
        }
        else
        {
            txtCastleTime.transform.parent.gameObject.SetActive(true);
            btnUpgradeCastle.SetActive(false);
            Upgrade u = new Upgrade();
            u.timeLeft = StaticData.castleTime;
            u.txtButton = txtCastleTime.GetComponent<Text>();
            u.txtButton.text = StaticData.FormatTime(u.timeLeft);
            listUpgrade.Add(u);
        }
        yield return null;
    }

    /// <summary>
    /// Activates the opponent's towers and records each one's fire origin 4 units above the tower.
    /// It spawns one defender per red knight and sets the red bar to full. totalBlue counts all the
    /// player's troops as the 100% mark for the blue bar.
    /// </summary>
    IEnumerator InitRedCastle()
    {
        txtNameRed.text = StaticData.redName;
        redTower = StaticData.MaxTower(StaticData.redLevel);
        for (int t = 0; t < redTower; t++)
        {
            towers[t].gameObject.SetActive(true);
            Towers tower = new Towers();
            tower.pos = towers[t].position + new Vector3(0, 4, 0);
            tower.rot = towers[t].rotation;
            listTowers.Add(tower);
        }
        for (int t = 0; t < StaticData.redKnight; t++)
        {
            FindNextPos.Pos(t + 1);
            CreateUnitRed(FindNextPos.posX, FindNextPos.posY, 1);
        }
        totalRed = listRed.Count;
        scaleRedLife.x = listRed.Count / totalRed;
        lifeRed.localScale = scaleRedLife;
        totalBlue = StaticData.nbKnight + StaticData.nbArcher + StaticData.nbMage;

        yield return null;
    }

    /// <summary>
    /// Does nothing when no change is pending. The counter is zeroed before the request is awaited,
    /// so purchases made meanwhile wait for the next call. A valid reply overwrites the local gem
    /// and knight counts with the server's values.
    /// </summary>
    IEnumerator BuyUnit()
    {
        if (nbKnightToBuy != 0)
        {
            string url2 = "https://cyravan.example/megaclash/manageunit.php";
            string PostInfoUrl = url2 + "?tick=" + UnityEngine.Random.Range(0, 100000);
            WWWForm form = new WWWForm();
            form.AddField("localID", StaticData.localID);
            form.AddField("knight", nbKnightToBuy);
            form.AddField("archer", 0);
            form.AddField("mage", 0);
            nbKnightToBuy = 0;

            WWW www = new WWW(PostInfoUrl, form);
            yield return www;
            if (www != null)
            {
                if (www.error != null)
                {
                    Debug.Log(DateTime.Now + "#BuyUnit:" + www.error);
                }
                else
                {
                    if (www.text.TrimEnd().EndsWith("*"))
                    {
                        string[] data = www.text.Split('*');
                        if (data.Length > 1)
                        {
                            int.TryParse(data[0], out StaticData.nbGem);
                            int.TryParse(data[1], out StaticData.nbKnight);
                        }
                    }
                }
            }
        }
    }
}

/// <summary>
/// Per-unit bookkeeping: pos is the XZ copy read by the workers, target is the current opponent,
/// wait is the tick of the last retarget, and waitBeforeNavmesh counts frames between path
/// refreshes.
/// </summary>
public class Units
{
    public ControlUnit _controlUnit;
    public Transform tr;
    public ControlUnit target;
    public Vector3 pos;
    public int waitBeforeNavmesh = 10;
    public long wait = 0;
}
/// <summary>
/// A running upgrade: timeLeft drops by one per home tick and is shown through txtButton.
/// </summary>
public class Upgrade
{
    public int timeLeft = 0;
    public Text txtButton;
}
/// <summary>
/// A tower's fire origin and rotation. An x of 999 in firePosition means no pending shot, and wait
/// is the tick of the last firing check.
/// </summary>
public class Towers
{
    public Vector3 pos;
    public Vector3 firePosition = new Vector3(999, 0, 0);
    public Quaternion rot;
    public long wait = 0;
}
/// <summary>
/// deleteAfter is the arrow's life in CheckUnit frames, and toDelete is set by a worker on a hit.
/// </summary>
public class Arrows
{
    public Transform tr;
    public Vector3 pos;
    public int deleteAfter = 50;
    public bool toDelete = false;
}
