/// <summary>
/// Starts the game-services sign-in.
/// </summary>
public static class GoogleSignoutListener
{
	public static void signIn()
	{
		GameServices.SignIn();
	}
}
