/*
 * When the tile is entered, it sets the level's rollingPinWillTrigger flag. init stores the level
 * and clears rollingPinTriggered.
 */
using UnityEngine;

public class RollingPinTrigger : Tile
{
    private Level level;

    private bool triggered;

    public void init(Level l)
    {
        this.level = l;
        this.level.rollingPinTriggered = false;
    }

    public override void onEnter()
    {
        this.triggered = true;
        this.level.rollingPinWillTrigger = true;
    }
}
