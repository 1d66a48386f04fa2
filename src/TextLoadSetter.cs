/*
 * On Awake, replaces the Text component on the same GameObject with the loaded string for the
 * configured ID.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextLoadSetter : MonoBehaviour
{
    [SerializeField] private int m_textId;

    void Awake()
    {
        var text = GetComponent<Text>();
        text.text = GameTextLoader.Load(m_textId); 
    }
}
