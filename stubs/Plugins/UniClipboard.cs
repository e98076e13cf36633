// Stand-in for the UniClipboard device plugin (the system clipboard): the game only reads it, and on this
// machine it holds nothing for the game, so it reads empty.
public static class UniClipboard
{
	public static string GetText()
	{
		return string.Empty;
	}
}
