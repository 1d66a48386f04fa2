/*
 * Unity view for the title screen. On Awake it finds its presenter on the same GameObject, binds
 * itself to it, and wires every button to a presenter handler. Plain buttons call a handler
 * directly, while confirm buttons pass a value: the typed room name, or a fixed difficulty or
 * character number. The presenter calls back into the Show and Hide methods, which toggle
 * CanvasGroups and set parameters on this GameObject's Animator.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class TitleView : MonoBehaviour, ITitleView
{
    [Header("Title Menu")]
    [SerializeField] private CanvasGroup m_titleMenuHolder;
    [SerializeField] private Button m_createRoomButton;
    [SerializeField] private Button m_characterSelectButton;
    [SerializeField] private Button m_joinRoomButton;
    [SerializeField] private Button m_exitGameButton;

    [Header("Join Room")]
    [SerializeField] private CanvasGroup m_joinRoomMenuHolder;
    [SerializeField] private InputField m_roomNameInput;
    [SerializeField] private Button m_joinRoomConfirmButton;
    [SerializeField] private Button m_joinRoomExitButton;

    [Header("Create Room")]
    [SerializeField] private CanvasGroup m_createRoomMenuHolder;
    [SerializeField] private Button[] m_createRoomConfirmButtons;
    [SerializeField] private Button m_createRoomExitButton;

    [Header("Character Select")]
    [SerializeField] private CanvasGroup m_characterMenuHolder;
    [SerializeField] private Button[] m_characterButtons;
    [SerializeField] private Button m_characterSelectExitButton;

    /// <summary>
    /// Taken from this GameObject in Awake; Show and Hide act on it, while each submenu has its own
    /// holder group.
    /// </summary>
    private CanvasGroup m_canvasGroup;
    /// <summary>
    /// Found with GetComponent, so an ITitlePresenter component must sit on the same GameObject, or
    /// the BindView call in Awake throws.
    /// </summary>
    private ITitlePresenter m_presenter;

    private void Awake()
    {
        this.m_canvasGroup = this.GetComponent<CanvasGroup>();
        this.m_presenter = this.GetComponent<ITitlePresenter>();
        // Must come before the listener setup below, because every listener reads m_presenter.
        this.m_presenter.BindView(this);

        this.m_createRoomButton.onClick.AddListener(this.m_presenter.OnCreateRoomButton);
        this.m_joinRoomButton.onClick.AddListener(this.m_presenter.OnJoinRoomButton);
        this.m_exitGameButton.onClick.AddListener(this.m_presenter.OnExitGameButton);
        this.m_characterSelectButton.onClick.AddListener(this.m_presenter.OnCharacterSelectButton);

        // The lambda reads the input text at click time, so the name typed before confirming is
        // the one sent.
        this.m_joinRoomConfirmButton.onClick.AddListener(() =>
        {
            this.m_presenter.OnJoinRoom(this.m_roomNameInput.text);
        });

        this.m_joinRoomExitButton.onClick.AddListener(this.m_presenter.OnJoinRoomExitButton);

        // Buttons map to difficulty 2, 3 and 4 in array order, and the fourth maps to 1. The array
        // needs at least four entries, or Awake throws.
        this.m_createRoomConfirmButtons[0].onClick.AddListener(() =>
        {
            this.m_presenter.OnCreateRoom(2);
        });

        this.m_createRoomConfirmButtons[1].onClick.AddListener(() =>
        {
            this.m_presenter.OnCreateRoom(3);
        });

        this.m_createRoomConfirmButtons[2].onClick.AddListener(() =>
        {
            this.m_presenter.OnCreateRoom(4);
        });

        this.m_createRoomConfirmButtons[3].onClick.AddListener(() =>
        {
            this.m_presenter.OnCreateRoom(1);
        });

        this.m_createRoomExitButton.onClick.AddListener(this.m_presenter.OnCreateRoomExitButton);

        // Character buttons pass 1 to 4, one more than their array index; BindCharacter uses the
        // same offset.
        this.m_characterButtons[0].onClick.AddListener(() =>
        {
            this.m_presenter.OnCharacterSelect(1);
        });

        this.m_characterButtons[1].onClick.AddListener(() =>
        {
            this.m_presenter.OnCharacterSelect(2);
        });

        this.m_characterButtons[2].onClick.AddListener(() =>
        {
            this.m_presenter.OnCharacterSelect(3);
        });

        this.m_characterButtons[3].onClick.AddListener(() =>
        {
            this.m_presenter.OnCharacterSelect(4);
        });

        this.m_characterSelectExitButton.onClick.AddListener(this.m_presenter.OnCharacterSelectExitButton);
    }

    public void ShowCreateRoomMenu()
    {
        this.m_createRoomMenuHolder.Show();
        // Fires the GameCreate trigger each time this menu opens; this needs an Animator component
        // on this GameObject.
        this.GetComponent<Animator>().SetTrigger("GameCreate");
    }

    public void ShowJoinRoomMenu()
    {
        this.m_joinRoomMenuHolder.Show();
    }

    public void ShowMainSelectMenu()
    {
        this.m_titleMenuHolder.Show();
    }

    public void HideJoinRoomMenu()
    {
        this.m_joinRoomMenuHolder.Hide();
    }

    public void HideCreateRoomMenu()
    {
        this.m_createRoomMenuHolder.Hide();
    }

    public void HideMainSelectMenu()
    {
        this.m_titleMenuHolder.Hide();
    }

    public void Show()
    {
        this.m_canvasGroup.Show();
        // Start is set as a bool, and nothing in this class sets it back to false, including Hide.
        this.GetComponent<Animator>().SetBool("Start", true);
    }

    public void Hide()
    {
        this.m_canvasGroup.Hide();
    }

    public void HideCharacterMenu()
    {
        this.m_characterMenuHolder.Hide();
    }

    public void ShowCharacterMenu()
    {
        this.m_characterMenuHolder.Show();
        // CharacterSelect stays true after this call, because HideCharacterMenu does not clear it.
        this.GetComponent<Animator>().SetBool("CharacterSelect", true);
    }

    public void BindCharacter(int pSelectedCharacter)
    {
        // The loop runs over character numbers 1 to 4. The selected one gets false as the second
        // argument and the others true. For example, 2 gives (1,true), (2,false), (3,true),
        // (4,true); any value outside 1 to 4 gives true for all four.
        for (int i = 1; i <= 4; i++)
        {
            Sprite sprite = GameSpriteLoader.LoadStateSprite(i, i != pSelectedCharacter);
            // Takes the last Image in the button's hierarchy, in GetComponentsInChildren order. If
            // the button has no child Image, this is the button's own Image.
            var image = this.m_characterButtons[i - 1].GetComponentsInChildren<Image>().Last();
            image.sprite = sprite;
            // Resizes the image to the new sprite's pixel size, so sprites of different sizes keep
            // their own proportions.
            image.SetNativeSize();
        }
    }
}
