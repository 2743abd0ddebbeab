/*
 * Runs one ice swirl minigame. It pre-fills pools of nodes and lines, spawns a node at the printer
 * nozzle on each physics step while the machine runs and the spot is clear, and hinges each new
 * node onto the last node of the first line. Production stops when the level's node quota is spent
 * or the timer nears its end. That starts a coroutine that counts down, scores the nodes on active
 * lines plus a height bonus, and then either starts the next level or ends the cycle. Lines, nodes
 * and triggers read the static instance and level.
 */
using System.Text;
using DG.Tweening;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class IceSwirlManager : MiniGameController
{
    public static IceSwirlManager instance;
    public const string stickyTag = "Sticky";
    public const string iceSwirlTag = "IceSwirl";
    /// <summary>
    /// Set in Start. The mask holds only the IceSwirl layer bit and is used for the nozzle overlap
    /// check.
    /// </summary>
    public static int iceSwirlLayerID;
    public static int iceSwirlLayerMask;
    /// <summary>
    /// Vertical gap at which a new node is placed above the previous tail node.
    /// </summary>
    public const float jointDistance = 0.41f;
    private const int _swirlNodePoolSize = 200;
    private const int _swirlLinePoolSize = 20;
    public const float swirlNodeRadius = 0.2f;
    public ObjectPool m_swirlNodePool;
    public ObjectPool m_swirlLinePool;
    public bool isPerformingScoreCount = false;
    private IEnumerator _scoreCountRoutine;
    /// <summary>
    /// Bonus per swirl height, starting at height 5. Heights past the end of the table get the last
    /// entry.
    /// </summary>
    private int[] heightScores = { 10, 15, 20, 25, 30, 35, 40, 45, 50, 55, 60, 70, 80, 90, 100, 110, 130, 150, 170, 190, 250 };
    private List<IceSwirlLine> _swirlLines;
    /// <summary>
    /// Score multiplier applied once the cone has tipped over.
    /// </summary>
    private float _tipOverPenelty = 0.25f;

    public bool isMachineActive = false;
    public bool isAllowInteraction = true;

    public int currentLevel = 0;
    public static IceSwirlLevel level;
    public int levelSwirlNodes;
    public IceSwirlLevelsData levelDatas;
    public static int SwirlNodePoolSize { get { return _swirlNodePoolSize; } }

    private bool _iceCreamTippedOver = false;
    public ParticleSystem sprinklesBurst;
    public Animator printerAnimator;
    public AudioSource squirtLoop;
    public AudioSource malfunctionLoop;
    /// <summary>
    /// Flips on every spawned link, so alternate chain joints are marked breakable.
    /// </summary>
    private bool useBreakableJoint = false;
    /// <summary>
    /// Counts consecutive physics steps in which the nozzle spot was occupied.
    /// </summary>
    private int pipeHits = 0;
    private bool blocked = false;
    /// <summary>
    /// One-slot buffer, since the check only needs to know whether anything overlaps.
    /// </summary>
    private Collider2D[] overlapHits = new Collider2D[1];


    protected override void Awake()
    {
        gameDuration = 120;
        base.Awake();

        // A second manager destroys its own object, leaving the first one as instance.
        if (instance == null)
            instance = this;
        else
            DestroyImmediate(gameObject);

        // The static level is what IceSwirlLine.Activate reads for line colours.
        level = levelDatas.levels[currentLevel];
        levelSwirlNodes = levelDatas.levels[currentLevel].nrSwirlNodes;
    }

    protected override void Start()
    {
        base.Start();

        iceSwirlLayerID = LayerMask.NameToLayer(iceSwirlTag);
        iceSwirlLayerMask = 1 << iceSwirlLayerID;

        m_swirlNodePool = new ObjectPool();
        for (int i = 0; i < _swirlNodePoolSize; i++)
        {
            // Each pooled node starts at the nozzle with a small random horizontal jitter and a
            // 90-degree rotation. FixedUpdate repositions it when it is used.
            IceSwirlNode node = GameObject.Instantiate(Resources.Load<IceSwirlNode>("IceSwirlNode"), IceSwirlPrinter.instance.swirlNodeSpawnPoint.position + Vector3.right * UnityEngine.Random.Range(-0.1f, 0.1f), Quaternion.Euler(0f, 0f, 90f));
            m_swirlNodePool.AddObjectToPool(node);
        }
        m_swirlLinePool = new ObjectPool();
        for (int i = 0; i < _swirlLinePoolSize; i++)
        {
            IceSwirlLine line = GameObject.Instantiate(Resources.Load<IceSwirlLine>("IceSwirlLine"));
            line.name = "IceSwirlLine" + i;
            m_swirlLinePool.AddObjectToPool(line);
        }

        // An empty list makes the next spawned node start a new main line.
        _swirlLines = new List<IceSwirlLine>();
    }

    public override void StartGame()
    {
        base.StartGame();

        TimeBar.StartCountDown(gameDuration);

        SwirlyCrocodileCanvas.instance.Appear();

        ActivateMachine();
    }

    public void ReportIceCreamTipOver()
    {
        // The flag makes the message appear once per round. ScoreCountRoutine clears it, and
        // DetermineScore uses it for the penalty.
        if (!_iceCreamTippedOver)
        {
            ScoreCounter.ShowMessageAtPosition(new Vector3(0.0f, -2.0f, 0.0f), "Tipped Over!", true, false, ScoreTextSize.Large);
            _iceCreamTippedOver = true;
        }
    }

    public void ActivateMachine()
    {
        // Ignored during scoring. The coroutine reactivates the machine for the next level after
        // clearing this flag.
        if (!isPerformingScoreCount)
        {
            IceSwirlPrinter.instance.StartPrinting();
            squirtLoop.Play();
            isMachineActive = true;
        }
    }

    public void DeactivateMachine()
    {
        
        // The printer is sent home on every call, while the score routine starts only once per
        // round.
        IceSwirlPrinter.instance.ReturnAndReset();
        if (!isPerformingScoreCount)
        {
            isMachineActive = false;
            isPerformingScoreCount = true;
            _scoreCountRoutine = ScoreCountRoutine();
            StartCoroutine(_scoreCountRoutine);
        }
        // Audio and blocking state are reset on every call, including when the quota stopped the
        // machine.
        squirtLoop.Stop();
        malfunctionLoop.Stop();
        printerAnimator.SetBool("Blocking", false);
        blocked = false;

    }

    private void FixedUpdate()
    {
        // No spawn happens while the machine is stopped or when every pooled node is in use.
        if (isMachineActive && !m_swirlNodePool.IsEmpty)
        {
            int hits = Physics2D.OverlapCircleNonAlloc(IceSwirlPrinter.instance.swirlNodeSpawnPoint.position,
                swirlNodeRadius, overlapHits, iceSwirlLayerMask);
            // Spawns only when nothing on the IceSwirl layer overlaps a circle of swirlNodeRadius
            // at the nozzle.
            if (hits == 0)
            {
                IceSwirlNode swirlNode = m_swirlNodePool.GetObjectFromPool() as IceSwirlNode;
                if (_swirlLines.Count == 0)
                {
                    _swirlLines.Add(m_swirlLinePool.GetObjectFromPool() as IceSwirlLine);
                    swirlNode.SetPositionAndRotation(IceSwirlPrinter.instance.swirlNodeSpawnPoint.position, Quaternion.Euler(0f, 0f, 90f));
                }
                else
                {
                    IceSwirlNode previousNode = _swirlLines[0].GetLastSwirlNode();
                    // The new node goes jointDistance above the previous tail. The tail's hinge
                    // joint is then pointed at it with an auto-configured anchor, linking tail to
                    // new node.
                    swirlNode.SetPositionAndRotation(previousNode.m_transform.position + Vector3.up * jointDistance, Quaternion.Euler(0f, 0f, 90f));
                    previousNode.m_joint.autoConfigureConnectedAnchor = true;

                    previousNode.m_joint.connectedBody = swirlNode.m_rigidbody2D;
                    // This back reference lets the new node rebuild the previous node's joint if
                    // it is later pooled.
                    swirlNode.m_jointConnectingNode = previousNode;
                    previousNode.m_joint.enabled = true;
                    // Breakability alternates: first link false, second true, and so on. So only
                    // every other joint can later be weakened by IceSwirlNode.WeakenJoints.
                    previousNode.isBreakableJoint = useBreakableJoint;
                    useBreakableJoint = !useBreakableJoint;
                }
                _swirlLines[0].AddToMainLine(swirlNode);

                // Each spawned node uses one unit of the level's quota. At zero the machine stops
                // and scoring begins.
                levelSwirlNodes--;
                if (levelSwirlNodes < 1)
                {
                    DeactivateMachine();
                }

                // A successful spawn clears the jam counter and undoes any blocked state.
                pipeHits = 0;
                if (blocked)
                {
                    printerAnimator.SetBool("Blocking", false);
                    malfunctionLoop.Stop();
                    squirtLoop.Play();
                    blocked = false;
                }

            }
            else
            {
                pipeHits++;
                // After more than 30 consecutive occupied steps (the 31st), the printer shows its
                // blocking animation and switches to the malfunction sound.
                if (pipeHits > 30 && !blocked)
                {
                    printerAnimator.SetBool("Blocking", true);
                    squirtLoop.Stop();
                    malfunctionLoop.Play();
                    blocked = true;
                }

            }
        }
    }



    private void Update()
    {
        // Zoom grows with the number of nodes in use. 50 in use gives 7 + 2 × 0.5 = 8, and 100 or
        // more gives 9; Lerp by deltaTime eases toward that target. During scoring the camera
        // eases to 9 at half that rate.
        if (!isPerformingScoreCount)
            Camera.main.orthographicSize = Mathf.Lerp(Camera.main.orthographicSize, 7f + 2f * Mathf.Min((_swirlNodePoolSize - m_swirlNodePool.RemainingObjects) / 100f, 1f), Time.deltaTime);
        else
            Camera.main.orthographicSize = Mathf.Lerp(Camera.main.orthographicSize, 9f, Time.deltaTime * 0.5f);

        if (isMachineActive)
        {
            // Stops production when the player's countdown reads exactly 7, or when the time bar
            // has under 7 seconds left.
            if (LocalPlayer.PlayerInstance != null && LocalPlayer.PlayerInstance.countdown.currentTime == 7)
            {
                DeactivateMachine();
            }
            else if (TimeBar.RemainingTime() < 7f)
            {
                DeactivateMachine();
            }
        }
    }

    public IceSwirlLine GetPooledLine()
    {
        // Lines taken here join _swirlLines, so pieces split off by IceSwirlLine.LineJointBreak
        // still count in DetermineScore.
        IceSwirlLine poolLine = m_swirlLinePool.GetObjectFromPool() as IceSwirlLine;
        _swirlLines.Add(poolLine);
        return poolLine;
    }

 
    /// <summary>
    /// Counts down 3, 2, 1 at one-second steps, then releases, measures and scores the cone. The
    /// routine waits six seconds in total.
    /// </summary>
    IEnumerator ScoreCountRoutine()
    {
        WaitForSeconds wait1Sec = new WaitForSeconds(1.0f);
        
        yield return wait1Sec;

        ScoreCounter.ShowMessageAtPosition(Vector3.zero, "3", false, false, ScoreTextSize.Huge);
        yield return wait1Sec;

        
        ScoreCounter.ShowMessageAtPosition(Vector3.zero, "2", false, false, ScoreTextSize.Huge);
        yield return wait1Sec;

        
        ScoreCounter.ShowMessageAtPosition(Vector3.zero, "1", false, false, ScoreTextSize.Huge);
        SwirlyCrocodileCanvas.instance.Disappear();
        yield return wait1Sec;

        // Input is blocked while the result is shown and restored at the end, whether or not
        // another level follows.
        isAllowInteraction = false;
        IceCreamCone.instance.Release();
        // Height is read right after the cone is released and before the score is computed.
        int iceSwirlHeight = IceCreamCone.instance.CheckSwirlHeight();
        int scoreToRecieve = DetermineScore();
        StringBuilder sb = new StringBuilder(scoreToRecieve + " Points");

        SwirlyCrocodile.instance.SetMouthSplashActive(scoreToRecieve != 0);
        SwirlyCrocodile.instance.SwallowIceCream();

        yield return wait1Sec;
  
        SprinkleBurst(scoreToRecieve);
        
        ScoreCounter.ShowMessageAtPosition(Vector3.zero, sb.ToString(), scoreToRecieve == 0, true, ScoreTextSize.Huge);
        ScoreCounter.UpdateCounter(scoreToRecieve, true, false);

        // The bonus index is height - 5. Height 5 gives 10, height 12 gives heightScores[7] = 45,
        // and height 25 or more gives the last entry, 250.
        if (iceSwirlHeight >= 5)
        {
            Debug.Log("iceSwirlHeight: " + iceSwirlHeight + " iceSwirlHeight-5:" + (iceSwirlHeight -5));
            int heightBonus;
            if (iceSwirlHeight - 5 < heightScores.Length)
            {
                heightBonus = heightScores[iceSwirlHeight - 5];
            }
            else
            {
                heightBonus = heightScores[heightScores.Length - 1]; 
            }
            // The builder is reused for the bonus text.
            sb.Remove(0, sb.Length);
            sb.Append("Height Bonus ");
            sb.Append(heightBonus);
            ScoreCounter.ShowCustomMessageAtPosition(Vector3.zero + Vector3.down * 1.2f, sb.ToString(), false, true, ScoreTextSize.Large, ScoreMultiplier.x2);
            ScoreCounter.UpdateCounter(heightBonus, true, false);
        }
        IceCreamCone.instance.ReleaseConeStickies();
        yield return wait1Sec;

        // Flags are reset before the next level so that ActivateMachine below is not ignored.
        _scoreCountRoutine = null;
        isPerformingScoreCount = false;
        _iceCreamTippedOver = false;

        int maxLevel = levelDatas.levels.Count - 1;
        currentLevel++;
        // Going past maxLevel ends the cycle.
        if (currentLevel <= maxLevel)
        {
            // The next level's quota and colours are loaded before the cone is reset and the
            // machine restarted.
            level = levelDatas.levels[currentLevel];
            levelSwirlNodes = levelDatas.levels[currentLevel].nrSwirlNodes;
            IceCreamCone.instance.Release();
            IceCreamCone.instance.ReCenter();
            IceCreamCone.instance.SetVisible(true);
            SwirlyCrocodileCanvas.instance.Appear();
            ActivateMachine();
        }
        
        isAllowInteraction = true;
    }

    /// <summary>
    /// Sums the nodes on every active line. For example, lines of 40 and 10 give 50, and a tip-over
    /// turns that into (int)(50 × 0.25) = 12. A lone node scores 0, whether tipped or not.
    /// </summary>
    private int DetermineScore()
    {
        int score = 0;
       
        for(int i = 0; i < _swirlLines.Count; i++)
        {
            // Lines whose object is inactive are skipped; IceSwirlLine.Deactivate turns its object
            // off.
            if (_swirlLines[i].isActiveAndEnabled)
            {
                score += _swirlLines[i].GetSwirlNodeCount();
            }
        }
        if (_iceCreamTippedOver && score > 1)
        {
            score = (int)(score * _tipOverPenelty);
        }
        else if (score == 1)
        {
            score = 0;
        }
        return score;
    }

    private void SprinkleBurst(int scoreToRecieve)
    {
        if (scoreToRecieve > 0)
        {
            sprinklesBurst.Play();
        }
    }

    public void ReturnAllUsedIceSwirlLinesAndNodes()
    {
        // Clearing the list makes the next spawn in FixedUpdate open a new first line.
        for(int i = 0; i< _swirlLines.Count; i++)
        {
            m_swirlLinePool.AddObjectToPool(_swirlLines[i]);
        }
        _swirlLines.Clear();
    }
}
