/*
 * Animates a rolling-pin tile that moves along a path of grid points whose speed is eased near
 * each point. Once the level stops building, it infers its starting direction from the first two
 * path points. It then copies its path to adjacent rolling-pin tiles that lack one. Each fixed
 * step computes an eased speed, which is zeroed until both this pin and the level are triggered.
 * It then advances a 64-frame rolling animation forward or backward according to the leg it is on.
 */
using System.Collections.Generic;
using UnityEngine;

public class RollingPin : EntityOnPath
{
    public Sprite[] rollingSprites;

    public bool autoTrigger;

    private bool hasTriggered;

    private int triggerTimer;

    private float currentFrame;

    /// <summary>
    /// Set once from the first two path points and copied to neighbours that inherit this pin's
    /// path.
    /// </summary>
    private EntityOnPath.DIRECTIONS originalDirection;

    private List<RollingPin> otherTiles;

    /// <summary>
    /// Top speed before easing; setSpeed overrides it and neighbours that inherit this path copy
    /// it.
    /// </summary>
    private float highSpeed;

    /// <summary>
    /// Starts true so the one-time setup in FixedUpdate runs on the first step where the level is
    /// no longer building.
    /// </summary>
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
        // Shifts the sprite by the tile offset in pixels, matching the offset subtracted when
        // distances to path points are measured.
        base.transform.position += new Vector3(-this.offsetX * Tile.TILE_RESOLUTION, -this.offsetY * Tile.TILE_RESOLUTION, 0f);
        // The inspector value of autoTrigger is overwritten here, so hasTriggered starts true and
        // the trigger countdown below does not run.
        this.autoTrigger = true;
        this.hasTriggered = this.autoTrigger;
    }

    public override void setSpeed(float sp)
    {
        this.highSpeed = sp;
    }

    /// <summary>
    /// Needs at least two path points; equal y means horizontal, and an increasing y is treated as
    /// DOWN.
    /// </summary>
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
        if (!this.level.building && this.levelIsBuilding)
        {
            this.levelIsBuilding = false;
            // findOriginalDirection runs first because findOtherTiles copies originalDirection to
            // neighbours.
            if (this.pathPoints.Count > 0)
            {
                this.findOriginalDirection();
                this.findOtherTiles();
            }
        }
        // Once armed at 1, the countdown advances each step and sets hasTriggered when it reaches
        // 40, 39 steps later.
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
        // Within 25 units of a path point, speed falls linearly toward zero with a floor of 0.1;
        // at distance 10 with highSpeed 0.4, speed is 0.4 - 15/25 * 0.4 = 0.16.
        for (int i = 0; i < this.pathPoints.Count; i++)
        {
            // Path y is added to the local y, so path y grows in the opposite direction to world
            // y.
            float distance = new Vector2(base.transform.localPosition.x - (this.pathPoints[i].x - this.offsetX) * Tile.TILE_RESOLUTION, base.transform.localPosition.y + (this.pathPoints[i].y + this.offsetY) * Tile.TILE_RESOLUTION).magnitude;
            if (distance < 25f)
            {
                this.speed = this.highSpeed - (25f - distance) / 25f * this.highSpeed;
                if (this.speed < 0.1f)
                {
                    this.speed = 0.1f;
                }
                break;
            }
        }
        // Both this pin's own flag and the level-wide flag must be set before any movement
        // happens.
        if (!this.hasTriggered || !this.level.rollingPinTriggered)
        {
            this.speed = 0f;
        }
        base.FixedUpdate();
        if (!this.hasTriggered && this.triggerTimer == 0)
        {
            this.triggerTimer = 1;
        }
        this.animation();
    }

    public void animation()
    {
        if (this.pathPoints.Count == 0)
        {
            return;
        }
        // rollingBack is chosen from which index currentPoint holds on the path, so that the
        // animation spins the other way on the return leg.
        bool rollingBack = false;
        if (this.originalDirection == EntityOnPath.DIRECTIONS.RIGHT || this.originalDirection == EntityOnPath.DIRECTIONS.LEFT)
        {
            if (this.pathPoints[1].x > this.pathPoints[0].x)
            {
                rollingBack = (this.currentPoint == 0);
            }
            else
            {
                rollingBack = (this.currentPoint == 1);
            }
        }
        else if (this.pathPoints[1].y < this.pathPoints[0].y)
        {
            rollingBack = (this.currentPoint == 0);
        }
        else
        {
            rollingBack = (this.currentPoint == 1);
        }
        if (!rollingBack)
        {
            // At speed 0.4 the frame advances 0.52 per step, about 123 steps per 64-frame turn.
            this.currentFrame += this.speed * 1.3f;
        }
        else
        {
            this.currentFrame -= this.speed * 1.3f;
        }
        int frame = (int)this.currentFrame;
        // Wraps the frame into 0..63; a negative frame such as -1 maps to 63, and -64 maps to 0.
        if (frame > 0)
        {
            frame %= 64;
        }
        if (frame < 0)
        {
            frame = 63 - (-frame - 1) % 64;
        }
        // A missing sprite falls back to the previous frame.
        if (this.rollingSprites[frame] == null)
        {
            frame--;
        }
        base.GetComponent<SpriteRenderer>().sprite = this.rollingSprites[frame];
    }

    /// <summary>
    /// Scans down, up, right and then left along this pin's row and column, stopping at the first
    /// tile that has no RollingPin, and records every rolling-pin tile it passes. A neighbour with
    /// an empty path gets this path shifted by its tile distance; for example, a tile two below
    /// gets each point's y plus 2, along with this pin's direction and speed. Neighbours that
    /// already have a path are only recorded.
    /// </summary>
    private void findOtherTiles()
    {
        int i = this.yTile + 1;
        while (this.level.getTile(this.xTile, i) != null && this.level.getTile(this.xTile, i).go != null && this.level.getTile(this.xTile, i).go.GetComponent<RollingPin>() != null)
        {
            RollingPin neighbour = this.level.getTile(this.xTile, i).go.GetComponent<RollingPin>();
            this.otherTiles.Add(neighbour);
            if (neighbour.pathPoints.Count == 0)
            {
                for (int j = 0; j < this.pathPoints.Count; j++)
                {
                    neighbour.pathPoints.Add(new Vector2(this.pathPoints[j].x, this.pathPoints[j].y + (i - this.yTile)));
                    neighbour.originalDirection = this.originalDirection;
                    neighbour.highSpeed = this.highSpeed;
                }
            }
            i++;
        }
        i = this.yTile - 1;
        while (this.level.getTile(this.xTile, i) != null && this.level.getTile(this.xTile, i).go != null && this.level.getTile(this.xTile, i).go.GetComponent<RollingPin>() != null)
        {
            RollingPin neighbour = this.level.getTile(this.xTile, i).go.GetComponent<RollingPin>();
            this.otherTiles.Add(neighbour);
            if (neighbour.pathPoints.Count == 0)
            {
                for (int k = 0; k < this.pathPoints.Count; k++)
                {
                    neighbour.pathPoints.Add(new Vector2(this.pathPoints[k].x, this.pathPoints[k].y + (i - this.yTile)));
                    neighbour.originalDirection = this.originalDirection;
                    neighbour.highSpeed = this.highSpeed;
                }
            }
            i--;
        }
        i = this.xTile + 1;
        while (this.level.getTile(i, this.yTile) != null && this.level.getTile(i, this.yTile).go != null && this.level.getTile(i, this.yTile).go.GetComponent<RollingPin>() != null)
        {
            RollingPin neighbour = this.level.getTile(i, this.yTile).go.GetComponent<RollingPin>();
            this.otherTiles.Add(neighbour);
            if (neighbour.pathPoints.Count == 0)
            {
                for (int l = 0; l < this.pathPoints.Count; l++)
                {
                    neighbour.pathPoints.Add(new Vector2(this.pathPoints[l].x + (i - this.xTile), this.pathPoints[l].y));
                    neighbour.originalDirection = this.originalDirection;
                    neighbour.highSpeed = this.highSpeed;
                }
            }
            i++;
        }
        i = this.xTile - 1;
        while (this.level.getTile(i, this.yTile) != null && this.level.getTile(i, this.yTile).go != null && this.level.getTile(i, this.yTile).go.GetComponent<RollingPin>() != null)
        {
            RollingPin neighbour = this.level.getTile(i, this.yTile).go.GetComponent<RollingPin>();
            this.otherTiles.Add(neighbour);
            if (neighbour.pathPoints.Count == 0)
            {
                for (int m = 0; m < this.pathPoints.Count; m++)
                {
                    neighbour.pathPoints.Add(new Vector2(this.pathPoints[m].x + (i - this.xTile), this.pathPoints[m].y));
                    neighbour.originalDirection = this.originalDirection;
                    neighbour.highSpeed = this.highSpeed;
                }
            }
            i--;
        }
    }
}
