/*
 * Models one straight segment of the dog's body as two stacked sprite layers, each a stretched
 * middle piece plus an end cap. create instantiates and rotates the pieces, and updateGraphics
 * then places them from position, direction, length and the owning dog's state, which flips the
 * segment backward while legs retract. switchRetractLegs shifts the segment by its length and
 * toggles the top layer's collider. The collision helpers test points, circles and rectangles
 * against the segment with a 6-unit half-width.
 */
using UnityEngine;
using System.Collections.Generic;

public class BodyPart {

  
  public Vector3 position;
  public Sprite[] animStretch;
  
  /// <summary>
  /// Index 0 is the outline layer and index 1 the top layer; create fills both, and updateGraphics
  /// and switchRetractLegs dereference them.
  /// </summary>
  public Layer[] layers = new Layer[2];
  public List<GameObject> droplets = new List<GameObject>();

  public float length = 1;

  public DogController.DIRECTION direction = DogController.DIRECTION.UP;
  public DogController.DIRECTION relativeTurn = DogController.DIRECTION.LEFT;
  public bool flipped;
  public bool reverse;

  public PipeEnd enteringPipe;
  public PipeEnd exitingPipe;


  /// <summary>
  /// Taken from the top layer's middle piece; switchRetractLegs enables it only while legs are not
  /// retracted.
  /// </summary>
  private BoxCollider2D collider;
  public DogController dog;

	
  /// <summary>
  /// mid is the piece stretched along the segment, end the cap placed at its far end.
  /// </summary>
  public struct Layer{
    public GameObject mid, end;
    public float yOffset, length;
  }

  public void create( Vector3 pos, 
                      DogController.DIRECTION d, 
                      float l, 
                      DogController.DIRECTION relTurn,
                      DogController dogController){
    dog = dogController;

    position = pos;
    length = l;
    direction = d;
    relativeTurn = relTurn;

    // The pieces are rotated only here; later calls move and rescale them but keep this rotation.
    float angle = DogController.angleFromDirection(d);  
    

    for(int layer = 0; layer < layers.Length ; layer++){
      layers[layer] = new Layer();
      if(layer == 0){
        layers[layer].mid = GameObject.Instantiate(GameController.instance.dogBodyOultineMid);
        layers[layer].end = GameObject.Instantiate(GameController.instance.dogBodyOultineEnd);
      }
      if(layer == 1){
       layers[layer].mid = GameObject.Instantiate(GameController.instance.dogBodyTopMid);
        layers[layer].end = GameObject.Instantiate(GameController.instance.dogBodyTopEnd);
        collider = layers[layer].mid.GetComponent<BoxCollider2D>();
        
      }
      layers[layer].mid.transform.Rotate(new Vector3(0,0,angle));
      layers[layer].end.transform.Rotate(new Vector3(0,0,angle));
    }
    
    updateGraphics(length);
  
  }
  /// <summary>
  /// Stretches each middle piece along its rotated y axis by the length, then moves the end cap to
  /// getEndPosition.
  /// </summary>
  public void updateGraphics(float l){
    float angle = DogController.angleFromDirection(direction);  
    length = l;

    for(int layer = 0; layer < layers.Length; layer++){
      layers[layer].mid.transform.position = position;

      Vector3 midScale = layers[layer].mid.transform.localScale;

      float offset = 1 ;

      // While legs retract the scale is negated so the middle piece grows backward from position;
      // length 10 gives scale -10, and getEndPosition then puts the cap at position itself.
      if(dog.state == DogController.STATE.LEGS_RETRACTING){
        midScale.y = -length;
        offset = 0;
      }
      else {
        midScale.y = length;
      }
      layers[layer].mid.transform.localScale = midScale;
      layers[layer].end.transform.position = getEndPosition(0);
    }

  }


  /// <summary>
  /// Returns position moved by length + offset along (-sin a, cos a), with a the direction's angle
  /// in degrees; a = 90 and length 10 gives position + (-10, 0). While legs retract the length term
  /// cancels, leaving only offset.
  /// </summary>
  public Vector3 getEndPosition(float offset = 0){
  	float offsetPosition =  0;

     if(dog.state == DogController.STATE.LEGS_RETRACTING)
      offsetPosition = -length;
    
  	float angle = DogController.angleFromDirection(direction);
    float toDog = length  + offset;

      return position + new Vector3( -Mathf.Sin(angle* Mathf.PI/180) * (toDog+offsetPosition),
                  // r *sin Angle
                  Mathf.Cos(angle* Mathf.PI/180) * (toDog+offsetPosition),
                  // r *cos Angle
                  0);
  }
    /// <summary>
    /// In the four listed states the start is position itself; in any other state it lies length +
    /// offset behind position, so angle 0 and length 10 give position + (0, -10).
    /// </summary>
    public Vector3 getStartPosition(float offset = 0){
      if(dog.state == DogController.STATE.EXTENDING || 
        dog.state == DogController.STATE.IDLE ||
        dog.state == DogController.STATE.HEAD_RETRACTING ||
        dog.state == DogController.STATE.BOUNCE_SQUASH){
        return position;
      }

    float offsetPosition =  0;
    float angle = DogController.angleFromDirection(direction) + 180;
    float toDog = length + offset;

      return position + new Vector3(
                  -Mathf.Sin(angle* Mathf.PI/180) * (toDog+offsetPosition),
                  // r *sin Angle
                  Mathf.Cos(angle* Mathf.PI/180) * (toDog+offsetPosition),
                  // r *cos Angle
                  0);
  }
  /// <summary>
  /// Moves both middle pieces by length along the direction when retracting, or back against it
  /// otherwise, then takes the new position from layer 0; any other DIRECTION moves nothing.
  /// updateGraphics reads dog.state again, so the scale sign follows the dog's state at call time.
  /// </summary>
  public void switchRetractLegs(bool retract){
    for(int layer = 0; layer < layers.Length; layer++){
      //change position for legs
      int moveSign = 1;
      if(!retract) moveSign = -1;

      if(direction == DogController.DIRECTION.UP){
        layers[layer].mid.transform.position += new Vector3(0,length*moveSign,0);
      }
      else if(direction == DogController.DIRECTION.DOWN){
        layers[layer].mid.transform.position += new Vector3(0,-length*moveSign,0);
      }
      else if(direction == DogController.DIRECTION.RIGHT){
        layers[layer].mid.transform.position += new Vector3(length*moveSign,0,0);
      }
      else if(direction == DogController.DIRECTION.LEFT){
        layers[layer].mid.transform.position += new Vector3(-length*moveSign,0,0);
      }
    }
    position = layers[0].mid.transform.position;
    updateGraphics(length);
    collider.enabled = (!retract);
  }

  /// <summary>
  /// True when the point lies strictly ahead of position along the direction, less than length away
  /// and less than 6 units off the axis. UP, position (0,0), length 20: (3,10) hits, (0,20) and
  /// (7,5) miss. Other directions return false.
  /// </summary>
  public bool collideWithPoint(Vector3 pointPos){
    if(direction == DogController.DIRECTION.UP){
        if(pointPos.y > position.y && 
           pointPos.y - position.y < length &&
           Mathf.Abs(position.x - pointPos.x) < 6)
            return true;

    }
    else if(direction == DogController.DIRECTION.DOWN){
        if(pointPos.y < position.y && 
           position.y - pointPos.y < length &&
           Mathf.Abs(position.x - pointPos.x) < 6)
            return true;
    }
    else if(direction == DogController.DIRECTION.RIGHT){
        if(pointPos.x > position.x && 
           pointPos.x - position.x < length &&
           Mathf.Abs(position.y - pointPos.y) < 6)
            return true;
    }
    else if(direction == DogController.DIRECTION.LEFT){
        if(pointPos.x < position.x && 
           position.x - pointPos.x < length &&
           Mathf.Abs(position.y - pointPos.y) < 6)
            return true;
    }
    return false;
  }
  /// <summary>
  /// Hit test of a circle against the segment, 6 units to each side as in collideWithPoint; hitPoint
  /// is the segment's point nearest the centre.
  /// </summary>
  public bool collisionWithCircle(Vector2 center, float radius, ref Vector2 hitPoint){
    Vector2 closest = closestPointTo(center);
    // The 6 widens the segment into a strip, so with radius 8 a centre just under 14 units away
    // still hits.
    if((closest - center).magnitude >= radius + 6)
      return false;
    hitPoint = closest;
    return true;
  }
  /// <summary>
  /// Hit test of a rectangle (position is its top-left corner, height reaching downward) against
  /// the segment's strip; hitPoint is the segment's point nearest the rectangle's centre.
  /// </summary>
  public bool collisionWithRectangle(Rect r, ref Vector2 hitPoint){
    Vector2 start = getStartPosition();
    float angle = DogController.angleFromDirection(direction);
    // The end is built from the start here, not from getEndPosition, so the strip always spans
    // length past the start.
    Vector2 end = start + new Vector2(-Mathf.Sin(angle* Mathf.PI/180), Mathf.Cos(angle* Mathf.PI/180)) * length;
    // Padded 6 on each side in the top-left convention: start (0,0) and end (0,20) give x -6, top
    // 26, width 12, height 32, covering y from -6 to 26.
    Rect strip = new Rect(Mathf.Min(start.x, end.x) - 6, Mathf.Max(start.y, end.y) + 6,
                          Mathf.Abs(end.x - start.x) + 12, Mathf.Abs(end.y - start.y) + 12);
    if(!rectOverlap(strip, r))
      return false;
    hitPoint = closestPointTo(new Vector2(r.x + r.width / 2, r.y - r.height / 2));
    return true;
  }
  private bool valueInRange(float value, float min, float max){ 
    return (value >= min) && (value <= max);
  }
  /// <summary>
  /// Intervals overlap when either one's start lies inside the other; y runs from y - height up to
  /// y because position is the top, and touching edges count.
  /// </summary>
  private bool rectOverlap(Rect A, Rect B){
    bool xOverlap = valueInRange(A.position.x, B.position.x, B.position.x + B.width)||
                    valueInRange(B.position.x, A.position.x, A.position.x + A.width);
    bool yOverlap = valueInRange(A.position.y, B.position.y-B.height, B.position.y)||
                    valueInRange(B.position.y, A.position.y-A.height, A.position.y);

    return xOverlap && yOverlap;
  }


  /// <summary>
  /// Clamps the point onto the segment's line between start and start + length; a point exactly on
  /// an end value gives that end. An unknown direction gives Vector2.zero.
  /// </summary>
  public Vector2 closestPointTo(Vector2 point){
    // Measured from getStartPosition, so outside the four states where start equals position the
    // segment begins behind position.
    Vector2 dogStart = getStartPosition();

    if(direction == DogController.DIRECTION.UP){
      // UP, start (0,0), length 20: (5,10) gives (0,10), (5,30) gives (0,20), (5,-3) gives (0,0).
      if(point.y > dogStart.y && point.y < dogStart.y + length)
        return new Vector2(dogStart.x, point.y);
      if(point.y >= dogStart.y + length)
        return new Vector2(dogStart.x, dogStart.y + length);
      if(point.y <= dogStart.y)
        return new Vector2(dogStart.x, dogStart.y);
    }
    if(direction == DogController.DIRECTION.DOWN){
        if(point.y < dogStart.y && point.y > dogStart.y - length)
        return new Vector2(dogStart.x, point.y);
      if(point.y >= dogStart.y)
        return new Vector2(dogStart.x, dogStart.y);
      if(point.y <= dogStart.y - length)
        return new Vector2(dogStart.x, dogStart.y - length);
    }
    if(direction == DogController.DIRECTION.RIGHT){
        if(point.x > dogStart.x && point.x < dogStart.x + length)
        return new Vector2(point.x, dogStart.y);
      if(point.x >= dogStart.x + length)
        return new Vector2(dogStart.x + length, dogStart.y);
      if(point.x <= dogStart.x)
        return new Vector2(dogStart.x, dogStart.y);
    }
    if(direction == DogController.DIRECTION.LEFT){
        if(point.x < dogStart.x && point.x > dogStart.x - length)
        return new Vector2(point.x, dogStart.y);
      if(point.x >= dogStart.x)
        return new Vector2(dogStart.x, dogStart.y);
      if(point.x <= dogStart.x - length)
        return new Vector2(dogStart.x - length, dogStart.y);
    }
    return Vector2.zero;
  }
}
