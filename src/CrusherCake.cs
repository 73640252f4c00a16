using System;
using UnityEngine;

/// <summary>
/// Crusher that cycles open, closing, closed, opening and back to open on timers, and kills the dog
/// on contact with its rectangle. Coordinates are 20 units per tile, with y growing downward.
/// </summary>
public class CrusherCake : MonoBehaviour
{
  public Level level;
  public int xT;
  public int yT;
  public int widthT;
  public int heightT;
  public GameObject insideSprite;
  public CrusherCake.TYPE type;
  private float distCollideY;
  private int openTimer = 1;
  private int closingTimer;
  private int closedTimer;
  private int openingTimer;
  private CrusherCake topPart;
  private float speed;
  /// <summary>
  /// Squash and stretch frames in percent, played one per step during timer values 2 to 6.
  /// </summary>
  private Vector2[] scales = new Vector2[5]
  {
    new Vector2(110f, 100f),
    new Vector2(105f, 105f),
    new Vector2(103f, 108f),
    new Vector2(100f, 103f),
    new Vector2(100f, 100f)
  };
  private bool levelIsBuilding = true;

  private void Start()
  {
  }

  public void init(Level _level, int _xT, int _yT)
  {
    this.level = _level;
    this.xT = _xT;
    this.yT = _yT;
    this.level.setTile(this.xT, this.yT, false, false, false, this.gameObject, "default");
    this.transform.position = this.transform.position + new Vector3((float) this.widthT * 20f / 2f, 0.0f, 0.0f);
  }

  public void setTiming(float t)
  {
    // t is in seconds of 100 steps each. Since openTimer runs up to 140, a larger t shortens or
    // skips the first open wait.
    this.openTimer = (int) ((double) t * 100.0);
  }

  private void setScale(int scaleIndex, bool pivotTop)
  {
    Vector3 vector3 = new Vector3(this.scales[scaleIndex].x / 100f, this.scales[scaleIndex].y / 100f, 1f);
    this.insideSprite.transform.localScale = vector3;
    float num = (float) this.heightT * 20f;
    float y = num * vector3.y;
    if (this.type == CrusherCake.TYPE.TOP && !pivotTop)
      this.insideSprite.transform.localPosition = new Vector3(0.0f, y - num, 0.0f);
    if (this.type != CrusherCake.TYPE.BOTTOM && this.type != CrusherCake.TYPE.SINGLE || pivotTop)
      return;
    this.insideSprite.transform.localPosition = new Vector3(0.0f, y - num, 0.0f);
  }

  private void FixedUpdate()
  {
    // Waits until the level has finished building, so setLimits can see the crushers on the
    // opposite side.
    if (GameController.instance.frozen || this.level.building)
      return;
    if (!this.level.building && this.levelIsBuilding)
    {
      this.levelIsBuilding = false;
      this.setLimits();
    }
    if (this.openTimer > 0)
    {
      // Example: openTimer 2 uses scales[0], and 6 uses scales[4].
      if (this.openTimer - 2 >= 0 && this.openTimer - 2 <= 4)
        this.setScale(this.openTimer - 2, this.type == CrusherCake.TYPE.TOP);
      ++this.openTimer;
      if (this.openTimer >= 140)
      {
        this.openTimer = 0;
        this.closingTimer = 1;
        this.speed = 4f;
      }
    }
    if (this.closingTimer > 0)
    {
      ++this.closingTimer;
      // A positive distance moves this piece up toward its partner; otherwise it moves down onto
      // the floor below.
      if ((double) this.distCollideY > 0.0)
      {
        this.transform.Translate(new Vector3(0.0f, this.speed, 0.0f));
        if ((double) this.transform.position.y + (double) this.yT * 20.0 > (double) this.distCollideY)
        {
          // Snaps to the meeting point, and the sound plays only for crushers in the current
          // level.
          this.transform.position = new Vector3(this.transform.position.x, (float) (-this.yT * 20) + this.distCollideY + 1f, this.transform.position.z);
          this.closingTimer = 0;
          this.closedTimer = 1;
          this.speed = 2f;
          if (this.transform.parent.GetComponent<Level>() == GameController.getCurrentLevel())
            SoundManager.getInstance().playSound("crusher", 1f);
        }
      }
      else
      {
        this.transform.Translate(new Vector3(0.0f, -this.speed, 0.0f));
        if ((double) this.transform.position.y + (double) this.yT * 20.0 < (double) this.distCollideY)
        {
          this.transform.position = new Vector3(this.transform.position.x, (float) (-this.yT * 20) + this.distCollideY, this.transform.position.z);
          this.closingTimer = 0;
          this.closedTimer = 1;
          this.speed = 2f;
        }
      }
      this.speed += 0.25f;
      if ((double) this.speed > 7.0)
        this.speed = 7f;
    }
    if (this.closedTimer > 0)
    {
      if (this.closedTimer - 2 >= 0 && this.closedTimer - 2 <= 4)
        this.setScale(this.closedTimer - 2, this.type == CrusherCake.TYPE.BOTTOM || this.type == CrusherCake.TYPE.SINGLE);
      ++this.closedTimer;
      // Stays closed for 113 steps. Splat particles, three tiles wide and centred, are spawned
      // only by the BOTTOM piece.
      if (this.closedTimer == 115)
      {
        this.closedTimer = 0;
        this.openingTimer = 1;
        if (this.type == CrusherCake.TYPE.BOTTOM)
        {
          for (int graphicToLoad = 0; graphicToLoad < 3; ++graphicToLoad)
          {
            Vector3 position = new Vector3((float) this.xT * 20f + (float) this.widthT * 20f / 2f + (float) (graphicToLoad - 1) * 20f + this.level.gameObject.transform.position.x, (float) -this.yT * 20f + this.distCollideY, 9f);
            GameObject gameObject = Particles.getSharedInstance().addParticle(Particles.getSharedInstance().crusherSplatParticles, graphicToLoad, position, this.level.gameObject.transform);
            if ((UnityEngine.Object) gameObject != (UnityEngine.Object) null)
              gameObject.GetComponent<AnimatedParticle>().reset();
          }
        }
      }
    }
    if (this.openingTimer > 0)
    {
      // Moves down 1 unit to undo the +1 offset added when it met its partner.
      if (this.openingTimer == 1 && this.type == CrusherCake.TYPE.BOTTOM)
        this.transform.Translate(new Vector3(0.0f, -1f, 0.0f));
      if (this.openingTimer == 6 && this.type == CrusherCake.TYPE.BOTTOM && this.transform.parent.GetComponent<Level>() == GameController.getCurrentLevel())
      {
        for (int index = 0; index < 4; ++index)
        {
          GameObject g = Particles.getSharedInstance().addParticle(Particles.getSharedInstance().globuleParticles, UnityEngine.Random.Range(0, 3), new Vector3(this.transform.position.x + UnityEngine.Random.Range(-20f, 20f), (float) -this.yT * 20f + this.distCollideY, 0.0f), this.level.gameObject.transform);
          if ((UnityEngine.Object) g != (UnityEngine.Object) null)
          {
            g.GetComponent<Rigidbody2D>().velocity = new Vector2(UnityEngine.Random.Range(-80f, 80f), UnityEngine.Random.Range(0.0f, 150f));
            g.GetComponent<AnimatedParticle>().reset(new Color(0.47f, 0.09f, 0.07f, 1f), 0.895f);
          }
        }
        SoundManager.getInstance().playSound("crusher splat", 0.75f);
      }
      ++this.openingTimer;
      if ((double) this.distCollideY > 0.0)
      {
        this.transform.Translate(new Vector3(0.0f, -this.speed, 0.0f));
        if ((double) this.transform.position.y <= (double) (-this.yT * 20))
        {
          this.transform.position = new Vector3(this.transform.position.x, (float) (-this.yT * 20), this.transform.position.z);
          this.openingTimer = 0;
          this.openTimer = 1;
        }
      }
      else
      {
        this.transform.Translate(new Vector3(0.0f, this.speed, 0.0f));
        if ((double) this.transform.position.y > (double) (-this.yT * 20))
        {
          this.transform.position = new Vector3(this.transform.position.x, (float) (-this.yT * 20), this.transform.position.z);
          this.openingTimer = 0;
          this.openTimer = 1;
        }
      }
      this.speed += 0.12f;
      if ((double) this.speed > 4.0)
        this.speed = 4f;
    }
    this.collisionWithDog();
  }

  private void onOpen()
  {
  }

  private void onClosed()
  {
  }

  /// <summary>
  /// Scans up to 100 tiles for the opposing crusher, or for SINGLE the first filled tile above. The
  /// result is the travel distance in world units.
  /// </summary>
  private void setLimits()
  {
    if (this.type == CrusherCake.TYPE.BOTTOM)
    {
      int index1 = this.xT;
      int index2 = this.yT;
      int num = 0;
      do
      {
        ++num;
        --index2;
      }
      while (num < 100 && (this.level.getTile(index1, index2) == null || this.level.getTile(index1, index2).go == (UnityEngine.Object) null || this.level.getTile(index1, index2).go.GetComponent<CrusherCake>() == (UnityEngine.Object) null));
      // Each half closes half the gap. Example: yT 10, partner found at 4, height 2 gives
      // (10-4-2)*20/2 = 40.
      this.distCollideY = (float) (this.yT - index2 - this.heightT) * 20f / 2f;
      // The loop ends after 100 tries even if nothing is found, and then the tile here may be
      // null.
      this.topPart = this.level.getTile(this.xT, index2).go.GetComponent<CrusherCake>();
    }
    else if (this.type == CrusherCake.TYPE.TOP)
    {
      int index1 = this.xT;
      int index2 = this.yT + this.heightT - 1;
      int num = 0;
      do
      {
        ++num;
        ++index2;
      }
      while (num < 100 && (this.level.getTile(index1, index2) == null || this.level.getTile(index1, index2).go == (UnityEngine.Object) null || this.level.getTile(index1, index2).go.GetComponent<CrusherCake>() == (UnityEngine.Object) null));
      this.distCollideY = (float) (this.yT - index2 + this.heightT) * 20f / 2f;
    }
    else
    {
      if (this.type != CrusherCake.TYPE.SINGLE)
        return;
      int index1 = this.xT;
      int index2 = this.yT;
      int num = 0;
      do
      {
        ++num;
        --index2;
      }
      while (num < 100 && this.level.getTile(index1, index2) == null);
      this.distCollideY = (float) (this.yT - index2 - 1) * 20f;
    }
  }

  private void collisionWithDog()
  {
    Vector2 collisionPosition = Vector2.zero;
    DogController dog = GameController.instance.dog;
    if ((UnityEngine.Object) dog == (UnityEngine.Object) null)
      return;
    for (int index = 0; index < dog.bodyParts.Count; ++index)
    {
      // The rectangle is centred on x because init shifted the crusher by half its width.
      Rect rect = new Rect(this.transform.position.x - (float) this.widthT * 20f / 2f, this.transform.position.y, (float) this.widthT * 20f, (float) this.heightT * 20f);
      if (dog.bodyParts[index].collisionWithRectangle(rect, ref collisionPosition))
        dog.die(collisionPosition, false);
    }
  }

  public enum TYPE
  {
    SINGLE,
    TOP,
    BOTTOM,
  }
}
