using System.Threading.Tasks;
using Firebase.Auth;

namespace IdleDefense
{
    /// <summary>
    /// Anonymous Firebase sign-in, which the database needs before it is used.
    /// </summary>
    public class RFirebaseAuth : System.IDisposable
    {
        private FirebaseAuth mAuth;

        public void initialize()
        {
            if (mAuth == null)
            {
                mAuth = FirebaseAuth.DefaultInstance;
            }
        }

        /// <summary>
        /// Needs initialize first.
        /// </summary>
        public Task signinAnnonymously()
        {
            return mAuth.SignInAnonymouslyAsync();
        }

        public void Dispose()
        {
        }
    }
}
