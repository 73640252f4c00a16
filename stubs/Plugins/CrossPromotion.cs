// Stand-in for the cross-promotion plug-in: opens the developer's "more games" page; here it only prints that it opens.
using System;
using UnityEngine;

public class CrossPromotion : MonoBehaviour
{
	public static CrossPromotion instance;

	private void Awake()
	{
		instance = this;
	}
	public void OpenMoreRalnozo()
	{
		Console.WriteLine("[more games] the developer's more-games page opens");
	}
}
