using UnityEngine;

/// <summary>
/// Text in the sprite number font: one child glyph object per character, laid out left to right
/// from this object's origin. The font holds the digits, space and A-D (A gem icon, B separator,
/// C toy not collected, D toy collected).
/// </summary>
public class TextComponent : MonoBehaviour
{
	private const string CHARACTERS = "0123456789 ABCD";
	// One sprite per entry of CHARACTERS, in that order.
	public Sprite[] glyphs;
	public float spacing = 10;

	private string value;
	private Color tint = new Color(1, 1, 1, 1);

	public void setStringValue(string s)
	{
		// Called every step for the challenge timer, so an unchanged string costs nothing.
		if(s == value)
		{
			return;
		}
		value = s;
		for(int i = 0; i < s.Length; ++i)
		{
			if(i == transform.childCount)
			{
				GameObject glyph = new GameObject("glyph");
				glyph.AddComponent<SpriteRenderer>();
				glyph.transform.parent = transform;
				glyph.transform.localPosition = new Vector3(i * spacing, 0, 0);
				glyph.transform.localScale = new Vector3(1, 1, 1);
			}
			GameObject glyphObject = transform.GetChild(i).gameObject;
			glyphObject.SetActive(true);
			SpriteRenderer sr = glyphObject.GetComponent<SpriteRenderer>();
			sr.sprite = glyphs[CHARACTERS.IndexOf(s[i])];
			sr.color = tint;
		}
		for(int i = s.Length; i < transform.childCount; ++i)
		{
			transform.GetChild(i).gameObject.SetActive(false);
		}
	}
	public void setVisible(bool v)
	{
		gameObject.SetActive(v);
	}
	public void setTint(Color c)
	{
		tint = c;
		for(int i = 0; i < transform.childCount; ++i)
		{
			transform.GetChild(i).GetComponent<SpriteRenderer>().color = c;
		}
	}
	public void setScale2(float s)
	{
		transform.localScale = new Vector3(s, s, 1);
	}
}
