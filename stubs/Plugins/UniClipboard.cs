// Stand-in for the UniClipboard device plugin (the system clipboard): a clipboard held in memory.
public static class UniClipboard
{
	private static string sText = "";

	public static void SetText(string pText)
	{
		sText = pText;
	}

	public static string GetText()
	{
		return sText;
	}
}
