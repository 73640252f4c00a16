/*
 * Animates a path-following blade by cycling three sprites, changing every two global timer ticks.
 * It leaves movement to the base class and skips that movement while the game is frozen, though
 * the animation keeps running.
 */
using UnityEngine;

public class DiceBlade : EntityOnPath {

    public Sprite[] bladeSprites;
    private SpriteRenderer spriteRenderer;

	// Use this for initialization
	void Start () {
        spriteRenderer = this.GetComponent<Renderer>() as SpriteRenderer;
        this.offsetX = 0;
        this.offsetY = 0;
        this.speed = .75f;
	}

    public void assignPos(int xt, int yt){
        this.xTile = xt;
        this.yTile = yt;
    }
	
	public override void FixedUpdate () {
        spriteRenderer.sprite = bladeSprites[(GameController.instance.timer/2) % 3];
        if(GameController.instance.frozen){
            return;
        }
        base.FixedUpdate();
    }
}
