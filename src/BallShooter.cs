/*
 * Drives the player's shooter in a bubble-shooting game. While the left button is held, it aims a
 * dotted guide of small balls and trims the guide where it meets the balls region or passes the
 * screen edge; on release it asks the dragon to throw. Two bubbles are kept: bubble1 at the dragon
 * is the one fired, and bubble2 waits at the factory, and tapping them swaps them or refunds a
 * booster. After each dragon throw, OnDragonCompleteThrowing flies bubble1 into the region,
 * promotes bubble2 and creates a replacement while the remaining count allows. Boosters fly by a
 * one-second tween, and OnCompleteMovingBooster then applies or refunds them using the shared
 * boosterIndex, forUse and currentBubbleType fields.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BallShooter : MonoBehaviour
{

    /// <summary>
    /// Place codes for CreateNewBubble: FACTORY_PLACE parks an EMPTY bubble at the factory, and
    /// DRAGON_PLACE puts a READY, unparented bubble just above the shooter.
    /// </summary>
    private const int FACTORY_PLACE = 0;
    private const int DRAGON_PLACE = 1;

    public Bubble Bubble;
    public BallsRegion ballsRegion;

    public Transform factory;
    public Dragon dragon;
    public Transform[] boostersTransform;
    public GameObject[] ParticleBoosterTrace;
    public SmallBallSpawner smallBallSpawner;

    /// <summary>
    /// Assigned in Awake, so it refers to the most recently awakened shooter.
    /// </summary>
    public static BallShooter instance;

    public System.Action onRunOutofBubble;
    public System.Action<List<Bubble>> onBubbleBeginThrowing;
    public System.Action<int> onBoosterRefunded;
    public System.Action onSwapBubbles;

    /// <summary>
    /// True on every frame the button is held and cleared on the first frame after release, so the
    /// release branch throws only once per press.
    /// </summary>
    private bool shootEnabled;

    private LinkedList<SmallBubble> listBalls;
    private LinkedList<SmallBubble> reflectBalls;
    private Vector3 direction;
    private int type;
    private float camWidth;

    /// <summary>
    /// bubble1 sits at the dragon and is the one thrown, while bubble2 waits at the factory; either
    /// can be null once the remaining count runs low.
    /// </summary>
    private Bubble bubble1;
    private Bubble bubble2;

    /// <summary>
    /// Type bubble1 had when a booster was requested, or -1 if there was no bubble1; RefundBooster
    /// restores it and booster completion uses it to recreate bubble2.
    /// </summary>
    private int currentBubbleType = -1;

    /// <summary>
    /// True while a booster is flying in to be used, false while it flies back as a refund;
    /// OnCompleteMovingBooster branches on it.
    /// </summary>
    private bool forUse = true;

    /// <summary>
    /// Set only by ShootRemainingBubbles and never reset here; it switches random types to
    /// Random.Range and makes the throw handler fire a batch.
    /// </summary>
    private bool isShootingRemainingBubbles = false;

    private Transform bubbleHandler;

    /// <summary>
    /// Describe the one booster in flight; starting another move within one second overwrites both.
    /// </summary>
    private int boosterIndex;
    private Bubble movingBooster;

    public bool isBoosterMoving = false;

    /// <summary>
    /// Number of bubbles thrown together once ShootRemainingBubbles is called.
    /// </summary>
    private int numOfRemaining;

    /// <summary>
    /// Last bubble handed to FlyBubble; it is not cleared in this class.
    /// </summary>
    public Bubble flyingBubble = null;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        listBalls = smallBallSpawner.GetListBalls();
        reflectBalls = smallBallSpawner.GetReflectBalls();
        camWidth = UICamera.instance.GetWidth();
        // After each dragon throw this handler fires the bubble and refills the queue.
        dragon.onCompleteThrowing += OnDragonCompleteThrowing;
        bubbleHandler = GameObject.FindWithTag("BubbleHandler").transform;
    }

    void Update()
    {
        if (Input.GetMouseButton(0) && !EventSystem.current.IsPointerOverGameObject())
        {
            Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            mousePos.z = 0;
            Vector3 refer = mousePos - transform.position;
            float angle = Vector3.Angle(Vector3.up, refer);
            bool ballsVisible = true;
            // The guide is hidden when the pointer is less than 0.3 units above the shooter or 90
            // degrees or more from straight up, so sideways or downward aim shows nothing.
            if (mousePos.y - transform.position.y < 0.3f || angle >= 90)
            {
                smallBallSpawner.SetBallsVisible(false);
                ballsVisible = false;
            }
            // The guide is re-aimed only while bubble1 is READY; otherwise the direction read
            // below is whatever the spawner last held.
            if (ballsRegion.IsAvailableToShoot() && bubble1 != null && bubble1.state == BubbleState.READY)
            {
                smallBallSpawner.SetBubblesType(bubble1.bubbleType);
                if (ballsVisible)
                {
                    smallBallSpawner.ChangeSmallBallsDirection(mousePos);
                    smallBallSpawner.SetBallsVisible(true);
                }
            }
            direction = smallBallSpawner.GetDirection();

            // The ray starts 0.8 units out along the aim, ahead of the shooter itself.
            Vector3 start = transform.position + direction * 0.8f;
            Ray ray = new Ray(start, direction);

            // Colliders are enlarged while aiming and set back on release.
            ballsRegion.SetAllBubblesColliderRadius(true);
            int index;
            bool isColliding = ballsRegion.IsCollidingWithSmallBubbleRay(out index, ray);
            if (isColliding)
            {
                // Balls from the hit index on are hidden and earlier ones take the spawner's
                // visibility, so the guide ends at the hit. Example: index 4 hides balls 4 onward
                // and sets balls 0 to 3; index 0 gives SetBallsVisibleTo(-1), which changes
                // nothing.
                if (index != -1 && index < listBalls.Count)
                {
                    SetBallsVisibleFrom(index, false);
                    bool visible = smallBallSpawner.GetBallsVisible();
                    SetBallsVisibleTo(index - 1, visible);
                }

                smallBallSpawner.SetRefectBallsVisible(false);
            }
            else
            {
                // The first ball found past camWidth minus 0.078 on either side starts the
                // reflected part, and it and every later straight ball are hidden; the loop stops
                // before the last ball.
                for (int i = 0; i < listBalls.Count - 1; i++)
                {
                    SmallBubble smallBubble = listBalls.ElementAt(i);
                    if (smallBubble.transform.position.x > camWidth - 0.078f ||
                        smallBubble.transform.position.x < -camWidth + 0.078f)
                    {
                        smallBallSpawner.ChangePositionReflectSmallBubbles(i);
                        SetBallsVisibleFrom(i, false);
                        break;
                    }
                }

                int j = 0;
                // Every reflected ball from the first one touching the region onward is hidden;
                // later touches hide the same tail again.
                foreach (SmallBubble smallBubble in reflectBalls)
                {
                    if (ballsRegion.IsCollidingWithSmallBubble(smallBubble))
                    {
                        SetReflectBallsVisibleFrom(j, false);
                    }
                    j++;
                }
            }
            shootEnabled = true;

        }
        else
        {
            if (!shootEnabled)
                return;
            shootEnabled = false;
            ballsRegion.SetAllBubblesColliderRadius(false);
            // The throw needs the guide still visible, so releasing while aiming downward cancels
            // the shot.
            if (ballsRegion.IsAvailableToShoot() && bubble1 != null && bubble1.state == BubbleState.READY && smallBallSpawner.GetBallsVisible())
            {
                dragon.ThrowBubble();
            }
            smallBallSpawner.SetBallsVisible(false);
        }
        // Tap handling runs on the press frame, after the aiming code of the same frame.
        if (Input.GetMouseButtonDown(0))
        {
            if (ballsRegion.IsAvailableToShoot() && dragon.IsAvailabe2Shoot() && bubble2 != null)
            {
                Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                mousePos.z = 0;
                bool swapped = false;
                // A tap on bubble2 swaps only when bubble1 is not a booster, so a booster is never
                // sent to the factory.
                if (bubble2 != null && bubble1 != null && !bubble1.IsBooster())
                {
                    float dis = Vector3.Distance(mousePos, bubble2.transform.position);
                    // A tap counts when it is within one bubble radius of its centre.
                    if (dis < Bubble.RADIUS)
                    {
                        swapped = true;
                        SwapBubbles();
                    }
                }

                // A tap on bubble1 refunds it when it is a booster and otherwise swaps; only this
                // path raises onSwapBubbles.
                if (bubble1 != null && !swapped)
                {
                    float dis = Vector3.Distance(mousePos, bubble1.transform.position);
                    if (dis < Bubble.RADIUS)
                    {
                        if (bubble1.IsBooster())
                        {
                            RefundBooster();
                        }
                        else
                        {
                            if (onSwapBubbles != null)
                                onSwapBubbles();
                            SwapBubbles();
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// Both bubbles start at the factory and bubble1 is then moved to the dragon; any earlier
    /// bubbles are replaced in the fields without being destroyed.
    /// </summary>
    public void Create2Bubbles()
    {
        bubble1 = CreateNewRandomBubble(FACTORY_PLACE);
        bubble1.MoveToDragon();

        bubble2 = CreateNewRandomBubble(FACTORY_PLACE);
    }

    /// <summary>
    /// Only a bubble whose type is no longer in BubbleController.listBubbleTypes is retyped; an
    /// empty list leaves both as they are.
    /// </summary>
    public void Change2BubblesType()
    {
        List<int> listBubbleTypes = BubbleController.listBubbleTypes;

        if (listBubbleTypes.Count == 0)
            return;

        if (bubble1 != null && !listBubbleTypes.Contains(bubble1.bubbleType))
        {
            bubble1.SetBubbleType(GetNewRandomBubbleType());
        }

        if (bubble2 != null && !listBubbleTypes.Contains(bubble2.bubbleType))
        {
            bubble2.SetBubbleType(GetNewRandomBubbleType());
        }
    }

    /// <summary>
    /// Normally the type comes from BubbleController, with -1 falling back to bubble2's type, so
    /// bubble2 must exist then; in remaining mode Random.Range(1, 5) gives 1 to 4.
    /// </summary>
    private int GetNewRandomBubbleType()
    {
        int type;

        if (!isShootingRemainingBubbles)
        {
            type = BubbleController.GetRandomBubbleType();
            if (type == -1)
            {
                return bubble2.bubbleType;
            }
        }
        else
        {
            type = Random.Range(1, 5);
        }
        return type;
    }

    public Bubble CreateNewRandomBubble(int place = FACTORY_PLACE)
    {
        int type = GetNewRandomBubbleType();
        return CreateNewBubble(type, place);
    }

    /// <summary>
    /// A place other than the two constants leaves state, layer and parent as instantiated; sorting
    /// order 6 is set in every case.
    /// </summary>
    public Bubble CreateNewBubble(int type, int place = FACTORY_PLACE)
    {
        Bubble bubble = (Bubble)Instantiate(Bubble);
        bubble.SetBubbleType(type);
        if (place == FACTORY_PLACE)
        {
            bubble.state = BubbleState.EMPTY;
            bubble.gameObject.layer = LayerMask.NameToLayer("Bubble_Factory");
            bubble.transform.SetParent(factory);
            bubble.transform.localPosition = Vector3.zero;
        }
        else if (place == DRAGON_PLACE)
        {
            bubble.transform.position = transform.position + new Vector3(0, 0.1f, 0);
            bubble.state = BubbleState.READY;
            bubble.gameObject.layer = LayerMask.NameToLayer("Bubble_Dragon");
            bubble.transform.SetParent(null);
        }
        bubble.SetSortingOrder("Default", 6);
        return bubble;
    }

    /// <summary>
    /// Booster index 2 flies to the factory and all others to the bubble handler; bubble1's type is
    /// saved first for a later refund.
    /// </summary>
    public void CreateBoosterBubble(int boosterIndex, Transform departure)
    {
        currentBubbleType = bubble1 != null ? bubble1.bubbleType : -1;
        forUse = true;

        this.boosterIndex = boosterIndex;
        Transform destination = boosterIndex == 2 ? factory.transform : bubbleHandler;

        MoveBooster(departure, destination, boosterIndex);
    }

    private void MoveBooster(Transform dep, Transform dest, int boosterIndex)
    {
        isBoosterMoving = true;
        Bubble bubble = (Bubble)Instantiate(Bubble, dep.position, dep.rotation);
        bubble.SetBubbleType(BoosterController.GetBubbleType(boosterIndex));
        CUtils.ChangeSortingLayerRecursively(bubble.transform, "BottomBanner", 10);
        movingBooster = bubble;

        // The trail angle is measured from the right axis and flipped by height. Example: with
        // dest straight above dep, offset is (0,-d), giving 90, and 90 is kept because dest is
        // higher.
        Vector3 offset = dep.position - dest.position;
        offset.z = 0;
        float degree = Vector3.Angle(Vector3.right, offset);
        degree = dest.position.y > dep.position.y ? degree : -degree;


        GameObject obj = (GameObject)Instantiate(ParticleBoosterTrace[boosterIndex], dep.position, Quaternion.Euler(degree, 90, 0));
        obj.transform.SetParent(bubble.transform);
        ParticleSystem p = obj.GetComponent<ParticleSystem>();
        p.name = "Particle";
        // The trail sorts at 5 on the same layer where the bubble was put at 10, so it draws
        // behind the bubble.
        p.renderer.sortingLayerName = "BottomBanner";
        p.renderer.sortingOrder = 5;
        // The tween and the Invoke both last one second, so completion runs when the bubble
        // arrives.
        iTween.MoveTo(bubble.gameObject, iTween.Hash("position", dest.position, "time", 1f, "easeType", iTween.EaseType.linear));
        Invoke("OnCompleteMovingBooster", 1f);
    }

    /// <summary>
    /// Gives back the booster in bubble1: the count drops by one, bubble2 is destroyed when fewer
    /// than 2 remain, a booster flies from the handler back to its slot, and bubble1 regains its
    /// saved type or is dropped; forUse false makes completion raise onBoosterRefunded.
    /// </summary>
    private void RefundBooster()
    {
        if (bubble1 == null || !bubble1.IsBooster())
            return;

        forUse = false;
        RemainingBubble.instance.NumofBubble--;

        if (RemainingBubble.instance.NumofBubble < 2)
        {
            Destroy(bubble2.gameObject);
        }

        int boosterIndex = BoosterController.GetBoosterType(bubble1.bubbleType);
        MoveBooster(bubbleHandler, GetBoosterTransform(bubble1.bubbleType), boosterIndex);

        if (currentBubbleType != -1)
        {
            bubble1.SetBubbleType(currentBubbleType);
        }
        else
        {
            bubble1 = null;
        }
    }

    /// <summary>
    /// Types 8, 9 and 11 map to slots 0, 1 and 3; any other type uses slot 4, and slot 2 is never
    /// returned.
    /// </summary>
    private Transform GetBoosterTransform(int boosterType)
    {
        switch (boosterType)
        {
            case 8:
                return boostersTransform[0];
            case 9:
                return boostersTransform[1];
            case 11:
                return boostersTransform[3];
            default:
                return boostersTransform[4];
        }
    }

    /// <summary>
    /// Index 2 adds five bubbles and creates whichever queue bubbles are missing; any other index
    /// turns bubble1 into the booster, which needs bubble1 present, adds one bubble and recreates
    /// bubble2 with the saved type.
    /// </summary>
    private void OnCompleteMovingBooster()
    {
        isBoosterMoving = false;
        Destroy(movingBooster.gameObject);

        if (!forUse)
        {
            onBoosterRefunded(boosterIndex);
            return;
        }
        if (boosterIndex == 2)
        {
            if (bubble1 == null && bubble2 == null)
            {
                Create2Bubbles();
            }
            else if (bubble2 == null)
            {
                bubble2 = CreateNewRandomBubble(FACTORY_PLACE);
            }
            RemainingBubble.instance.NumofBubble += 5;
        }
        else
        {
            bubble1.SetBubbleType(BoosterController.GetBubbleType(boosterIndex));
            RemainingBubble.instance.NumofBubble++;
            if (bubble2 == null)
            {
                bubble2 = CreateNewBubble(currentBubbleType, FACTORY_PLACE);
            }
        }
    }

    /// <summary>
    /// The bubble takes the spawner's current direction and is reparented under the balls region
    /// after it starts flying.
    /// </summary>
    public void FlyBubble(Bubble bubble)
    {
        flyingBubble = bubble;
        direction = smallBallSpawner.GetDirection();
        flyingBubble.Initalize(direction);
        flyingBubble.Fly();
        flyingBubble.transform.parent = ballsRegion.gameObject.transform;
        ballsRegion.AddState(2);
    }

    public void ThrowBubble(List<Bubble> bubbles)
    {
        int count = bubbles.Count;
        // The throw time grows with batch size. Example: 12 bubbles give 420, 21 give 500, and 5
        // give 320.
        int duration = count > 20 ? 500 : count > 10 ? 420 : count > 5 ? 380 : 320;
        foreach (Bubble b in bubbles)
        {          
            b.Throw(duration);
        }
        onBubbleBeginThrowing(bubbles);
    }

    void OnDragonCompleteThrowing()
    {
        // In remaining mode numOfRemaining new bubbles are thrown from the dragon, both queue
        // bubbles are destroyed and the count becomes zero.
        if (isShootingRemainingBubbles)
        {
            List<Bubble> list = new List<Bubble>();
            for (int i = 0; i < numOfRemaining; i++)
            {
                Bubble newBubble = CreateNewRandomBubble(DRAGON_PLACE);
                list.Add(newBubble);
            }

            ThrowBubble(list);

            if (bubble2 != null)
            {
                Destroy(bubble2.gameObject);
            }
            if (bubble1 != null)
            {
                Destroy(bubble1.gameObject);
            }
            RemainingBubble.instance.NumofBubble = 0;
        }
        else
        {
            // Normal shot: the count drops, bubble1 flies and bubble2 moves up; with no bubble2,
            // bubble1 is cleared and onRunOutofBubble is raised.
            --RemainingBubble.instance.NumofBubble;

            FlyBubble(bubble1);

            if (bubble2 != null)
            {
                bubble2.MoveToDragon();
                bubble1 = bubble2;
            }
            else
            {
                bubble1 = null;
                onRunOutofBubble();
                return;
            }
            // A new factory bubble is made only while at least two shots remain. Example: a count
            // of 3 drops to 2 and creates one; a count of 2 drops to 1 and leaves bubble2 null.
            if (RemainingBubble.instance.NumofBubble >= 2 || isShootingRemainingBubbles)
            {
                bubble2 = CreateNewRandomBubble(FACTORY_PLACE);
            }
            else
            {
                bubble2 = null;
            }
        }
    }

    /// <summary>
    /// Needs both bubbles; each is sent to the other's place before the references are exchanged.
    /// </summary>
    private void SwapBubbles()
    {
        if (bubble2 == null)
            return;
        if (bubble1 == null)
            return;
        bubble2.MoveToDragon();
        bubble1.MoveToFactory();
        Bubble temp = bubble1;
        bubble1 = bubble2;
        bubble2 = temp;
    }

    /// <summary>
    /// The mode is set before the dragon throws so its completion handler takes the batch branch.
    /// </summary>
    public void ShootRemainingBubbles(int numOfRemaining)
    {
        isShootingRemainingBubbles = true;
        this.numOfRemaining = numOfRemaining;
        dragon.ThrowBubble();
    }

    /// <summary>
    /// ElementAt walks the linked list from its head on each step; an index at or past Count
    /// changes nothing.
    /// </summary>
    private void SetBallsVisibleFrom(int index, bool visible)
    {
        for (int i = index; i < listBalls.Count; i++)
        {
            SmallBubble ball = listBalls.ElementAt(i);
            ball.SetEnable(visible);
        }
    }

    /// <summary>
    /// Inclusive of index; a negative index changes nothing.
    /// </summary>
    private void SetBallsVisibleTo(int index, bool visible)
    {
        for (int i = 0; i <= index; i++)
        {
            SmallBubble ball = listBalls.ElementAt(i);
            ball.SetEnable(visible);
        }
    }

    private void SetReflectBallsVisibleFrom(int index, bool visible)
    {
        for (int i = index; i < reflectBalls.Count; i++)
        {
            SmallBubble ball = reflectBalls.ElementAt(i);
            ball.SetEnable(visible);
        }
    }

    private void SetReflectBallsVisibleTo(int index, bool visible)
    {
        for (int i = 0; i <= index; i++)
        {
            SmallBubble ball = reflectBalls.ElementAt(i);
            ball.SetEnable(visible);
        }
    }

    public bool IsUsingBooster()
    {
        return bubble1 != null && bubble1.IsBooster();
    }

    /// <summary>
    /// Replaces both queue bubbles without destroying the old ones and adds five to the count.
    /// </summary>
    public void PlusBubbles()
    {
        Create2Bubbles();
        RemainingBubble.instance.NumofBubble += 5;
    }
}
