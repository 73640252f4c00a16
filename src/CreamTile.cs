/*
 * Builds and maintains a field of edible cream cells on the level's edibleTileMap grid. A cell
 * with borderType 0 holds a cream tile, and a cell with a positive borderType holds a border piece
 * created around cream. init registers a tile in both the map and level.edibleTiles, and the
 * static generateBorders then places borders for every tile. Entering a tile marks it eaten; its
 * next FixedUpdate removes it, clears the borders beside it, sprays particles and rebuilds borders
 * for nearby cream. Poisoned tiles also carry a tint that is pushed to their borders.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CreamTile : Tile
{
  /// <summary>
  /// Zero until onEnter marks the tile eaten by setting it to 1; FixedUpdate removes the tile on
  /// the first step it sees a positive value.
  /// </summary>
  private int eatTimer;
  private Level.EDIBLE_TILE edibleTile;
  /// <summary>
  /// These colours are on a 0–255 scale rather than Unity's 0–1; colorLerp divides by 255 before
  /// applying them.
  /// </summary>
  public static Color colorStart = new Color(213f, 233f, 157f);
  public static Color colorEnd = new Color(255f, 195f, 178f);
  public static Color colorAttack = new Color(255f, 80f, 80f);
  private SpriteRenderer sr;
  private int animTimer;
  public Sprite[] variationAnimSprites;
  public Sprite[] faceTerrifiedSprites;
  public Sprite[] faceAngrySprites;
  private bool hasFaceAnimation;
  public Level level;
  public bool isPoisoned;
  /// <summary>
  /// Last tint applied by colorTileAndBorders; removeTile reuses it to colour globules from
  /// poisoned tiles.
  /// </summary>
  public Color currentColor;

  /// <summary>
  /// Runs the instance generateBorders(true) for every entry in level.edibleTiles, so plain ends
  /// get the first-creation piece (type 4); each entry's go is expected to carry a CreamTile.
  /// </summary>
  public static void generateBorders(Level level)
  {
    for (int index = 0; index < level.edibleTiles.Count; ++index)
      level.edibleTiles[index].go.GetComponent<CreamTile>().generateBorders(true);
  }

  /// <summary>
  /// Registers the tile at edible-grid cell (xT, yT) in both edibleTileMap and level.edibleTiles,
  /// then parents it to the level at 10 units per cell with y growing down the grid. Poisoned tiles
  /// are counted toward totalPoisonedTiles, get the shared tint material, and are set to colorStart
  /// by colorLerp with l = 0.
  /// </summary>
  public void init(int xT, int yT, Level l, bool poison, bool hasFaceAnim)
  {
    this.level = l;
    this.isPoisoned = poison;
    this.hasFaceAnimation = hasFaceAnim;
    this.sr = this.GetComponent<SpriteRenderer>();
    if (poison)
      ++this.level.totalPoisonedTiles;
    l.edibleTileMap[xT, yT] = new Level.EDIBLE_TILE()
    {
      xT = xT,
      yT = yT
    };
    this.level.edibleTiles.Add(l.edibleTileMap[xT, yT]);
    this.edibleTile = l.edibleTileMap[xT, yT];
    this.transform.parent = this.level.transform;
    this.transform.localPosition = new Vector3(xT * 10, -(yT * 10), 12f);
    l.edibleTileMap[xT, yT].go = this.gameObject;
    if (!this.isPoisoned)
      return;
    this.GetComponent<SpriteRenderer>().sharedMaterial = GameController.instance.customTintMaterial;
    this.colorLerp(CreamTile.colorStart, new Color(0.0f, 0.0f, 0.0f, 0.0f), 0.0f, 0.88f);
  }

  public void setTileAnim(Sprite[] animSprites)
  {
    this.variationAnimSprites = animSprites;
  }

  /// <summary>
  /// Rebuilds borders only for a cream tile at (xET, yET); empty cells and border pieces are
  /// skipped. The map is indexed directly, so the coordinates must lie within it.
  /// </summary>
  private static void generateBordersAtTilePosition(
    int xET,
    int yET,
    Level level,
    bool firstCreate = true)
  {
    if (level.edibleTileMap[xET, yET] == null || level.edibleTileMap[xET, yET].borderType != 0)
      return;
    level.edibleTileMap[xET, yET].go.GetComponent<CreamTile>().generateBorders(firstCreate);
  }

  /// <summary>
  /// Builds an 8-bit mask of neighbouring cells holding cream (border pieces don't count) and
  /// creates border pieces in the empty orthogonal cells. All eight neighbours are read without
  /// bounds checks, so a tile must not sit on the map's outer ring. Example: only a top-right
  /// neighbour gives mask 4, so left gets a type 4 (or 3) piece at 0°, right a type 2 at 90°, top a
  /// type 2 at -90° and bottom a type 4 (or 3) at 90°.
  /// </summary>
  private void generateBorders(bool firstCreate = true)
  {
    int xT = this.edibleTile.xT;
    int yT = this.edibleTile.yT;
    int neighbourMask = 0;
    if (this.level.edibleTileMap[xT - 1, yT - 1] != null && this.level.edibleTileMap[xT - 1, yT - 1].borderType == 0)
      neighbourMask |= TOP_LEFT;
    if (this.level.edibleTileMap[xT, yT - 1] != null && this.level.edibleTileMap[xT, yT - 1].borderType == 0)
      neighbourMask |= TOP;
    if (this.level.edibleTileMap[xT + 1, yT - 1] != null && this.level.edibleTileMap[xT + 1, yT - 1].borderType == 0)
      neighbourMask |= TOP_RIGHT;
    if (this.level.edibleTileMap[xT - 1, yT] != null && this.level.edibleTileMap[xT - 1, yT].borderType == 0)
      neighbourMask |= LEFT;
    if (this.level.edibleTileMap[xT + 1, yT] != null && this.level.edibleTileMap[xT + 1, yT].borderType == 0)
      neighbourMask |= RIGHT;
    if (this.level.edibleTileMap[xT - 1, yT + 1] != null && this.level.edibleTileMap[xT - 1, yT + 1].borderType == 0)
      neighbourMask |= BOTTOM_LEFT;
    if (this.level.edibleTileMap[xT, yT + 1] != null && this.level.edibleTileMap[xT, yT + 1].borderType == 0)
      neighbourMask |= BOTTOM;
    if (this.level.edibleTileMap[xT + 1, yT + 1] != null && this.level.edibleTileMap[xT + 1, yT + 1].borderType == 0)
      neighbourMask |= BOTTOM_RIGHT;
    // Example: cream above-left and below-left but none to the left gives mask 1|32 = 33, so the
    // first rule puts a type 1 piece on the left.
    // Type 1 fills a side gap bridged by cream on both diagonals on that side.
    if ((LEFT & neighbourMask) == 0 && (BOTTOM_LEFT & neighbourMask) != 0 && (TOP_LEFT & neighbourMask) != 0)
      CreamBorderTile.create(this, xT - 1, yT, 1, 0, this.level);
    if ((RIGHT & neighbourMask) == 0 && (BOTTOM_RIGHT & neighbourMask) != 0 && (TOP_RIGHT & neighbourMask) != 0)
      CreamBorderTile.create(this, xT + 1, yT, 1, 180, this.level);
    if ((TOP & neighbourMask) == 0 && (TOP_LEFT & neighbourMask) != 0 && (TOP_RIGHT & neighbourMask) != 0)
      CreamBorderTile.create(this, xT, yT - 1, 1, -90, this.level);
    if ((BOTTOM & neighbourMask) == 0 && (BOTTOM_LEFT & neighbourMask) != 0 && (BOTTOM_RIGHT & neighbourMask) != 0)
      CreamBorderTile.create(this, xT, yT + 1, 1, 90, this.level);
    // For each empty side, a diagonal with cream on that side yields a type 2 piece, rotated by
    // which diagonal it is; otherwise a plain end is used: type 4 on the initial pass and type 3
    // when rebuilding after a tile is eaten.
    if ((LEFT & neighbourMask) == 0)
    {
      if ((BOTTOM_LEFT & neighbourMask) != 0)
        CreamBorderTile.create(this, xT - 1, yT, 2, -90, this.level);
      else if ((TOP_LEFT & neighbourMask) != 0)
        CreamBorderTile.create(this, xT - 1, yT, 2, 0, this.level);
      else if (firstCreate)
        CreamBorderTile.create(this, xT - 1, yT, 4, 0, this.level);
      else
        CreamBorderTile.create(this, xT - 1, yT, 3, 0, this.level);
    }
    if ((RIGHT & neighbourMask) == 0)
    {
      if ((BOTTOM_RIGHT & neighbourMask) != 0)
        CreamBorderTile.create(this, xT + 1, yT, 2, 180, this.level);
      else if ((TOP_RIGHT & neighbourMask) != 0)
        CreamBorderTile.create(this, xT + 1, yT, 2, 90, this.level);
      else if (firstCreate)
        CreamBorderTile.create(this, xT + 1, yT, 4, 180, this.level);
      else
        CreamBorderTile.create(this, xT + 1, yT, 3, 180, this.level);
    }
    if ((TOP & neighbourMask) == 0)
    {
      if ((TOP_RIGHT & neighbourMask) != 0)
        CreamBorderTile.create(this, xT, yT - 1, 2, -90, this.level);
      else if ((TOP_LEFT & neighbourMask) != 0)
        CreamBorderTile.create(this, xT, yT - 1, 2, 180, this.level);
      else if (firstCreate)
        CreamBorderTile.create(this, xT, yT - 1, 4, -90, this.level);
      else
        CreamBorderTile.create(this, xT, yT - 1, 3, -90, this.level);
    }
    if ((BOTTOM & neighbourMask) != 0)
      return;
    if ((BOTTOM_RIGHT & neighbourMask) != 0)
      CreamBorderTile.create(this, xT, yT + 1, 2, 0, this.level);
    else if ((BOTTOM_LEFT & neighbourMask) != 0)
      CreamBorderTile.create(this, xT, yT + 1, 2, 90, this.level);
    else if (firstCreate)
      CreamBorderTile.create(this, xT, yT + 1, 4, 90, this.level);
    else
      CreamBorderTile.create(this, xT, yT + 1, 3, 90, this.level);
  }

  /// <summary>
  /// True from the first onEnter on; nothing here resets eatTimer, so it stays true after removal.
  /// </summary>
  public bool isEaten()
  {
    return this.eatTimer > 0;
  }

  /// <summary>
  /// Only the first entry has an effect. It lowers the tile's priority, slows the dog and plays the
  /// eat sound, while removal waits for the next FixedUpdate. A poisoned tile is counted as eaten,
  /// and on level index 26 the achievement is reported once that count reaches totalPoisonedTiles.
  /// </summary>
  public override void onEnter()
  {
    if (this.eatTimer != 0)
      return;
    this.eatTimer = 1;
    this.properties.priority = -1;
    GameController.instance.dog.slowDownInCream();
    int num = UnityEngine.Random.Range(0, 4);
    SoundManager.getInstance().playSound("cream eat 1", 0.8f);
    if (!this.isPoisoned)
      return;
    ++this.level.eatenPoisonedTiles;
    if (GameController.currentLevelIndex == 26 && this.level.eatenPoisonedTiles >= this.level.totalPoisonedTiles)
      Achievements.report(Achievements.ACHIEVEMENTS.SS_DD_EAT_ALL_POISON_CREAM_IN_SPECIFIC_LEVEL);
    if (!this.hasFaceAnimation)
      return;
    // Scans every cream face, not only one containing this tile, and reports for the first face
    // whose tiles all have a nonzero eatTimer.
    for (int faceIndex = 0; faceIndex < this.level.creamFaces.Count; ++faceIndex)
    {
      bool allEaten = true;
      for (int tileIndex = 0; tileIndex < this.level.creamFaces[faceIndex].creamTiles.Length; ++tileIndex)
      {
        if (this.level.creamFaces[faceIndex].creamTiles[tileIndex].eatTimer == 0)
          allEaten = false;
      }
      if (allEaten)
      {
        Achievements.report(Achievements.ACHIEVEMENTS.SS_DD_EAT_POISON_CREAM_FACE);
        break;
      }
    }
  }

  /// <summary>
  /// Deactivates and unmaps the border pieces in the four orthogonal cells, where all of this
  /// tile's borders sit. Those pieces can also belong to other cream tiles, which is why
  /// FixedUpdate rebuilds borders around the hole afterwards.
  /// </summary>
  private void removeTile(int xT, int yT)
  {
    if (this.level.edibleTileMap[xT, yT - 1] != null && this.level.edibleTileMap[xT, yT - 1].borderType > 0)
    {
      this.level.edibleTileMap[xT, yT - 1].go.SetActive(false);
      this.level.edibleTileMap[xT, yT - 1] = null;
    }
    if (this.level.edibleTileMap[xT - 1, yT] != null && this.level.edibleTileMap[xT - 1, yT].borderType > 0)
    {
      this.level.edibleTileMap[xT - 1, yT].go.SetActive(false);
      this.level.edibleTileMap[xT - 1, yT] = null;
    }
    if (this.level.edibleTileMap[xT + 1, yT] != null && this.level.edibleTileMap[xT + 1, yT].borderType > 0)
    {
      this.level.edibleTileMap[xT + 1, yT].go.SetActive(false);
      this.level.edibleTileMap[xT + 1, yT] = null;
    }
    if (this.level.edibleTileMap[xT, yT + 1] != null && this.level.edibleTileMap[xT, yT + 1].borderType > 0)
    {
      this.level.edibleTileMap[xT, yT + 1].go.SetActive(false);
      this.level.edibleTileMap[xT, yT + 1] = null;
    }
    // Spawns 2 or 3 globules, since the int Range excludes its maximum, from the cell centre half
    // a 10-unit cell in.
    int globuleCount = UnityEngine.Random.Range(2, 4);
    for (int index = 0; index < globuleCount; ++index)
    {
      int graphicToLoad = UnityEngine.Random.Range(0, 2);
      GameObject g = Particles.getSharedInstance().addParticle(Particles.getSharedInstance().globuleParticles, graphicToLoad, this.transform.position + new Vector3(5f, -5f, -2f), this.level.gameObject.transform);
      if (g != null)
      {
        g.GetComponent<Rigidbody2D>().velocity = new Vector2(UnityEngine.Random.Range(-120f, 120f), UnityEngine.Random.Range(-120f, 220f));
        if (this.isPoisoned)
          g.GetComponent<AnimatedParticle>().reset(this.currentColor, 0.8f);
        else
          g.GetComponent<AnimatedParticle>().reset(new Color(1f, 0.788f, 0.349f, 1f), 0.8f);
        g.GetComponent<SpriteRenderer>().sortingLayerName = "pipes";
      }
    }
    // Starts the level's cream warning timer when a poisoned tile is eaten, at least one cream
    // tile remains, and the timer isn't already running.
    for (int index = 0; index < this.level.edibleTiles.Count; ++index)
    {
      if (this.isPoisoned && this.level.edibleTiles[index].borderType == 0 && this.level.creamWarningTimer == 0)
        this.level.creamWarningTimer = 1;
    }
  }

  private void FixedUpdate()
  {
    // Frames advance every 4 steps: with 3 sprites, animTimer 13 gives 13 / 4 = 3, and 3 % 3 = 0.
    // Face tiles show angry frames when poisoned, terrified frames while the first cream face is
    // upset, and normal frames otherwise.
    if (this.variationAnimSprites.Length > 0)
    {
      if (this.hasFaceAnimation)
      {
        if (this.isPoisoned)
          this.sr.sprite = this.faceAngrySprites[this.animTimer / 4 % this.faceAngrySprites.Length];
        else if (this.level.creamFaces[0].upsetTimer > 0)
          this.sr.sprite = this.faceTerrifiedSprites[this.animTimer / 4 % this.faceTerrifiedSprites.Length];
        else
          this.sr.sprite = this.variationAnimSprites[this.animTimer / 4 % this.variationAnimSprites.Length];
      }
      else
        this.sr.sprite = this.variationAnimSprites[this.animTimer / 4 % this.variationAnimSprites.Length];
      ++this.animTimer;
    }
    if (this.eatTimer <= 0)
      return;
    // Eating an unpoisoned tile upsets every face in the level.
    if (!this.isPoisoned)
    {
      for (int index = 0; index < this.level.creamFaces.Count; ++index)
        this.level.creamFaces[index].getUpset();
    }
    int xT = this.edibleTile.xT;
    int yT = this.edibleTile.yT;
    // The cell is emptied before the rebuild below, so neighbouring cream sees it as a gap and
    // grows borders facing it.
    this.level.edibleTiles.Remove(this.level.edibleTileMap[xT, yT]);
    this.level.edibleTileMap[xT, yT] = null;
    this.removeTile(xT, yT);
    // The 5x5 sweep reaches tiles two cells away, whose border pieces next to this cell removeTile
    // just removed. Passing false makes plain ends type 3.
    for (int dx = -2; dx <= 2; ++dx)
    {
      for (int dy = -2; dy <= 2; ++dy)
      {
        if (dx != 0 || dy != 0)
          CreamTile.generateBordersAtTilePosition(xT + dx, yT + dy, this.level, false);
      }
    }
    // Unity doesn't call FixedUpdate on an inactive object, so the removal above runs once.
    this.gameObject.SetActive(false);
  }

  /// <summary>
  /// Poisoned tiles only: sets _Color and _Threshold on this renderer's shared material and on
  /// those of the four orthogonal border pieces. init gives every poisoned tile customTintMaterial
  /// as its shared material, so the change shows on every renderer using it.
  /// </summary>
  public void colorTileAndBorders(Color color, float colorThreshold)
  {
    if (!this.isPoisoned)
      return;
    this.currentColor = color;
    this.sr.sharedMaterial.SetColor("_Color", color);
    this.sr.sharedMaterial.SetFloat("_Threshold", colorThreshold);
    if (this.level.edibleTileMap[this.edibleTile.xT - 1, this.edibleTile.yT] != null && this.level.edibleTileMap[this.edibleTile.xT - 1, this.edibleTile.yT].borderType > 0)
    {
      this.level.edibleTileMap[this.edibleTile.xT - 1, this.edibleTile.yT].go.GetComponent<SpriteRenderer>().sharedMaterial.SetColor("_Color", color);
      this.level.edibleTileMap[this.edibleTile.xT - 1, this.edibleTile.yT].go.GetComponent<SpriteRenderer>().sharedMaterial.SetFloat("_Threshold", colorThreshold);
    }
    if (this.level.edibleTileMap[this.edibleTile.xT + 1, this.edibleTile.yT] != null && this.level.edibleTileMap[this.edibleTile.xT + 1, this.edibleTile.yT].borderType > 0)
    {
      this.level.edibleTileMap[this.edibleTile.xT + 1, this.edibleTile.yT].go.GetComponent<SpriteRenderer>().sharedMaterial.SetColor("_Color", color);
      this.level.edibleTileMap[this.edibleTile.xT + 1, this.edibleTile.yT].go.GetComponent<SpriteRenderer>().sharedMaterial.SetFloat("_Threshold", colorThreshold);
    }
    if (this.level.edibleTileMap[this.edibleTile.xT, this.edibleTile.yT - 1] != null && this.level.edibleTileMap[this.edibleTile.xT, this.edibleTile.yT - 1].borderType > 0)
    {
      this.level.edibleTileMap[this.edibleTile.xT, this.edibleTile.yT - 1].go.GetComponent<SpriteRenderer>().sharedMaterial.SetColor("_Color", color);
      this.level.edibleTileMap[this.edibleTile.xT, this.edibleTile.yT - 1].go.GetComponent<SpriteRenderer>().sharedMaterial.SetFloat("_Threshold", colorThreshold);
    }
    if (this.level.edibleTileMap[this.edibleTile.xT, this.edibleTile.yT + 1] == null || this.level.edibleTileMap[this.edibleTile.xT, this.edibleTile.yT + 1].borderType <= 0)
      return;
    this.level.edibleTileMap[this.edibleTile.xT, this.edibleTile.yT + 1].go.GetComponent<SpriteRenderer>().sharedMaterial.SetColor("_Color", color);
    this.level.edibleTileMap[this.edibleTile.xT, this.edibleTile.yT + 1].go.GetComponent<SpriteRenderer>().sharedMaterial.SetFloat("_Threshold", colorThreshold);
  }

  /// <summary>
  /// Interpolates on the 0–255 scale, with l = 0 giving start and l = 1 giving end, then converts
  /// to 0–1. For example, red halfway from colorStart to colorEnd is 213 + 42 × 0.5 = 234, applied
  /// as about 0.918.
  /// </summary>
  public void colorLerp(Color start, Color end, float l, float colorThreshold)
  {
    Color color = start + (end - start) * l;
    this.colorTileAndBorders(color / 255f, colorThreshold);
  }

  /// <summary>
  /// Fires the spikes of each orthogonal border piece; the attack sound plays even when there are
  /// none.
  /// </summary>
  public void triggerBorderSpikes()
  {
    if (this.level.edibleTileMap[this.edibleTile.xT - 1, this.edibleTile.yT] != null && this.level.edibleTileMap[this.edibleTile.xT - 1, this.edibleTile.yT].borderType > 0)
      this.level.edibleTileMap[this.edibleTile.xT - 1, this.edibleTile.yT].go.GetComponent<CreamBorderTile>().triggerSpikes();
    if (this.level.edibleTileMap[this.edibleTile.xT + 1, this.edibleTile.yT] != null && this.level.edibleTileMap[this.edibleTile.xT + 1, this.edibleTile.yT].borderType > 0)
      this.level.edibleTileMap[this.edibleTile.xT + 1, this.edibleTile.yT].go.GetComponent<CreamBorderTile>().triggerSpikes();
    if (this.level.edibleTileMap[this.edibleTile.xT, this.edibleTile.yT - 1] != null && this.level.edibleTileMap[this.edibleTile.xT, this.edibleTile.yT - 1].borderType > 0)
      this.level.edibleTileMap[this.edibleTile.xT, this.edibleTile.yT - 1].go.GetComponent<CreamBorderTile>().triggerSpikes();
    if (this.level.edibleTileMap[this.edibleTile.xT, this.edibleTile.yT + 1] != null && this.level.edibleTileMap[this.edibleTile.xT, this.edibleTile.yT + 1].borderType > 0)
      this.level.edibleTileMap[this.edibleTile.xT, this.edibleTile.yT + 1].go.GetComponent<CreamBorderTile>().triggerSpikes();
    SoundManager.getInstance().playSound("cream attack", 0.75f);
  }

  public void setBordersActive(bool active)
  {
    if (this.level.edibleTileMap[this.edibleTile.xT - 1, this.edibleTile.yT] != null && this.level.edibleTileMap[this.edibleTile.xT - 1, this.edibleTile.yT].borderType > 0)
      this.level.edibleTileMap[this.edibleTile.xT - 1, this.edibleTile.yT].go.SetActive(active);
    if (this.level.edibleTileMap[this.edibleTile.xT + 1, this.edibleTile.yT] != null && this.level.edibleTileMap[this.edibleTile.xT + 1, this.edibleTile.yT].borderType > 0)
      this.level.edibleTileMap[this.edibleTile.xT + 1, this.edibleTile.yT].go.SetActive(active);
    if (this.level.edibleTileMap[this.edibleTile.xT, this.edibleTile.yT - 1] != null && this.level.edibleTileMap[this.edibleTile.xT, this.edibleTile.yT - 1].borderType > 0)
      this.level.edibleTileMap[this.edibleTile.xT, this.edibleTile.yT - 1].go.SetActive(active);
    if (this.level.edibleTileMap[this.edibleTile.xT, this.edibleTile.yT + 1] == null || this.level.edibleTileMap[this.edibleTile.xT, this.edibleTile.yT + 1].borderType <= 0)
      return;
    this.level.edibleTileMap[this.edibleTile.xT, this.edibleTile.yT + 1].go.SetActive(active);
  }

  /// <summary>
  /// One bit per neighbour, in reading order from top-left to bottom-right, combined into the
  /// neighbour mask in generateBorders.
  /// </summary>
  private const int TOP_LEFT = 1;
  private const int TOP = 2;
  private const int TOP_RIGHT = 4;
  private const int LEFT = 8;
  private const int RIGHT = 16;
  private const int BOTTOM_LEFT = 32;
  private const int BOTTOM = 64;
  private const int BOTTOM_RIGHT = 128;
}
