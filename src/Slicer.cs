/*
 * Moves a hazard around the outer border of a connected group of slicer-rail tiles in a Level
 * grid, kills the dog on contact and breaks wafer blocks it touches. Its place is a tile (xT, yT),
 * one of that tile's four edges (side) and a distance pos from 0 to 20 along that edge.
 * getPosition turns these into world coordinates, and moveToNewEdge steps to the next edge when
 * pos runs off either end. FixedUpdate drives each physics tick in turn: anger, speed, particles,
 * movement, controller reversals and collisions. init must be called before the first FixedUpdate,
 * because the movement and rail checks read level.
 */
using UnityEngine;

public class Slicer : MonoBehaviour {

    /// <summary>
    /// Body animation frames; updateAnimation cycles indexes 0 to 3, so at least four are needed.
    /// </summary>
    public Sprite[] sprites;
    public Sprite[] eyesIdleSprites;
    public Sprite[] eyesGetAngrySprites;
    public Sprite[] eyesLeftToRightSprites;
    public Sprite[] eyesBlinkSprites;

    /// <summary>
    /// Only gold slicers animate and rotate eyes in updateAnimation, which then needs eyesSR,
    /// eyesContainer and the eye sprite arrays.
    /// </summary>
    public bool isGold = false;

    public GameObject eyesContainer;
    public GameObject eyes;
    SpriteRenderer eyesSR;

    /// <summary>
    /// Tile column and row of the current edge; rows grow downward, as getPosition places row yT at
    /// world y of -yT * 20.
    /// </summary>
    int xT;
    int yT;

    /// <summary>
    /// Edge of the current tile being ridden. With pos rising the slicer runs TOP left to right,
    /// RIGHT downward, BOTTOM right to left and LEFT upward, which is clockwise on screen.
    /// </summary>
    enum SIDE: int {
        TOP = 0,
        BOTTOM = 1,
        LEFT = 2,
        RIGHT = 3
    };

    SIDE side;

    /// <summary>
    /// Layers tested by collisionWithTiles.
    /// </summary>
    public LayerMask collisionMask;

    /// <summary>
    /// Probe points tested with OverlapCircle in FixedUpdate to decide whether globules may spawn
    /// in the travel direction.
    /// </summary>
    public Transform colLeft;
    public Transform colRight;
    public Transform colTop;
    public Transform colBottom;


    /// <summary>
    /// Amount added to or taken from pos per tick; FixedUpdate sets it every tick to 0.5, 1.2 while
    /// chasing, or 0 while getting angry.
    /// </summary>
    float speed = 0.5f;
    /// <summary>
    /// Distance along the current edge, 0 to 20, measured from the clockwise starting end.
    /// </summary>
    float pos = 0;

    private SpriteRenderer sr;
    private Level level;
    /// <summary>
    /// Tick counter advanced in updateAnimation; drives body frames, globule timing and splat
    /// timing.
    /// </summary>
    int timer = 0;

    bool isAngry = false;

    float eyesRotationTarget = 0;

    /// <summary>
    /// True means pos grows each tick; false means it shrinks.
    /// </summary>
    bool clockwise = true;
    /// <summary>
    /// Stays 0 until the dog first comes within angryRadius; after that it rises by one every tick
    /// and nothing in this class sets it back to zero. Ticks 1 to 59 pause and shake the slicer,
    /// ticks 1 to 18 play the get-angry eye frames.
    /// </summary>
    int angryTimer = 0;
    int blinkTimer = 0;
    int noBlinkTimer = 0;
    int dontRotateEyesTimer = 0;

    /// <summary>
    /// World units, compared squared in shouldBeAngry, so 180 means a squared distance below 32400.
    /// </summary>
    float angryRadius = 180;

    /// <summary>
    /// Nonzero means free flight by detachedVelocity instead of following the rail, until
    /// attachToTile succeeds.
    /// </summary>
    int detachedTimer = 0;
    Vector3 detachedVelocity;

    /// <summary>
    /// Set by findClosestPoint; its negation is passed as allowOffTiles to moveToNewEdge.
    /// </summary>
    bool isOnRail = true;

    void Start() {
        sr = GetComponent<SpriteRenderer>();
        if (eyes != null) {
            eyesSR = eyes.GetComponent<SpriteRenderer>();
        }
    }

    /// <summary>
    /// Places the slicer on the grid corner at the top-left of tile (x, y) with the given travel
    /// sense; attachToTile chooses the edge.
    /// </summary>
    public void init(Level l, int x, int y, bool cw) {
        level = l;
        xT = x;
        yT = y;
        clockwise = cw;
        attachToTile();
    }

    /// <summary>
    /// Picks, among the four tiles around the corner at the top-left of tile (xT, yT), a rail tile
    /// and the edge of it that passes through that corner, moving xT and yT to that tile and
    /// setting pos so getPosition lands exactly on the corner. Example: if only the up-left tile is
    /// rail and travel is counter-clockwise, it takes that tile's RIGHT side at pos 20, which
    /// getPosition puts at (xT*20, -yT*20) for the original xT, yT. Returns false, leaving xT and
    /// yT unchanged, when none of the four is rail.
    /// </summary>
    bool attachToTile() {
        pos = 0;
        if (level.isSlicerRailTile(xT, yT)) {
            if (!level.isSlicerRailTile(xT, yT - 1)) {
                side = SIDE.TOP;
            } else if (!level.isSlicerRailTile(xT - 1, yT - 1)) {
                // Tile above is rail too: use the LEFT side of the tile above, whose bottom end
                // (pos 0) is this corner.
                yT--;
                side = SIDE.LEFT;
            } else {
                // Tiles above and above-left are both rail: ride the BOTTOM of the above-left
                // tile, whose right end (pos 0) is this corner.
                xT--;
                yT--;
                side = SIDE.BOTTOM;
            }
            return true;
        } else if (level.isSlicerRailTile(xT, yT - 1)) {
            yT--;
            side = SIDE.BOTTOM;
            // pos 20 on a BOTTOM edge is its left end, which is this corner.
            pos = 20;
            return true;
        } else if (level.isSlicerRailTile(xT - 1, yT)) {
            xT--;
            side = SIDE.RIGHT;
            return true;
        } else if (level.isSlicerRailTile(xT - 1, yT - 1)) {
            xT--;
            yT--;
            // Both choices start on the corner and, for the given sense, head away from it along
            // the up-left tile's border.
            if (clockwise) {
                side = SIDE.BOTTOM;
            } else {
                side = SIDE.RIGHT;
                pos = 20;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Maps the side a clockwise walk would take to the one a counter-clockwise walk takes instead,
    /// its mirror: TOP and BOTTOM swap, LEFT and RIGHT swap. moveToNewEdge writes each rule for
    /// clockwise travel and passes the result through here.
    /// </summary>
    SIDE getOtherSide(SIDE s) {
        if (clockwise) {
            return s;
        } else {
            if (s == SIDE.TOP) {
                return SIDE.BOTTOM;
            } else if (s == SIDE.BOTTOM) {
                return SIDE.TOP;
            } else if (s == SIDE.RIGHT) {
                return SIDE.LEFT;
            } else if (s == SIDE.LEFT) {
                return SIDE.RIGHT;
            }
        }
        return s;
    }

    /// <summary>
    /// Measures distance to the dog's head in the x-y plane only, ignoring z; slicers without eyes
    /// never get angry.
    /// </summary>
    bool shouldBeAngry() {
        if (eyes == null) {
            return false;
        }
        DogController dog = GameController.instance.dog;
        Vector3 diff = getPosition() - dog.getHeadPosition();
        float sqr = new Vector2(diff.x, diff.y).sqrMagnitude;
        if (sqr < angryRadius * angryRadius) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Starts free flight at one world unit per tick in the current travel direction, continued in
    /// FixedUpdate until the slicer sits on a grid corner where attachToTile succeeds.
    /// </summary>
    void detachFromTile() {
        detachedTimer = 1;
        float velocity = 1f;
        SIDE dir = getDirection();
        if (dir == SIDE.LEFT) {
            detachedVelocity = new Vector3(-velocity, 0);
        } else if (dir == SIDE.RIGHT) {
            detachedVelocity = new Vector3(velocity, 0);
        } else if (dir == SIDE.BOTTOM) {
            detachedVelocity = new Vector3(0, -velocity);
        } else if (dir == SIDE.TOP) {
            detachedVelocity = new Vector3(0, velocity);
        }
    }

    /// <summary>
    /// Screen direction of travel along the edge, from side and sense; e.g. TOP clockwise gives
    /// RIGHT because rising pos increases x there.
    /// </summary>
    SIDE getDirection() {
        if (side == SIDE.TOP) {
            if (clockwise) {
                return SIDE.RIGHT;
            } else {
                return SIDE.LEFT;
            }
        } else if (side == SIDE.BOTTOM) {
            if (clockwise) {
                return SIDE.LEFT;
            } else {
                return SIDE.RIGHT;
            }
        } else if (side == SIDE.RIGHT) {
            if (clockwise) {
                return SIDE.BOTTOM;
            } else {
                return SIDE.TOP;
            }
        } else if (side == SIDE.LEFT) {
            if (clockwise) {
                return SIDE.TOP;
            } else {
                return SIDE.BOTTOM;
            }
        }
        return SIDE.TOP;
    }

    void FixedUpdate() {
        // Nothing moves or animates while the game is frozen, or, during a challenge, while this
        // slicer's level is not the current one.
        if (GameController.instance.frozen) {
            return;
        }
        if (level != GameController.getCurrentLevel() && GameController.inChallenge) {
            return;
        }

        // isAngry reflects angryTimer as it stood before this tick's distance check, so anger
        // takes effect one tick after the dog comes in range.
        if (angryTimer > 0) {
            angryTimer++;
            isAngry = true;
        } else {
            isAngry = false;
        }
        if (shouldBeAngry()) {
            if (angryTimer == 0) {
                angryTimer++;
            }
        }

        updateAnimation();

        // While angry and attached, findClosestPoint may flip clockwise so the slicer takes the
        // shorter way round toward the dog.
        if (isAngry && detachedTimer == 0) {
            findClosestPoint();
            speed = 1.2f;
        } else {
            speed = 0.5f;
        }

        // For angry ticks 1 to 59 the slicer stands still while the shake below plays.
        if (angryTimer > 0 && angryTimer < 60) {
            speed = 0;
        }

        if (speed > 0) {
            SIDE direction = getDirection();

            // A globule is due on every ninth tick and is then dropped with chance 1 in 3, because
            // the int form of Random.Range excludes its upper bound.
            int globuleCount = 0;
            if (timer % 9 == 0) {
                globuleCount = 1;
            }
            if (Random.Range(0, 3) == 0) {
                globuleCount = 0;
            }

            // Globules need the probe ahead to overlap some collider (no layer mask) and the
            // current tile to exist and be a border tile; offset puts them 22 units ahead and
            // slightly nearer the camera in z.
            bool spawnGlobules = true;
            Vector3 offset = Vector2.zero;
            if (direction == SIDE.TOP) {
                offset = new Vector3(0, 22, -0.5f);
                Collider2D col = Physics2D.OverlapCircle(colTop.position, 1);
                if (col == null || level.getTile(xT, yT) == null || !level.getTile(xT, yT).borderTile) {
                    spawnGlobules = false;
                }
            } else if (direction == SIDE.BOTTOM) {
                offset = new Vector3(0, -22, -0.5f);
                Collider2D col = Physics2D.OverlapCircle(colBottom.position, 1);
                if (col == null || level.getTile(xT, yT) == null || !level.getTile(xT, yT).borderTile) {
                    spawnGlobules = false;
                }
            } else if (direction == SIDE.RIGHT) {
                offset = new Vector3(22, 0, -0.5f);
                Collider2D col = Physics2D.OverlapCircle(colRight.position, 1);
                if (col == null || level.getTile(xT, yT) == null || !level.getTile(xT, yT).borderTile) {
                    spawnGlobules = false;
                }
            } else if (direction == SIDE.LEFT) {
                offset = new Vector3(-22, 0, -0.5f);
                Collider2D col = Physics2D.OverlapCircle(colLeft.position, 1);
                if (col == null || level.getTile(xT, yT) == null || !level.getTile(xT, yT).borderTile) {
                    spawnGlobules = false;
                }
            }

            // Particles are only spawned for the level currently shown.
            if (spawnGlobules && transform.parent.GetComponent<Level>() == GameController.getCurrentLevel()) {
                for (int i = 0; i < globuleCount; i++) {
                    // Variant is 1 or 2, as the int upper bound is excluded.
                    int globuleVariant = Random.Range(1, 3);
                    Vector2 v = Vector2.zero;
                    // Velocity points away from the tile face being ridden, e.g. moving up a RIGHT
                    // side throws globules right with x from 20 to 110 and upward y from 0 to 100.
                    // Each travel direction only occurs with the two sides tested here, so v is
                    // always set.
                    if (direction == SIDE.TOP) {
                        if (side == SIDE.RIGHT) {
                            v = new Vector2(Random.Range(20f, 110f), Random.Range(0f, 100f));
                        } else if (side == SIDE.LEFT) {
                            v = new Vector2(Random.Range(-110f, -20f), Random.Range(0f, 100f));
                        }
                    } else if (direction == SIDE.BOTTOM) {
                        if (side == SIDE.RIGHT) {
                            v = new Vector2(Random.Range(20f, 110f), Random.Range(0f, -100f));
                        } else if (side == SIDE.LEFT) {
                            v = new Vector2(Random.Range(-110f, -20f), Random.Range(0f, -100f));
                        }
                    } else if (direction == SIDE.RIGHT) {
                        if (side == SIDE.TOP) {
                            v = new Vector2(Random.Range(0f, 100f), Random.Range(20f, 110f));
                        } else if (side == SIDE.BOTTOM) {
                            v = new Vector2(Random.Range(0f, 100f), Random.Range(-20f, -110f));
                        }
                    } else if (direction == SIDE.LEFT) {
                        if (side == SIDE.TOP) {
                            v = new Vector2(Random.Range(0f, -100f), Random.Range(10f, 110f));
                        } else if (side == SIDE.BOTTOM) {
                            v = new Vector2(Random.Range(0f, -100f), Random.Range(-10f, -110f));
                        }
                    }
                    GameObject par = Particles.getSharedInstance().addParticle(Particles.getSharedInstance().globuleParticles, globuleVariant,
                        new Vector3(
                            transform.position.x +
                                offset.x,
                            transform.position.y +
                                offset.y,
                            9),
                        transform.parent);
                    if (par != null) {
                        par.GetComponent<Rigidbody2D>().velocity = v;
                        // Themes 1 to 3 each tint the globule with their own colour; for other
                        // themes the reset call is skipped.
                        if (level.theme == 1) {
                            par.GetComponent<AnimatedParticle>().reset(new Color(1f, 0.79f, 0.61f, 1), 0.88f);
                        } else if (level.theme == 2) {
                            par.GetComponent<AnimatedParticle>().reset(new Color(0.74f, 0.24f, 0.28f, 1), 0.895f);
                        } else if (level.theme == 3) {
                            par.GetComponent<AnimatedParticle>().reset(new Color(0.98f, 0.69f, 0.89f, 1), 0.82f);
                        }
                        par.GetComponent<AnimatedParticle>().setCollisionStart(6);
                    }
                }
                // A splat is added every sixth tick at the probe offset, with a fixed tint and its
                // animation timer set to 4.
                if (timer % 6 == 0 && transform.parent.GetComponent<Level>() == GameController.getCurrentLevel()) {
                    GameObject par = Particles.getSharedInstance().addParticle(Particles.getSharedInstance().splatParticles, 1,
                        transform.position + offset,
                        transform.parent);
                    if (par != null) {
                        par.GetComponent<AnimatedParticle>().reset(new Color(1f, 0.79f, 0.61f, 1), 0.88f);
                        par.GetComponent<AnimatedParticle>().timer = 4;
                    }
                }
            }
        }

        // Crossing 10, the middle of the edge, on this tick triggers the controller check; oldBit
        // records which half pos was in before the step, so each pass over the middle triggers at
        // most one check. Example clockwise at speed 1.2: 9.6 becomes 10.8, so a SlicerController
        // on tile (xT, yT) is checked.
        bool edgeFinished = false;
        if (clockwise) {
            bool oldBit = pos >= 10;
            pos += speed;
            if (pos >= 10 && !oldBit && level.getTile(xT, yT) != null &&
                level.getTile(xT, yT).go != null && level.getTile(xT, yT).go.transform.childCount > 0 &&
                level.getTile(xT, yT).go.transform.GetChild(0).GetComponent<SlicerController>() != null) {
                checkController(xT, yT, level.getTile(xT, yT).go.transform.GetChild(0).GetComponent<SlicerController>());
            }
            // Any overshoot past 20 (or below 0) is dropped because moveToNewEdge resets pos to
            // the starting end of the next edge.
            if (pos > 20) {
                edgeFinished = true;
            }
        } else {
            bool oldBit = pos <= 10;
            pos -= speed;
            if (pos <= 10 && !oldBit && level.getTile(xT, yT) != null &&
                level.getTile(xT, yT).go != null && level.getTile(xT, yT).go.transform.childCount > 0 &&
                level.getTile(xT, yT).go.transform.GetChild(0).GetComponent<SlicerController>() != null) {
                checkController(xT, yT, level.getTile(xT, yT).go.transform.GetChild(0).GetComponent<SlicerController>());
            }
            if (pos < 0) {
                edgeFinished = true;
            }
        }
        if (edgeFinished) {
            // isOnRail, as last set by findClosestPoint, decides the allowOffTiles argument.
            moveToNewEdge(!isOnRail);
        }

        if (detachedTimer == 0) {
            updatePosition();
        } else {
            transform.position += detachedVelocity;
            transform.position = new Vector3(((int)(transform.position.x / 2)) * 2, ((int)(transform.position.y / 2)) * 2, transform.position.z);

            // Tile indexes are recomputed from the local position at 20 units per tile, with rows
            // counting up as y falls.
            xT = (int)(transform.localPosition.x / 20);
            yT = -(int)(transform.localPosition.y / 20);

            // Reattachment is tried only when the local position lies exactly on a grid corner,
            // the point attachToTile works from.
            if (xT == transform.localPosition.x / 20 && yT == -transform.localPosition.y / 20) {
                if (attachToTile()) {
                    detachedTimer = 0;
                    updatePosition();
                    Debug.Log("reattach");
                }
            }
        }

        // Shake is a 0.5-unit circular wobble whose angle advances 1.5 radians per tick, added on
        // top of the position written above.
        if (angryTimer > 0 && angryTimer < 60) {
            float shakeAngle = angryTimer * 1.5f;
            transform.position += new Vector3(Mathf.Cos(shakeAngle) * 0.5f, Mathf.Sin(shakeAngle) * 0.5f);
        }

        collisionWithDog();
        collisionWithTiles();
    }

    /// <summary>
    /// Reverses the slicer when it runs against the controller's arrow: LEFT reverses slicers
    /// heading right (TOP clockwise or BOTTOM counter-clockwise), RIGHT those heading left, UP
    /// those heading down, DOWN those heading up; travel along the arrow or across it passes. On a
    /// hit pos is set to exactly 10, so with the sense flipped the next tick starts on the far side
    /// of the midpoint test in FixedUpdate and does not trigger the same controller again.
    /// </summary>
    void checkController(int xT, int yT, SlicerController controller) {
        bool hit = false;
        if (controller.direction == SlicerController.DIRECTION.LEFT) {
            if (side == SIDE.TOP) {
                if (clockwise) {
                    hit = true;
                }
            } else if (side == SIDE.BOTTOM) {
                if (!clockwise) {
                    hit = true;
                }
            }
        } else if (controller.direction == SlicerController.DIRECTION.RIGHT) {
            if (side == SIDE.TOP) {
                if (!clockwise) {
                    hit = true;
                }
            } else if (side == SIDE.BOTTOM) {
                if (clockwise) {
                    hit = true;
                }
            }
        } else if (controller.direction == SlicerController.DIRECTION.UP) {
            if (side == SIDE.LEFT) {
                if (!clockwise) {
                    hit = true;
                }
            } else if (side == SIDE.RIGHT) {
                if (clockwise) {
                    hit = true;
                }
            }
        } else if (controller.direction == SlicerController.DIRECTION.DOWN) {
            if (side == SIDE.LEFT) {
                if (clockwise) {
                    hit = true;
                }
            } else if (side == SIDE.RIGHT) {
                if (!clockwise) {
                    hit = true;
                }
            }
        }
        if (hit) {
            pos = 10;
            clockwise = !clockwise;
        }
    }

    /// <summary>
    /// Walks the whole loop of edges from the current one with moveToNewEdge, noting which edge
    /// start lies nearest the dog's head, then restores tile, side and pos. If that edge comes at
    /// or after the halfway step, going the other way reaches it in fewer edges, so clockwise is
    /// flipped. Example: a loop of 8 edges with the nearest at step 6 gives 6 &gt;= 4 and a
    /// reversal; nearest at step 2 keeps the sense.
    /// </summary>
    void findClosestPoint() {
        DogController dog = GameController.instance.dog;
        int startXT = xT;
        int startYT = yT;
        SIDE startSIDE = side;
        float startPOS = pos;

        float minimum = 100000;
        int minimumXT = xT;
        int minimumYT = yT;
        SIDE minimumSIDE = side;
        int minimumStep = 0;
        int step = 0;

        isOnRail = true;
        if (!level.isSlicerRailTile(xT, yT)) {
            isOnRail = false;
        }

        // A cap of 1000 edges ends the walk if it never returns to the starting tile and side.
        int safer = 0;
        do {
            safer++;
            moveToNewEdge(!isOnRail);
            Vector3 diff = getPosition() - dog.getHeadPosition();
            float sqr = new Vector2(diff.x, diff.y).sqrMagnitude;
            if (sqr < minimum) {
                minimum = sqr;
                minimumXT = xT;
                minimumYT = yT;
                minimumSIDE = side;
                minimumStep = step;
            }
            step++;
            if (safer == 1000) {
                Debug.Log("******** slicer: Infinite Loop ********");
            }
        } while (safer < 1000 && (xT != startXT || yT != startYT || side != startSIDE));
        if (minimumStep >= step / 2) {
            // When the walk closed and the slicer reverses, the eyes look at the dog for a few
            // ticks via dontRotateEyesTimer.
            if (xT == startXT && yT == startYT && side == startSIDE) {
                dontRotateEyesTimer = 1;
            }
            clockwise = !clockwise;
        }
        xT = startXT;
        yT = startYT;
        side = startSIDE;
        pos = startPOS;
    }

    /// <summary>
    /// Advances to the next edge of the rail border, written for clockwise travel and mirrored by
    /// negating dx or dy and by getOtherSide. From TOP clockwise: if the tile to the right is not
    /// rail, turn down this tile's RIGHT side; if the tile up-right is rail, climb its LEFT side;
    /// otherwise continue along the right neighbour's TOP. pos then goes to the new edge's starting
    /// end, 0 clockwise or 20 counter-clockwise.
    /// </summary>
    void moveToNewEdge(bool allowOffTiles = false) {
        if (side == SIDE.TOP) {
            // test going clockwise horizontally
            int dx = 1;
            int dy = -1;
            if (!clockwise) {
                dx *= -1;
            }
            if (!level.isSlicerRailTile(xT + dx, yT, allowOffTiles)) {
                side = getOtherSide(SIDE.RIGHT);
            } else {
                if (level.isSlicerRailTile(xT + dx, yT + dy, allowOffTiles)) {
                    side = getOtherSide(SIDE.LEFT);
                    xT += dx;
                    yT += dy;
                } else {
                    xT += dx;
                }
            }
        } else if (side == SIDE.RIGHT) {
            // test going clockwise vertically
            int dx = 1;
            int dy = 1;
            if (!clockwise) {
                dy *= -1;
            }
            if (!level.isSlicerRailTile(xT, yT + dy, allowOffTiles)) {
                side = getOtherSide(SIDE.BOTTOM);
            } else {
                if (level.isSlicerRailTile(xT + dx, yT + dy, allowOffTiles)) {
                    side = getOtherSide(SIDE.TOP);
                    xT += dx;
                    yT += dy;
                } else {
                    yT += dy;
                }
            }
        } else if (side == SIDE.BOTTOM) {
            int dx = -1;
            int dy = 1;
            if (!clockwise) {
                dx *= -1;
            }
            if (!level.isSlicerRailTile(xT + dx, yT, allowOffTiles)) {
                side = getOtherSide(SIDE.LEFT);
            } else {
                if (level.isSlicerRailTile(xT + dx, yT + dy, allowOffTiles)) {
                    side = getOtherSide(SIDE.RIGHT);
                    xT += dx;
                    yT += dy;
                } else {
                    xT += dx;
                }
            }
        } else if (side == SIDE.LEFT) {
            int dx = -1;
            int dy = -1;
            if (!clockwise) {
                dy *= -1;
            }
            if (!level.isSlicerRailTile(xT, yT + dy, allowOffTiles)) {
                side = getOtherSide(SIDE.TOP);
            } else {
                if (level.isSlicerRailTile(xT + dx, yT + dy, allowOffTiles)) {
                    side = getOtherSide(SIDE.BOTTOM);
                    xT += dx;
                    yT += dy;
                } else {
                    yT += dy;
                }
            }
        }
        if (clockwise) {
            pos = 0;
        } else {
            pos = 20;
        }
    }

    /// <summary>
    /// Writes the rail position into the transform only when this slicer's parent is the level on
    /// screen.
    /// </summary>
    void updatePosition() {
        if (transform.parent.GetComponent<Level>() == GameController.getCurrentLevel()) {
            transform.position = getPosition();
        }
    }

    /// <summary>
    /// World point for tile, side and pos: tiles are 20 units wide, rows go down in y and z is
    /// fixed at 16. Example: xT 2, yT 3, RIGHT, pos 5 gives the level origin plus (60, -65, 16).
    /// </summary>
    Vector3 getPosition() {
        Vector3 res = Vector3.zero;
        if (side == SIDE.TOP) {
            res = level.transform.position + new Vector3(
                xT * 20 + (pos),
                -yT * 20, 16);
        } else if (side == SIDE.RIGHT) {
            res = level.transform.position + new Vector3(
                xT * 20 + 20,
                -yT * 20 - (pos), 16);
        } else if (side == SIDE.BOTTOM) {
            res = level.transform.position + new Vector3(
                xT * 20 + 20 - (pos),
                -yT * 20 - 20, 16);
        } else if (side == SIDE.LEFT) {
            res = level.transform.position + new Vector3(
                xT * 20,
                -yT * 20 - 20 + (pos), 16);
        }
        return res;
    }

    /// <summary>
    /// Body frame changes every second tick over frames 0 to 3; all eye work below runs only for
    /// gold slicers.
    /// </summary>
    void updateAnimation() {
        timer++;
        sr.sprite = sprites[(timer / 2) % 4];

        // Once set to 1 it counts 2, 3 and resets on reaching 4, giving two ticks in which the
        // eyes track the dog.
        if (dontRotateEyesTimer > 0) {
            dontRotateEyesTimer++;
            if (dontRotateEyesTimer >= 4) {
                dontRotateEyesTimer = 0;
            }
        }

        if (isGold) {
            if (angryTimer > 0) {
                // Angry ticks 1 to 18 play get-angry frames 0 to 5, three ticks each; from tick 19
                // the eyes glance left, centre or right.
                int angryFrame = (angryTimer - 1) / 3;
                if (angryFrame <= 5) {
                    eyesSR.sprite = eyesGetAngrySprites[angryFrame];
                } else {
                    float dir = eyesContainer.transform.eulerAngles.z * Mathf.PI / 180;
                    Vector2 eyesUp;
                    eyesUp = new Vector2(-Mathf.Sin(dir), (Mathf.Cos(dir)));
                    Vector2 toDog = new Vector2(GameController.instance.dog.transform.position.x - transform.position.x, GameController.instance.dog.transform.position.y - transform.position.y);

                    // eyesUp is a unit vector, so the cross product is the dog's signed distance
                    // from the line the eyes face along: under 20 units shows the centre frame,
                    // positive (dog to the left of that line) frame 0, negative frame 2.
                    float cross = eyesUp.x * toDog.y - toDog.x * eyesUp.y;
                    if (Mathf.Abs(cross) < 20) {
                        eyesSR.sprite = eyesLeftToRightSprites[1];
                    } else if (cross > 0) {
                        eyesSR.sprite = eyesLeftToRightSprites[0];
                    } else {
                        eyesSR.sprite = eyesLeftToRightSprites[2];
                    }
                }

            } else {
                eyesSR.sprite = eyesIdleSprites[0];
            }

            noBlinkTimer++;

            // A blink may start with chance 1 in 40 per tick when none is running, the slicer is
            // calm or past its first 20 angry ticks, and more than 25 ticks have passed since the
            // last blink frame.
            if (blinkTimer == 0 && (angryTimer == 0 || angryTimer > 20) && noBlinkTimer > 25) {
                int blinkRoll = Random.Range(0, 40);
                if (blinkRoll == 0) {
                    blinkTimer = 1;
                }
            }

            // blinkTimer counts 2 and 3 and resets at 4; each of those three ticks shows the blink
            // frame, overriding the one chosen above.
            if (blinkTimer > 0) {
                blinkTimer++;
                if (blinkTimer == 4) {
                    blinkTimer = 0;
                }
                eyesSR.sprite = eyesBlinkSprites[0];
                noBlinkTimer = 0;
            }

            // Eyes ease toward facing away from the ridden tile (TOP up, RIGHT right, and so on),
            // closing a fifth of the shortest angular gap each tick.
            if (dontRotateEyesTimer == 0) {

                if (side == SIDE.TOP) {
                    eyesRotationTarget = 0;
                } else if (side == SIDE.RIGHT) {
                    eyesRotationTarget = -90 * Mathf.PI / 180;
                } else if (side == SIDE.BOTTOM) {
                    eyesRotationTarget = 180 * Mathf.PI / 180;
                } else if (side == SIDE.LEFT) {
                    eyesRotationTarget = 90 * Mathf.PI / 180;
                }

                // eulerAngles.z runs 0 to 360 degrees, so the gap is wrapped: current 350 degrees
                // with target 0 gives about -6.11 rad, wrapped to 0.17, a step of about 2 degrees
                // toward 360.
                float current = eyesContainer.transform.eulerAngles.z * Mathf.PI / 180;
                float diff = minimumAngle(eyesRotationTarget - current);
                current += diff / 5;

                float degrees = current * 180 / Mathf.PI;
                Quaternion r = Quaternion.Euler(new Vector3(0, 0, degrees));
                eyesContainer.transform.rotation = r;
            } else {
                DogController dog = GameController.instance.dog;
                Vector3 diff = getPosition() - dog.getHeadPosition();
                Vector2 v = new Vector2(diff.x, diff.y);
                v.Normalize();
                // Adding 90 degrees to the angle from dog to slicer turns the eyes' up vector,
                // (-sin, cos) of the rotation, to point from the slicer at the dog's head.
                float dir = Mathf.Atan2(v.y, v.x) + 90 * Mathf.PI / 180;

                float current = eyesContainer.transform.eulerAngles.z * Mathf.PI / 180;
                float d = minimumAngle(dir - current);
                current += d / 5;

                float degrees = current * 180 / Mathf.PI;
                Quaternion r = Quaternion.Euler(new Vector3(0, 0, degrees));
                eyesContainer.transform.rotation = r;
            }
        }
    }

    /// <summary>
    /// Wraps an angle in radians into -π to π by whole turns, e.g. 4 becomes about -2.28.
    /// </summary>
    public static float minimumAngle(float a) {
        while (a < -Mathf.PI) {
            a += Mathf.PI * 2;
        }
        while (a > Mathf.PI) {
            a -= Mathf.PI * 2;
        }
        return a;
    }

    /// <summary>
    /// Tests a circle of radius 16 at the slicer against each dog body part; every overlapping part
    /// calls die with its contact point.
    /// </summary>
    void collisionWithDog() {
        DogController dog = GameController.instance.dog;
        if (dog) {
            Vector2 circleCenter = new Vector2(transform.position.x, transform.position.y);
            Vector2 hitPoint = Vector2.zero;
            for (int i = 0; i < dog.bodyParts.Count; i++) {
                if (dog.bodyParts[i].collisionWithCircle(circleCenter, 16, ref hitPoint)) {
                    dog.die(hitPoint);
                }
            }
        }
    }

    /// <summary>
    /// Only one collider in collisionMask within radius 16 is examined; if tagged wafer its
    /// BreakableBlock is destroyed.
    /// </summary>
    void collisionWithTiles() {
        Collider2D hitCol = Physics2D.OverlapCircle(new Vector2(transform.position.x, transform.position.y), 16, collisionMask);
        if (hitCol != null) {
            if (hitCol.gameObject.tag == "wafer") {
                hitCol.gameObject.GetComponent<BreakableBlock>().destroyBlock();
            }
        }
    }
}
