using UnityEngine;

// Pipe end objects that dog can teleport between
public class PipeEnd : MonoBehaviour 
{
	public GameObject smallCountdown; // this ends countdown sprite

	public Sprite[] smallCountdownSprites; // timer sprites

	public int xTile; // grid position

	public int yTile;

	/// <summary>
	/// The dog must enter in this direction and leaves the other end moving the same way.
	/// </summary>
	public DogController.DIRECTION direction; // direction dog must be moving up, down, left, right and in came direction on exit

	public PipeEnd otherEnd; // the connected pipe end

	public bool isFull; // dog is in pipe, can't teleport to this one

	public bool isRed; // different kind of locked pipe end

	private void Start()
	{

	}

	public void assignTile(int xT, int yT, int rotation)
	{
		xTile = xT;
		
		yTile = yT;
		
		// rotation is an angle
		switch(rotation)
		{
		case 0:
			direction = DogController.DIRECTION.LEFT;
			break;
		case -90:
			direction = DogController.DIRECTION.UP;
			break;
		case 180:
			direction = DogController.DIRECTION.RIGHT;
			break;
		case 90:
			direction = DogController.DIRECTION.DOWN;
			break;
		}
	}

	public Vector2 getExitPosition()
	{
		// Tile origin in world units at 20 per tile, y down; the offset picks the cell edge the
		// dog exits from.
		Vector2 tileOrigin = new Vector2(xTile * 20, -yTile * 20);

		Vector2 exitOffset = Vector2.zero;

		if (direction == DogController.DIRECTION.LEFT)
		{
			exitOffset = new Vector2(10, -20);
		}
		else if (direction == DogController.DIRECTION.RIGHT)
		{
			exitOffset = new Vector2(10, 0);
		}
		else if (direction == DogController.DIRECTION.UP)
		{
			exitOffset = new Vector2(0, -10);
		}
		else if (direction == DogController.DIRECTION.DOWN)
		{
			exitOffset = new Vector2(20, -10);
		}

		return tileOrigin + exitOffset;
	}

	public void setTimerVisible(bool visible)
	{
		smallCountdown.GetComponent<SpriteRenderer>().enabled = visible;
	}

	public bool timerIsVisible()
	{
		return smallCountdown.GetComponent<SpriteRenderer>().enabled;
	}

	public static void linkPipeEnds(int sx, int sy, int mx, int my, Level level)
	{
		for (int s = 0; s < level.pipes.Count; s++)
		{
			for (int m = 0; m < level.pipes.Count; m++)
			{
				if (sx == level.pipes[s].xTile && 
				    sy == level.pipes[s].yTile && 
				    mx == level.pipes[m].xTile && 
				    my == level.pipes[m].yTile)
				{
					// Each end keeps its first link, so a duplicate connection never redirects an
					// already linked pipe.
					if (level.pipes[s].otherEnd == null)
					{
						level.pipes[s].otherEnd = level.pipes[m];
					}
					
					if (level.pipes[m].otherEnd == null)
					{
						level.pipes[m].otherEnd = level.pipes[s];
					}
				}
			}
		}
	}
}
