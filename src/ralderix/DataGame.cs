namespace ralderix
{
    /// <summary>
    /// Shared game data helpers. GiftsManager imports it with `using static` and uses none of its
    /// members, so it holds none.
    /// </summary>
    public static class DataGame
    {
    }
}
