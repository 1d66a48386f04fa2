/// <summary>
/// Screen fade control: start fading, set the fade amount, and end fading.
/// </summary>
public interface IScreenEffect
{
    void ShowFading();
    void SetFadingAmount(float pAmount);
    void EndFading();
}
