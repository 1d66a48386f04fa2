/*
 * Holds an error type in a static field, so it outlives this object, and on Start shows its
 * localized text in a popup once before resetting it to None.
 */
using UnityEngine;

public class ErrorCheck : MonoBehaviour
{
    static ErrorMessageTypes m_error = ErrorMessageTypes.None;

    public static void SetError(ErrorMessageTypes pType) { m_error = pType; }

    void Start()
    {
        if(m_error != ErrorMessageTypes.None)
        {
            FindObjectOfType<Popup>().ShowPopup(new PopupModel(GameTextLoader.Load((int)m_error), () => { }));
            m_error = ErrorMessageTypes.None;
        }
    }
}
