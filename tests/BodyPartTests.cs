using UnityEngine;
using Xunit;

// The dog's body against hazards: circles (flames, bottles, bombs, saws) and rectangles (candles, doors, crushers) whose
// position is the top-left corner with the height reaching downward.
public class BodyPartTests : GameTest
{
	[Fact]
	public void ASegmentMeetsCirclesAndRectanglesWithinItsSixUnitStrip()
	{
		StartGame();
		Do("key right\nframes 20");
		BodyPart part = Game.dog.bodyParts[Game.dog.bodyParts.Count - 1];
		Assert.Equal(DogController.DIRECTION.RIGHT, part.direction);
		Vector2 start = part.getStartPosition(), hit = Vector2.zero;
		float y = start.y, x = start.x + 20;

		Assert.True(part.collisionWithCircle(new Vector2(x, y + 10), 5, ref hit));
		Assert.Equal(new Vector2(x, y), hit);
		Assert.False(part.collisionWithCircle(new Vector2(x, y + 12), 5, ref hit));
		Assert.True(part.collisionWithCircle(new Vector2(start.x + part.length + 4, y), 5, ref hit));
		Assert.Equal(new Vector2(start.x + part.length, y), hit);

		hit = Vector2.zero;
		Assert.True(part.collisionWithRectangle(new Rect(x - 5, y + 10, 10, 10), ref hit));
		Assert.Equal(new Vector2(x, y), hit);
		Assert.False(part.collisionWithRectangle(new Rect(x - 5, y + 17, 10, 10), ref hit));
		Assert.False(part.collisionWithRectangle(new Rect(x - 5, y - 8, 10, 10), ref hit));
		Assert.False(part.collisionWithRectangle(new Rect(start.x + part.length + 7, y + 5, 10, 10), ref hit));
		Assert.Empty(Player.errors);
	}
}
