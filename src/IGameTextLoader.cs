/// <summary>
/// Localized text lookup by numeric ID, with a settable current locale string.
/// </summary>
public interface IGameTextLoader
{
    void SetLocale(string locale);
    string GetLocale();
    string Load(int pID);
}
