namespace ralderix
{
    /// <summary>
    /// Pooled objects; the pool's obtain and free listeners call these.
    /// </summary>
    public interface IPoolItem
    {
        void onItemObtain();

        void onItemFree();
    }
}
