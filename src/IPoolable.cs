/// <summary>
/// Told by Pool when it takes the item back and when it hands it out again.
/// </summary>
public interface IPoolable
{
    void OnAddToPool();

    void OnRemoveFromPool();
}
