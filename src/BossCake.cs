/*
 * Runs a three-slice boss fight on a cake, driven by frame counters that advance in FixedUpdate.
 * The fight starts once the dog passes a point in the level. Each slice is then revealed with a
 * flashing cover, a burst of decorations, new terrain, doors and cupcakes. The groom and bride on
 * top attack in a cycle while both have no hearts, and hitting the slice's hearts through
 * checkForHits and hitHeart crumbles its stands and drops the slice. After slices 0 and 1 the
 * counters reset for the next slice; collapsing slice 2 drops both characters and fades to the
 * ending scene. Each counter is an int where 0 means idle; it is set to 1 to start a phase and
 * stepped once per fixed update.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Basically, each slice has the same logic:
///     1) Cover comes off
///     2) Stands come off
///     3) Cake shakes and collapses
/// </summary>
public class BossCake : MonoBehaviour
{
    /// <summary>
    /// material_color carries the tinted flashes during a reveal, and material_normal restores the
    /// cover afterwards.
    /// </summary>
    public Material material_normal;
    public Material material_color;

    /// <summary>
    /// Covers are indexed by slice. Hearts 0 and 1 belong to slices 0 and 1, and hearts 2 and up
    /// belong to slice 2. Stands are paired with hearts by index.
    /// </summary>
    public GameObject[] hearts;
    public Sprite[] heartSprites;
    public GameObject[] stands;
    public Sprite[] standSprites;
    public GameObject[] covers;

    /// <summary>
    /// Decoration points for each slice; revealSlice throws one particle from each point.
    /// </summary>
    public Transform[] lowSliceSmallPetals;
    public Transform[] lowSliceBigPetals;
    public Transform[] lowSliceSmallLeaves;
    public Transform[] lowSliceBigLeaves;

    public Transform[] midSliceSmallPetals;
    public Transform[] midSliceBigPetals;
    public Transform[] midSliceSmallLeaves;
    public Transform[] midSliceBigLeaves;

    public Transform[] topSliceSmallPetals;
    public Transform[] topSliceBigPetals;
    public Transform[] topSliceSmallLeaves;
    public Transform[] topSliceBigLeaves;

    public CharacterOnCake groom;
    public CharacterOnCake bride;

    /// <summary>
    /// Index 0, 1 or 2 of the slice being fought. It selects covers, hearts, stands, decorations,
    /// doors and cupcakes, and it only advances at the end of a non-final collapse.
    /// </summary>
    private int currentSlice;

    /// <summary>
    /// Filled by setup with the level's unpoisoned cream tiles, which stay hidden until slice 0 is
    /// revealed and have onEnter called when slice 0 collapses.
    /// </summary>
    public List<CreamTile> normalCreamTiles = new List<CreamTile>();
    /// <summary>
    /// Filled when slice 1 is revealed and triggered when slice 1 collapses.
    /// </summary>
    public List<CreamTile> poisonCreamTiles = new List<CreamTile>();

    /// <summary>
    /// Decoration particles from the latest reveal, switched off and cleared at reveal frame 140.
    /// </summary>
    public List<GameObject> particles = new List<GameObject>();

    public DogController dog;
    private Level level;
    /// <summary>
    /// Reveal counter: the cover flashes on frames 2 to 15, decorations burst on 16, attacks and
    /// doors open on 60, and cleanup runs on 140 before it returns to 0.
    /// </summary>
    private int revealSliceTimer;
    private float xStart;
    /// <summary>
    /// Tile column of xStart. The int cast happens before the division by 20, so 105.7 gives 105 /
    /// 20 = 5. Slice 1 and slice 2 terrain is laid out from this column.
    /// </summary>
    private int xTStart;

    /// <summary>
    /// Nonzero while the cake shakes sideways. The stand crumble starts it, and the crumble stops
    /// it again except on slice 2.
    /// </summary>
    private int cakeShakingTimer;

    /// <summary>
    /// Frames since the fight or the current slice began. It is reset after each non-final collapse
    /// so the laugh at 100 and the reveal at 230 repeat for every slice; it also drives the heart
    /// animation.
    /// </summary>
    private int timer = 0;

    /// <summary>
    /// Crumble counter: the characters are hurt and the cake shakes on frame 2, and the stands
    /// break on frame 120.
    /// </summary>
    private int standCrumbleTimer;

    /// <summary>
    /// Collapse counter. On slices 0 and 1 it ends at 51; on slice 2 it keeps counting and the
    /// scene fades out at 400.
    /// </summary>
    private int sliceCollapseTimer;

    /// <summary>
    /// Attack cycle while both characters have no hearts: the groom attacks at 90, the bride at
    /// 150, and the cycle resets at 210. revealSlice also clears it.
    /// </summary>
    private int attackTimer;

    /// <summary>
    /// hasStarted gates the fight, and hasSetup makes setup run only once before the fight.
    /// </summary>
    private bool hasStarted;
    private bool hasSetup;

    // Use this for initialization
    void Start()
    {
        dog = GameController.instance.dog;
        // Registers with the parent Level, which must carry a Level component.
        level = transform.parent.GetComponent<Level>();
        level.bossCake = this;

        xStart = transform.localPosition.x;
        xTStart = (int)xStart / 20;
    }

    /// <summary>
    /// Hides the unpoisoned cream tiles until slice 0 reveals them, keeping references to them, and
    /// turns off both cupcakes. It indexes cupcakes 0 and 1, so the level must already have both.
    /// </summary>
    private void setup()
    {
        for (int i = 0; i < level.edibleTiles.Count; i++)
        {
            if (!level.edibleTiles[i].go.GetComponent<CreamTile>().isPoisoned)
            {
                normalCreamTiles.Add(level.edibleTiles[i].go.GetComponent<CreamTile>());
                level.edibleTiles[i].go.SetActive(false);
                level.edibleTiles[i].go.GetComponent<CreamTile>().setBordersActive(false);
            }
        }

        level.cupcakes[0].deactivate();
        level.cupcakes[1].deactivate();

        hasSetup = true;
    }

    void FixedUpdate()
    {
        // The fight begins the first time the dog is more than 100 units right of the level origin
        // outside a challenge. The rest of this step still runs, so timer reaches 1 at once.
        if ((dog.transform.position.x - level.transform.position.x) > 100 && !hasStarted
            && !GameController.inChallenge)
        {
            GameController.instance.cameraPanForBoss = true;

            hasStarted = true;

            SoundManager.getInstance().playMusic("music_boss", 0.9f, 0);

            GameController.instance.skyBackground.setTintShader(
                new Color(0.9137255f, 0.47058824f, 0.20784314f)
                );
        }

        if (!hasStarted)
        {
            // Before the fight, setup is retried each step until the level has exactly two
            // cupcakes, and is not run again after that.
            if (!hasSetup)
            {
                if (level.cupcakes.Count == 2)
                {
                    setup();
                }
            }

            return;
        }

        timer++;

        // While the camera pans for the boss, both cupcakes are forced off every step, overriding
        // any reactivation.
        if (GameController.instance.cameraPanForBoss)
        {
            level.cupcakes[0].deactivate();
            level.cupcakes[1].deactivate();
        }

        // When neither character has hearts left, an attack cycle starts. The counter is
        // incremented in the same step, so the cycle begins at 2. If both are still heartless
        // after the reset at 210, a new cycle starts on the next step.
        bool bothDead = groom.hearts.Count == 0 && bride.hearts.Count == 0;
        if (bothDead)
        {
            if (attackTimer == 0)
            {
                attackTimer = 1;
            }
        }

        if (attackTimer > 0)
        {
            attackTimer++;
            if (attackTimer == 90)
            {
                groom.attack();
            }
            if (attackTimer == 150)
            {
                // The bride only attacks from slice 1 on.
                if(currentSlice >= 1)
                    bride.attack();
            }
            if (attackTimer == 210)
            {
                attackTimer = 0;
            }
        }

        // The laugh at 100 and the reveal at 230 repeat for each slice because timer restarts
        // after every collapse.
        if (timer == 100)
        {
            groom.laugh();
            bride.laugh();
        }

        if (timer == 230)
        {
            if (revealSliceTimer == 0)
            {
                startRevealingSlice(currentSlice);
            }
        }

        // The counter is set to 1 and incremented in the same step, so the sequence is first seen
        // here at 2.
        if (revealSliceTimer > 0)
        {
            revealSliceTimer++;

            if (revealSliceTimer == 2)
            {
                GameController.instance.screenShake(4, 4);               
            }

            // The cover flashes dark purple on frames 2–3 and 9–10 and white on frames 4–8 and
            // 11–15, set through the shader's _Color and _Intensity. That gives two pulses before
            // the normal material returns on frame 16.
            if(revealSliceTimer == 2 || revealSliceTimer == 3 ||
                revealSliceTimer == 9 || revealSliceTimer == 10)
            { 
                covers[currentSlice].GetComponent<SpriteRenderer>().material = material_color;
                covers[currentSlice].GetComponent<SpriteRenderer>().material.SetColor("_Color", new Color(0.3f, 0, 0.3f));
                covers[currentSlice].GetComponent<SpriteRenderer>().material.SetFloat("_Intensity", 1);
            }

            if ((revealSliceTimer >= 4 && revealSliceTimer <= 8) ||
                (revealSliceTimer >= 11 && revealSliceTimer <= 15))
            {
                covers[currentSlice].GetComponent<SpriteRenderer>().material = material_color;
                covers[currentSlice].GetComponent<SpriteRenderer>().material.SetColor("_Color", new Color(1, 1, 1));
                covers[currentSlice].GetComponent<SpriteRenderer>().material.SetFloat("_Intensity", 1);
            }

            if (revealSliceTimer == 16)
            {
                covers[currentSlice].GetComponent<SpriteRenderer>().material = material_normal;

                revealSlice(currentSlice);
            }

            // 44 frames after the decorations burst, attacks are re-enabled and the slice's door
            // colours open. Slice 1 also closes green, and slice 2 opens all three colours.
            if (revealSliceTimer == 60)
            {               
                groom.setAttackEnabled(true);
                bride.setAttackEnabled(true);               

                if (currentSlice == 0)
                {
                    Door.openAllDoors(DoorButton.COLOUR.GREEN);
                }

                if (currentSlice == 1)
                {
                    Door.openAllDoors(DoorButton.COLOUR.PINK);
                    Door.closeAllDoors(DoorButton.COLOUR.GREEN);
                }

                if (currentSlice == 2)
                {
                    Door.openAllDoors(DoorButton.COLOUR.YELLOW);
                    Door.openAllDoors(DoorButton.COLOUR.PINK);
                    Door.openAllDoors(DoorButton.COLOUR.GREEN);
                }

                // Ending the pan stops the per-step cupcake shutdown, so the choice below holds:
                // slice 0 keeps only cupcake 0 on, slice 1 only cupcake 1, and slice 2 both.
                GameController.instance.cameraPanForBoss = false;

                if (currentSlice == 0)
                {
                    level.cupcakes[0].reactivate();
                    level.cupcakes[1].deactivate();
                }
                else if (currentSlice == 1)
                {
                    level.cupcakes[0].deactivate();
                    level.cupcakes[1].reactivate();
                }
                else if (currentSlice == 2)
                {
                    level.cupcakes[0].reactivate();
                    level.cupcakes[1].reactivate();
                }
            }

            // Decorations get 124 frames, from 16 to 140, before they are switched off; then the
            // reveal counter returns to idle.
            if (revealSliceTimer == 140)
            {
                for (int i = 0; i < particles.Count; i++)
                {
                    particles[i].SetActive(false);
                }

                particles.Clear();
                revealSliceTimer = 0;
            }
        }

        for (int i = 0; i < hearts.Length; i++)
        {
            // Heart frames advance one every 2 steps through indices 0–7 for 16 steps, then hold
            // frame 7 for the other 40 steps of each 56-step cycle. For example, timer 10 gives 5,
            // and timer 30 gives 15, clamped to 7. heartSprites needs at least 8 entries.
            int spriteIndex = ((timer / 2) % 28);
            if (spriteIndex > 7)
                spriteIndex = 7; 
            hearts[i].GetComponent<SpriteRenderer>().sprite = heartSprites[spriteIndex];
        }

        // hitHeart sets this counter to 1, and it is incremented before any check, so the
        // reactions below run on the first step of the crumble.
        if (standCrumbleTimer > 0)
        {
            standCrumbleTimer++;

            // Frame 2: both characters react, the cake starts shaking, the camera pans back to the
            // boss and their hearts are destroyed.
            if (standCrumbleTimer == 2)
            {
                groom.getHurt(true);
                bride.getHurt(true);

                cakeShakingTimer = 1;

                GameController.instance.cameraPanForBoss = true;

                groom.destroyHearts();
                bride.destroyHearts();

                // On the last slice, the level's first jellyfish escapes as well.
                if (currentSlice == 2)
                {
                    level.jellyfishes[0].escape();
                }
            }

            // Frame 120: every still-active stand of the current slice breaks into two debris
            // particles and is hidden. Slice 0 owns stand 0, slice 1 stands 0 and 1, and slice 2
            // stands 2 and up.
            if (standCrumbleTimer == 120)
            {               
                for (int i = 0; i < stands.Length; i++)
                {
                    if (stands[i].activeInHierarchy == true)
                    {
                        if (currentSlice == 0)
                        {
                            if (i > 0)
                                continue;
                        }

                        if (currentSlice == 1)
                        {
                            if (i > 1)
                                continue;
                        }

                        if (currentSlice == 2)
                        {
                            if (i < 2)
                                continue;
                        }

                        GameObject p1 = Particles.getSharedInstance().addParticle(
                            Particles.getSharedInstance().standDebrisParticles, 0,
                            stands[i].transform.position + new Vector3(0, -6, -16), null);
                        GameObject p2 = Particles.getSharedInstance().addParticle(
                            Particles.getSharedInstance().standDebrisParticles, 1,
                            stands[i].transform.position + new Vector3(0, -14, -16), null);
                        p1.GetComponent<Rigidbody2D>().velocity = new Vector2(Random.Range(-80f, 80f), Random.Range(100f, 150f));
                        p2.GetComponent<Rigidbody2D>().velocity = new Vector2(Random.Range(-80f, 80f), Random.Range(100f, 150f));
                        stands[i].SetActive(false);
                    }
                }

                standCrumbleTimer = 0;

                GameController.instance.screenShake(6, 6);                

                // Slices 0 and 1 always collapse now; slice 2 collapses only once stands 2 and 3
                // are both gone.
                if (currentSlice == 2)
                {
                    if (stands[2].activeInHierarchy == false && stands[3].activeInHierarchy == false)
                    {
                        sliceCollapseTimer = 1;
                    }
                }
                else
                {
                    sliceCollapseTimer = 1;
                }

                // Slices 0 and 1 stop shaking and settle back at xStart before sinking; slice 2
                // keeps shaking through its collapse.
                if (currentSlice != 2)
                {
                    transform.localPosition = new Vector3(xStart, transform.localPosition.y, transform.localPosition.z);
                    cakeShakingTimer = 0;
                }
            }
        }

        // Incremented before use, so the first collapse step sees 2.
        if (sliceCollapseTimer > 0)
        {
            sliceCollapseTimer++;

            // Final collapse: the characters are pushed to z 4 once. Then, every step, they sink
            // 0.5 units, die is called on them, and a crumble particle spawns at a random point
            // near the groom (x −130 to +90, y −60 to +150).
            if (currentSlice == 2)
            {
                if (sliceCollapseTimer == 2)
                {
                    groom.transform.localPosition = new Vector3(groom.transform.localPosition.x, 
                                                                groom.transform.localPosition.y, 4);
                    bride.transform.localPosition = new Vector3(bride.transform.localPosition.x,
                                                                bride.transform.localPosition.y, 4); 

                    SoundManager.getInstance().playSound("falling", 1, false);
                }
                
                groom.transform.position += new Vector3(0, -0.5f, 0);
                bride.transform.position += new Vector3(0, -0.5f, 0);

                groom.die();
                bride.die();

                GameObject crumbleParticle = Particles.getSharedInstance().addParticle(
                    Particles.getSharedInstance().bossCrumbleParticles, 0,
                    new Vector3(groom.transform.position.x - 20 + Random.Range(-110f, 110f), 
                                groom.transform.position.y + Random.Range(-60f, 150f), -5),
                    null
                    );
                if (crumbleParticle != null)
                {
                    crumbleParticle.GetComponent<AnimatedParticle>().reset();
                }

                // At collapse frame 400, the screen fades to white into the Ending scene and the
                // music fades out.
                if (sliceCollapseTimer == 400)
                {
                    GameController.instance.transition.fadeIn("Ending", true, false, 0.08f);
                    GameController.instance.transition.setColour(new Color(1, 1, 1));
                    TransitionController.useFading = false;
                    SoundManager.getInstance().fadeOutMusic(0, 0.08f);
                }
            }
            else
            {
                // Slices 0 and 1 start sinking on frame 15 at timer/30 units per step: 0.5 at
                // frame 15 and 1.0 at frame 30, capped at 1.5 from frame 45. Over frames 15–50
                // that is 29.5 + 6 × 1.5 = 38.5 units. The dog dies if it touches the falling
                // slice.
                if (sliceCollapseTimer >= 15)
                {
                    float speed = sliceCollapseTimer / 30.0f;
                    if (speed > 1.5f)
                    {
                        speed = 1.5f;
                    }
                    transform.Translate(new Vector3(0, -speed, 0));
                    collisionWithDog();
                }

                // At frame 25, every uneaten cream tile of the collapsing slice has onEnter
                // called. On level 49 this records that the boss destroyed cream, which
                // BreakableBlock checks before granting its achievement.
                if (sliceCollapseTimer == 25)
                {
                    if (currentSlice == 0)
                    {
                        for (int i = 0; i < normalCreamTiles.Count; i++)
                        {
                            if (normalCreamTiles[i].isEaten() == false)
                            {
                                normalCreamTiles[i].onEnter();

                                if (GameController.currentLevelIndex == 49)
                                {
                                    GameController.instance.bossHasDestroyedAnyCream = true;
                                }
                            }
                        }
                    }

                    if (currentSlice == 1)
                    {
                        for (int i = 0; i < poisonCreamTiles.Count; i++)
                        {
                            if (poisonCreamTiles[i].isEaten() == false)
                            {
                                poisonCreamTiles[i].onEnter();

                                if (GameController.currentLevelIndex == 49)
                                {
                                    GameController.instance.bossHasDestroyedAnyCream = true;
                                }
                            }
                        }
                    }
                }

                // Frame 51 ends the fall: y is truncated to a whole number to drop the fractional
                // movement, and the next slice starts with timer at 0.
                if (sliceCollapseTimer == 51)
                {
                    transform.position = new Vector3(transform.position.x, (int)transform.position.y, transform.position.z);
                    sliceCollapseTimer = 0;
                    GameController.instance.screenShake(4, 4);
                    currentSlice++;
                    timer = 0;
                    groom.stopGettingHurt();
                    bride.stopGettingHurt();
                    SoundManager.getInstance().playSound("crusher", 1, false);
                }
            }
        }

        // Shaking sets x around xStart with an amplitude of 1.5. The cosine argument advances 1.25
        // radians per step, a period of about 5 steps.
        if (cakeShakingTimer > 0)
        {
            cakeShakingTimer++;
            transform.localPosition =
                new Vector3(
                    xStart + Mathf.Cos(cakeShakingTimer / 0.8f) * 1.5f,
                    transform.localPosition.y, transform.localPosition.z);
        }
    }

    /// <summary>
    /// Opens a slice: it picks the slice's four decoration arrays, hides its cover and collider,
    /// builds its terrain and throws the decorations upward. slice must be 0, 1 or 2, since the
    /// loops at the end read the selected arrays.
    /// </summary>
    private void revealSlice(int slice)
    {
        Transform[] sMeshesLeaf = null;
        Transform[] bMeshesLeaf = null;
        Transform[] sMeshesPetal = null;
        Transform[] bMeshesPetal = null;

        if (slice == 0)
        {
            sMeshesLeaf = lowSliceSmallLeaves;
            bMeshesLeaf = lowSliceBigLeaves;
            sMeshesPetal = lowSliceSmallPetals;
            bMeshesPetal = lowSliceBigPetals;
        }

        if (slice == 1)
        {
            sMeshesLeaf = midSliceSmallLeaves;
            bMeshesLeaf = midSliceBigLeaves;
            sMeshesPetal = midSliceSmallPetals;
            bMeshesPetal = midSliceBigPetals;
        }

        if (slice == 2)
        {
            sMeshesLeaf = topSliceSmallLeaves;
            bMeshesLeaf = topSliceBigLeaves;
            sMeshesPetal = topSliceSmallPetals;
            bMeshesPetal = topSliceBigPetals;
        }

        // Uses currentSlice, which startRevealingSlice has already set to slice.
        covers[currentSlice].GetComponent<BoxCollider2D>().enabled = false;
        covers[currentSlice].GetComponent<SpriteRenderer>().enabled = false;

        if (slice == 0)
        {
            for (int i = 0; i < normalCreamTiles.Count; i++)
            {
                normalCreamTiles[i].gameObject.SetActive(true);
                normalCreamTiles[i].GetComponent<CreamTile>().setBordersActive(true);
            }
        }

        // Slice 1 fills tile columns xTStart+1 through 22 on rows 10 and 11 (local y −200 and
        // −220) with cream groups.
        if (slice == 1)
        {
            for (int i = (xTStart + 1); i <= 22; i++)
            {
                for (int j = 10; j <= 11; j++)
                {
                    GameObject creamSegment = null;
                    // One cell in four gets a random interior piece, c to g. Otherwise, row 11 at
                    // columns xTStart+3 and xTStart+6 gets interior piece a, and every other cell
                    // gets the 4-tile cream.
                    int type = Random.Range(0, 4);
                    if (type == 0)
                    {
                        type = Random.Range(0, 5);
                        string typeStr = "";
                        switch (type)
                        {
                        case 0: typeStr = "c"; break;
                        case 1: typeStr = "d"; break;
                        case 2: typeStr = "e"; break;
                        case 3: typeStr = "f"; break;
                        case 4: typeStr = "g"; break;
                        }
                        creamSegment = Instantiate(GameController.instance.getPrefab("cream_interior_" + typeStr));
                    }
                    else
                    {
                        if (j == 11 && (i == (xTStart+3) || i == (xTStart + 6)))
                        {
                            creamSegment = Instantiate(GameController.instance.getPrefab("cream_interior_a"));
                        }
                        else
                        {
                            creamSegment = Instantiate(GameController.instance.getPrefab("cream 4 tiles"));
                        }
                    }
                    creamSegment.transform.parent = level.transform;
                    creamSegment.transform.localPosition = new Vector3(i * 20, -j * 20, 12);
                    // The row is passed negated, matching the negative y placement.
                    creamSegment.GetComponent<CreamTileGroup>().init(level, i, -j, false, false);
                }
            }

            // Borders are rebuilt for the whole level only after every new group is in place.
            CreamTile.generateBorders(level);

            // Every tile now in level.edibleTiles starts a colour fade and is appended to
            // poisonCreamTiles, the list that the slice 1 collapse triggers.
            for (int i = 0; i < level.edibleTiles.Count; i++)
            {
                level.edibleTiles[i].go.GetComponent<CreamTile>().colorLerp(CreamTile.colorStart, new Color(0, 0, 0, 0), 0.0f, 0.88f);
                poisonCreamTiles.Add(level.edibleTiles[i].go.GetComponent<CreamTile>());
            }
        }

        // Slice 2 lays wafer blocks over columns xTStart+2 to 21 on rows 10 and 11, and columns
        // above 16 use type 2. Adding them to level.breakableBlocks is what lets
        // heartCoveredByWaffle shield the hearts.
        if (slice == 2)
        {
            for (int i = (xTStart + 2); i <= 21; i++)
            {
                for (int j = 10; j <= 11; j++)
                {
                    GameObject go = Instantiate(GameController.instance.getPrefab("breakable_block"));
                    go.transform.parent = level.transform;
                    go.transform.localPosition = new Vector3(i * 20, -j * 20, 10);
                    if (i > 16)
                    {
                        go.GetComponent<BreakableBlock>().setType(2);
                    }
                    level.breakableBlocks.Add(go.GetComponent<BreakableBlock>());
                }
            }
        }

        // Each decoration point emits one particle with a random upward velocity (x ±60, y
        // 80–140), kept in particles for removal at reveal frame 140.
        for (int i = 0; i < sMeshesLeaf.Length; i++)
        {
            GameObject p = Particles.getSharedInstance().addParticle(
                Particles.instance.smallLeafParticles, 0, sMeshesLeaf[i].position, null);
            particles.Add(p);
            p.GetComponent<Rigidbody2D>().velocity =
                new Vector2(Random.Range(-60f, 60f), Random.Range(80f, 140f));
        }

        for (int i = 0; i < bMeshesLeaf.Length; i++)
        {
            // Big leaves alternate between two particle variants.
            int index = i % 2;
            GameObject p = Particles.getSharedInstance().addParticle(
                Particles.instance.bigLeafParticles, index, bMeshesLeaf[i].position, null);
            particles.Add(p);
            p.GetComponent<Rigidbody2D>().velocity =
                new Vector2(Random.Range(-60f, 60f), Random.Range(80f, 140f));
        }

        for (int i = 0; i < sMeshesPetal.Length; i++)
        {
            GameObject p = Particles.getSharedInstance().addParticle(
                Particles.instance.smallPetalParticles, 0, sMeshesPetal[i].position, null);
            particles.Add(p);
            p.GetComponent<Rigidbody2D>().velocity =
                new Vector2(Random.Range(-60f, 60f), Random.Range(80f, 140f));
        }

        for (int i = 0; i < bMeshesPetal.Length; i++)
        {
            // Big petals cycle through four particle variants.
            int index = i % 4;
            GameObject p = Particles.getSharedInstance().addParticle(
                Particles.instance.bigPetalParticles, index, bMeshesPetal[i].position, null);
            particles.Add(p);
            p.GetComponent<Rigidbody2D>().velocity =
                new Vector2(Random.Range(-60f, 60f), Random.Range(80f, 140f));
        }

        GameController.instance.screenShake(3.5f, 3.5f);

        SoundManager.getInstance().playSound("crusher", 0.9f, false);

        // A reveal cancels any attack cycle in progress; a new one starts on a later step if both
        // characters are still heartless.
        attackTimer = 0;
    }

    /// <summary>
    /// Only records the slice and arms the counter; FixedUpdate runs the rest of the reveal.
    /// </summary>
    private void startRevealingSlice(int slice)
    {
        currentSlice = slice;
        revealSliceTimer = 1;
    }

    /// <summary>
    /// Hitting a heart swaps its stand to the damaged sprite and hides the heart. On slices 0 and 1
    /// a single heart starts the crumble; on slice 2, hearts 2 and 3 must both be down. Starting
    /// the crumble disables both characters' attacks.
    /// </summary>
    public void hitHeart(int index)
    {
        stands[index].GetComponent<SpriteRenderer>().sprite = standSprites[1];

        hearts[index].SetActive(false);

        if(currentSlice == 0 || currentSlice == 1)
        {
            standCrumbleTimer = 1;
        }
        else if (currentSlice == 2 && !hearts[2].activeInHierarchy && !hearts[3].activeInHierarchy)
        {
            standCrumbleTimer = 1;
        }

        if (standCrumbleTimer == 1)
        {
            groom.setAttackEnabled(false);
            bride.setAttackEnabled(false);
        }
    }

    /// <summary>
    /// Checks a hit position against the hearts the current slice exposes: heart 0 on slice 0,
    /// heart 1 on slice 1, and hearts 2 and up on slice 2. A heart covered by a wafer block is not
    /// hit.
    /// </summary>
    public void checkForHits(Vector2 pos)
    {
        for (int i = 0; i < hearts.Length; i++)
        {
            if (currentSlice == 0)
            {
                if (i != 0)
                    continue;
            }

            if (currentSlice == 1)
            {
                if (i != 1)
                    continue;
            }

            if (currentSlice == 2)
            {
                if (i < 2)
                    continue;
            }

            // A hit counts within 40 units of the heart, and only on the hearts that belong to the
            // current slice and are still up.
            if (hearts[i].activeInHierarchy && new Vector2(
                hearts[i].transform.position.x - pos.x,
                hearts[i].transform.position.y - pos.y).magnitude < 40)
            {
                if (!heartCoveredByWaffle(i))
                {
                    hitHeart(i);
                }
            }
        }
    }

    /// <summary>
    /// A heart is covered when any block in the level, offset half a tile (+10 x, −10 y), lies
    /// within 15 units of it. For example, a block at (100, −200) gives (110, −210), and a heart at
    /// (118, −210) is 8 away, so it is covered.
    /// </summary>
    public bool heartCoveredByWaffle(int indexHeart)
    {
        for (int i = 0; i < level.breakableBlocks.Count; i++)
        {
            if (new Vector2(level.breakableBlocks[i].transform.position.x + 10 - hearts[indexHeart].transform.position.x,
                            level.breakableBlocks[i].transform.position.y - 10 - hearts[indexHeart].transform.position.y).sqrMagnitude < 15 * 15)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Kills the dog if any body part overlaps the falling slice's rectangle. Slice 0 uses 160 by
    /// 40 at +20 x from the cake's starting x and +40 y above its current y; slice 1 uses 120 by 40
    /// at +40 x and +80 y. Slice 2 never checks.
    /// </summary>
    void collisionWithDog()
    {
        Vector2 collisionPoint = Vector2.zero;

        DogController dc = GameController.instance.dog;

        if (dc == null)
        {
            return;
        }

        if (currentSlice == 2)
        {
            return;
        }

        float yStart = transform.position.y + 40;
        // This local xStart shadows the field, so the field is read through this.
        float xStart = this.level.transform.position.x + this.xStart +20;

        float width = 160;
        float height = 40;

        if (currentSlice == 1)
        {
            xStart = this.level.transform.position.x + this.xStart + 40;
            yStart = transform.position.y + 80;

            width = 120;
            height = 40;
        }

        for (int i = 0; i < dc.bodyParts.Count; i++)
        {
            Rect r = new Rect(xStart, yStart,
                width, height);
            if (dc.bodyParts[i].collisionWithRectangle(r, ref collisionPoint))
            {
                dc.die(collisionPoint);
            }
        }
    }


}
