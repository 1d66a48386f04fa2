/*
 * Builds a two-button popup whose positive action calls OnExit on the death presenter's
 * IDeathModel component; the negative action does nothing.
 */
using UnityEngine;

public class DeathPopupModel
{
    private static void ToTitle()
    {
        var deathPresenter = DependencyInjection.ServiceProvider.Global.GetService<IDeathPresenter>() as MonoBehaviour;
        deathPresenter.GetComponent<IDeathModel>().OnExit();
    }

    public static PopupModel Create()
    {
        return new PopupModel(
            GameTextLoader.Load(3108),
            ToTitle,
            () => {}
        );
    }
}
