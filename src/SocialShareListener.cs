using UnityEngine;

/// <summary>
/// Credits the share-for-gems reward once the share sheet has been used.
/// </summary>
public class SocialShareListener : MonoBehaviour
{
	private const int SHARE_REWARD = 20;

	public void Shared(string result)
	{
		GameController.instance.totalGems += SHARE_REWARD;
		GameController.instance.ui.gemCount.setStringValue(GameController.instance.totalGems.ToString());
		PlayerPrefs.SetInt("total gems", GameController.instance.totalGems);
		// The level may have no free-gems pad.
		FreeGemsPad pad = GameController.getCurrentLevel().freeGemsPad;
		if(pad != null)
		{
			pad.deactivate();
		}
		GameController.instance.ui.sharePopup.close();
		// Read by GlobalSettings.shouldShowFreeGems, so the pad is not offered again.
		PlayerPrefs.SetInt("free gems taken", 1);
		PlayerPrefs.Save();
	}
}
