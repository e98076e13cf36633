/*
 * Static, in-memory login flags and play-service user details shared by other code; nothing here
 * is saved.
 */
using ralderix;
namespace IdleDefense
{
	public static  class Temp
	{
		public static bool loggedFirebaseData;
		public static bool loggedGameService;

		public static string loggedPlayServiceUserId = string.Empty;
		public static string loggedPlayServiceUserName = string.Empty;
	}
}
