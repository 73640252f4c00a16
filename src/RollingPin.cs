using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rolling obstacle on a path; slows near path points, animates by direction of travel, and hands
/// its path to adjacent pins in the same row and column.
/// </summary>
public class RollingPin : EntityOnPath
{
    public Sprite[] rollingSprites;

    public bool autoTrigger;

    private bool hasTriggered;

    private int triggerTimer;

    private float currentFrame;

    private EntityOnPath.DIRECTIONS originalDirection;

    private List<RollingPin> otherTiles;

    private float highSpeed;

    private bool levelIsBuilding;

    public RollingPin()
    {
        this.otherTiles = new List<RollingPin>();
        this.highSpeed = 0.4f;
        this.levelIsBuilding = true;
    }

    private void Start()
    {
        this.level = base.transform.parent.gameObject.GetComponent<Level>();
        Transform ownTransform = base.transform;
        // Tile offsets are scaled by 20 world units per tile, so an offsetX of 1 shifts the pin 20
        // units left.
        ownTransform.position += new Vector3((float)(-this.offsetX) * 20f, (float)(-this.offsetY) * 20f, 0f);
        // Forcing autoTrigger overrides any inspector value, so hasTriggered always starts true
        // here.
        this.autoTrigger = true;
        this.hasTriggered = this.autoTrigger;
    }

    public override void setSpeed(float sp)
    {
        this.highSpeed = sp;
    }

    private void findOriginalDirection()
    {
        if (this.pathPoints[0].y == this.pathPoints[1].y)
        {
            if (this.pathPoints[1].x > this.pathPoints[0].x)
            {
                this.originalDirection = EntityOnPath.DIRECTIONS.RIGHT;
            }
            else
            {
                this.originalDirection = EntityOnPath.DIRECTIONS.LEFT;
            }
        }
        else if (this.pathPoints[1].y > this.pathPoints[0].y)
        {
            this.originalDirection = EntityOnPath.DIRECTIONS.DOWN;
        }
        else
        {
            this.originalDirection = EntityOnPath.DIRECTIONS.UP;
        }
    }

    public override void FixedUpdate()
    {
        // Runs once, after the level finishes building, so neighbouring pins exist before
        // findOtherTiles looks them up.
        if (!this.level.building && this.levelIsBuilding)
        {
            this.levelIsBuilding = false;
            if (this.pathPoints.Count > 0)
            {
                this.findOriginalDirection();
                this.findOtherTiles();
            }
        }
        // Once started, the timer counts each fixed step and sets hasTriggered at 40.
        if (this.triggerTimer > 0)
        {
            this.triggerTimer++;
            if (this.triggerTimer == 40)
            {
                this.hasTriggered = true;
                this.triggerTimer = 0;
            }
        }
        this.speed = this.highSpeed;
        for (int i = 0; i < this.pathPoints.Count; i++)
        {
            // Distance from a path point in world units; y is added because local y grows opposite
            // to path y.
            float num = new Vector2(base.transform.localPosition.x - (this.pathPoints[i].x - (float)this.offsetX) * 20f, base.transform.localPosition.y + (this.pathPoints[i].y + (float)this.offsetY) * 20f).magnitude;
            if (num < 25f)
            {
                // Speed falls linearly inside 25 units: at 10 units away with highSpeed 0.4 it is
                // 0.4 - 0.6*0.4 = 0.16, floored at 0.1 so the pin never stalls.
                this.speed = this.highSpeed - (25f - num) / 25f * this.highSpeed;
                if (this.speed < 0.1f)
                {
                    this.speed = 0.1f;
                }
                break;
            }
        }
        // Both this pin's own trigger and the level flag must be set before it moves.
        if (!this.hasTriggered || !this.level.rollingPinTriggered)
        {
            this.speed = 0f;
        }
        base.FixedUpdate();
        // Starts the trigger countdown only if one is not already running.
        if (!this.hasTriggered && this.triggerTimer == 0)
        {
            this.triggerTimer = 1;
        }
        this.animation();
    }

    /// <summary>
    /// Sets the sprite from a frame counter that runs forward or backward depending on which way
    /// the pin travels.
    /// </summary>
    public void animation()
    {
        if (this.pathPoints.Count == 0)
        {
            return;
        }
        bool flag = false;
        // Needs at least two path points; pathPoints[1] is read without a count check.
        if (this.originalDirection == EntityOnPath.DIRECTIONS.RIGHT || this.originalDirection == EntityOnPath.DIRECTIONS.LEFT)
        {
            if (this.pathPoints[1].x > this.pathPoints[0].x)
            {
                flag = (this.currentPoint == 0);
            }
            else
            {
                flag = (this.currentPoint == 1);
            }
        }
        else if (this.pathPoints[1].y < this.pathPoints[0].y)
        {
            flag = (this.currentPoint == 0);
        }
        else
        {
            flag = (this.currentPoint == 1);
        }
        if (!flag)
        {
            // Frames advance at 1.3 per unit of speed, so slowing near turns also slows the roll.
            this.currentFrame += this.speed * 1.3f;
        }
        else
        {
            this.currentFrame -= this.speed * 1.3f;
        }
        int num = (int)this.currentFrame;
        if (num > 0)
        {
            num %= 64;
        }
        if (num < 0)
        {
            // Wraps negatives into 0..63: -1 gives 63, -64 gives 0, -65 gives 63.
            num = 63 - (-num - 1) % 64;
        }
        // Steps back one frame if this slot has no sprite; index 0 must be set or this gives -1.
        if (this.rollingSprites[num] == null)
        {
            num--;
        }
        SpriteRenderer component = base.GetComponent<SpriteRenderer>();
        component.sprite = this.rollingSprites[num];
    }

    /// <summary>
    /// Walks outward in all four directions until a tile without a RollingPin, copying this pin's
    /// path shifted by the tile distance into any neighbour with no path.
    /// </summary>
    private void findOtherTiles()
    {
        // Tiles below shift path y by the row difference, e.g. two rows down adds 2 to each
        // point's y.
        int i = this.yTile + 1;
        while (this.level.getTile(this.xTile, i) != null && this.level.getTile(this.xTile, i).go != null && this.level.getTile(this.xTile, i).go.GetComponent<RollingPin>() != null)
        {
            RollingPin component = this.level.getTile(this.xTile, i).go.GetComponent<RollingPin>();
            this.otherTiles.Add(component);
            if (component.pathPoints.Count == 0)
            {
                for (int j = 0; j < this.pathPoints.Count; j++)
                {
                    component.pathPoints.Add(new Vector2(this.pathPoints[j].x, this.pathPoints[j].y + (float)(i - this.yTile)));
                    component.originalDirection = this.originalDirection;
                    component.highSpeed = this.highSpeed;
                }
            }
            i++;
        }
        i = this.yTile - 1;
        while (this.level.getTile(this.xTile, i) != null && this.level.getTile(this.xTile, i).go != null && this.level.getTile(this.xTile, i).go.GetComponent<RollingPin>() != null)
        {
            RollingPin component2 = this.level.getTile(this.xTile, i).go.GetComponent<RollingPin>();
            this.otherTiles.Add(component2);
            if (component2.pathPoints.Count == 0)
            {
                for (int k = 0; k < this.pathPoints.Count; k++)
                {
                    component2.pathPoints.Add(new Vector2(this.pathPoints[k].x, this.pathPoints[k].y + (float)(i - this.yTile)));
                    component2.originalDirection = this.originalDirection;
                    component2.highSpeed = this.highSpeed;
                }
            }
            i--;
        }
        // Horizontal neighbours shift path x instead of y.
        i = this.xTile + 1;
        while (this.level.getTile(i, this.yTile) != null && this.level.getTile(i, this.yTile).go != null && this.level.getTile(i, this.yTile).go.GetComponent<RollingPin>() != null)
        {
            RollingPin component3 = this.level.getTile(i, this.yTile).go.GetComponent<RollingPin>();
            this.otherTiles.Add(component3);
            if (component3.pathPoints.Count == 0)
            {
                for (int l = 0; l < this.pathPoints.Count; l++)
                {
                    component3.pathPoints.Add(new Vector2(this.pathPoints[l].x + (float)(i - this.xTile), this.pathPoints[l].y));
                    component3.originalDirection = this.originalDirection;
                    component3.highSpeed = this.highSpeed;
                }
            }
            i++;
        }
        i = this.xTile - 1;
        while (this.level.getTile(i, this.yTile) != null && this.level.getTile(i, this.yTile).go != null && this.level.getTile(i, this.yTile).go.GetComponent<RollingPin>() != null)
        {
            RollingPin component4 = this.level.getTile(i, this.yTile).go.GetComponent<RollingPin>();
            this.otherTiles.Add(component4);
            if (component4.pathPoints.Count == 0)
            {
                for (int m = 0; m < this.pathPoints.Count; m++)
                {
                    component4.pathPoints.Add(new Vector2(this.pathPoints[m].x + (float)(i - this.xTile), this.pathPoints[m].y));
                    component4.originalDirection = this.originalDirection;
                    component4.highSpeed = this.highSpeed;
                }
            }
            i--;
        }
    }
}
