// Stand-in for the Firebase SDK's core (namespace Firebase): the dependency check answers at once that
// everything is available, since the services below need nothing installed on this machine.
using System.Threading.Tasks;

namespace Firebase
{
	public enum DependencyStatus
	{
		Available,
	}

	public class FirebaseApp
	{
		public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
		{
			return Task.FromResult(DependencyStatus.Available);
		}
	}
}
