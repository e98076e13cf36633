namespace IdleDefense
{
    /// <summary>
    /// Told when the items it holds have changed. In the caller's namespace: Inventory does not
    /// import ralderix.
    /// </summary>
    public interface IHasChanged
    {
        void HasChanged();
    }
}
