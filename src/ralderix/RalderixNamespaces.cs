// BigBossManager.cs and CasinoPanel.cs import ralderix.script and ralderix.UI, from which they use
// nothing that is here; declaring the two namespaces lets those using directives resolve.
namespace ralderix.script
{
}

namespace ralderix.UI
{
}
