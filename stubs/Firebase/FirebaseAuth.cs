// Stand-in for Firebase Authentication (namespace Firebase.Auth), a sign-in service, so a plain one:
// an anonymous sign-in answers at once with a local anonymous user; there is no account behind it.
using System.Threading.Tasks;

namespace Firebase.Auth
{
	public class FirebaseUser
	{
		public string UserId { get; internal set; }
	}

	public class FirebaseAuth
	{
		public static FirebaseAuth DefaultInstance { get; } = new FirebaseAuth();

		public Task<FirebaseUser> SignInAnonymouslyAsync()
		{
			return Task.FromResult(new FirebaseUser { UserId = "anonymous" });
		}
	}
}
