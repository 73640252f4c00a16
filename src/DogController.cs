/*
 * Controls a stretchy dog built from a chain of BodyPart segments: index 0 carries the legs and
 * the last segment carries the head. Update turns arrow keys and touch drags into calls to swipe.
 * swipe adds a segment at each turn and switches the dog to EXTENDING. FixedUpdate then grows or
 * shrinks the head or leg segment by currentSpeed each physics step, probes the tiles ahead
 * through collision, and moves the rigidbody to the head end. Grabbing a tile starts
 * LEGS_RETRACTING, which pulls the tail forward until one segment is left; flipOver then turns it
 * around and a landing bounce plays. Step counters shared by FixedUpdate, updateAnimations and
 * swipe sequence the animations, turn timing and the death sequence.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on the head object. Start must run before FixedUpdate or Update, because both index
/// bodyParts and use the legs object, the renderers and the probe colliders that Start creates.
/// </summary>
public class DogController : MonoBehaviour
{
    /// <summary>
    /// The order UP, RIGHT, DOWN, LEFT runs clockwise after NONE. directionRelativeToStart relies
    /// on it when it adds or subtracts 1 from a direction.
    /// </summary>
    public enum DIRECTION
    {
        NONE,
        UP, 
        RIGHT,
        DOWN, 
        LEFT
    }
    
    /// <summary>
    /// Result of a probe ahead of the head. FixedUpdate stops growth the same way for CANT_GRAB and
    /// CHERRY_BOMB. GRAB only takes effect when the probe was asked to trigger a retract.
    /// </summary>
    public enum COLLISION_TYPE
    {
        NO_COLLISION,
        GRAB,
        CANT_GRAB,
        TELEPORT, 
        CHERRY_BOMB
    }
    
    /// <summary>
    /// NONE must stay at 0 and the next four values must stay in place: FixedUpdate picks a random
    /// idle animation by casting Random.Range(1, 5), which yields SIDE_LOOK, PANT, BLINK or
    /// EAR_FLICK.
    /// </summary>
    public enum IDLE_ANIM
    {
        NONE,
        SIDE_LOOK,
        PANT,
        BLINK,
        EAR_FLICK,
        SLEEPY,
        BARK
    }
    
    /// <summary>
    /// A normal cycle is IDLE, then EXTENDING, then either LEGS_RETRACTING (after a grab) or
    /// HEAD_RETRACTING (after a reverse or a dead end), then BOUNCE_SQUASH, then back to IDLE.
    /// After a head retract the dog passes through IDLE, where the stand-up frames play, before
    /// BOUNCE_SQUASH.
    /// </summary>
    public enum STATE
    {
        IDLE,
        EXTENDING,
        LEGS_RETRACTING,
        HEAD_RETRACTING,
        BOUNCE_SQUASH
    }
    
    
    public const float MID_SIZE = 11f;
    /// <summary>
    /// Used as the length of a freshly created segment and as the inset from a segment's end to the
    /// head point. getHeadPosition and the rigidbody target both use an offset of minus
    /// BORDER_SIZE.
    /// </summary>
    public const float BORDER_SIZE = 3f;
    
    /// <summary>
    /// Speeds are world units of segment length added or removed per FixedUpdate step. FixedUpdate
    /// pulls currentSpeed back to CRUISE_SPEED: from above by 0.7 per step, from below by
    /// ACCELERATION. For example, after a turn at TURN_SPEED 0.4 it climbs 0.65, 0.9 … 2.15,
    /// clamped to 2.1 on the seventh step.
    /// </summary>
    public const float CRUISE_SPEED = 2.1f;
    public const float FAST_SPEED = 5f;    
    public const float TURN_SPEED = .4f;
    public const float ACCELERATION = .25f;

    /// <summary>
    /// Per-step growth or shrink amount for the head segment, and the base for dead-state speeds.
    /// Jelly, boost tiles, cream, turns and the challenge exit all overwrite it, and the easing in
    /// FixedUpdate restores it.
    /// </summary>
    public float currentSpeed = CRUISE_SPEED;
    
    /// <summary>
    /// Resting length of the leg segment. Both leg retraction and head retraction stop the last
    /// remaining segment at this length.
    /// </summary>
    private const float FIRST_SECTION_LENGTH = 6f; 
    
    /// <summary>
    /// Stretch animations are indexed by growingTimer - 1, which runs 0 to 8, optionally mirrored
    /// as 8 - index. Each of these arrays therefore needs nine frames.
    /// </summary>
    public Sprite[] startStraightSprites;
    public Sprite[] startSideSprites;

    public Sprite[] turnUpSideSprites;
    public Sprite[] turnSideDownSprites;

    /// <summary>
    /// Single head frames shown for the whole LEGS_RETRACTING phase, chosen by the head's direction
    /// relative to startOrientation. LEFT reuses the side frame mirrored.
    /// </summary>
    public Sprite dogUpLatchSprite;
    public Sprite dogSideLatchSprite;
    public Sprite dogDownLatchSprite;
    /// <summary>
    /// Indexed directly by landingTimer, which runs up to 16 before BOUNCE_SQUASH ends, so
    /// seventeen frames are read when a landing starts at 0.
    /// </summary>
    public Sprite[] dogLandSprites;
    
    /// <summary>
    /// Head-shake frames are indexed by shakeNoTimer / 2 while the timer runs 1 to 31, so indices 0
    /// to 15 are read.
    /// </summary>
    public Sprite[] noUpSprites;
    public Sprite[] noSideSprites;
    public Sprite[] noDownSprites;
    
    /// <summary>
    /// Idle head loops are indexed by idleAnimTimer - 1 up to the frame count hard-coded per
    /// animation in updateAnimations: 33 sleepy, 34 side look, 16 pant, 6 blink, 6 ear flick, 18
    /// bark.
    /// </summary>
    public Sprite[] headSleepy;
    public Sprite[] headSideLook;
    public Sprite[] headPant;
    public Sprite[] headBlink;
    public Sprite[] headEarFlick;
    public Sprite[] headBark;
    
    public Sprite tailRetractSprite;
    /// <summary>
    /// tailWaggleTimer runs 1 to 12 before resetting, so the first twelve frames are shown, one per
    /// step.
    /// </summary>
    public Sprite[] tailWaggleSprites;  
    
    /// <summary>
    /// Shown one per step while deathBlowUpTimer does not exceed the array length. After that the
    /// head renderer is disabled.
    /// </summary>
    public Sprite[] deathSprites;
    
    /// <summary>
    /// Each impact frame is held for two steps, because the index is (impactTimer - 1) / 2.
    /// </summary>
    public Sprite[] impactSprites;
    
    /// <summary>
    /// Cached in Start; setColor and updateAnimations use them every step, so Start must have run
    /// first.
    /// </summary>
    private SpriteRenderer headSpriteRenderer;
    private SpriteRenderer legsSpriteRenderer;

    /// <summary>
    /// Ordered from tail to head. Index 0 is the leg segment and the last entry carries the head.
    /// Almost every method assumes at least one entry, which Start creates.
    /// </summary>
    public List<BodyPart> bodyParts = new List<BodyPart>();

    /// <summary>
    /// Runtime copy of colliders_pref. Its children tagged "col left" and "col right" are found in
    /// Start, and collision moves and rotates the whole rig to the head before each probe.
    /// </summary>
    public GameObject colliders;
    public GameObject colliders_pref;
    public Transform colliderLeft;
    public Transform colliderRight;

    /// <summary>
    /// Only colliders on these layers are seen by the overlap circles in collision.
    /// </summary>
    public LayerMask groundCollisionMask;

    public GameObject legs;

    public Sprite[] idleSprites;

    private Vector3 positionLast;

    /// <summary>
    /// Allows one swipe per touch gesture. It is set when a touch begins or the finger rests, and
    /// cleared when a swipe fires.
    /// </summary>
    private bool startedNewSwipe = true;
    
    public STATE state = STATE.IDLE;
    
    /// <summary>
    /// swipeTimer counts steps since the last manual swipe and can be set negative to delay turns
    /// after a pipe. turnTimer counts steps since the last accepted turn. extendTimer counts steps
    /// spent in EXTENDING. The two touch counters count Update frames, not physics steps.
    /// </summary>
    private int swipeTimer = 0;
    private int turnTimer = 0;
    private int extendTimer = 0;
    private int swipeDetectionTimer = 0;
    private int noMotionTimer = 0;
    private Vector2 touchSwipeStartPos;

    /// <summary>
    /// growingTimer is 0 when no stretch animation runs; otherwise it is the current frame plus
    /// one, clamped at 9 so the last frame holds. landingTimer indexes dogLandSprites during
    /// BOUNCE_SQUASH.
    /// </summary>
    private int growingTimer = 0;
    private int landingTimer = 0;
    
    private int lastPipeBodyPart = 0;
    /// <summary>
    /// Counts steps spent in LEGS_RETRACTING. flipOver uses it to shorten the landing when the
    /// retract was very short.
    /// </summary>
    private int retractLegsTime = 0;

    /// <summary>
    /// 0 while alive. die sets it to 1 and FixedUpdate increments it every step after that. It
    /// drives the red flash and the faster shrink speeds while dying.
    /// </summary>
    public int deadTimer;
    
    /// <summary>
    /// Starts once a dead dog has finished retracting to IDLE. It then drives the death sprites
    /// and, at 60, the scene fade.
    /// </summary>
    private int deathBlowUpTimer;
    /// <summary>
    /// die sets CAMERA_FOCUS. getCameraCenterPosition moves it to IMPACT once the impact point is
    /// near the screen centre, and the end of the impact animation, or a failed challenge, moves it
    /// to RETRACT.
    /// </summary>
    public enum DEATH_STEP
    {
        CAMERA_FOCUS,
        IMPACT,
        RETRACT,
        WHITE_OUT
    }
    
    private int impactTimer = 0;

    /// <summary>
    /// 1 to 31 while the blocked head-shake plays. At 32 it resets and hasShakenHead blocks another
    /// shake until the next manual swipe clears it.
    /// </summary>
    private int shakeNoTimer = 0;
    private bool hasShakenHead;

    /// <summary>
    /// nPipes counts pipes currently occupied. nCorners counts turns for the achievements in swipe,
    /// and flipOver resets both counts.
    /// </summary>
    public int nPipes;
    private int nCorners;

    private int tailWaggleTimer = 0;

    /// <summary>
    /// Frame counter for the current idle head animation; 0 means none is playing.
    /// </summary>
    private int idleAnimTimer = 0;
    private IDLE_ANIM idleAnim;

    public DEATH_STEP deathStep;
    
    /// <summary>
    /// Direction the leg segment points. Head sprites are chosen relative to it, so a dog that has
    /// flipped upside down still uses its own up and side frames.
    /// </summary>
    private DIRECTION startOrientation = DIRECTION.UP;
    /// <summary>
    /// Filled by grabTileReposition and read by flipOver to place the leg segment at the grabbed
    /// tile. saveLengthForReposition is 0 when the head segment was cut to length directly.
    /// </summary>
    private float saveLengthForReposition;
    private Vector2 shiftOffset = new Vector2(0, 0);
    private int gridPosX;
    private int gridPosY;

    /// <summary>
    /// Stretch animation chosen on the latest extending step. It is copied onto the segment behind
    /// the head, so a later head retract can replay it.
    /// </summary>
    private Sprite[] currentAnimStretch;
    
    public List<CloudPlatform> contactClouds = new List<CloudPlatform>();
    /// <summary>
    /// Clouds collected here are told to disappear, and the list is cleared, whenever a grab
    /// commits a leg retraction.
    /// </summary>
    public List<CloudPlatform> shrunkClouds = new List<CloudPlatform>();
    /// <summary>
    /// Last Tile component the probe selected. flipOver calls onSwitch on it and clears it.
    /// </summary>
    public Tile contactTile;

    /// <summary>
    /// When true at the end of a head retract, with a pad present in the level and the dog alive,
    /// the level's dog house pad is told the dog landed.
    /// </summary>
    private bool hitDogHouse = false;

    /// <summary>
    /// Floor for the head segment's length during HEAD_RETRACTING. An accepted turn resets it to 0.
    /// </summary>
    public float lockedLength;
    /// <summary>
    /// bufferSwipe holds a swipe that could not be applied yet, and bufferSwipeTimer keeps
    /// FixedUpdate retrying it. stumbleSwipe is a one-time sidestep that cornerAutoCorrect queues
    /// and FixedUpdate applies when the head is blocked.
    /// </summary>
    private int bufferSwipeTimer;
    private DIRECTION bufferSwipe; 
    private DIRECTION stumbleSwipe;
    
    /// <summary>
    /// While above 0, the head may extend past the screen edge. FixedUpdate counts it from 1 up to
    /// 40 and then clears it, which gives 39 unclamped steps after a pipe.
    /// </summary>
    private int noCameraLimitTimer;

    /// <summary>
    /// While above 0, Update ignores all keyboard and touch input.
    /// </summary>
    public int autoStartTimer;
    
    /// <summary>
    /// Runs 1 to 110. Head bark frames start at 40, 70 and 100, and bark sounds play at 45, 75 and
    /// 105. Starting at 46 therefore gives two barks, and starting at 76 gives one.
    /// </summary>
    public int barkingTimer;
    /// <summary>
    /// Set to 1 when a finished challenge reaches its 180th accomplished step. It then ramps the
    /// retract speed until the dog lands.
    /// </summary>
    public int retractFromChallengeTimer;
    
    /// <summary>
    /// During the tutorial, the first non-down swipe is stored here. Any later swipe marks the
    /// tutorial as seen.
    /// </summary>
    private DIRECTION firstSwipe;
    
    /// <summary>
    /// 1 after a jelly bounce, 2 after a boost tile. Values above 1 make swipe buffer manual input
    /// and drop automatic retries. FixedUpdate counts it up and clears it once the speed has eased
    /// back to cruise.
    /// </summary>
    public int autoBoostTimer;
    /// <summary>
    /// While above 0, speed is forced to 0.5 each step. It is cleared when the count reaches 10,
    /// which is nine forced steps after slowDownInCream.
    /// </summary>
    public int slowDownCreamTimer;
    
    public bool willBarkAfterChallenge;
    
    public bool onDogHousePad;
    
    
    /// <summary>
    /// Set by a non-triggering probe that bumps the dog's own body while a buffered swipe waits.
    /// swipe then shakes the head instead of reversing into a head retract.
    /// </summary>
    private bool autoCorrectIntoOwnBody;
    
    /// <summary>
    /// Seconds, accumulated from Time.deltaTime inside FixedUpdate, that the head has spent
    /// continuously inside the watched band of level index 36.
    /// </summary>
    private float jellyAchievemenTime;
    
    void Start()
    {
        // Builds the first segment at the head's position, pointing up, at resting length. The
        // camera, setColor and collision code all need at least one segment before they run.
        state = STATE.IDLE;

        BodyPart bodyPart = new BodyPart();
        bodyParts.Add(bodyPart);
        bodyParts[0].create( transform.position, DIRECTION.UP, FIRST_SECTION_LENGTH, DIRECTION.NONE,this);

        // The legs are a separate object. Their renderer must exist before setColor runs below,
        // because setColor also tints the legs.
        legs = Instantiate( GameController.instance.dogLegs );
        legs.transform.position = transform.position;
        
        headSpriteRenderer = GetComponent<Renderer>() as SpriteRenderer;
        legsSpriteRenderer = legs.GetComponent<Renderer>() as SpriteRenderer;
        
        GameController.instance.impact.SetActive( false );
        
        
        // setColor walks every segment, so it must come after the first segment is created.
        if(GameController.getCurrentLevel().dogBasket)
        {
            //	Dog inside basket at the beginning
            setColor(new Color(0, 0, 0, 0 ));
        }

        // getCameraCenterPosition also eases the camera zoom and writes
        // GameController.currentWidth and currentHeight, so each call here moves the zoom one step
        // toward its target.
        Camera.main.transform.position = new Vector3(getCameraCenterPosition().x, getCameraCenterPosition().y, Camera.main.transform.position.z);
        
        colliders = Instantiate( colliders_pref );
        // Any direct child of the probe rig with the matching tag becomes that side's probe. If
        // both tags are missing, collision cannot run.
        foreach (Transform childTransform in colliders.transform)
        {
            if (childTransform.CompareTag("col left"))
            {
                colliderLeft = childTransform;
            }   
            if (childTransform.CompareTag("col right"))
            {
                colliderRight = childTransform;
            }   
        }
    }
    
    
    //	Handle the different interactions that can appear when the
    //	dog encounters one or two tiles directly in front of it
    private COLLISION_TYPE collision(bool triggerRetract = false, float headOffset = -4f)
    {
        
        // The probe rig is placed at the head segment's end, moved by headOffset along the segment
        // (-4 by default, -1 from swipe), and rotated to the head's direction. "Left" and "right"
        // are therefore relative to where the head faces.
        colliders.transform.position = bodyParts[bodyParts.Count - 1].getEndPosition(headOffset);
        Quaternion rot = Quaternion.Euler(
            new Vector3(0, 0, angleFromDirection(bodyParts[bodyParts.Count - 1].direction)));
        
        colliders.transform.rotation = rot;
        
        // One circle of radius 2.5 on each side of the head. A hit on either side counts, and
        // colLeft and colRight are later used to tell which side is open for a corner correction.
        Collider2D[] colliderListLeft = Physics2D.OverlapCircleAll(colliderLeft.position, 2.5f, groundCollisionMask);
        Collider2D[] colliderListRight = Physics2D.OverlapCircleAll(colliderRight.position, 2.5f, groundCollisionMask);

        // At most one collider is chosen across both lists: the highest priority wins. A tie goes
        // to the collider closest to the probe that found it, measured to the point 10 units right
        // of and 10 units below the collider object's position.
        Collider2D priorityCollider = null;
        Tile.SURFACE_PROPERTIES priorityProperties = new Tile.SURFACE_PROPERTIES();
        int lastPriority = -1;
        // Because a tie only wins below this squared distance, a candidate reached through the tie
        // branch first must lie within 100 units. This is how priority -1 own-body pieces can
        // still be chosen when nothing else is near.
        float secDistanceFromDogHead = 10000;
        
        bool colLeft = colliderListLeft.Length > 0;
        bool colRight = colliderListRight.Length > 0;
        bool hitOwnBody = false;
        
        autoCorrectIntoOwnBody = false;
        
        for (int j = 0; j < 2; j++)
        {
            Collider2D[] list;
            Transform dogHeadCol;
            if(j == 0)
            {
                list = colliderListLeft;
                dogHeadCol = colliderLeft;
            }
            else
            {
                list = colliderListRight;
                dogHeadCol = colliderRight;
            }
            
            for (int i = 0; i < list.Length; i++)
            {   
                // A deadly object kills the dog at the head position at once and ends the probe.
                // No other candidates are processed.
                if (list[i].gameObject.tag == "deadly")
                {
                    die( transform.position );
                    return COLLISION_TYPE.NO_COLLISION;
                }

                Tile temptile = list[i].gameObject.GetComponent<Tile>();
                Tile.SURFACE_PROPERTIES properties;
                // Objects without a Tile component get properties from their tag. Any "dog body"
                // hit sets hitOwnBody, even for the nearby pieces that are treated as non-solid.
                if (temptile == null)
                {
                    properties = getTileProperties(list[i].gameObject);
                    if (list[i].gameObject.tag == "dog body")
                    {
                        hitOwnBody = true;
                    }
                }
                else
                {
                    properties = temptile.properties;
                }

                // Strictly higher priority replaces the current choice and resets the tie
                // distance. The priority is never lowered, so with equal priorities only a closer
                // candidate replaces it.
                if (properties.priority > lastPriority)
                {
                    lastPriority = properties.priority;
                    priorityCollider = list[i];
                    priorityProperties = properties;
                    Vector2 tileCenter =  new Vector2( list[i].gameObject.transform.position.x + 10f, list[i].gameObject.transform.position.y - 10f);
                    float sqrMagFT = (tileCenter - new Vector2(dogHeadCol.position.x, dogHeadCol.position.y)).SqrMagnitude();

                    secDistanceFromDogHead = sqrMagFT;
                }
                else if (properties.priority == lastPriority)
                {
                    Vector2 tileCenter =  new Vector2( list[i].gameObject.transform.position.x + 10f, list[i].gameObject.transform.position.y - 10f);
                    float sqrMag = (tileCenter - new Vector2(dogHeadCol.position.x, dogHeadCol.position.y)).SqrMagnitude();

                    if (sqrMag < secDistanceFromDogHead)
                    {
                        lastPriority = properties.priority;
                        priorityCollider = list[i];
                        priorityProperties = properties;
                        secDistanceFromDogHead = sqrMag;
                    }
                }
            }
            
        }
        
        if(priorityCollider != null)
        {
            // contactTile only changes when the chosen collider has a Tile. A tag-only object
            // leaves the previous contactTile in place.
            Tile t = priorityCollider.gameObject.GetComponent<Tile>();
            if(t != null)
            {
                contactTile = t;
            }
            // Teleporters are handled before onEnter, so a pipe mouth never receives the tile
            // enter, grab or bump callbacks.
            if (priorityCollider != null && priorityCollider.gameObject.tag == "teleporter")
            {
                return checkTeleporter();
            }

            // onEnter runs on every probe that selects this tile, including the non-triggering
            // probes from swipe and flipOver.
            if (t != null)
            {
                t.onEnter();
            }
            
            // Non-solid picks, such as the segments right behind the head, let the head pass.
            if (!priorityProperties.solid)
            {
                return COLLISION_TYPE.NO_COLLISION;
            }
            // A grab only commits when triggerRetract is set, which happens on the per-step probe
            // in EXTENDING. The head then gives back the length added this step, snaps to the tile
            // through grabTileReposition, and the legs start retracting. Probes from swipe or
            // flipOver only report GRAB.
            if (priorityProperties.grabTile )
            {
                if (t != null)
                {
                    t.onGrab(triggerRetract);
                }
                onGenericGrabTile(triggerRetract);

                if (triggerRetract)
                {
                    bodyParts[bodyParts.Count - 1].length -= currentSpeed;
                    grabTileReposition(bodyParts[bodyParts.Count - 1].getEndPosition(BORDER_SIZE),
                        priorityCollider, priorityProperties.outsideReposition);
                    retractLegs();
                    SoundManager.getInstance().playSound("grab", .6f);
                }
                
                return COLLISION_TYPE.GRAB;
            }
            else
            {
                if (t != null)
                {
                    t.onBump();
                }
                
                // Corner correction only happens on the triggering probe and only for surfaces
                // that ask for it. The tag defaults give it to "metal" objects.
                bool cornerAutoCorrected = false;
                if (triggerRetract )
                {
                    if (priorityProperties.cornerAutoCorrect)
                    {
                        cornerAutoCorrected = cornerAutoCorrect(bodyParts[bodyParts.Count - 1].getEndPosition(BORDER_SIZE), colLeft, colRight);
                    }
                    
                }

                // Cherry bombs stop the head like a wall but return before the head-shake and
                // own-body checks.
                if (priorityCollider != null && priorityCollider.gameObject.tag == "cherry bomb")
                {
                    return COLLISION_TYPE.CHERRY_BOMB;
                }
                
                if (triggerRetract  )
                {
                    bool hitAJelly = (priorityCollider != null && priorityCollider.gameObject.GetComponent<JellyTile>() != null);
                    
                    // The "no" shake starts at most once per manual swipe: not after a corner
                    // correction, not on jelly, and not while a shake runs or after one has
                    // finished.
                    if (!cornerAutoCorrected && !hitAJelly && shakeNoTimer == 0 && !hasShakenHead)
                    {
                        shakeNoTimer = 1;
                        SoundManager.getInstance().playSound("no_shake", .9f);
                    }

                    if (hitOwnBody)
                    {
                        Vector2 sniffDistance = legs.transform.position - transform.position;
                        // 17 * 17 compares squared distance, so the report fires when the legs are
                        // within 17 units of the head.
                        if (sniffDistance.sqrMagnitude < 17 * 17)
                        {
                            Achievements.report(Achievements.ACHIEVEMENTS.SS_DD_SNIFF_YOUR_BUTT);
                            
                        }
                    }

                }
                else if (hitOwnBody && bufferSwipeTimer > 0)
                {
                    bufferSwipeTimer = 0;
                    stumbleSwipe = DIRECTION.NONE;
                    autoCorrectIntoOwnBody = true;
                }
                
                return COLLISION_TYPE.CANT_GRAB;
            }
        }

        return COLLISION_TYPE.NO_COLLISION;
    }

    /// <summary>
    /// Only acts when the grab is committing. It goes through GameController.instance.dog rather
    /// than this instance, so it clears the clouds of that registered dog.
    /// </summary>
    private void onGenericGrabTile(bool triggerRetract)
    {
        if (triggerRetract)
        {
            for (int i = 0; i < GameController.instance.dog.shrunkClouds.Count; i++)
            {
                GameController.instance.dog.shrunkClouds[i].disappear();
            }
            GameController.instance.dog.shrunkClouds.Clear();
        } 
    }

    /// <summary>
    /// Default surface rules for colliders without a Tile. "metal" is solid, cannot be grabbed, has
    /// priority 1 and allows corner correction. Unknown tags are solid, grabbable, priority 1, with
    /// outside reposition.
    /// </summary>
    private Tile.SURFACE_PROPERTIES getTileProperties(GameObject go)
    {
        if (go.tag == "metal")
        {
            return new Tile.SURFACE_PROPERTIES()
            {
                solid = true,
                grabTile = false,
                priority = 1,
                cornerAutoCorrect = true
            };
        }
        else if (go.tag == "dog body")
        {
            // The head itself and the layer 1 mid of the last two segments are non-solid at
            // priority -1, so a new corner does not block on the segment it grows from. This
            // requires each segment to have at least two layers.
            if (go == this.gameObject ||
                go == bodyParts[bodyParts.Count - 1].layers[1].mid ||
                (bodyParts.Count >= 2 && go == bodyParts[bodyParts.Count - 2].layers[1].mid))
            {
                return new Tile.SURFACE_PROPERTIES()
                {
                    solid = false,
                    grabTile = false,
                    priority = -1,
                    cornerAutoCorrect = false
                };
            }
            else
            {
                // Any other part of the body is solid at priority 0, so a priority 1 surface in
                // the same probe wins over it.
                return new Tile.SURFACE_PROPERTIES()
                {
                    solid = true,
                    grabTile = false,
                    priority = 0,
                    cornerAutoCorrect = false
                };
            }
        }
        
        return new Tile.SURFACE_PROPERTIES()
        {
            solid = true, grabTile = true, outsideReposition = true, priority = 1
        };
    }

    private COLLISION_TYPE checkTeleporter()
    {
        PipeEnd enteredPipe = null;

        PipeEnd exitPipe = null;
        
        // Picks the first pipe whose exit, offset by the level's position, lies within 40 units of
        // the head object. Later pipes are not checked once one matches.
        for (int i = 0; i < GameController.getCurrentLevel().pipes.Count; i++)
        {
            Vector2 pipePosition = GameController.getCurrentLevel().pipes[i].getExitPosition();
            Vector2 pipeExitPosition = pipePosition 
                                       + new Vector2(GameController.getCurrentLevel().transform.position.x,
                                           GameController.getCurrentLevel().transform.position.y) 
                                       - (Vector2) transform.position;
            float dist = pipeExitPosition.magnitude;
            
            if (dist < 40)
            {
                enteredPipe = GameController.getCurrentLevel().pipes[i];
                exitPipe = enteredPipe.otherEnd;
                break;
            }
        }
        
        if (enteredPipe != null)
        {
            // An occupied pipe blocks like a wall, and nothing is marked or counted.
            if (enteredPipe.isFull)
            {
                return COLLISION_TYPE.CANT_GRAB;
            }
            enteredPipe.isFull = true;
            nPipes++;
            SoundManager.getInstance().playSound("pipe_enter", .35f);
        }

        if (exitPipe != null)
        {
            // The new segment starts at the other end's exit, facing that pipe's direction, at
            // BORDER_SIZE length. It keeps the z of the previous segment's end; only the level's x
            // offset is added to the exit position here.
            BodyPart bodyPart = new BodyPart();
            bodyParts.Add(bodyPart);
            
            Vector2 pipePartExitPosition = exitPipe.getExitPosition() + new Vector2(GameController.getCurrentLevel().transform.position.x, 0f) ;
            bodyParts[bodyParts.Count - 1].create(
                new Vector3(pipePartExitPosition.x, pipePartExitPosition.y,
                            bodyParts[bodyParts.Count - 2].getEndPosition(0).z),
                exitPipe.direction, BORDER_SIZE, DIRECTION.LEFT,this);

            // The pipes are stored on the segment that entered. When head retraction later removes
            // the segment after it, both pipes are freed and nPipes drops again.
            bodyParts[bodyParts.Count - 2].enteringPipe = enteredPipe;
            bodyParts[bodyParts.Count - 2].exitingPipe = exitPipe;
            
            lastPipeBodyPart = bodyParts.Count - 1;
            noCameraLimitTimer = 1;
            exitPipe.isFull = true;
            // swipe refuses turns while swipeTimer is below 6, so starting at -3 holds turns for
            // nine steps after leaving a pipe.
            swipeTimer = -3;
            // Moves the head object to the new segment right away, so the camera and later probes
            // use the exit side.
            transform.position = bodyParts[bodyParts.Count - 1].getEndPosition(-BORDER_SIZE);

            return COLLISION_TYPE.TELEPORT;
        }

        // Reached only when enteredPipe has no otherEnd. A red pipe then routes the head into the challenge
        // room, 340 units above or below pipes[0]'s exit.
        if (enteredPipe.isRed && GameController.levelParameters[GameController.currentLevelIndex].challenge != null)
        {
            // Reached for a red pipe that has no other end, when the level has a challenge. The
            // new segment is placed 340 units below or above the first pipe's exit, depending on
            // challengeIsDown.
            GameController.inChallenge = true;

            BodyPart bodyPart = new BodyPart();
            bodyParts.Add(bodyPart);
            
            Vector2 pipePartExitPosition = GameController.getCurrentLevel().pipes[0].getExitPosition() + new Vector2(GameController.getCurrentLevel().transform.position.x, 0f) ;

            if (GameController.levelParameters[GameController.currentLevelIndex].challengeIsDown)
            {
                bodyParts[bodyParts.Count - 1].create(
                    new Vector3(pipePartExitPosition.x, pipePartExitPosition.y - 340f,
                                bodyParts[bodyParts.Count - 2].getEndPosition(0).z),
                    GameController.getCurrentLevel().pipes[0].direction, BORDER_SIZE, DIRECTION.LEFT, this
                );
            }
            else
            {
                bodyParts[bodyParts.Count - 1].create(
                    new Vector3(pipePartExitPosition.x, pipePartExitPosition.y + 340f,
                                bodyParts[bodyParts.Count - 2].getEndPosition(0).z),
                    GameController.getCurrentLevel().pipes[0].direction, BORDER_SIZE, DIRECTION.LEFT, this
                );
            }

            bodyParts[bodyParts.Count - 2].enteringPipe = enteredPipe;
            bodyParts[bodyParts.Count - 2].exitingPipe = GameController.getCurrentLevel().pipes[0];
            
            lastPipeBodyPart = bodyParts.Count - 1;
            noCameraLimitTimer = 1;
            GameController.getCurrentLevel().pipes[0].isFull = true;
            // Holds turns for 21 steps after arriving in the challenge room, since swipeTimer must
            // climb from -15 to 6.
            swipeTimer = -15;

            GameController.getCurrentLevel().resetChallenge();

            return COLLISION_TYPE.TELEPORT;
        }

        // No pipe within 40 units, or a non-red pipe with no other end, blocks the head.
        return COLLISION_TYPE.CANT_GRAB;

    }

    private void FixedUpdate()
    {

        // On level index 36, outside a challenge, time accumulates while the head's x stays
        // between 155 and 745 past the level origin. Leaving the band or entering a challenge
        // resets it. Past 60 seconds the achievement is reported on every step.
        if (!GameController.inChallenge && GameController.currentLevelIndex == 36)
        {
            if ((getHeadPosition().x > GameController.getCurrentLevel().transform.position.x  + 155f) 
                &&  getHeadPosition().x < GameController.getCurrentLevel().transform.position.x + 745f)
            {
                jellyAchievemenTime += Time.deltaTime;
                if (jellyAchievemenTime >= 60f)
                {
                    Achievements.report( Achievements.ACHIEVEMENTS.SS_DD_AVOID_3_JELLIES );
                }
            }
            else
            {
                jellyAchievemenTime = 0f;
            }
        }
        else
        {
            jellyAchievemenTime = 0f;
        }
        
        if (GameController.inChallenge)
        {
            ChallengeController challenge = GameController.getCurrentChallenge();
                
            // During a completed challenge's steps 1 to 179, every per-step behaviour is
            // suspended, including animation.
            if (challenge.accomplishedTimer > 0 && challenge.accomplishedTimer < 180)
            {
                //    do nothing
                return;
            }   

            // On exactly step 180 the hot dog UI hides and a single challenge-exit retract starts.
            if (challenge.accomplishedTimer == 180)
            {
                GameController.instance.ui.hotdog.SetActive(false);
                
                if (retractFromChallengeTimer == 0)
                {
                    retractFromChallengeTimer = 1;
                    SoundManager.getInstance().playSound("dog_retract");
                }
            }
        }

        // Animation runs before movement, so the sprites reflect the state as input and the
        // previous step left it.
        updateAnimations();
        
        // While dead, the counter advances even when frozen. RETRACT unfreezes, so the body can
        // pull in. Once the dog is back in IDLE, the blow-up starts.
        if (deadTimer > 0)
        {
            deadTimer++;
            
            if (deathStep == DEATH_STEP.RETRACT)
            {
                GameController.instance.frozen = false;
            }


            if (GameController.instance.frozen)
            {
                //    do nothing
                return;
            }
            
            if (state == STATE.IDLE && deathBlowUpTimer == 0)
            {
                deathBlowUpTimer = 1;
            }
        }
        
        
        // The challenge exit forces a head retract, unless the legs are already retracting or a
        // landing bounce plays. Speed is the counter halved with integer division, so a count of
        // 11 gives 5, capped at FAST_SPEED * 5 = 25 once the count passes 50.
        if (retractFromChallengeTimer > 0 
            && state != STATE.BOUNCE_SQUASH)

        {
            if (state != STATE.LEGS_RETRACTING)
            {
                state = STATE.HEAD_RETRACTING;
            }
            
            retractFromChallengeTimer++;
            currentSpeed = retractFromChallengeTimer / 2;
            
            if (currentSpeed > FAST_SPEED * 5f)
            {
                currentSpeed = FAST_SPEED * 5f;
            }
        }
        

        // These counters only count while their own state lasts, so they restart at 0 on each new
        // entry.
        if (state != STATE.LEGS_RETRACTING)
        {
            retractLegsTime = 0;
        }

        if (state != STATE.EXTENDING)
        {
            extendTimer = 0;
        }

        if (state == STATE.EXTENDING)
        {
            // Each extending step grows the head segment first and then probes with triggerRetract
            // set, so a grab or a wall is detected at the new length.
            extendTimer++;
            
            bodyParts[bodyParts.Count - 1].length += currentSpeed;

            //	We want to keep the head border from going into the wall
            COLLISION_TYPE collType = collision(true);

            //	We also want to prevent the head from going off camera
            if (noCameraLimitTimer == 0)
            {
                // Only runs while no pipe exit is in progress. It only clamps when the head moves
                // outward. Example: with currentWidth 400 the limit is 190; a head at x 195 moving
                // right loses 5 units of length and counts as blocked.
                Vector2 screenCoord = getScreenCoordonates();
                if ((bodyParts[bodyParts.Count - 1].direction == DIRECTION.LEFT  && screenCoord.x < 0) 
                    ||
                    (bodyParts[bodyParts.Count - 1].direction == DIRECTION.RIGHT && screenCoord.x > 0))
                {
                    if (screenCoord.x > GameController.currentWidth /2 - 10f 
                        || screenCoord.x < -GameController.currentWidth /2 + 10f)
                    {
                        float dif = Mathf.Abs(screenCoord.x) - (GameController.currentWidth/2 - 10);
                        bodyParts[bodyParts.Count - 1].length -= dif;
                        if (collType == COLLISION_TYPE.NO_COLLISION)
                        {
                            collType = COLLISION_TYPE.CANT_GRAB;
                        }
                    }
                    
                }
            }
            
            // A blocked head gives back this step's growth, so it holds still while staying in
            // EXTENDING. A queued sidestep fires once, and any boost drops to cruise speed.
            if (collType == COLLISION_TYPE.CANT_GRAB || collType == COLLISION_TYPE.CHERRY_BOMB)
            {
                bodyParts[bodyParts.Count - 1].length -= currentSpeed;

                if (bodyParts[bodyParts.Count - 1].length == 0f)
                {
                    bodyParts[bodyParts.Count - 1].length = 1f;
                    state = STATE.HEAD_RETRACTING;
                }

                if (stumbleSwipe != DIRECTION.NONE)
                {
                    swipe(stumbleSwipe, true, true);
                    stumbleSwipe = DIRECTION.NONE;
                }

                if (autoBoostTimer > 0)
                {
                    currentSpeed = CRUISE_SPEED;
                }
            }
                
            bodyParts[bodyParts.Count - 1].updateGraphics(bodyParts[bodyParts.Count - 1].length);     
        }
        else if (state == STATE.LEGS_RETRACTING)
        {

            // The tail pulls in at a twelfth… at totalLength / 20 per step, clamped to 7 to 28.
            // For example, total 300 gives 15, total 100 gives 7, and total 800 gives 28. If both
            // ends of the leg segment are off screen, it jumps by 1000 to finish at once.
            retractLegsTime++;

            float totalLength = getTotalLength();
            float backLegsSpeed = totalLength/20;
            if (backLegsSpeed > 28f)
            {
                backLegsSpeed = 28f; 
            }
            if (backLegsSpeed < 7f)
            {
                backLegsSpeed = 7f;
            }

            float legsDistanceLeft = bodyParts[0].getEndPosition(0).x-Camera.main.transform.position.x;
            float legsDistanceRight = bodyParts[0].getStartPosition(0).x-Camera.main.transform.position.x;
            if ((Mathf.Abs(legsDistanceLeft) > GameController.currentWidth/2) &&
                (Mathf.Abs(legsDistanceRight) > GameController.currentWidth/2))
            {
                backLegsSpeed = 1000;
            }

            // While dying, the pull speeds up by half the dead counter per step.
            if (deadTimer > 0)
            {
                bodyParts[0].length -= currentSpeed + deadTimer/2f;
            }
            else
            {
                bodyParts[0].length -= backLegsSpeed;
            }



            // All droplets on every segment become splat particles in their own colour and are
            // removed. Walking backwards keeps the indices valid while removing.
            for (int i = 0; i < bodyParts.Count; i++)
            {
                for (int j = bodyParts[i].droplets.Count - 1; j >=0; j--)
                {
                    GameObject splat = Particles.getSharedInstance().addParticle(Particles.getSharedInstance().splatParticles,
                        UnityEngine.Random.Range(0, 3), bodyParts[i].droplets[j].transform.position);
                    splat.GetComponent<AnimatedParticle>().reset(bodyParts[i].droplets[j].GetComponent<AnimatedParticle>().color, 0.8f);
                    splat.GetComponent<SpriteRenderer>().sortingLayerName = "pipes";
                    
                    
                    Particles.getSharedInstance().removeParticle( bodyParts[i].droplets[j] );

                    bodyParts[i].droplets.Remove( bodyParts[i].droplets[j] );

                }
            }
            
                        
            //		Tail coming off pipe
            if (bodyParts.Count >= 2)
            {
                // A tail segment is dropped once it is 8 or shorter and another segment follows.
                // lastPipeBodyPart shifts down with the list and is kept at 0 or above.
                if (bodyParts[0].length <= 8f)
                {

                    for (int i = bodyParts[0].layers.Length - 1; i >= 0; i--)
                    {
                        Destroy(bodyParts[0].layers[i].mid);
                        Destroy(bodyParts[0].layers[i].end);
                    }

                    bodyParts.RemoveAt(0);
                    lastPipeBodyPart--;
                    if (lastPipeBodyPart < 0)
                    {
                        lastPipeBodyPart = 0;
                    }
                }
            }
            else
            {
                // When only the leg segment is left, retraction ends at resting length and the dog
                // flips to face back the way it came.
                if (bodyParts[0].length <= FIRST_SECTION_LENGTH)
                {
                    bodyParts[0].length = FIRST_SECTION_LENGTH;
                    stopRetract();
                    flipOver();
                }
            }

            bodyParts[0].updateGraphics(bodyParts[0].length);

        }
        else if (state == STATE.HEAD_RETRACTING)
        {

            // Head retraction shrinks the head segment by currentSpeed, plus half the dead counter
            // while dying.
            if (deadTimer > 0)
            {
                bodyParts[bodyParts.Count - 1].length -= currentSpeed + deadTimer/2f;
            }
            else
            {
                bodyParts[bodyParts.Count - 1].length -= currentSpeed ;
            }
            
            // Only droplets within 16 units behind the head, along its direction, are splashed.
            // Example: head at x 100 moving RIGHT; a droplet at x 90 is 10 behind and splashes,
            // one at x 80 stays.
            for (int j = bodyParts[bodyParts.Count - 1].droplets.Count - 1; j >=0; j--)
            {
                if (bodyParts[bodyParts.Count - 1].direction == DIRECTION.RIGHT)
                {
                    if (getHeadPosition().x - bodyParts[bodyParts.Count - 1].droplets[j].transform.position.x < 16 )
                    {
                        GameObject splat = Particles.getSharedInstance().addParticle(Particles.getSharedInstance().splatParticles,
                            UnityEngine.Random.Range(0, 3), bodyParts[bodyParts.Count - 1].droplets[j].transform.position);
                        splat.GetComponent<AnimatedParticle>().reset(bodyParts[bodyParts.Count - 1].droplets[j].GetComponent<AnimatedParticle>().color, 0.8f);
                        splat.GetComponent<SpriteRenderer>().sortingLayerName = "pipes";
                        
                        Particles.getSharedInstance().removeParticle(bodyParts[bodyParts.Count - 1].droplets[j]);
                        bodyParts[bodyParts.Count - 1].droplets.Remove(bodyParts[bodyParts.Count - 1].droplets[j]);
                    }
                    
                }
                else if (bodyParts[bodyParts.Count - 1].direction == DIRECTION.LEFT)
                {
                    if (getHeadPosition().x - bodyParts[bodyParts.Count - 1].droplets[j].transform.position.x > -16 )
                    {
                        GameObject splat = Particles.getSharedInstance().addParticle(Particles.getSharedInstance().splatParticles,
                            UnityEngine.Random.Range(0, 3), bodyParts[bodyParts.Count - 1].droplets[j].transform.position);
                        splat.GetComponent<AnimatedParticle>().reset(bodyParts[bodyParts.Count - 1].droplets[j].GetComponent<AnimatedParticle>().color, 0.8f);
                        splat.GetComponent<SpriteRenderer>().sortingLayerName = "pipes";
                        
                        Particles.getSharedInstance().removeParticle(bodyParts[bodyParts.Count - 1].droplets[j]);
                        bodyParts[bodyParts.Count - 1].droplets.Remove(bodyParts[bodyParts.Count - 1].droplets[j]);
                    }
                }
                else if (bodyParts[bodyParts.Count - 1].direction == DIRECTION.UP)
                {
                    if (getHeadPosition().y - bodyParts[bodyParts.Count - 1].droplets[j].transform.position.y < 16 )
                    {
                        GameObject splat = Particles.getSharedInstance().addParticle(Particles.getSharedInstance().splatParticles,
                            UnityEngine.Random.Range(0, 3), bodyParts[bodyParts.Count - 1].droplets[j].transform.position);
                        splat.GetComponent<AnimatedParticle>().reset(bodyParts[bodyParts.Count - 1].droplets[j].GetComponent<AnimatedParticle>().color, 0.8f);
                        splat.GetComponent<SpriteRenderer>().sortingLayerName = "pipes";
                        
                        Particles.getSharedInstance().removeParticle(bodyParts[bodyParts.Count - 1].droplets[j]);
                        bodyParts[bodyParts.Count - 1].droplets.Remove(bodyParts[bodyParts.Count - 1].droplets[j]);
                    }
                }
                else if (bodyParts[bodyParts.Count - 1].direction == DIRECTION.DOWN)
                {
                    if (getHeadPosition().y - bodyParts[bodyParts.Count - 1].droplets[j].transform.position.y > -16 )
                    {
                        GameObject splat = Particles.getSharedInstance().addParticle(Particles.getSharedInstance().splatParticles,
                            UnityEngine.Random.Range(0, 3), bodyParts[bodyParts.Count - 1].droplets[j].transform.position);
                        splat.GetComponent<AnimatedParticle>().reset(bodyParts[bodyParts.Count - 1].droplets[j].GetComponent<AnimatedParticle>().color, 0.8f);
                        splat.GetComponent<SpriteRenderer>().sortingLayerName = "pipes";
                        
                        Particles.getSharedInstance().removeParticle(bodyParts[bodyParts.Count - 1].droplets[j]);
                        bodyParts[bodyParts.Count - 1].droplets.Remove(bodyParts[bodyParts.Count - 1].droplets[j]);
                    }
                }
            } 
            
            // Keeps the head segment from shrinking below lockedLength.
            if (bodyParts[bodyParts.Count - 1].length < lockedLength)
            {
                bodyParts[bodyParts.Count - 1].length = lockedLength;
            }
            
            // A head segment of 8 or less is destroyed and the previous segment becomes the head.
            // After a normal corner, growingTimer restarts the reversed turn animation. After a
            // pipe, both ends are freed, and leaving the challenge room ends the challenge.
            if (bodyParts.Count >= 2 && bodyParts[bodyParts.Count - 1].length <= 8f)
            {
                for (int i = bodyParts[0].layers.Length - 1; i >= 0; i--)
                {
                    Destroy(bodyParts[bodyParts.Count - 1].layers[i].mid);
                    Destroy(bodyParts[bodyParts.Count - 1].layers[i].end);
                }

                bodyParts.RemoveAt(bodyParts.Count - 1);
                nCorners--;

                if (bodyParts[bodyParts.Count - 1].enteringPipe == null)
                {
                    growingTimer = 1;
                }
                else
                {
                    noCameraLimitTimer = 1;
                    bodyParts[bodyParts.Count - 1].enteringPipe.isFull = false;
                    bodyParts[bodyParts.Count - 1].exitingPipe.isFull = false;
                    nPipes--;
                    
                    if (GameController.inChallenge)
                    {
                        GameController.getCurrentChallenge().leaveChallengeRoom();
                        
                        GameController.inChallenge = false;
                        
                        if (GameController.getCurrentLevel().boneSymbol != null)
                        {
                            GameController.getCurrentLevel().boneSymbol.updateSymbol();
                        }
                        
                    }
                }

                bodyParts[bodyParts.Count - 1].enteringPipe = null;
                bodyParts[bodyParts.Count - 1].exitingPipe = null;
                
                // Runs a second animation pass this step, so the new head segment's stored stretch
                // animation shows at once.
                updateAnimations();
            }

            // With one segment back at resting length, the dog becomes IDLE with growingTimer 1.
            // updateAnimations then plays the reversed stand-up frames and hands over to
            // BOUNCE_SQUASH from frame 12.
            if (bodyParts.Count == 1 && bodyParts[bodyParts.Count - 1].length <= FIRST_SECTION_LENGTH)
            {
                bodyParts[bodyParts.Count - 1].length = FIRST_SECTION_LENGTH;
                state = STATE.IDLE;
                growingTimer = 1;
                retractFromChallengeTimer = 0;
                
                if (hitDogHouse && GameController.getCurrentLevel().dogHousePad != null && deadTimer == 0)
                {
                    GameController.getCurrentLevel().dogHousePad.dogLanded();
                }

                if (willBarkAfterChallenge)
                {
                    willBarkAfterChallenge = false;
                    barkingTimer = 1;
                }
                
                SoundManager.getInstance().playSound("dog_land");
            }
                
            bodyParts[bodyParts.Count - 1].updateGraphics(bodyParts[bodyParts.Count - 1].length);
        }

        positionLast = transform.position;    
        
        // The physics body follows the head point, BORDER_SIZE inside the end of the last segment,
        // the same point getHeadPosition returns.
        GetComponent<Rigidbody2D>().MovePosition(bodyParts[bodyParts.Count - 1].getEndPosition(-BORDER_SIZE));

        // The legs sit at the start of the leg segment and rotate with its direction.
        legs.transform.position = bodyParts[0].getStartPosition(0);
        float rot = angleFromDirection( bodyParts[0].direction);
        Quaternion q = Quaternion.Euler( new Vector3(0, 0, rot));
        legs.transform.rotation = q;

        // A buffered swipe is retried every step as auto. It expires once the timer reaches 14,
        // which is 13 retries, but is kept alive during BOUNCE_SQUASH and expires after it.
        if (bufferSwipeTimer > 0)
        {
            bufferSwipeTimer++;
            swipe(bufferSwipe,true);
            if (bufferSwipeTimer >= 14 && state != STATE.BOUNCE_SQUASH) 
            {
                bufferSwipeTimer = 0;
            }
        }

        // When no waggle is running, about one step in fifty starts one.
        if (tailWaggleTimer == 0 && UnityEngine.Random.Range( 0f , 1f) > 0.98f)
        {
            tailWaggleTimer = 1;
        }

        if (barkingTimer > 0)
        {
            // Bark sounds and bark head frames are driven by fixed counts; see barkingTimer. Any
            // swipe stops the barking.
            if (barkingTimer == 45 || barkingTimer == 75)
            {
                SoundManager.getInstance().playSound("bark 2", .7f);
            }
            if (barkingTimer == 105)
            {
                SoundManager.getInstance().playSound("bark 3", .7f);
            }
            
            if (barkingTimer == 40 || barkingTimer  == 70 || barkingTimer == 100)
            {
                idleAnim = IDLE_ANIM.BARK;
                idleAnimTimer = 1; 
            }
            
            barkingTimer++;
            
            if (barkingTimer > 110)
            {
                barkingTimer = 0;
            }
        }
        else if (idleAnimTimer == 0 && UnityEngine.Random.Range( 0f , 1f) > 0.98f)
        {
            idleAnim = (IDLE_ANIM)UnityEngine.Random.Range(1, 5);
            idleAnimTimer = 1;
        }
        
        if (noCameraLimitTimer > 0)
        {
            noCameraLimitTimer++;
            if (noCameraLimitTimer == 40)
            {
                noCameraLimitTimer = 0;
            }
        }
        
        // Both counters run every step, including negative values set after pipes.
        swipeTimer++;
        turnTimer++;
        
        // Example: after a boost to 12, speed drops 0.7 per step and reaches cruise on the
        // fifteenth step, which is also when autoBoostTimer clears.
        if (currentSpeed > CRUISE_SPEED)
        {
            currentSpeed -= 0.7f;
            if (currentSpeed < CRUISE_SPEED)
            {
                currentSpeed = CRUISE_SPEED;
            }
        }
        else if (currentSpeed < CRUISE_SPEED)
        {
            currentSpeed += ACCELERATION;
            if (currentSpeed > CRUISE_SPEED)
            {
                currentSpeed = CRUISE_SPEED;
            }
        }

        if (autoBoostTimer > 0)
        {
            autoBoostTimer++;
            if (currentSpeed == CRUISE_SPEED)
            {
                autoBoostTimer = 0;
            }
        }

        // Runs after the easing, so cream holds the speed at 0.5 for its nine steps. Normal
        // acceleration resumes afterwards.
        if (slowDownCreamTimer > 0)
        {
            slowDownCreamTimer++;
            currentSpeed = 0.5f;
            if (slowDownCreamTimer == 10)
            {
                slowDownCreamTimer = 0;
            }
        }

    }

    
    /// <summary>
    /// Works out where the grabbed head should stop. It also sets a sideways shiftOffset that keeps
    /// the head at least 7 units inside the tile's span, so flipOver can re-anchor the leg segment
    /// there.
    /// </summary>
    private void grabTileReposition(Vector3 pos, Collider2D col, bool outsideReposition = true)
    {
        
        GameObject tileObject = col.gameObject;
        float x = pos.x;
        float y = pos.y;
        float distance = 2f;

        shiftOffset = Vector2.zero;
        
        // The tile's position is treated as its top-left corner. Moving UP stops at its bottom
        // edge, DOWN at its top edge, RIGHT at its left edge and LEFT at its right edge. distance
        // is the head segment's length to that edge minus FIRST_SECTION_LENGTH.
        if (bodyParts[bodyParts.Count - 1].direction == DIRECTION.UP)
        {
            y = tileObject.transform.position.y - Tile.TILE_RESOLUTION;
            distance = Mathf.Abs(y - bodyParts[bodyParts.Count - 1].getStartPosition(0).y) - FIRST_SECTION_LENGTH;
            // Example: moving UP into a tile at x 100, a head at x 104 is less than 7 units in, so
            // shiftOffset is (3, 0) and the legs land at x 107.
            if (pos.x < tileObject.transform.position.x + 7)
            {
                shiftOffset = new Vector2(tileObject.transform.position.x + 7 - pos.x, 0);
            }
            else if (pos.x > tileObject.transform.position.x + Tile.TILE_RESOLUTION - 7)
            {
                shiftOffset = new Vector2(tileObject.transform.position.x + Tile.TILE_RESOLUTION - 7 - pos.x, 0);
            }
        }
        else if (bodyParts[bodyParts.Count - 1].direction == DIRECTION.DOWN)
        {
            y = tileObject.transform.position.y;
            distance = Mathf.Abs(y - bodyParts[bodyParts.Count - 1].getStartPosition(0).y) - FIRST_SECTION_LENGTH;
            if (pos.x < tileObject.transform.position.x + 7)
            {
                shiftOffset = new Vector2(tileObject.transform.position.x + 7 - pos.x, 0);
            }
            else if (pos.x > tileObject.transform.position.x + Tile.TILE_RESOLUTION - 7)
            {
                shiftOffset = new Vector2(tileObject.transform.position.x + Tile.TILE_RESOLUTION - 7 - pos.x, 0);
            }
        }
        else if (bodyParts[bodyParts.Count - 1].direction == DIRECTION.RIGHT)
        {
            x = tileObject.transform.position.x;
            distance = Mathf.Abs(x - bodyParts[bodyParts.Count - 1].getStartPosition(0).x) - FIRST_SECTION_LENGTH;
            if (pos.y < tileObject.transform.position.y - Tile.TILE_RESOLUTION + 7)
            {
                shiftOffset = new Vector2(0, tileObject.transform.position.y - Tile.TILE_RESOLUTION + 7 - pos.y);
            }
            else if (pos.y > tileObject.transform.position.y - 7)
            {
                shiftOffset = new Vector2(0, tileObject.transform.position.y  - 7- pos.y);
            }
        }
        else if (bodyParts[bodyParts.Count - 1].direction == DIRECTION.LEFT)
        {
            x = tileObject.transform.position.x + Tile.TILE_RESOLUTION;
            distance = Mathf.Abs(x - bodyParts[bodyParts.Count - 1].getStartPosition(0).x) - FIRST_SECTION_LENGTH;
            if (pos.y < tileObject.transform.position.y - Tile.TILE_RESOLUTION + 7)
            {
                shiftOffset = new Vector2(0, tileObject.transform.position.y - Tile.TILE_RESOLUTION + 7 - pos.y);
            }
            else if (pos.y > tileObject.transform.position.y - 7)
            {
                shiftOffset = new Vector2(0, tileObject.transform.position.y  - 7- pos.y);
            }
        }

        // When the tile is more than 5 units past the segment's start, the head segment is cut to
        // that length. Otherwise the difference is saved and flipOver moves the leg anchor by it.
        if (distance > 5f)
        {
            bodyParts[bodyParts.Count - 1].length = distance;
            saveLengthForReposition = 0;
        }
        else
        {
            saveLengthForReposition = (bodyParts[bodyParts.Count - 1].length - distance);
        }

        // Surfaces without outside reposition keep the snapped length but get no sideways shift.
        if (!outsideReposition)
        {
            shiftOffset = Vector2.zero;
        }
    }

    /// <summary>
    /// When the head hits a corner-correcting wall, this checks which side of the grid-snapped
    /// point it sits on. If that side's probe is clear, it queues a sidestep toward the open side
    /// and then a retry of the current direction.
    /// </summary>
    private bool cornerAutoCorrect(Vector3 pos, bool colLeft, bool colRight)
    {
        Vector2 gridPos = GameController.getGridSnapPosition(pos.x, pos.y);

        // Example: moving RIGHT with the head at or above the snapped y and the left probe (above,
        // when facing right) clear, the head sidesteps UP and then retries RIGHT.
        if (bodyParts[bodyParts.Count - 1].direction == DIRECTION.RIGHT)
        {
            if (pos.y >= gridPos.y && !colLeft)
            {
                bufferSwipeTimer = 1;
                stumbleSwipe = DIRECTION.UP;
                bufferSwipe = DIRECTION.RIGHT;
            }
            if (pos.y < gridPos.y && !colRight)
            {
                bufferSwipeTimer = 1;
                stumbleSwipe = DIRECTION.DOWN;
                bufferSwipe = DIRECTION.RIGHT;
            }
        }

        if (bodyParts[bodyParts.Count - 1].direction == DIRECTION.LEFT)
        {
            if (pos.y >= gridPos.y && !colRight)
            {
                bufferSwipeTimer = 1;
                stumbleSwipe = DIRECTION.UP;
                bufferSwipe = DIRECTION.LEFT;
            }
            if (pos.y < gridPos.y && !colLeft)
            {
                bufferSwipeTimer = 1;
                stumbleSwipe = DIRECTION.DOWN;
                bufferSwipe = DIRECTION.LEFT;
            }
        }

        if (bodyParts[bodyParts.Count - 1].direction == DIRECTION.UP)
        {
            if (pos.x >= gridPos.x && !colRight)
            {
                bufferSwipeTimer = 1;
                stumbleSwipe = DIRECTION.RIGHT;
                bufferSwipe = DIRECTION.UP;
            }
            if (pos.x < gridPos.x && !colLeft)
            {
                bufferSwipeTimer = 1;
                stumbleSwipe = DIRECTION.LEFT;
                bufferSwipe = DIRECTION.UP;
            }
        }

        if (bodyParts[bodyParts.Count - 1].direction == DIRECTION.DOWN)
        {
            if (pos.x >= gridPos.x && !colLeft)
            {
                bufferSwipeTimer = 1;
                stumbleSwipe = DIRECTION.RIGHT;
                bufferSwipe = DIRECTION.DOWN;
            }
            if (pos.x < gridPos.x && !colRight)
            {
                bufferSwipeTimer = 1;
                stumbleSwipe = DIRECTION.LEFT;
                bufferSwipe = DIRECTION.DOWN;
            }
        }

        // Reports a correction whenever bufferSwipeTimer is 1 at this point, which the branches
        // above set when they queue a sidestep.
        if (bufferSwipeTimer == 1)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// autoBoostTimer is set to 1 before the swipe, because swipe only blocks at values above 1.
    /// The speed of 12 is assigned after, overriding the TURN_SPEED that swipe sets.
    /// </summary>
    public void bounceOnJelly(DIRECTION direction)
    {
        autoBoostTimer = 1;
        swipe(direction, false, false);
        currentSpeed = 12f;
    }

    public void boostOnTile()
    {
        // Setting 2 directly makes manual swipes buffer until the boost wears off.
        autoBoostTimer = 2;
        currentSpeed = 12f;
    }

    public void slowDownInCream()
    {
        // Works with slowDownCreamTimer, which keeps re-applying 0.5 for nine steps in
        // FixedUpdate.
        currentSpeed = 0.5f;
        slowDownCreamTimer = 1;
    }
    
    private void updateAnimations()
    {

        if (GameController.inChallenge)
        {
            ChallengeController challenge = GameController.getCurrentChallenge();
                
            // On exactly the 90th step of a failed challenge, the time-out UI hides and the dog
            // starts retracting its head, unfrozen.
            if (challenge.failedTimer == 90)
            {
                GameController.instance.ui.timeOut.SetActive(false);
                impactTimer = 0;
                deathStep = DEATH_STEP.RETRACT;
                state = STATE.HEAD_RETRACTING;
                GameController.instance.frozen = false;
                
            }
        }
        
        
        if (deathBlowUpTimer > 0)
        {
            // The blow-up sound plays on step 30. Each step shows the next death frame until the
            // frames run out, then hides the head. Legs and the leg segment stay hidden
            // throughout.
            if (deathBlowUpTimer == 30)
            {
                SoundManager.getInstance().playSound("blowup");
            }
            
            if (deathBlowUpTimer > deathSprites.Length)
            {
                headSpriteRenderer.enabled = false;
            }
            else
            {
                headSpriteRenderer.sprite = deathSprites[deathBlowUpTimer - 1];
            }
            
            legs.SetActive(false);
            for (int i = 0; i < bodyParts[0].layers.Length; i++)
            {
                bodyParts[0].layers[i].mid.SetActive(false);
                bodyParts[0].layers[i].end.SetActive(false);
            }
            
            deathBlowUpTimer++;
            
            setColor(new Color(1, 1, 1, 1));
            
            // At step 60 the game scene fades in, after the ads manager is told the game ended, if
            // it exists.
            if (deathBlowUpTimer == 60)
            {

                if(AdsManager.instance != null) 
                    AdsManager.instance.EndOfGame();

                GameController.instance.transition.fadeIn("Game", true, true, .08f);
            }
            
            // While blowing up, no other head or tail animation runs.
            return;
        }
        else if (deadTimer > 0)
        {
            
            // The dying dog flashes every five steps: counts 5 to 9 are red, 10 to 14 white, and
            // so on.
            if ((deadTimer/5) % 2 == 0)
            {
                setColor(new Color(1, 1, 1, 1));
            }
            else
            {
                setColor(new Color(1,0, 0, 1));
            }
            
            // Impact frames advance every two steps. After the last one the impact hides and the
            // dog retracts its head, and the RETRACT step lets FixedUpdate unfreeze the game.
            if (impactTimer > 0 && GameController.instance.impact.activeInHierarchy)
            {
                SpriteRenderer sr = GameController.instance.impact.GetComponent<Renderer>() as SpriteRenderer;
                
                sr.sprite = impactSprites[(impactTimer-1)/ 2];
                
                impactTimer++;
                if ((impactTimer-1)/ 2 == impactSprites.Length)
                {
                    impactTimer = 0;
                    GameController.instance.impact.SetActive(false);
                    deathStep = DEATH_STEP.RETRACT;
                    state = STATE.HEAD_RETRACTING;
                }
                
            }
        }
        
        if (tailWaggleTimer > 0)
        {
            legsSpriteRenderer.sprite = tailWaggleSprites[tailWaggleTimer - 1];
            tailWaggleTimer++;
            if (tailWaggleTimer >= 13)
            {
                tailWaggleTimer = 0;
            }
        }
        
        if (state == STATE.BOUNCE_SQUASH)
        {
            // Frames play from landingTimer up to 16 while the legs and the leg segment are
            // hidden. Starting at 0 this is 17 steps, from 9 it is 8, and from 12 it is 5.
            headSpriteRenderer.sprite = dogLandSprites[landingTimer];
            legs.SetActive(false);
            for (int i = 0; i < bodyParts[0].layers.Length; i++)
            {
                bodyParts[0].layers[i].mid.SetActive(false);
                bodyParts[0].layers[i].end.SetActive(false);
            }

            landingTimer++;
            if (landingTimer > 16)
            {
                landingTimer = 0;
                state = STATE.IDLE;
                
                legs.SetActive(true);
                for (int i = 0; i < bodyParts[0].layers.Length; i++)
                {
                    bodyParts[0].layers[i].mid.SetActive(true);
                    bodyParts[0].layers[i].end.SetActive(true);
                }

                legsSpriteRenderer.sprite = tailWaggleSprites[0];
            }
        }
        

        else if (state == STATE.EXTENDING ||
                 (state == STATE.HEAD_RETRACTING && growingTimer == 9))
        {
            bool reverse = false;
            bool flipped = false;

            Vector3 scale = this.transform.localScale;
            DIRECTION currentRelativeDir = directionRelativeToStart(bodyParts[bodyParts.Count - 1].direction);

            // With a single segment there is no turn: relative UP uses the straight frames, and
            // LEFT and RIGHT use the side frames, mirrored for LEFT. A relative DOWN leaves the
            // previous choice in place.
            if (bodyParts.Count == 1)
            {
                if (currentRelativeDir == DIRECTION.UP)
                {
                    currentAnimStretch = startStraightSprites;
                }
                else if (currentRelativeDir == DIRECTION.RIGHT)
                {
                    currentAnimStretch = startSideSprites;
                }
                else if (currentRelativeDir == DIRECTION.LEFT)
                {
                    flipped = true;
                    currentAnimStretch = startSideSprites;
                }
            }
            else
            {
                if (currentRelativeDir == DIRECTION.UP)
                {
                    if (bodyParts[bodyParts.Count - 1].relativeTurn == DIRECTION.RIGHT)
                    {
                        currentAnimStretch = turnUpSideSprites;
                        reverse = true;
                        flipped = true;
                    }
                    else if (bodyParts[bodyParts.Count - 1].relativeTurn == DIRECTION.LEFT)
                    {
                        currentAnimStretch = turnUpSideSprites;
                        reverse = true;
                    }
                }
                else if (currentRelativeDir == DIRECTION.RIGHT)
                {
                    if (bodyParts[bodyParts.Count - 1].relativeTurn == DIRECTION.RIGHT)
                    {
                        currentAnimStretch = turnUpSideSprites;
                    }
                    else if (bodyParts[bodyParts.Count - 1].relativeTurn == DIRECTION.LEFT)
                    {
                        currentAnimStretch = turnSideDownSprites;
                        reverse = true;
                    }
                }
                else if (currentRelativeDir == DIRECTION.LEFT)
                {
                    if (bodyParts[bodyParts.Count - 1].relativeTurn == DIRECTION.RIGHT)
                    {
                        currentAnimStretch = turnSideDownSprites;
                        reverse = true;
                        flipped = true;
                    }
                    else if (bodyParts[bodyParts.Count - 1].relativeTurn == DIRECTION.LEFT)
                    {
                        currentAnimStretch = turnUpSideSprites;
                        flipped = true;
                    }
                }
                else if (currentRelativeDir == DIRECTION.DOWN)
                {
                    if (bodyParts[bodyParts.Count - 1].relativeTurn == DIRECTION.RIGHT)
                    {
                        currentAnimStretch = turnSideDownSprites;
                    }
                    else if (bodyParts[bodyParts.Count - 1].relativeTurn == DIRECTION.LEFT)
                    {
                        currentAnimStretch = turnSideDownSprites;
                        flipped = true;
                    }
                }

            }

            // Example: growingTimer 3 shows frame 2, or frame 6 when reversed. The timer then
            // clamps at 9, so the last frame holds while extension continues.
            int index = (growingTimer - 1);
            if (reverse)
            {
                index = (8 - index);
            }

            headSpriteRenderer.sprite = currentAnimStretch[index];

            scale.x = 1;
            if (flipped)
            {
                scale.x = -1;
            }

            transform.localScale = scale; 
            
            growingTimer++;
            if (growingTimer > 9)
            {
                growingTimer = 9;
            }

            // The choice is stored on the segment behind the head. When head retraction removes
            // the head segment, that segment becomes last and replays the frames the other way.
            if (bodyParts.Count > 1)
            {
                bodyParts[bodyParts.Count - 2].animStretch = currentAnimStretch;
                bodyParts[bodyParts.Count - 2].flipped = flipped;
                bodyParts[bodyParts.Count - 2].reverse = reverse;
            }
            //	No animation
            if (growingTimer == 9  && shakeNoTimer > 0)
            {
                if (currentRelativeDir == DIRECTION.UP)
                {
                    headSpriteRenderer.sprite = noUpSprites[shakeNoTimer / 2 ];
                }
                else if (currentRelativeDir == DIRECTION.DOWN)
                {
                    headSpriteRenderer.sprite = noDownSprites[shakeNoTimer / 2 ];
                }
                else if (currentRelativeDir == DIRECTION.RIGHT)
                {
                    headSpriteRenderer.sprite = noSideSprites[shakeNoTimer / 2];

                }
                else if (currentRelativeDir == DIRECTION.LEFT)
                {
                    headSpriteRenderer.sprite = noSideSprites[shakeNoTimer /2];
                }
                shakeNoTimer++;
                if (shakeNoTimer == 32)
                {
                    shakeNoTimer = 0;
                    hasShakenHead = true;
                }

            }
        }
        else if (state == STATE.HEAD_RETRACTING)
        {
            // Replays the stored stretch with its reverse flag inverted, so the corner unwinds.
            // Segments without stored frames keep the current sprite.
            if (bodyParts[bodyParts.Count - 1].animStretch != null)
            {
                Sprite[] tempAnimStretch = bodyParts[bodyParts.Count - 1].animStretch;
                bool flipped = bodyParts[bodyParts.Count - 1].flipped;
                bool reverse = !bodyParts[bodyParts.Count - 1].reverse;

                if (tempAnimStretch == null)
                {
                    return;
                }
    
                Vector3 scale = this.transform.localScale;
                
                scale.x = 1f;
                if (flipped)
                {
                    scale.x = -1;
                }

                transform.localScale = scale; 
                
                int index = (growingTimer - 1);
                if (index < 0)
                {
                    index = 0;
                }
                if (reverse)
                {
                    index = (8 - index);
                }
                
                headSpriteRenderer.sprite = tempAnimStretch[index];
                
                growingTimer++;
                if (growingTimer > 9)
                {
                    growingTimer = 9;
                }
            }
           
        }
        else if (state == STATE.IDLE)
        {
            // growingTimer 0 means the dog is at rest: it shows the standing frame and, if one is
            // running, the idle animation over it.
            if (growingTimer == 0)
            {
                headSpriteRenderer.sprite = startStraightSprites[0];

                if (idleAnimTimer > 0)
                {
                    Sprite[] usedSpriteList = headSleepy;
                    int fullLen = 1;
                    if (idleAnim == IDLE_ANIM.SLEEPY)
                    {
                        usedSpriteList = headSleepy;
                        fullLen = 33;
                    }
                    else if (idleAnim == IDLE_ANIM.SIDE_LOOK)
                    {
                        usedSpriteList = headSideLook;
                        fullLen = 34;
                    }
                    else if (idleAnim == IDLE_ANIM.PANT)
                    {
                        usedSpriteList = headPant;
                        fullLen = 16;
                    }
                    else if (idleAnim == IDLE_ANIM.BLINK)
                    {
                        usedSpriteList = headBlink;
                        fullLen = 6;
                    }
                    else if (idleAnim == IDLE_ANIM.EAR_FLICK)
                    {
                        usedSpriteList = headEarFlick;
                        fullLen = 6;
                    }
                    else if (idleAnim == IDLE_ANIM.BARK)
                    {
                        usedSpriteList = headBark;
                        fullLen = 18;
                    }
                    
                    
                    // Example: BLINK shows frames 0 to 5. The timer then reaches 7, which is
                    // fullLen + 1, and the animation ends.
                    headSpriteRenderer.sprite = usedSpriteList[idleAnimTimer - 1];
                
                    idleAnimTimer++;
                    if (idleAnimTimer >= fullLen + 1)
                    {
                        idleAnimTimer = 0;
                    }
                }
                
            }
            else
            {
                // A non-zero growingTimer in IDLE plays the straight stretch backwards, from frame
                // 8 to 0, then hands over to the landing bounce from frame 12.
                int index = (growingTimer - 1);
                
                index = (8 - index);
                        
                headSpriteRenderer.sprite = startStraightSprites[index];
                growingTimer++;
                if (growingTimer > 9)
                {
                    growingTimer = 0;
                    state = STATE.BOUNCE_SQUASH;
                    landingTimer = 12;
                }
            }
        }
        else if (state == STATE.LEGS_RETRACTING)
        {
            // During leg retraction the head holds one latch frame for its relative direction, and
            // the tail shows its retract frame.
            Vector3 scale = this.transform.localScale;
            scale.x = 1f;
            
            DIRECTION currentRelativeDir = directionRelativeToStart(bodyParts[bodyParts.Count - 1].direction);
            if (currentRelativeDir == DIRECTION.UP  )              
            {
                headSpriteRenderer.sprite = dogUpLatchSprite;
            }
            else if (currentRelativeDir == DIRECTION.RIGHT )
            {
                headSpriteRenderer.sprite = dogSideLatchSprite;
            }
            else if (currentRelativeDir == DIRECTION.LEFT )
            {
                headSpriteRenderer.sprite = dogSideLatchSprite;
                scale.x = -1f;

            }
            else if (currentRelativeDir == DIRECTION.DOWN )
            {
                headSpriteRenderer.sprite = dogDownLatchSprite;
            }
        
        
            transform.localScale = scale; 
            
            legsSpriteRenderer.sprite = tailRetractSprite;       
        }

    }

    /// <summary>
    /// Z rotation in degrees, with UP as 0 and positive turning counter-clockwise, so RIGHT is -90
    /// and LEFT is 90. NONE falls through to 0.
    /// </summary>
    public static float angleFromDirection(DIRECTION d)
    {
        if (d == DIRECTION.UP)
        {
            return 0;
        }
        else if (d == DIRECTION.RIGHT)
        {
            return -90;
        }
        else if (d == DIRECTION.DOWN)
        {
            return 180;
        }
        else if (d == DIRECTION.LEFT)
        {
            return 90;
        }

        return 0;
    }

    /// <summary>
    /// NONE falls through to UP.
    /// </summary>
    static private DIRECTION oppositeDirection(DIRECTION d)
    {
        
        if (d == DIRECTION.UP)
        {
            return DIRECTION.DOWN;
        }
        else if (d == DIRECTION.RIGHT)
        {
            return DIRECTION.LEFT;
        }
        else if (d == DIRECTION.DOWN)
        {
            return DIRECTION.UP;
        }
        else if (d == DIRECTION.LEFT)
        {
            return DIRECTION.RIGHT;
        }
        return DIRECTION.UP;
    }

    private void swipe(DIRECTION d, bool auto = false, bool stumble = false)
    {
        // Swipes are ignored while the game is paused.
        if (Time.timeScale == 0 )
        {   
            return;
        }
        
        // During a boost tile, manual swipes are stored for later, and automatic retries are
        // dropped.
        if (autoBoostTimer > 1)
        {
            if (!auto)
            {
                bufferSwipe = d;
                bufferSwipeTimer = 1;
            }
            return;
        }

        
        bool success = false;

        // Tutorial: the first non-down swipe is remembered. Any following swipe saves the tutorial
        // as seen and closes both tutorial overlays, then continues as a normal swipe.
        if (GameController.instance.hasSeenTutorial == 0)
        {
            if (firstSwipe == DIRECTION.NONE)
            {
                if (d != DIRECTION.DOWN)
                {
                    firstSwipe = d;
                }
            }
            else
            {
                PlayerPrefs.SetInt("has seen tutorial", 1);
                PlayerPrefs.Save();
                GameController.instance.ui.tutorial.deactivate();
                GameController.instance.ui.tutorialKeys.deactivate();
            }
        }

        GameController.instance.transition.remove( );
        GameController.instance.ui.extraButtons.exit();

        onDogHousePad = false;

        // Open checkpoint or share popups swallow the swipe after the transition and extra buttons
        // have already been dismissed.
        if (GameController.instance.ui.checkpoint.isOpen() || GameController.instance.ui.sharePopup.isOpen() ) 
        {
            //	Do nothing
            return;
        }
        
        
        if (barkingTimer > 0)
        {
            barkingTimer = 0;
            idleAnimTimer = 0;
        }
        
        
        // A manual swipe cancels any buffered swipe and rearms the head-shake.
        if (!auto)
        {
            bufferSwipeTimer = 0;
            hasShakenHead = false;
            shakeNoTimer = 0;
        }
        
        // Turns are held during the first 10 extending steps, and while fewer than 6 steps have
        // passed since the last manual swipe or fewer than 4 since the last accepted turn. Manual
        // swipes are buffered and retried by FixedUpdate.
        if ( state == STATE.EXTENDING && extendTimer < 10 )
        {
            if (!auto)
            {
                bufferSwipe = d;
                bufferSwipeTimer = 1;
            }
            return;
        }

        if (state == STATE.EXTENDING)
        {
            if (swipeTimer < 6 || turnTimer < 4)
            {
                if (!auto)
                {
                    bufferSwipe = d;
                    bufferSwipeTimer = 1;
                }
                return;
            }
        }

        // Nothing can interrupt leg retraction, and the swipe is not buffered.
        if (state == STATE.LEGS_RETRACTING)
        {
            return;
        }

        if (state == STATE.BOUNCE_SQUASH)
        {
            if (!auto)
            {
                bufferSwipe = d;
                bufferSwipeTimer = 1;
            }
            return;
        }

        //	If we swipe in the opposing direction of the last swipe, it will act as 
        //	a switch from extending to head retracting and just as a simple retract 
        //	if both go outside the camera FOV
        if (bodyParts[bodyParts.Count - 1].direction == oppositeDirection(d))
        {
            if (state == STATE.EXTENDING)
            {
                state = STATE.HEAD_RETRACTING;
                currentSpeed = TURN_SPEED;
                SoundManager.getInstance().playSound("dog_retract_head", .3f);
                if (!auto)
                {
                    SoundManager.getInstance().playSound("swipe");
                }
            }
            
            if (!auto)
            {
                swipeTimer = 0;
            }
            return;
        }

        if (deadTimer > 0)
        {
            //	Do nothing if dying
            return;
        }

        // Restarts the stretch animation unless the dog keeps going the same way while already
        // extending or retracting.
        if ((state != STATE.EXTENDING && state != STATE.HEAD_RETRACTING) || bodyParts[bodyParts.Count - 1].direction != d)
        {
            growingTimer = 1;
        }


        // A direction change adds a new corner segment. From IDLE, the leg segment first shrinks
        // to 4, so the new segment starts close to the body.
        if (bodyParts[bodyParts.Count - 1].direction != d)
        {
            if (state == STATE.IDLE)
            {
                bodyParts[bodyParts.Count - 1].length = 4;
                bodyParts[bodyParts.Count - 1].updateGraphics(4);
            }


            DIRECTION extendDir = relativeTurn(d);

            BodyPart bodyPart = new BodyPart();
            bodyParts.Add(bodyPart);

            // The new segment starts BORDER_SIZE - 0.5 back from the previous end, at BORDER_SIZE
            // length, recording the turn relative to the old heading.
            bodyParts[bodyParts.Count - 1].create(
                bodyParts[bodyParts.Count - 2].getEndPosition(-(BORDER_SIZE - 0.5f)), d, BORDER_SIZE, extendDir, this);

            
            nCorners++;

            //	Now check if our dog can grab from that corner position (check [dog length - 1])
            COLLISION_TYPE cType = collision( false, -1);

            
            bool outsideScreen = false;
            //	We also want to prevent the head from going off camera
            Vector2 screenCoord = getScreenCoordonates();
            if ((bodyParts[bodyParts.Count - 1].direction == DIRECTION.LEFT  && screenCoord.x < 0) 
                ||
                (bodyParts[bodyParts.Count - 1].direction == DIRECTION.RIGHT && screenCoord.x > 0))
            {
                if (screenCoord.x > GameController.currentWidth /2 - 10f || screenCoord.x < -GameController.currentWidth /2 + 10f)
                {
                    outsideScreen = true;
                }
            }
            

            success = true;
            // A rejected turn removes the new segment again and restores the corner count.
            // growingTimer 9 keeps the current pose.
            if (cType == COLLISION_TYPE.CANT_GRAB || outsideScreen)
            {        
                for (int i = bodyParts[0].layers.Length - 1; i >= 0; i--)
                {
                    Destroy(bodyParts[bodyParts.Count - 1].layers[i].mid);
                    Destroy(bodyParts[bodyParts.Count - 1].layers[i].end);
                }

                bodyParts.RemoveAt(bodyParts.Count - 1);
                
                growingTimer = 9;
                nCorners --;
                
                // The U-turn case: the last segment is a short corner, under 16 and shorter than
                // the one before, made more than 8 steps ago; or a boost is running. Example:
                // going UP, turning RIGHT briefly, then swiping DOWN into a wall retracts the
                // head, because the earlier segment points UP.
                if ((bodyParts.Count > 1 && swipeTimer > 8 && bodyParts[bodyParts.Count - 1].length < 16f 
                    && bodyParts[bodyParts.Count - 2].length > bodyParts[bodyParts.Count - 1].length)
                    || (autoBoostTimer > 0 && bodyParts.Count > 1))
                {
                    
                    if (bodyParts[bodyParts.Count - 2].direction == oppositeDirection(d))
                    {
                        if (state == STATE.EXTENDING)
                        {
                            if (!autoCorrectIntoOwnBody)
                            {
                                state = STATE.HEAD_RETRACTING;
                                SoundManager.getInstance().playSound("dog_retract_head", .3f);
                            }
                            else
                            {
                                if (shakeNoTimer == 0 && swipeTimer <= 15)
                                {
                                    shakeNoTimer = 1;
                                    SoundManager.getInstance().playSound("no_shake", .9f);
                                }
                            }
                            currentSpeed = TURN_SPEED;
                        }
                        return;
                    }
                }
                
                // A rejected turn from rest restores the leg segment to its resting length,
                // leaving the dog IDLE.
                if (state == STATE.IDLE)
                {
                    bodyParts[bodyParts.Count - 1].length = FIRST_SECTION_LENGTH;
                    bodyParts[bodyParts.Count - 1].updateGraphics(FIRST_SECTION_LENGTH);
                    return;
                }
                
                success = false;
                
            }
            else
            {
                // An accepted turn clears the retract floor and slows to turn speed. The easing in
                // FixedUpdate brings it back to cruise.
                lockedLength = 0;
                currentSpeed = TURN_SPEED;
            }
            
            // A blocked manual turn is buffered, so FixedUpdate keeps retrying it while the head
            // moves on.
            if (cType == COLLISION_TYPE.CANT_GRAB && !auto && bufferSwipeTimer == 0)
            {
                bufferSwipeTimer = 1;
                bufferSwipe = d;
            }
            
            if (cType != COLLISION_TYPE.CANT_GRAB)
            {
                // A successful automatic retry ends the buffer, unless it was a sidestep, which
                // leaves the buffered direction to retry next.
                if (auto && !stumble)
                {
                    bufferSwipeTimer = 0;
                }
            }

            if (success)
            {
                if (!auto)
                {
                    swipeTimer = 0;
                }
                turnTimer = 0;
            }


        }
        
        // Starting from any other state plays the stretch sound and begins at turn speed.
        // Continuing an extension keeps the current speed.
        if (state != STATE.EXTENDING)
        {
            currentSpeed = TURN_SPEED;
            SoundManager.getInstance().playSound("dog_stretch", .3f);
        }
        
        
        // Any swipe that gets here leaves the dog extending, including a rejected turn while
        // already extending.
        state = STATE.EXTENDING;


        if (!auto)
        {
            SoundManager.getInstance().playSound("swipe");
        }
        
        // Reported when the corner count is exactly 40 at this point.
        if (nCorners == 40)
        {
            Achievements.report( Achievements.ACHIEVEMENTS.SS_DD_MAKE_40_TURNS );
        }
        
        if (nCorners >= 20)
        {
            if (checkSpiralAchievement())
            {
                Achievements.report( Achievements.ACHIEVEMENTS.SS_DD_SPIRAL );
            }
        }
    }

    /// <summary>
    /// Walks the segments from indexStart and counts turns that match the previous segment's turn;
    /// the first one compared counts regardless. The first mismatch returns false. Twenty in a row
    /// returns true, so with indexStart 1 the segments at indices 1 to 20 must all turn the same
    /// way.
    /// </summary>
    private bool checkSpiralAchievement()
    {
        int nDir = 0;
        
        int indexStart = 1;
        // A leg segment shorter than 15 is skipped as well, so the count starts one segment later.
        if (bodyParts[0].length < 15f)
        {
            indexStart = 2;
        }

        for (int i = indexStart; i < bodyParts.Count; i++)
        {
            bool isProgressiveCorner = false;
            
            if (bodyParts[i].relativeTurn == bodyParts[i - 1].relativeTurn)
            {
                isProgressiveCorner = true;
            }

            if (i == indexStart)
            {
                isProgressiveCorner = true;
            }

            if (!isProgressiveCorner)
            {
                return false;
            }
            
            nDir++;
            if (nDir >= 20)
            {
                return true;
            }
        }

        return false;
    }
   
    /// <summary>
    /// Converts an absolute swipe into a turn seen from the segment's heading. Facing UP it is
    /// unchanged, facing DOWN it is mirrored; facing RIGHT, UP becomes LEFT and DOWN becomes RIGHT.
    /// Unlisted pairs return UP.
    /// </summary>
    private DIRECTION relativeTurn(DIRECTION d, int nPart = -1)
    {
        if (nPart == -1)
        {
            nPart = bodyParts.Count - 1;
        }

        if (bodyParts[nPart].direction == DIRECTION.UP)
        {
            return d;
        }
        else if (bodyParts[nPart].direction == DIRECTION.DOWN)
        {
            return oppositeDirection(d);
        }
        else if (bodyParts[nPart].direction == DIRECTION.RIGHT)
        {
            if (d == DIRECTION.UP)
            {
                return DIRECTION.LEFT;
            }
            else if (d == DIRECTION.DOWN)
            {
                return DIRECTION.RIGHT;
            }
           
        }
        else if (bodyParts[nPart].direction == DIRECTION.LEFT)
        {
            if (d == DIRECTION.UP)
            {
                return DIRECTION.RIGHT;
            }
            else if (d == DIRECTION.DOWN)
            {
                return DIRECTION.LEFT;
            }
        }

        return DIRECTION.UP;
    }

    /// <summary>
    /// Rotates an absolute direction into the frame where startOrientation is up, using the
    /// clockwise enum order. Example: with startOrientation RIGHT, UP (1) becomes NONE and wraps to
    /// LEFT, and RIGHT becomes UP.
    /// </summary>
    private DIRECTION directionRelativeToStart(DIRECTION d)
    {
        if (startOrientation == DIRECTION.UP)
        {
            return d;
        }
        else if (startOrientation == DIRECTION.DOWN)
        {
            return oppositeDirection(d);
        }
        else if (startOrientation == DIRECTION.RIGHT)
        {
            d = d - 1;
            if (d == DIRECTION.NONE)
            {
                d = DIRECTION.LEFT;
            }
        }
        else if (startOrientation == DIRECTION.LEFT)
        {
            d = d + 1;
            if (d == DIRECTION.LEFT + 1)
            {
                d = DIRECTION.UP;
            }
        }
        return d;
    }


    /// <summary>
    /// Returns the up-to-side turn frames for UP and null for every other direction.
    /// </summary>
    private Sprite[] animEndingInDirection(DIRECTION direction)
    {
        if (direction == DIRECTION.UP)
        {
            return turnUpSideSprites;
        }
        return null;
    }

    public float getTotalLength()
    {
        float result = 0;

        for (int i = 0; i < bodyParts.Count; i++)
        {
            result += bodyParts[i].length;
        }

        return result;
    }

    public Vector3 getHeadPosition()
    {
        // The head point is BORDER_SIZE back from the tip of the last segment.
        return bodyParts[bodyParts.Count - 1].getEndPosition(-BORDER_SIZE);
    }

    public Vector2 getHeadGridPosition()
    {
        Vector2 pos = getHeadPosition();
        // Subtracts 10 before dividing by TILE_RESOLUTION. The int cast truncates toward zero, so
        // negative coordinates round up rather than down.
        pos.x = (int)((pos.x - 10) / Tile.TILE_RESOLUTION);
        pos.y = (int)((pos.y - 10) / Tile.TILE_RESOLUTION);

        return pos;
    }

    public Vector3 getCameraCenterPosition()
    {
        float min = 100000f;
        float max = -100000f;

        // Only the segments from the head back to the last pipe exit count. The loop stops at a
        // segment that entered a pipe, so the part beyond a pipe does not widen the view.
        for (int i = bodyParts.Count - 1; i >= 0 ; i--)
        {
            if (bodyParts[i].enteringPipe != null)
            {
                break;
            }
            if (bodyParts[i].getEndPosition(0).x < min)
            {
                min = bodyParts[i].getEndPosition(0).x;
            }
            if (bodyParts[i].getStartPosition(0).x < min)
            {
                min = bodyParts[i].getStartPosition(0).x;
            }
            if (bodyParts[i].getEndPosition(0).x > max)
            {
                max = bodyParts[i].getEndPosition(0).x;
            }
            if (bodyParts[i].getStartPosition(0).x > max)
            {
                max = bodyParts[i].getStartPosition(0).x;
            }
        }

        // Zoom grows with the body's horizontal extent minus 40, clamped to 0 to 310, giving a
        // ratio of 1 to 1.34. Example: an extent of 195 gives 155 / 310 = 0.5 and a ratio of 1.17,
        // which is also the minimum in a challenge.
        float normalSize = 310f;
        
        float size = Mathf.Abs(max - min);
        float finalSize = size - 40f;
        if (finalSize < 0)
        {
            finalSize = 0;
        }

        if (finalSize > normalSize)
        {
            finalSize = normalSize;
        }

        float ratio = 1f + (finalSize / normalSize) * 0.34f;

        if (GameController.inChallenge && ratio < 1.17f)
        {
            ratio = 1.17f;
        }

        GameController.instance.cameraTargetSize = GlobalSettings.cameraZoomNormalSize * ratio;

        // The camera size moves an eighth of the way to the target per call. Screen width follows
        // from the new height, so edge checks elsewhere see the eased size.
        Camera.main.orthographicSize += (GameController.instance.cameraTargetSize - Camera.main.orthographicSize) /8 ;

        GameController.currentHeight = Camera.main.orthographicSize * 2;
        GameController.currentWidth = GameController.currentHeight * GlobalSettings.screenRatio;

        float x = (max + min) / 2;
        //	Reajusting just so the head is always visible on screen (towards the end of the trail)
        float headOffsetFromCenter =getHeadPosition().x  - x;

        // The centre is shifted so the head stays at least 140 units inside either edge of the
        // screen.
        if (headOffsetFromCenter > GameController.currentWidth/2 - 140f) 
        {
             x = getHeadPosition().x - GameController.currentWidth/2 + 140f;
        }
        else if (headOffsetFromCenter < -GameController.currentWidth/2 + 140f) 
        {
            x = getHeadPosition().x + GameController.currentWidth/2 - 140f;
        }

        
        // While dying, the camera first tracks the impact point until it lies within half the
        // width minus 120 of the camera, then starts the impact animation, unless a failed
        // challenge is running. It then holds still, and follows the legs during RETRACT.
        if (deadTimer > 0)
        {
            if (deathStep == DEATH_STEP.CAMERA_FOCUS)
            {
                if (impactIsFarFromCenter(GameController.currentWidth/2f - 120))
                {
                    x = GameController.instance.impact.transform.position.x;
                }
                else
                {
                    x = Camera.main.transform.position.x;   
                    deathStep = DEATH_STEP.IMPACT;
                    impactTimer = 1;
                    
                    if (!(GameController.inChallenge && GameController.getCurrentChallenge().failedTimer > 0))
                    {
                        GameController.instance.impact.SetActive(true);
                    }
                }
            }
            else if (deathStep == DEATH_STEP.IMPACT)
            {
                x = Camera.main.transform.position.x;   
            }
            else if (deathStep == DEATH_STEP.RETRACT)
            {
                x = bodyParts[0].getStartPosition(0).x;   
            }
        }

        // The vertical centre is fixed at -170, so only x and zoom follow the dog.
        return new Vector3(x, -170, 0);
    }

    private Vector2 getScreenCoordonates()
    {
        // Only x is relative to the camera; y stays in world units. The callers only test x
        // against the half width.
        return new Vector2( transform.position.x - Camera.main.transform.position.x, transform.position.y);
    }

    // Update is called once per frame
    void Update()
    {
        // No keyboard or touch input is handled at all while an auto start runs.
        if (autoStartTimer > 0)
        {
            return;
        }
        
        DIRECTION currentDirection = DIRECTION.NONE;

        // Keys are checked in the order right, up, left, down, so when several are pressed in the
        // same frame the last match wins.
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            currentDirection = DIRECTION.RIGHT;
        }

        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            currentDirection = DIRECTION.UP;
        }

        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            currentDirection = DIRECTION.LEFT;
        }

        if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            currentDirection = DIRECTION.DOWN;
        }

        if (currentDirection != DIRECTION.NONE)
        {
            swipe(currentDirection);
        }

        if (swipeDetectionTimer > 0)
        {
            swipeDetectionTimer++;
        }
        
        //	Start motion detection
        if (Input.touchCount > 0)
        {
            // A new touch records its start point and arms one swipe for the gesture.
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                touchSwipeStartPos = Input.GetTouch(0).position;

                swipeDetectionTimer = 1;
                startedNewSwipe = true;
            }
        }

        //	Touch released
        bool removeSwipeLimitTimer = false;
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                removeSwipeLimitTimer = true;
                swipeDetectionTimer = 0;
            }
        }

        float dist = 0;
        if (Input.touchCount > 0)
        {
            Vector2 touchOffset = Input.GetTouch(0).position - touchSwipeStartPos;
            dist = touchOffset.magnitude;
        }

        //	Base direction on interval of travelling
        if (Input.touchCount > 0)
        {
            // A direction is decided once the touch is more than 5 frames old, on release, or
            // after a drag of more than 35 pixels. The larger axis wins and must exceed 20 pixels.
            // Example: a drag of dx 30, dy 10 fires RIGHT once.
            if (swipeDetectionTimer > 5 ||
                removeSwipeLimitTimer || dist > 35)
            {
                float dy = Input.GetTouch(0).position.y - touchSwipeStartPos.y;
                float dx = Input.GetTouch(0).position.x - touchSwipeStartPos.x;
                

                if (Mathf.Abs(dy) > Mathf.Abs(dx))
                {
                    if ((dy > 20 ) && startedNewSwipe)
                    {
                        swipe( DIRECTION.UP);
                        startedNewSwipe = false;
                    }
                    if (( dy < -20 ) && startedNewSwipe)
                    {
                        swipe( DIRECTION.DOWN);
                        startedNewSwipe = false;
                    }
                }
                else
                {
                    if ((dx > 20 ) && startedNewSwipe)
                    {
                        swipe( DIRECTION.RIGHT);
                        startedNewSwipe = false;

                    }
                    if (( dx < -20 ) && startedNewSwipe)
                    {
                        swipe( DIRECTION.LEFT);
                        startedNewSwipe = false;

                    }
                }
            
            }
        }
        
        //    Detecting when the user leaves its thumb on the screen, to start a new touch detection
        if (Input.touchCount > 0)
        {
            // A finger moving less than 2 pixels per frame for three frames in a row starts a
            // fresh gesture from its current position, so a new swipe can start without lifting.
            Vector2 posDif = Input.GetTouch(0).deltaPosition;
            dist = posDif.magnitude;

            if (dist < 2)
            {
                noMotionTimer++;
                if (noMotionTimer >= 3)
                {
                    swipeDetectionTimer = 1;
                    startedNewSwipe = true;
                    touchSwipeStartPos = Input.GetTouch(0).position;
                
                    noMotionTimer = 0;
                }
            }
            else
            {
                noMotionTimer = 0;
            }
        } 
        else
        {
            noMotionTimer = 0;
        }
    }

    /// <summary>
    /// Starts the tail pull and switches every segment into its retract mode. Bodies over 100 units
    /// long get the long retract sound.
    /// </summary>
    private void retractLegs()
    {
        state = STATE.LEGS_RETRACTING;

        for (int i = 0; i < bodyParts.Count; i++)
        {
            bodyParts[i].switchRetractLegs(true);
        }
        
        if (getTotalLength() > 100f)
        {
            SoundManager.getInstance().playSound("dog_retract", .5f);
        }
        else
        {
            SoundManager.getInstance().playSound("dog_retract_short", .5f);
        }
    }

    /// <summary>
    /// Switches retract mode back off on every remaining segment.
    /// </summary>
    private void stopRetract()
    {
        for (int i = 0; i < bodyParts.Count; i++)
        {
            bodyParts[i].switchRetractLegs(false);
        }
    }

    /// <summary>
    /// Turns the single remaining segment around at the grab point: the dog lands with its legs
    /// where the head was and faces back the way it came.
    /// </summary>
    private void flipOver()
    {
        state = STATE.BOUNCE_SQUASH;

        // A retract of 5 steps or fewer starts the landing at frame 9. Otherwise it continues from
        // the current landingTimer, which is normally 0.
        if (retractLegsTime <= 5)
        {
            landingTimer = 9;
        }

        // The leg anchor moves to the segment's end, pulled back by 1 plus any saved length, plus
        // the sideways shift from grabTileReposition.
        if (saveLengthForReposition != 0)
        {
            bodyParts[0].position = bodyParts[0].getEndPosition(-1f - saveLengthForReposition) + (Vector3)shiftOffset;
        }   
        else
        {
            bodyParts[0].position = bodyParts[0].getEndPosition(-1f) + (Vector3)shiftOffset;
        }

        DIRECTION lastDir = bodyParts[0].direction;

        float angle = angleFromDirection(lastDir) + 180;

        


        bodyParts[0].direction = oppositeDirection(bodyParts[0].direction);

        // The new leg direction becomes the reference for all relative head sprites.
        startOrientation = bodyParts[0].direction;

        Quaternion q = Quaternion.Euler(new Vector3(0, 0, angle));
        for (int i = 0; i < bodyParts[0].layers.Length; i++)
        {
            bodyParts[0].layers[i].mid.transform.rotation = q;
            bodyParts[0].layers[i].end.transform.rotation = q;
        }
        transform.rotation = q;
        legs.transform.rotation = q;


        transform.rotation = q;

        growingTimer = 0;
        lastPipeBodyPart = 0;
        
        // Every pipe in the level is freed and the counts reset, since the whole body is now a
        // single segment.
        for (int i = 0; i < GameController.getCurrentLevel().pipes.Count; i++)
        {
            GameController.getCurrentLevel().pipes[i].isFull = false;
        }
        nPipes = 0; 
        nCorners = 0;


        if (contactTile != null)
        {
            contactTile.onSwitch();
            contactTile = null;
        }

        willBarkAfterChallenge = false;
        
        // If not already barking, there is a one in four chance to bark, split evenly between
        // starting at 46 (two barks) and 76 (one bark).
        if (barkingTimer == 0)
        {
            int emo = UnityEngine.Random.Range(0, 4);
            if (emo == 0)
            {
                emo = UnityEngine.Random.Range(0, 2);
                if (emo == 0)
                {
                    barkingTimer = 46;
                }
                else
                {
                    barkingTimer = 76;
                }
            }
        }

        SoundManager.getInstance().stopSound("dog_retract");
        SoundManager.getInstance().stopSound("dog_retract_short");
        SoundManager.getInstance().stopSound("dog_stretch");
        
        SoundManager.getInstance().playSound("flip", .3f);
        
        //	Check if dog hits a solid tile when he lands back into place
        collision(false, -4f);

    }

    /// <summary>
    /// Tints the head, the legs and the mid and end piece of every layer of every segment.
    /// </summary>
    public void setColor(Color c)
    {
        headSpriteRenderer.color = c;
        legsSpriteRenderer.color = c;
        for (int i = 0; i < bodyParts.Count; i ++)
        {
            for (int j = 0; j < bodyParts[i].layers.Length; j ++)
            {
                SpriteRenderer sprr = bodyParts[i].layers[j].mid.GetComponent<Renderer>() as SpriteRenderer;
                sprr.color = c;
                sprr = bodyParts[i].layers[j].end.GetComponent<Renderer>() as SpriteRenderer;
                sprr.color = c;
            }
        }
    }

    public void speedUp()
    {
        currentSpeed = FAST_SPEED;
    }

    private bool impactIsFarFromCenter(float toleratedDist)
    {
        // Horizontal distance only, from the impact point to the camera centre.
        float x = GameController.instance.impact.transform.position.x - Camera.main.transform.position.x;

        if (Mathf.Abs(x) > toleratedDist)
        {
            return true;
        }

        return false;
    }

    public void die(Vector2 pos, bool isCherryBomb = false)
    {
        // Hazards are ignored while the legs retract. A cherry bomb hit then counts toward the
        // close-call achievement instead.
        if (state == STATE.LEGS_RETRACTING)
        {
            if (isCherryBomb)
            {
                Achievements.report( Achievements.ACHIEVEMENTS.SS_DD_CLOSE_BOMB );
            }
            return;
        }

        // Nothing can kill the dog once the current challenge is accomplished.
        if (GameController.inChallenge)
        {
            ChallengeController challenge = GameController.getCurrentChallenge();
                
            if (challenge.accomplishedTimer > 0)
            {
                return;
            }   
        }
        
        // Only the first call starts the death: it records the impact point, freezes the game,
        // shakes the screen, turns the single-life flag off, and splashes all droplets. Repeated
        // calls while dying do nothing.
        if (deadTimer == 0)
        {
            deadTimer = 1;
            GameController.instance.impact.transform.position = pos;
            deathStep = DEATH_STEP.CAMERA_FOCUS;
            GameController.instance.frozen = true;
            GameController.instance.screenShake(5f, -1);

            SoundManager.getInstance().playSound("hit", .95f);

            if (GameController.instance.singleLifeCompleteIsOn == 1)
            {
                PlayerPrefs.SetInt("singleLifeCompleteIsOn", 0);
                PlayerPrefs.Save();
            }
            

            for (int i = 0; i < bodyParts.Count; i++)
            {
                for (int j = bodyParts[i].droplets.Count - 1; j >=0; j--)
                {
                    GameObject splat = Particles.getSharedInstance().addParticle(Particles.getSharedInstance().splatParticles,
                        UnityEngine.Random.Range(0, 3), bodyParts[i].droplets[j].transform.position);
                    splat.GetComponent<AnimatedParticle>().reset(bodyParts[i].droplets[j].GetComponent<AnimatedParticle>().color, 0.8f);
                    splat.GetComponent<SpriteRenderer>().sortingLayerName = "pipes";
                    
                    Particles.getSharedInstance().removeParticle( bodyParts[i].droplets[j] );

                    bodyParts[i].droplets.Remove( bodyParts[i].droplets[j] );

                }
            }
        }
    }
    
}
