/*
 * Runs a path-bound enemy through four phases, advanced one tick per FixedUpdate by separate
 * counters: waiting, a spawn animation, a pause, then a throw that launches one cherry bomb
 * upward. After a throw the cycle stays idle until reset or resetForChallenge restarts the waiting
 * counter. deactivate blocks only the moves into the spawn and throw phases, so an animation
 * already running still finishes.
 */
using UnityEngine;

public class Cupcake : EntityOnPath {

    public Sprite[] sprites;
    private CherryBomb cherryBomb;
    private int throwTimer;
    private int createTimer;
    private int readyToThrowTimer;
    /// <summary>
    /// Starts at 1, so the first cycle begins waiting at once; zero means the waiting phase is off.
    /// </summary>
    private int waitingToCreateTimer = 1;
    /// <summary>
    /// Only the first pause after setSpeed or resetForChallenge uses the speed-based value; each
    /// pause after that is 60 ticks.
    /// </summary>
    private int pauseTime = 60;
    private bool fast;
    private bool deactivated;

    public override void setSpeed(float sp) {
        this.speed = sp;
        // For example, a speed of 0.45 gives a 45-tick pause, because the cast truncates any
        // fraction.
        this.pauseTime = (int)(this.speed*100);
    }

    public override void setOffset() {
        //Do nothing
    }

    public void init(Level l, int xT, int yT){
        this.level = l;
        this.xTile = xT;
        this.yTile = yT;
        this.level.cupcakes.Add(this);
    }

    void FixedUpdate(){
        //If parent isn't the activeScene, just return, don't perform any actions.
        if((this.transform.parent).GetComponent<Level>() != GameController.getCurrentLevel()){
            return;
        }
        if(throwTimer > 0){
            // Each throw frame lasts two ticks, so throwTimer values 1 to 44 show sprites 0 to 21.
            this.GetComponent<SpriteRenderer>().sprite = sprites[(throwTimer - 1)/2];
            // The null check keeps it to one bomb per throw until reset clears the reference.
            if((throwTimer -1)/2 == 6 && cherryBomb == null){
                this.generateBomb();
            }
            throwTimer += 1;
            // This is checked after the increment, so the throw ends when throwTimer reaches 45.
            if((throwTimer -1)/2 == 22){
                this.throwTimer = 0;
            }
        }

        if(waitingToCreateTimer > 0){
            waitingToCreateTimer += 1;
            if(waitingToCreateTimer >= 50 && deactivated == false){
                this.waitingToCreateTimer = 0;
                this.createTimer = 1;
            }
        }

        if(createTimer > 0){
            this.GetComponent<SpriteRenderer>().sprite = sprites[(createTimer - 1)/2+22];
            this.createTimer += 1;
            // This test only passes once, when createTimer has just become 2, so the spawn sound
            // plays a single time.
            if( (createTimer - 1)/2+22 == 22){
                SoundManager.getInstance().playSound("cupcake spawn", .55f, false);
            }
            // Frame index 33 is reached at createTimer 23, which hands off to the pause phase.
            if( (createTimer - 1)/2+22 == 33){
                this.createTimer = 0;
                this.readyToThrowTimer = 1;
            }
        }

        if(readyToThrowTimer > 0 && deactivated == false){
            this.readyToThrowTimer += 1;
            if(readyToThrowTimer >= pauseTime){
                this.readyToThrowTimer = 0;
                this.throwTimer = 1;
                pauseTime = 60;
            }
        }
    }
    
    public void setFast(){
        fast = true;
    }

    private void generateBomb(){
        GameObject bomb = GameObject.Instantiate(GameController.instance.getPrefab("cherry_bomb"));
        bomb.transform.parent = this.transform.parent;
        bomb.transform.localPosition = this.transform.localPosition+new Vector3(0, 60, 0);
        cherryBomb = bomb.GetComponent<CherryBomb>();
        cherryBomb.init(this.level, this.fast);
        cherryBomb.moveDirection = DogController.DIRECTION.UP;
        cherryBomb.cupcake = this;
        // When a boss cake is present, the bomb moves more slowly.
        if(level.bossCake != null){
            cherryBomb.movingSpeed = 3.4f;
        }else{
            cherryBomb.movingSpeed = 5;
        }

        SoundManager.getInstance().playSound("cupcake throw", .6f, false);
    }

    public void reset(){
        this.cherryBomb = null;
        waitingToCreateTimer = 1;
    }

    public void resetForChallenge(){
        if(cherryBomb != null){
            GameObject.Destroy(cherryBomb.gameObject);
        }
        cherryBomb = null;
        waitingToCreateTimer = 1;
        throwTimer = 0;
        waitingToCreateTimer = 1;
        createTimer = 0;
        readyToThrowTimer = 0;
        // Sprite 21, the last throw frame, serves as the idle look.
        this.GetComponent<SpriteRenderer>().sprite = sprites[21];
        pauseTime = (int)(this.speed*100);
    }

    public void deactivate(){
        deactivated = true;
    }

    public void reactivate(){
        deactivated = false;
    }
}
