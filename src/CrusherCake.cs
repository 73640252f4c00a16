/*
 * Runs a crusher block through a repeating cycle of open, closing, closed and opening phases, each
 * counted by its own timer in FixedUpdate with at most one nonzero. On the first step after the
 * level finishes building, setLimits works out the travel: a TOP and BOTTOM pair each cover half
 * the gap between them, while a SINGLE block rises to the nearest tile above. A squash-and-stretch
 * scale plays as the open and closed phases begin, and every active step tests the block against
 * the dog.
 */
using System;
using UnityEngine;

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
  /// <summary>
  /// openTimer starts at 1, so the cycle begins in the open phase.
  /// </summary>
  private int openTimer = 1;
  private int closingTimer;
  private int closedTimer;
  private int openingTimer;
  private CrusherCake topPart;
  private float speed;
  /// <summary>
  /// Scale frames in percent, played one per step while a phase timer goes from 2 to 6; the last
  /// frame restores normal size.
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

  /// <summary>
  /// Only the cell (xT, yT) is registered, and that is the cell setLimits looks for. The block
  /// shifts right by half its width, so transform x is its centre.
  /// </summary>
  public void init(Level _level, int _xT, int _yT)
  {
    this.level = _level;
    this.xT = _xT;
    this.yT = _yT;
    this.level.setTile(this.xT, this.yT, false, false, false, this.gameObject, "default");
    this.transform.position = this.transform.position + new Vector3(this.widthT * Tile.TILE_RESOLUTION / 2f, 0.0f, 0.0f);
  }

  /// <summary>
  /// The open phase ends when the count reaches 140: t = 0.5 starts it at 50, so the first close
  /// begins after 90 steps. A t below 0.01 leaves every timer at zero, and the block never moves.
  /// </summary>
  public void setTiming(float t)
  {
    this.openTimer = (int) (t * 100.0);
  }

  /// <summary>
  /// When pivotTop is false, the inside sprite is moved up by scaledHeight − height; a y scale of
  /// 1.08 shifts it by 0.08 × height. When pivotTop is true, its position is left as it was.
  /// </summary>
  private void setScale(int scaleIndex, bool pivotTop)
  {
    Vector3 scale = new Vector3(this.scales[scaleIndex].x / 100f, this.scales[scaleIndex].y / 100f, 1f);
    this.insideSprite.transform.localScale = scale;
    float height = this.heightT * Tile.TILE_RESOLUTION;
    float scaledHeight = height * scale.y;
    if (this.type == CrusherCake.TYPE.TOP && !pivotTop)
      this.insideSprite.transform.localPosition = new Vector3(0.0f, scaledHeight - height, 0.0f);
    if (this.type != CrusherCake.TYPE.BOTTOM && this.type != CrusherCake.TYPE.SINGLE || pivotTop)
      return;
    this.insideSprite.transform.localPosition = new Vector3(0.0f, scaledHeight - height, 0.0f);
  }

  private void FixedUpdate()
  {
    if (GameController.instance.frozen || this.level.building)
      return;
    // setLimits needs the partner and ceiling tiles, so it runs once, on the first step after
    // building ends.
    if (!this.level.building && this.levelIsBuilding)
    {
      this.levelIsBuilding = false;
      this.setLimits();
    }
    if (this.openTimer > 0)
    {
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
    // Rest height is −yT × 20, so position.y + yT × 20 is the offset from rest. The block rises
    // when distCollideY is positive and falls otherwise, snapping to distCollideY (plus 1 when
    // rising) once it passes. Speed grows by 0.25 a step from 4 up to 7.
    if (this.closingTimer > 0)
    {
      ++this.closingTimer;
      if (this.distCollideY > 0.0)
      {
        this.transform.Translate(new Vector3(0.0f, this.speed, 0.0f));
        if (this.transform.position.y + this.yT * 20.0 > this.distCollideY)
        {
          this.transform.position = new Vector3(this.transform.position.x, (-this.yT * 20) + this.distCollideY + 1f, this.transform.position.z);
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
        if (this.transform.position.y + this.yT * 20.0 < this.distCollideY)
        {
          this.transform.position = new Vector3(this.transform.position.x, (-this.yT * 20) + this.distCollideY, this.transform.position.z);
          this.closingTimer = 0;
          this.closedTimer = 1;
          this.speed = 2f;
        }
      }
      this.speed += 0.25f;
      if (this.speed > 7.0)
        this.speed = 7f;
    }
    if (this.closedTimer > 0)
    {
      if (this.closedTimer - 2 >= 0 && this.closedTimer - 2 <= 4)
        this.setScale(this.closedTimer - 2, this.type == CrusherCake.TYPE.BOTTOM || this.type == CrusherCake.TYPE.SINGLE);
      ++this.closedTimer;
      // After 115, BOTTOM blocks spread three splats a tile apart at the contact height.
      if (this.closedTimer == 115)
      {
        this.closedTimer = 0;
        this.openingTimer = 1;
        if (this.type == CrusherCake.TYPE.BOTTOM)
        {
          for (int graphicToLoad = 0; graphicToLoad < 3; ++graphicToLoad)
          {
            Vector3 position = new Vector3(this.xT * Tile.TILE_RESOLUTION + this.widthT * Tile.TILE_RESOLUTION / 2f + (graphicToLoad - 1) * Tile.TILE_RESOLUTION + this.level.gameObject.transform.position.x, -this.yT * Tile.TILE_RESOLUTION + this.distCollideY, 9f);
            GameObject splat = Particles.getSharedInstance().addParticle(Particles.getSharedInstance().crusherSplatParticles, graphicToLoad, position, this.level.gameObject.transform);
            if (splat != null)
              splat.GetComponent<AnimatedParticle>().reset();
          }
        }
      }
    }
    if (this.openingTimer > 0)
    {
      // A BOTTOM block takes back the extra unit added when it snapped closed.
      if (this.openingTimer == 1 && this.type == CrusherCake.TYPE.BOTTOM)
        this.transform.Translate(new Vector3(0.0f, -1f, 0.0f));
      if (this.openingTimer == 6 && this.type == CrusherCake.TYPE.BOTTOM && this.transform.parent.GetComponent<Level>() == GameController.getCurrentLevel())
      {
        for (int index = 0; index < 4; ++index)
        {
          GameObject globule = Particles.getSharedInstance().addParticle(Particles.getSharedInstance().globuleParticles, UnityEngine.Random.Range(0, 3), new Vector3(this.transform.position.x + UnityEngine.Random.Range(-20f, 20f), -this.yT * Tile.TILE_RESOLUTION + this.distCollideY, 0.0f), this.level.gameObject.transform);
          if (globule != null)
          {
            globule.GetComponent<Rigidbody2D>().velocity = new Vector2(UnityEngine.Random.Range(-80f, 80f), UnityEngine.Random.Range(0.0f, 150f));
            globule.GetComponent<AnimatedParticle>().reset(new Color(0.47f, 0.09f, 0.07f, 1f), 0.895f);
          }
        }
        SoundManager.getInstance().playSound("crusher splat", 0.75f);
      }
      // The block returns from speed 2, growing by 0.12 a step up to 4, then snaps to rest and
      // restarts the open phase.
      ++this.openingTimer;
      if (this.distCollideY > 0.0)
      {
        this.transform.Translate(new Vector3(0.0f, -this.speed, 0.0f));
        if (this.transform.position.y <= -this.yT * 20)
        {
          this.transform.position = new Vector3(this.transform.position.x, -this.yT * 20, this.transform.position.z);
          this.openingTimer = 0;
          this.openTimer = 1;
        }
      }
      else
      {
        this.transform.Translate(new Vector3(0.0f, this.speed, 0.0f));
        if (this.transform.position.y > -this.yT * 20)
        {
          this.transform.position = new Vector3(this.transform.position.x, -this.yT * 20, this.transform.position.z);
          this.openingTimer = 0;
          this.openTimer = 1;
        }
      }
      this.speed += 0.12f;
      if (this.speed > 4.0)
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
  /// Searches at most 100 rows. With TR = Tile.TILE_RESOLUTION, take TOP at yT 2 and BOTTOM at yT
  /// 8, both heightT 2: BOTTOM gets (8 − 2 − 2) × TR / 2 = 2 TR up, and TOP gets (2 − 8 + 2) × TR /
  /// 2 = −2 TR, so they meet.
  /// </summary>
  private void setLimits()
  {
    if (this.type == CrusherCake.TYPE.BOTTOM)
    {
      int partnerY = this.yT;
      int tries = 0;
      do
      {
        ++tries;
        --partnerY;
      }
      while (tries < 100 && (this.level.getTile(this.xT, partnerY) == null || this.level.getTile(this.xT, partnerY).go == null || this.level.getTile(this.xT, partnerY).go.GetComponent<CrusherCake>() == null));
      this.distCollideY = (this.yT - partnerY - this.heightT) * Tile.TILE_RESOLUTION / 2f;
      this.topPart = this.level.getTile(this.xT, partnerY).go.GetComponent<CrusherCake>();
    }
    else if (this.type == CrusherCake.TYPE.TOP)
    {
      int partnerY = this.yT + this.heightT - 1;
      int tries = 0;
      do
      {
        ++tries;
        ++partnerY;
      }
      while (tries < 100 && (this.level.getTile(this.xT, partnerY) == null || this.level.getTile(this.xT, partnerY).go == null || this.level.getTile(this.xT, partnerY).go.GetComponent<CrusherCake>() == null));
      this.distCollideY = (this.yT - partnerY + this.heightT) * Tile.TILE_RESOLUTION / 2f;
    }
    else
    {
      if (this.type != CrusherCake.TYPE.SINGLE)
        return;
      // A SINGLE block at yT 8 with the nearest tile at 3 gets (8 − 3 − 1) × TR = 4 TR.
      int ceilingY = this.yT;
      int tries = 0;
      do
      {
        ++tries;
        --ceilingY;
      }
      while (tries < 100 && this.level.getTile(this.xT, ceilingY) == null);
      this.distCollideY = (this.yT - ceilingY - 1) * Tile.TILE_RESOLUTION;
    }
  }

  /// <summary>
  /// Kills the dog when any body part touches the block's rectangle, whatever the phase.
  /// </summary>
  private void collisionWithDog()
  {
    Vector2 collisionPosition = Vector2.zero;
    DogController dog = GameController.instance.dog;
    if (dog == null)
      return;
    for (int index = 0; index < dog.bodyParts.Count; ++index)
    {
      Rect rect = new Rect(this.transform.position.x - this.widthT * Tile.TILE_RESOLUTION / 2f, this.transform.position.y, this.widthT * Tile.TILE_RESOLUTION, this.heightT * Tile.TILE_RESOLUTION);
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
