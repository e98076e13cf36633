/*
 * Parameterless check that CoroutineUtil.WaitUntil polls each frame until true.
 */
namespace ralderix
{
    public delegate bool ConditionalDelegate();
}
