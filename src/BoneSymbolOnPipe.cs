/*
 * Shows whether a level's toy has been collected: init links the symbol to the level for a build
 * index and reads its toy index, and updateSymbol swaps the sprite.
 */
using UnityEngine;

public class BoneSymbolOnPipe : MonoBehaviour {
	public Sprite toyCollected;
	public Sprite toyNotCollected;
	private int buildIndex;
	private int indexToy;
	void Start () {
		
	}
	public void init(int _buildIndex){
		buildIndex = _buildIndex;
		Level level = GameController.getLevel(buildIndex);
		gameObject.GetComponent<SpriteRenderer>().enabled = true;
		indexToy = GameController.levelParameters[buildIndex].indexToy;
		level.boneSymbol = this;
		updateSymbol();
	}
	public void updateSymbol(){
		if(DogToyCollectible.getToyCollected(indexToy)){
			gameObject.GetComponent<SpriteRenderer>().sprite = toyCollected;
		}
		else{
			gameObject.GetComponent<SpriteRenderer>().sprite = toyNotCollected;
		}
	}
}
