/*
 * A heads-up display that turns pushed values into UI: time, money, the player and other players,
 * ammo and reload progress, items and missions. Awake wraps each private handler in a Receiver and
 * exposes it through a public property, so values reach the view only through those receivers.
 * List-style handlers share one pattern: fill the first N pooled displays, then hide the rest.
 * Ammo and reload updates share a single fade coroutine, which each update stops and may restart,
 * so the ammo group stays visible while values keep arriving.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameHudView : MonoBehaviour, IGameHudView
{
    public IReceiver<PlayerState> PlayerStateReceiver => m_playerStateReceiver;
    public IReceiver<IEnumerable<PlayerState>> OtherPlayersStateReceiver => m_otherPlayerStateReceiver;
    public IReceiver<string> TimeReceiver => m_timeReceiver;
    public IReceiver<string> MoneyReceiver => m_moneyReceiver;
    public IReceiver<ReloadState> ReloadStateReceiver => m_reloadStateReceiver;
    public IReceiver<ShooterState> ShooterStateReceiver => m_shooterStateReceiver;
    public IReceiver<IEnumerable<ItemData>> ItemDataReceiver => m_itemReceiver;
    public IReceiver<IEnumerable<MissionModel>> MissionModelReceiver => m_missionModelReceiver;

    [SerializeField] private Text m_timeText;
    [SerializeField] private Text m_dateText;
    [SerializeField] private Text m_roomCodeText; 
    [SerializeField] private PlayerStateDisplay m_playerStateDisplay;
    [SerializeField] private PlayerStateDisplay[] m_otherPlayerStateDisplayArray;

    [SerializeField] private CanvasGroup m_shooterAmmoGroup;
    [SerializeField] private Image m_shooterAmmoFillImage;
    [SerializeField] private Text m_shooterNameText;
    [SerializeField] private Text m_moneyText;
    [SerializeField] private Image m_weaponImage;
    [SerializeField] private ItemHolder m_itemHolder;
    
    [SerializeField] private MissionStateDisplay[] m_missionStateDisplayArray; 

    private CanvasGroup m_canvasGroup;
    private Receiver<PlayerState> m_playerStateReceiver;
    private Receiver<IEnumerable<PlayerState>> m_otherPlayerStateReceiver;
    private Receiver<string> m_timeReceiver;
    private Receiver<string> m_moneyReceiver;
    private Receiver<ReloadState> m_reloadStateReceiver;
    private Receiver<ShooterState> m_shooterStateReceiver;
    private Receiver<IEnumerable<ItemData>> m_itemReceiver;
    private Receiver<IEnumerable<MissionModel>> m_missionModelReceiver;
    private List<ItemHolder> m_itemHolders;

    /// <summary>
    /// Handle to the running fade, kept so the next ammo or reload update can stop it before it
    /// dims the group.
    /// </summary>
    private Coroutine m_shooterGroupShowRoutine;
    /// <summary>
    /// Weapon whose name and sprite are on screen, compared by ID so the sprite is loaded only when
    /// the weapon changes.
    /// </summary>
    private WeaponData m_lastData;

    void Awake()
    {
        m_canvasGroup           = GetComponent<CanvasGroup>();
        m_playerStateReceiver   = new Receiver<PlayerState>(PlayerStateReceived);
        m_otherPlayerStateReceiver = new Receiver<IEnumerable<PlayerState>>(OnOtherPlayerStateReceived);
        m_timeReceiver          = new Receiver<string>(OnTimeReceive );
        m_moneyReceiver         = new Receiver<string>(OnMoneyReceive );
        m_reloadStateReceiver   = new Receiver<ReloadState>(OnReloadStateReceive );
        m_shooterStateReceiver  = new Receiver<ShooterState>(OnShooterStateReceive );
        m_itemReceiver          = new Receiver<IEnumerable<ItemData>>(OnItemDataReceive );
        m_missionModelReceiver  = new Receiver<IEnumerable<MissionModel>>(OnMissionModelReceive );
        m_itemHolders = new List<ItemHolder>();

        // The template is cloned 80 times under its own parent and then destroyed, so only the
        // clones remain and at most 80 items can be shown at once.
        var itemCount = 80;
        for(var i = 0; i < itemCount; ++i)
        {
            var itemHolder = Instantiate(m_itemHolder, m_itemHolder.transform.parent);
            m_itemHolders.Add(itemHolder);
            itemHolder.Hide();
        }
        Destroy(m_itemHolder.gameObject);
    }

    private void OnMissionModelReceive(IEnumerable<MissionModel> pMissionModels)
    {
        // The sequence must not hold more models than there are mission displays, or the index
        // runs past the array.
        var iter = 0;
        foreach(var model in pMissionModels)
        {
            m_missionStateDisplayArray[iter].Show();
            m_missionStateDisplayArray[iter].Bind(model);
            ++iter;
        }

        for(; iter < m_missionStateDisplayArray.Length; ++iter)
        {
            m_missionStateDisplayArray[iter].Hide();
        }
    }

    private IEnumerator ShooterGroupShowRoutine()
    {
        // Keeps the group shown for half a second, then lowers alpha by 2 per second, so a fade
        // from alpha 1 takes about another half second.
        m_shooterAmmoGroup.Show();
        yield return new WaitForSeconds(0.5f);
        while(m_shooterAmmoGroup.alpha > 0)
        {
            m_shooterAmmoGroup.alpha -= Time.deltaTime * 2;
            yield return null;
        }
    }

    private void OnTimeReceive(string pTime)
    {
        // The part before the first '-' becomes the date and the next part the time; for "a-b" the
        // date is "a" and the time "b". A string without '-' has no second part and throws.
        var datas = pTime.Split('-');
        m_dateText.text = datas[0];
        m_timeText.text = datas[1];
    }

    private void OnMoneyReceive(string pMoney)
    {
        m_moneyText.text = pMoney;
    }

    /// <summary>
    /// A null list leaves every holder as it was; holders beyond the new count are hidden.
    /// </summary>
    private void OnItemDataReceive(IEnumerable<ItemData> pItemData)
    {
        if(pItemData is null)
            return;

        var iter = 0;
        foreach(var data in pItemData)
        {
            // The sequence must not hold more than the 80 pooled holders.
            m_itemHolders[iter].Bind(data);
            m_itemHolders[iter].Show();
            ++iter;
        }

        for(; iter < m_itemHolders.Count; ++iter)
        {
            m_itemHolders[iter].Hide();
        }

        // Sorts every holder, hidden ones included, by its bound item in descending order (b
        // compared to a), then applies that order to the hierarchy so the layout follows it.
        m_itemHolders.Sort((ItemHolder a, ItemHolder b) => b.BindedItem.CompareTo(a.BindedItem));
        iter = 0;
        foreach(var holder in m_itemHolders)
        {
            holder.transform.SetSiblingIndex(iter);
            ++iter;
        }
    }

    private void OnShooterStateReceive(ShooterState pState)
    {
        if(m_lastData.ID != pState.Data.ID)
        {
            // An ID of -1 leaves the old name, sprite and m_lastData in place, so a later weapon
            // with the previous ID is still not reloaded.
            if(pState.Data.ID != -1)
            {
                var shooterSprite = GameSpriteLoader.LoadWeaponSprite(pState.Data.ID);
                m_shooterNameText.text = pState.Data.Name;
                m_weaponImage.sprite = shooterSprite;
                m_weaponImage.SetNativeSize();
                m_lastData = pState.Data;
            }
        }
        // The cast makes this a float division: 5 of 30 bullets gives 0.167, which is at most 0.18
        // and turns red; 12 of 30 gives 0.4 and turns yellow; 20 of 30 stays white.
        m_shooterAmmoFillImage.fillAmount = (float)pState.LeftBullet / pState.MaxBullets;
        // While a reload is needed the colour is left as the reload handler last set it.
        if(!pState.NeedReload)
        {
            if(m_shooterAmmoFillImage.fillAmount <= 0.18f)
            {
                m_shooterAmmoFillImage.color = Color.red;
            }
            else if(m_shooterAmmoFillImage.fillAmount <= 0.5f)
            {
                m_shooterAmmoFillImage.color = Color.yellow;
            }
            else
            {
                m_shooterAmmoFillImage.color = Color.white;
            }
        }
        
        // Restarting the fade on every update shows the group again and delays its fading until
        // half a second after the last shot.
        if(m_shooterGroupShowRoutine != null)
        {
            StopCoroutine(m_shooterGroupShowRoutine);
        }
        m_shooterGroupShowRoutine = StartCoroutine(ShooterGroupShowRoutine());
    }

    private void OnReloadStateReceive(ReloadState pState)
    {
        m_shooterAmmoGroup.Show();
        // Shows progress rather than time left: a 2 second reload with 1.5 seconds left gives (2 -
        // 1.5) / 2 = 0.25, which is yellow.
        m_shooterAmmoFillImage.fillAmount = (pState.MaxReloadTime - pState.LeftReloadTime) / pState.MaxReloadTime;
        if(m_shooterAmmoFillImage.fillAmount <= 0.18f)
        {
            m_shooterAmmoFillImage.color = Color.red;
        }
        else if(m_shooterAmmoFillImage.fillAmount <= 0.5f)
        {
            m_shooterAmmoFillImage.color = Color.yellow;
        }
        else
        {
            m_shooterAmmoFillImage.color = Color.white;
        }

        if(m_shooterGroupShowRoutine != null)
        {
            StopCoroutine(m_shooterGroupShowRoutine);
        }
        // The fade is stopped above and is only restarted once reloading ends, so the group stays
        // shown for the whole reload.
        if(!pState.IsReloading || pState.LeftReloadTime <= 0)
        {
            m_shooterGroupShowRoutine = StartCoroutine(ShooterGroupShowRoutine());
        }
    }

    public void Show()
    {
        m_canvasGroup.Show();
    }

    public void Hide()
    {
        m_canvasGroup.Hide();
    }

    private void PlayerStateReceived(PlayerState pState)
    {
        m_playerStateDisplay.Bind(pState);
    }

    private void OnOtherPlayerStateReceived(IEnumerable<PlayerState> pOtherPlayerStates)
    {   
        // A null list leaves the displays as they were.
        if(pOtherPlayerStates is null)
            return;

        var iter = 0;
        // More states than there are displays would run past the array.
        foreach(var state in pOtherPlayerStates)
        {
            m_otherPlayerStateDisplayArray[iter].Show();
            m_otherPlayerStateDisplayArray[iter].Bind(state);
            ++iter;
        }
        for(int i = iter; i < m_otherPlayerStateDisplayArray.Length; ++i)
        {
            m_otherPlayerStateDisplayArray[i].Hide();
        }
    }

    public void ShowRoomCode(string pRoomCode)
    {
        m_roomCodeText.text = pRoomCode;
    }
}
