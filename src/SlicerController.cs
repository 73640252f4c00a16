/*
 * Tile holding a direction arrow that Slicer.checkController reads to reverse slicers at the
 * tile's middle. Switch tiles can flip the arrow to its opposite and toggle between red and blue;
 * switchAll applies this to every controller listed on the current level, and non-switch tiles
 * ignore it. After a switch, FixedUpdate plays a four-frame sprite animation on insideTile.
 */
using UnityEngine;

public class SlicerController : Tile {

    public enum DIRECTION {
        LEFT,

        RIGHT,

        UP,

        DOWN
    };

    public GameObject insideTile;

    public DIRECTION direction;

    public bool switchTile = false;

    public Sprite[] redSwitchSprites;
    public Sprite[] blueSwitchSprites;

    int switchTimer = 0;

    bool isRed = true;

    void Start() {
    }

    /// <summary>
    /// switchTimer 1 shows frame 0, values up to 7 show frames 1 to 3 for two ticks each, and
    /// reaching 8 ends the animation.
    /// </summary>
    void FixedUpdate() {
        if (switchTimer > 0) {
            if (isRed) {
                insideTile.GetComponent<SpriteRenderer>().sprite = redSwitchSprites[switchTimer / 2];
            } else {
                insideTile.GetComponent<SpriteRenderer>().sprite = blueSwitchSprites[switchTimer / 2];
            }
            switchTimer++;
            if (switchTimer / 2 == 4) {
                switchTimer = 0;
            }
        }
    }

    void switchColour() {
        if (!switchTile) {
            return;
        }
        isRed = !isRed;
        if (direction == DIRECTION.DOWN) {
            direction = DIRECTION.UP;
        } else if (direction == DIRECTION.UP) {
            direction = DIRECTION.DOWN;
        }
        if (direction == DIRECTION.RIGHT) {
            direction = DIRECTION.LEFT;
        } else if (direction == DIRECTION.LEFT) {
            direction = DIRECTION.RIGHT;
        }
        switchTimer = 1;
    }

    public static void switchAll() {
        for (int i = 0; i < GameController.getCurrentLevel().slicerControllers.Count; i++) {
            GameController.getCurrentLevel().slicerControllers[i].switchColour();
        }
    }
}
