using UnityEngine;

/// <summary>
/// Tappable sprite button, polled by its screen. A touch that begins inside the BoxCollider2D holds
/// it down; releasing that touch inside makes isPressed true for that one frame. Touches are read
/// once per frame, by Update or by the first accessor called, so every reader sees the same state
/// whatever the script order, and at timeScale 0 too.
/// </summary>
public class SimpleButton : MonoBehaviour
{
	public Sprite spriteUp;
	public Sprite spriteDown;
	public SpriteRenderer spriteRenderer;

	private BoxCollider2D box;
	private bool clickable = true;
	private bool down;
	private bool pressed;
	private int fingerId;
	private int lastFrame = -1;

	private void Awake()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
		box = GetComponent<BoxCollider2D>();
	}
	private void Update()
	{
		poll();
	}
	private void poll()
	{
		if(lastFrame == Time.frameCount)
		{
			return;
		}
		bool wasDown = down;
		// A button not polled last frame was hidden, so a hold begun before that is lost.
		if(lastFrame != Time.frameCount - 1 || !clickable)
		{
			down = false;
		}
		lastFrame = Time.frameCount;
		pressed = false;
		if(clickable)
		{
			for(int i = 0; i < Input.touchCount; ++i)
			{
				Touch t = Input.GetTouch(i);
				if(t.phase == TouchPhase.Began && !down && isOver(t.position))
				{
					down = true;
					fingerId = t.fingerId;
				}
				else if(down && t.fingerId == fingerId && (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled))
				{
					down = false;
					pressed = t.phase == TouchPhase.Ended && isOver(t.position);
				}
			}
		}
		if(down != wasDown)
		{
			updateGraph();
		}
	}
	private bool isOver(Vector2 screenPos)
	{
		return box.OverlapPoint(Camera.main.ScreenToWorldPoint(screenPos));
	}
	public bool isPressed()
	{
		poll();
		return pressed;
	}
	public bool isDown()
	{
		poll();
		return down;
	}
	public void setClickable(bool c)
	{
		clickable = c;
		if(!c)
		{
			reset();
		}
	}
	/// <summary>
	/// Drops any hold or press; the sprite is left to the caller.
	/// </summary>
	public void reset()
	{
		down = false;
		pressed = false;
	}
	public void updateGraph()
	{
		spriteRenderer.sprite = down ? spriteDown : spriteUp;
	}
}
