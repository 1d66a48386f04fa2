/*
 * Connects a HUD model to the HUD view on the same object. Init subscribes each view receiver to
 * the matching model emitter, shows the room code and keeps every subscription. Dispose ends those
 * subscriptions, disposes the model and destroys the HUD object. Awake must run before Init,
 * because it fetches the view and creates the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameHudController : MonoBehaviour, IGameHudController, IDisposable
{
    private IGameHudModel m_model;
    private IGameHudView m_view;
    private List<IDisposable> m_subscriptions;
    private void Awake()
    {
        m_view = GetComponent<IGameHudView>();
        m_subscriptions = new List<IDisposable>();
    }

    public void Init(IGameHudModel pModel)
    {
        m_model = pModel;
        m_subscriptions.Clear();
        m_subscriptions.Add(m_model.PlayerStateEmitter.Subscribe(m_view.PlayerStateReceiver));
        m_subscriptions.Add(m_model.OtherPlayersStateEmitter.Subscribe(m_view.OtherPlayersStateReceiver));
        m_subscriptions.Add(m_model.TimeEmitter.Subscribe(m_view.TimeReceiver));
        m_subscriptions.Add(m_model.MoneyEmitter.Subscribe(m_view.MoneyReceiver));
        m_subscriptions.Add(m_model.ReloadStateEmitter.Subscribe(m_view.ReloadStateReceiver));
        m_subscriptions.Add(m_model.ShooterStateEmitter.Subscribe(m_view.ShooterStateReceiver));
        m_subscriptions.Add(m_model.ItemDataEmitter.Subscribe(m_view.ItemDataReceiver));
        m_subscriptions.Add(m_model.MissionModelEmitter.Subscribe(m_view.MissionModelReceiver));


        m_view.ShowRoomCode(m_model.RoomCode);
    }

    public void Dispose()
    {
        foreach (var sub in m_subscriptions)
        {
            sub.Dispose();
        }
        m_subscriptions.Clear();

        // The model is disposed here as well, so the controller owns it once Init has been called.
        m_model.Dispose();

        Destroy(gameObject);
    }
}
