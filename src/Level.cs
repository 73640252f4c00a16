using UnityEngine;
using System.Collections.Generic;
using System.Xml;

// Holds all of the level information, the level needs to know about other stuff
public class Level : MonoBehaviour
{
	public int totalPoisonedTiles; // how many tiles are poisoned for this level, help win game when they are all eaten

	public int eatenPoisonedTiles; // how many have been eaten... winning sequence is tirggered

	public BossCake bossCake; // special giant end-of-level cake when working

	public BoneSymbolOnPipe boneSymbol; // manages the bone pipe symbol

	public FreeGemsPad freeGemsPad; // manages the free gems pad

	public bool rollingPinWillTrigger; // if true, the rolling pin will trigger next FixedUpdate

	public GameObject dogHouse;

	public DogHousePad dogHousePad;

	public GameObject dogBasket;

	public int index; // the level number

	public int totalGemsInLevel; // how many can be collected

	private int objStartIndex;

	public XmlNode node; // xml node to do stuff with, pass it to custom scripts

	public TILE[,] tileMap; // map of border tiles for wobble, etc.

	public EDIBLE_TILE[,] edibleTileMap; // map of eadible tiles for flood fill (memory intensive)

	public int WIDTH;

	public int HEIGHT;

	public string name; // the name of the level

	public Level challengeLevel; // a copy of the level with item positions as they should be, reset etc.

	public List<PipeEnd> pipes = new List<PipeEnd>(); // Level holds a list of pipe ends, for teleporting

	public List<GameObject> mines = new List<GameObject>(); // animate the mines, happens once per level not once per mine

	public List<CloudPlatform> clouds = new List<CloudPlatform>(); // make them spikey

	public int rotateTimer;

	public int creamWarningTimer; // timer sequence for cream blue color

	private int blinkCounter;

	public List<GameObject> metalTiles = new List<GameObject>(); // metal tile animation

	public List<EntityOnPath> pathEntities = new List<EntityOnPath>(); // get the paths and pin them on the paths for each important entity, but some require a reference

	public List<GameObject> locks = new List<GameObject>(); // the lock / locked tiles

	public List<Door> doors = new List<Door>(); // same opening / closing sequence

	public List<DoorButton> buttons = new List<DoorButton>(); // for pressable doors, need to trigger them when the collider bounces

	public List<Key> keys = new List<Key>();

	public List<ColourSwitch> colourSwitches = new List<ColourSwitch>(); // colour switches grant a new colour

	public List<ColourTile> colourTiles = new List<ColourTile>(); // where to eat (and all other entities) to gain a colour

	public List<SlicerController> slicerControllers = new List<SlicerController>(); // set slicer rail start positions at load

	public List<BreakableBlock> breakableBlocks = new List<BreakableBlock>(); // the blocks set at the right time

	public bool rollingPinTriggered = true;

	public List<TILE> borderTiles = new List<TILE>(); // holds information about tiles on borders for wobble etc.

	public List<EDIBLE_TILE> edibleTiles = new List<EDIBLE_TILE>(); //holds info about non-border edible tiles

	public List<CreamFaceGroup> creamFaces = new List<CreamFaceGroup>();

	public List<GameObject> floatingBackgroundObjects = new List<GameObject>(); // background items float about

	public List<CrusherCake> crusherCakes = new List<CrusherCake>(); // they move in a settable way

	public List<Candle> candles = new List<Candle>(); // they move linearly form A -> B and back

	public List<Cupcake> cupcakes = new List<Cupcake>(); // a type of enemy

	public List<Jellyfish> jellyfishes = new List<Jellyfish>(); // shoot stuff

	public List<Hand> hands = new List<Hand>(); // to reposition as items on paths

	public bool building = true;

	private int buildingPhase = 1;

	public List<GameController.Tile> tiles = new List<GameController.Tile>(); // create gameobjects for them from this list, encompasses starting positions

	public List<Connection> connections = new List<Connection>(); // the xml gives connection ends

	public List<Path> paths = new List<Path>();  // the xml gives higher level entities to control paths with

	public List<GameObject> droplets = new List<GameObject>();

	public int theme = 1;

	public int pauseRotationTimer = 1;

	private int blinkTime = 20;

	public struct Connection
	{
		public int xStart;
		
		public int yStart;
		
		public int xEnd;
		
		public int yEnd;
	}

	public struct Path
	{
        public int xStart;

        public int yStart;

        public string str;
    }

	public class TILE
	{
		public int xT;

		public bool slicerRail = true;
		
		public int yT;
		
		public bool borderTile;
		
		public bool singleTile;
		
		public GameObject go;
		
		public string flag;
	}

	public class EDIBLE_TILE
	{
		public int xT;
		
		public int yT;
		
		public GameObject go;
		
		public int borderType;

		public int floodFillValue = -1;
	}

	public void createTileMap(int w, int h)
	{
		WIDTH = w;
		
		HEIGHT = h;
		
		this.tileMap = new TILE[w, h];
	}

	public void createEdibleTileMap(int w, int h)
	{
		if (edibleTileMap == null)
		{
			// The edible grid has twice the resolution of the tile grid in each axis, so a 10x8
			// level gives a 20x16 map; it is built once and kept on later calls.
			this.edibleTileMap = new EDIBLE_TILE[w*2, h*2];
		}
	}

	public void setTile(int xT, int yT, bool borderTile, bool forceSingleTile = false, bool slicerRail = true, GameObject go = null, string flag = "default")
	{
		tileMap[xT, yT] = new TILE();
		
		tileMap[xT, yT].xT = xT;
		
		tileMap[xT, yT].yT = yT;
		
		tileMap[xT, yT].borderTile = borderTile;
		
		tileMap[xT, yT].singleTile = forceSingleTile;
		
		tileMap[xT, yT].slicerRail = slicerRail;
		
		tileMap[xT, yT].go = go;
		
		tileMap[xT, yT].flag = flag;
		
		if(borderTile)
		{
			borderTiles.Add(tileMap[xT,yT]);
		}
	}

	public void deleteTile(int xT, int yT)
	{
		tileMap[xT, yT] = null;
	}

	public TILE getTile(int xT, int yT)
	{
		// Out-of-range coordinates return null instead of throwing, so neighbour lookups at the
		// edges are safe to call.
		if (xT < 0 || yT < 0 || xT > WIDTH - 1 || yT > HEIGHT - 1)
		{
			return null;
		}

		return tileMap[xT, yT];
	}

	public bool getBorderConnected(int xCT, int yCT, bool previousThemeIsSame = true)
	{
		// if off map or level size, always border tiles
		if (yCT < 0 || xCT > WIDTH - 1 || yCT > HEIGHT - 1)
		{
			return true;
		}
		else if (xCT < 0)
		{
			return previousThemeIsSame;
		}

		// An empty cell is not border, so wobble edges stop at gaps.
		if (tileMap[xCT, yCT] == null)
		{
			return false;
		}

		return tileMap[xCT, yCT].borderTile;
	}

	public bool isSlicerRailTile(int xT, int yT, bool allowOffTiles = false)
	{
		if (xT < 0 || yT < 0 || xT > WIDTH - 1 || yT > HEIGHT - 1)
		{
			return false;
		}
		
		if (tileMap[xT, yT] == null)
		{
			return false;
		}
		
		// With allowOffTiles, a cell that is not a rail still counts when its object carries a
		// ColourTile.
		if (!allowOffTiles)
		{
			return tileMap[xT, yT].slicerRail;
		}
		else if (allowOffTiles)
		{
			if (tileMap[xT, yT].slicerRail)
			{
				return true;
			}
			else if (tileMap[xT, yT].go != null && tileMap[xT, yT].go.GetComponent<ColourTile>() != null)
			{
				return true;
			}
		}
		
		return false;
	}

	public void buildAtOnce()
	{
		// Passing 2000 as the per-call limit builds everything in one pass, unlike the
		// four-per-step build in FixedUpdate.
		GameController.instance.createLayerXml(gameObject, tiles, WIDTH, 0, index, ref objStartIndex, 2000);

		connectStuff();

		building = false;
	}

	public static void findPathObjectWithConnection(int xStart, int yStart, int xEnd, int yEnd, Level level)
	{
		for (int m = 0; m < level.pathEntities.Count; m++)
		{
			if (level.pathEntities[m].xTile == xStart && level.pathEntities[m].yTile == yStart)
			{
				// Speed comes only from the horizontal span; a connection 30 tiles across gives
				// 3.0, and a purely vertical one gives 0.
				int dist = Mathf.Abs(xEnd - xStart);

				level.pathEntities[m].setSpeed(dist / 10.0f);
			}
		}

		for (int k = 0; k < level.crusherCakes.Count; k++)
		{
			if (level.crusherCakes[k].xT == xStart && level.crusherCakes[k].yT == yStart)
			{
				int dist = Mathf.Abs(xEnd - xStart);
				
				level.crusherCakes[k].setTiming(dist / 10.0f);
			}
		}

		for (int c = 0; c < level.candles.Count; c++)
		{
			// Candles are matched by world position: tile (2,3) is x 50, y -60, from 20 units per
			// tile with a 10 unit x offset.
			if (level.candles[c].transform.position.x == xStart * 20 + 10 && level.candles[c].transform.position.y == -yStart * 20)
			{
				int dist = Mathf.Abs(xEnd - xStart);

				level.candles[c].setTiming(dist / 10.0f);
			}
		}
	}

	void connectStuff()
	{
		// wire-up connections (outside because the level calling this function may not have been enabled when the pipe ends were created)
		for (int c = 0; c < connections.Count; c++)
		{
			PipeEnd.linkPipeEnds(connections[c].xStart, connections[c].yStart, connections[c].xEnd, connections[c].yEnd, this);

			Level.findPathObjectWithConnection(connections[c].xStart, connections[c].yStart, connections[c].xEnd, connections[c].yEnd, this);
		}
		
		// link the paths with their world objects (outside because of the same reason above)
		for(int i = 0; i < paths.Count; i++)
		{
			// find the corresponding entity for this path
			EntityOnPath eop = EntityOnPath.findEntityForPath(paths[i].xStart, paths[i].yStart, this);
			
			if (eop != null)
			{
				processPoints(paths[i].str, eop);
			}
		}

		// late start for the colour tiles
		for (int t = 0; t < colourTiles.Count; t++)
		{
			colourTiles[t].startLate();
		}

		// each spikey cloud must find its neighbours to get spike span values
		CloudPlatform.findSpikes(index);
	}

	/// <summary>
	/// Reads bracketed pairs such as "[3,4]&gt;[5,6]": a comma ends x, a closing bracket ends y and
	/// adds the point; '&gt;' and '[' are skipped.
	/// </summary>
	public void processPoints(string str, EntityOnPath entity) 
	{
		string buff = string.Empty;
		
		int x = 0;
		
		int y = 0;
		
		for(int i = 0; i < str.Length; i++)
		{
			if (str[i] == ']')
			{
				// int.Parse throws on an empty or non-numeric buffer, so each pair needs both
				// numbers.
				y = int.Parse(buff);

				entity.addPathPoint(new Vector2(x, y));

				buff = string.Empty;
			}
			else if (str[i] == ',')
			{
				x = int.Parse(buff);

				buff = string.Empty;
			}
			else 
			{
				if (str[i] != '>' && str[i] != '[')
				{
					buff += str[i];
				}
			}
		}
	}

	private void FixedUpdate()
	{
		if (building)
		{
			// build logic... split into a few phases because it's slow to load, tried a few different ways to do this... time released and phased is best
			int tilesPerStep = 4;
			if (buildingPhase == 1)
			{
				// Returns true once every object is created; with at most four per fixed step the
				// build spreads over many frames.
				if (GameController.instance.createLayerXml(gameObject, tiles, WIDTH, 0, index, ref objStartIndex, tilesPerStep))
				{
					// when done
					buildingPhase = 2;
				}
			}
			else if (buildingPhase == 2)
			{
				// Runs one step after the final build step, so every object from the last batch is
				// registered first.
				connectStuff();

				building = false;
			}
		}

		// The pin is armed one step and fires the next, so a trigger set mid-step takes effect on
		// a whole FixedUpdate.
		if (rollingPinWillTrigger)
		{
			rollingPinTriggered = true;
			rollingPinWillTrigger = false;
		}

		if (GetComponent<ChallengeController>() == null)
		{
			// animate mines outside challenge mode
			for (int m = 0; m < mines.Count; m++)
			{
				SpriteRenderer sr = mines[m].GetComponent<Renderer>() as SpriteRenderer;
				
				// Mine frame cycles every 120 steps (3 steps per frame, 40 slots); only slots 0 to
				// 5 animate, the rest rest on frame 0.
				int ix = GameController.instance.timer / 3 % 40;
				
				if (ix >= 6)
				{
					ix = 0;
				}
				
				sr.sprite = GameController.instance.mineSprites[ix];
			}
		}

		// animate the metal tile 
		for (int m = 0; m < metalTiles.Count; m++)
		{
			SpriteRenderer sr = metalTiles[m].GetComponent<Renderer>() as SpriteRenderer;
			
			// Metal tiles play 16 frames then hold frame 0 for the rest of a 140-step cycle.
			int ix = GameController.instance.timer % 140;
			
			if (ix >= 16)
			{
				ix = 0;
			}
			
			sr.sprite = GameController.instance.metalTileSprites[ix];
		}

		// Rotation and pause alternate: a 59-step pause, then rotateTimer counts until
		// rotateTimer/2 reaches 32 (64), about 63 steps.
		if (pauseRotationTimer > 0)
		{
			pauseRotationTimer++;
			
			if (pauseRotationTimer == 60)
			{
				pauseRotationTimer = 0;
				
				rotateTimer = 1;
			}
		}

		// move tiles
		if (rotateTimer > 0)
		{
			rotateTimer++;
			
			if (rotateTimer / 2 == 32)
			{
				rotateTimer = 0;
				
				pauseRotationTimer = 1;
			}
		}

		// cream warning
		if (creamWarningTimer > 0)
		{
			// Warning sequence: fade in until 20, blink until 150, attack and spikes at 150, hold
			// until 190, fade back until 210, then reset.
			creamWarningTimer++;

			blinkCounter++;

			for (int c = 0; c < edibleTiles.Count; c++)
			{
				if (creamWarningTimer <= 20)
				{
					float perc = creamWarningTimer / 20.0f;

					edibleTiles[c].go.GetComponent<CreamTile>().colorLerp(CreamTile.colorStart, CreamTile.colorEnd, perc, 0.88f);
					
					blinkCounter = 0;
				}
				else if (creamWarningTimer < 150)
				{
					if (blinkCounter >= blinkTime)
					{
						edibleTiles[c].go.GetComponent<CreamTile>().colorLerp(CreamTile.colorStart, CreamTile.colorEnd, 0.2f, 0.88f);

						// having a problem with blinkCounter staying updated, so check for the change smaller than 20... ? Hehe, fiddly
						if (blinkCounter > blinkTime && c == edibleTiles.Count - 1)
						{
							blinkCounter = 0;
							
							blinkTime -= 2;
							
							if (blinkTime < 5)
							{
								blinkTime = 5;
							}
						}
					}
					else 
					{
						edibleTiles[c].go.GetComponent<CreamTile>().colorLerp(CreamTile.colorEnd, new Color(0,0,0,0), 0, 0.88f);
					}
				}
				else if (creamWarningTimer == 150)
				{
					edibleTiles[c].go.GetComponent<CreamTile>().colorLerp(CreamTile.colorAttack, new Color(0,0,0,0), 0, 0.88f);

					edibleTiles[c].go.GetComponent<CreamTile>().triggerBorderSpikes();
				}
				else if (creamWarningTimer >= 190)
				{
					if (creamWarningTimer < 210)
					{
						float perc = (creamWarningTimer - 190) / 20.0f;

						if (perc < 0)
						{
							perc = 0;
						}

						edibleTiles[c].go.GetComponent<CreamTile>().colorLerp(CreamTile.colorAttack, CreamTile.colorStart, perc, 0.88f);
					}
					else 
					{
						edibleTiles[c].go.GetComponent<CreamTile>().colorLerp(CreamTile.colorStart, new Color(0,0,0,0), 0, 0.88f);

						creamWarningTimer = 0;
						
						blinkTime = 20;
					}
				}
			}
		}
	}

	public void setActive(bool active)
	{
		gameObject.SetActive(active);

		if (challengeLevel != null)
		{
			challengeLevel.gameObject.SetActive(active);
		}
	}

	public void resetChallenge()
	{
		for(int i = 0; i < pathEntities.Count; i++)
		{
			pathEntities[i].resetPosition();
		}

		for (int i = 0; i < hands.Count; i++)
		{
			hands[i].resetPosition();
		}

		for (int i = 0; i < jellyfishes.Count; i++)
		{
			jellyfishes[i].resetPosition();
		}

		for (int i = 0; i < cupcakes.Count; i++)
		{
			cupcakes[i].resetForChallenge();
		}

		for (int i = 0; i < breakableBlocks.Count; i++)
		{
			breakableBlocks[i].resetForChallenge();
		}

		for (int i = 0; i < keys.Count; i++)
		{
			keys[i].resetForChallenge();
		}

		// Requires a ChallengeController on this object; entities are reset before it re-enters
		// the challenge.
		gameObject.GetComponent<ChallengeController>().enterChallenge();
	}
}
