namespace ralderix
{
    /// <summary>
    /// Helpers for BigNumberAlpha. GiftsManager imports it with `using static` and uses none of
    /// its members, so it holds none.
    /// </summary>
    public static class BigNumberUtil
    {
    }
}
