/// <summary>
/// Single callback that receives a hit amount as a float.
/// </summary>
public interface IOnHit
{
    void OnHit(float pHit);
}
