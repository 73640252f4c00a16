/*
 * Places a prefab's cream tiles on the level's edible grid by turning each child's offset into
 * grid coordinates and initialising it.
 */
using UnityEngine;

public class CreamTileGroup : MonoBehaviour
{
  public CreamTile[] creamTiles;
  public Level level;
  public int xET;
  public int yET;

  public virtual void init(
    Level l,
    int xT,
    int yT,
    bool poison,
    bool hasFaceAnim = false)
  {
    this.level = l;
    l.createEdibleTileMap(l.WIDTH, l.HEIGHT);
    for (int index = 0; index < this.creamTiles.Length; ++index)
    {
      // The edible grid has double the level's resolution: xT 3 and a child at local x 10 give 6 +
      // 1 = 7.
      int childXET = xT * 2 + (int) Mathf.Round(this.creamTiles[index].transform.localPosition.x / 10f);
      int childYET = -yT * 2 - (int) Mathf.Round(this.creamTiles[index].transform.localPosition.y / 10f);
      this.creamTiles[index].init(childXET, childYET, l, poison, hasFaceAnim);
      if (index == 0)
      {
        this.xET = childXET;
        this.yET = childYET;
      }
    }
  }
}
