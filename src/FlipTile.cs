/*
 * Makes a tile that works as a one-way flap for the dog. When the dog extends into it
 * horizontally, it opens toward the motion, or turns solid if its arrow points the other way.
 * Start takes an arrowed tile's direction from the sign of its x scale. FixedUpdate makes the tile
 * non-solid while the head moves vertically. It plays the 8-frame open animation forward while any
 * body part touches the tile's strip, and backward once none does.
 */
using UnityEngine;
public class FlipTile : Tile
{
	private Level level;
	private SpriteRenderer sr;
	private Sprite[] sprites;
	public Sprite[] blueSprites;
	public enum ARROW
	{
		NONE = 0,
		LEFT,
		RIGHT
	};
	public enum STATE
	{
		HEAD_BEFORE = 0,
		HEAD_PAST
	};
	
	public ARROW arrow; 
	public STATE state;
	private int openFrame;
	private DogController.DIRECTION openDirection;
	private float dogLength;
	private int color;
	private DogController dog;
	public override void Start() 
	{ 
		base.Start();
		level = transform.parent.gameObject.GetComponent<Level>();
		sr = GetComponent<Renderer>() as SpriteRenderer;
		dog = GameController.instance.dog;
		if(arrow != ARROW.NONE)
		{
			// Only a tile that already has an arrow takes it from the scale: 1 means RIGHT and -1
			// means LEFT. Any other scale keeps the inspector value.
			if(transform.localScale.x == 1)
			{
				arrow = ARROW.RIGHT;
			}
			else if(transform.localScale.x == -1)
			{
				arrow = ARROW.LEFT;
			}
		}
		sprites = blueSprites;
		sr.sprite = sprites[0];
	}
	private ARROW oppositeDirection(ARROW dir)
	{
		if(dir == ARROW.RIGHT)
		{
			return ARROW.LEFT;
		}
		if(dir == ARROW.LEFT)
		{
			return ARROW.RIGHT;
		}
		return ARROW.LEFT;
	}
	private void FixedUpdate()
	{
		// The last entry of bodyParts is treated as the head here and in onEnter and flip, so the
		// list must not be empty.
		if(dog.bodyParts[dog.bodyParts.Count - 1].direction == DogController.DIRECTION.UP ||
		   dog.bodyParts[dog.bodyParts.Count - 1].direction == DogController.DIRECTION.DOWN)
		{
			properties.solid = false;
		}
		if(state == STATE.HEAD_PAST)
		{
			Vector2 pos = new Vector2(transform.position.x, transform.position.y);
			Vector2 junk = Vector2.zero;
			bool bodyOnStrip = false;
			for(int i = 0; i < dog.bodyParts.Count; ++i)
			{
				// The probe rectangle is 8 wide and 20 tall, centred horizontally on the tile and
				// starting at its y position.
				if(dog.bodyParts[i].collisionWithRectangle(new Rect(pos.x - 4, pos.y, 8-0, 20), ref junk))
				{
					bodyOnStrip = true;
					break;
				}
			}
			if(!bodyOnStrip)
			{
				state = STATE.HEAD_BEFORE;
			}
		}
		if(state == STATE.HEAD_PAST)
		{
			// Frames are clamped to 0..7, so sprites needs at least 8 entries. The sprite is set
			// before the frame steps, so the shown frame trails the counter by one tick.
			sr.sprite = sprites[openFrame];
			openFrame++;
			if(openFrame > 7)
			{
				openFrame = 7;
			}
		}
		else if(state == STATE.HEAD_BEFORE)
		{
			sr.sprite = sprites[openFrame];
			openFrame--;
			if(openFrame < 0)
			{
				openFrame = 0;
			}
		}
	}
	public override void onEnter()
	{
		if(dog.state == DogController.STATE.EXTENDING)
		{
			if(dog.bodyParts[dog.bodyParts.Count - 1].direction == DogController.DIRECTION.RIGHT)
			{
				flip(dog.bodyParts[dog.bodyParts.Count - 1].direction);
			}
			if(dog.bodyParts[dog.bodyParts.Count - 1].direction == DogController.DIRECTION.LEFT)
			{
				flip(dog.bodyParts[dog.bodyParts.Count - 1].direction);
			}
		}
	}
	public void flip(DogController.DIRECTION dir)
	{
		// A head moving horizontally against the arrow makes the tile solid and leaves it closed.
		// An arrow of NONE never matches, so such a tile never blocks.
		if(dog.bodyParts[dog.bodyParts.Count - 1].direction == DogController.DIRECTION.RIGHT ||
		   dog.bodyParts[dog.bodyParts.Count - 1].direction == DogController.DIRECTION.LEFT)
		{
			if(dog.bodyParts[dog.bodyParts.Count - 1].direction == DogController.DIRECTION.RIGHT &&
			   arrow == ARROW.LEFT)
			{
				properties.solid = true;
				return;
			}
			if(dog.bodyParts[dog.bodyParts.Count - 1].direction == DogController.DIRECTION.LEFT &&
			   arrow == ARROW.RIGHT)
			{
				properties.solid = true;
				return;
			}
		}
		properties.solid = false;
		// Only a closed tile opens. While HEAD_PAST, later flips only clear solidity; they leave
		// the scale and sound alone. The x scale mirrors the tile toward the head's direction.
		if(state == STATE.HEAD_BEFORE)
		{
			openDirection = dir;
			SoundManager.getInstance().playSound("flip_tile", 1, false);
			Vector3 scale = transform.localScale;
			if(openDirection == DogController.DIRECTION.RIGHT)
			{
				scale.x = 1;
			}
			else
			{
				scale.x = -1;
			}
			transform.localScale = scale;
			state = STATE.HEAD_PAST;
			dogLength = dog.getTotalLength();
		}
	}
}
