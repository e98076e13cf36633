// Stand-in for the DOTween tweening library (namespace DG.Tweening). The game's files only import the
// namespace and call none of it, so only the namespace's entry class is here.
namespace DG.Tweening
{
	public static class DOTween
	{
	}
}
