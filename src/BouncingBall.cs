/*
 * Moves a ball diagonally at 70 units per axis and lets physics reverse it on collisions, then
 * restores full speed in whichever diagonal the new velocity points. A collision plays an 8-frame
 * impact animation; otherwise an 8-frame idle loop runs. While the game is frozen, the ball is
 * held at its last saved position.
 */
using UnityEngine;

public class BouncingBall : MonoBehaviour {
    public enum DIRECTION { UP_LEFT, UP_RIGHT, DOWN_LEFT, DOWN_RIGHT };
    public DIRECTION direction = DIRECTION.DOWN_RIGHT;

    private const float speed = 70.0f;
    public Sprite[] idleSprites;
    public Sprite[] impactSprites;

    private Level level;
    private DogController dog;

    private int impactTimer;

    private float rotation;

    private Rigidbody2D body;
    private Vector3 posSave;

    private Vector2 velocity;

    private int timer = 0;
    private bool hasHitDog = false;

	// Use this for initialization
	void Start () 
    {
        level = transform.parent.gameObject.GetComponent<Level>();

        // Shifts the ball by 10 in x and −10 in y, the same half-tile offset that snapToTile
        // applies.
        transform.position = new Vector3(transform.position.x + 10, transform.position.y - 10, transform.position.z);

        body = GetComponent<Rigidbody2D>();

        setMotion();
	}

    /// <summary>
    /// Sets velocity to ±70 on each axis according to direction, about 99 units per second along
    /// the diagonal.
    /// </summary>
    private void setMotion()
    {
        if (direction == DIRECTION.DOWN_RIGHT)
        {
            body.velocity = new Vector2(speed, -speed); 
        }

        if (direction == DIRECTION.UP_RIGHT)
        {
            body.velocity = new Vector2(speed, speed);   
        }

        if (direction == DIRECTION.DOWN_LEFT)
        {
            body.velocity = new Vector2(-speed, -speed);  
        }

        if (direction == DIRECTION.UP_LEFT)
        {
            body.velocity = new Vector2(-speed, speed); 
        }
    }

    /// <summary>
    /// Starts the impact animation unless one is already playing.
    /// </summary>
    void OnCollisionEnter2D(Collision2D collision)
    {
        if (impactTimer == 0)
        {
            impactTimer = 1;
        }
    }

    /// <summary>
    /// Places the ball at its grid tile's centre: the tile coordinates times TILE_RESOLUTION, plus
    /// 10 in x, with the row negated and 10 subtracted in y.
    /// </summary>
    void snapToTile()
    {
        Vector2 pos = GameController.getGridTilePosition(transform.position.x, transform.position.y);
        transform.position = new Vector3((pos.x * Tile.TILE_RESOLUTION) + 10, -pos.y * Tile.TILE_RESOLUTION - 10, transform.position.z);
    }

    void FixedUpdate()
    {
        // While frozen, the ball is pinned to the position saved on the last unfrozen step and
        // nothing else runs.
        if (GameController.instance.frozen)
        {
            transform.localPosition = posSave;
            return;
        }
        
        timer++;
        // impactTimer values 1 to 8 show impact frames 0 to 7, then the timer returns to 0, so
        // impactSprites needs 8 entries.
        if (impactTimer > 0)
        {
            GetComponent<SpriteRenderer>().sprite = impactSprites[impactTimer - 1];
            impactTimer++;

            if ((impactTimer - 1) == 8)
            {
                impactTimer = 0;
            }
        }
        else
        {
            GetComponent<SpriteRenderer>().sprite = idleSprites[(timer / 1) % 8];
        }
        
        posSave = transform.localPosition;

        if (dog == null)
        {
            dog = GameController.instance.dog;
        }

        // After any bounce, the diagonal is re-derived from the velocity signs and full speed is
        // restored, with zero counting as positive. For example, (68, 12) after hitting a floor
        // becomes UP_RIGHT, (70, 70).
        if (body.velocity.x >= 0 && body.velocity.y < 0)
        {
            direction = DIRECTION.DOWN_RIGHT;
            setMotion();
        }

        if (body.velocity.x >= 0 && body.velocity.y >= 0)
        {
            direction = DIRECTION.UP_RIGHT;
            setMotion();
        }

        if (body.velocity.x < 0 && body.velocity.y < 0)
        {
            direction = DIRECTION.DOWN_LEFT;
            setMotion();
        }

        if (body.velocity.x < 0 && body.velocity.y >= 0)
        {
            direction = DIRECTION.UP_LEFT;
            setMotion();
        }
    }

    
}
