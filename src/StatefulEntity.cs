/*
 * Drives an Entity with a small state machine keyed by integer IDs. StateMachine enters its first
 * state in Init. On each ChangeState it exits the current state before entering the next, and
 * Update forwards to the current state. StatefulEntity installs the default hit strategy and a
 * death strategy that marks the entity dead and then switches the machine to States.DEATH.
 */
using System.Collections.Generic;
using Unity.VisualScripting;
using UnityEngine;

/// <summary>
/// IDs for registering states with AddState.
/// </summary>
public class States
{
    public static readonly int DEATH = 0;
    public static readonly int CHASE = 1;
    public static readonly int ATTACK = 2;
    public static readonly int IDLE = 3;
}

public class StateMachine
{
    Dictionary<int, IState> m_statesByID;
    IState m_current;
    public StateMachine()
    {
        m_statesByID = new Dictionary<int, IState>();
    }

    public StateMachine AddState(int pStateID, IState pState)
    {
        // Adding the same ID twice makes Dictionary.Add throw.
        m_statesByID.Add(pStateID, pState);
        return this;
    }

    public void Init(int pState)
    {
        // Enters the state without exiting anything, so Init must come before ChangeState; an
        // unknown ID is logged and no state is set.
        if (m_statesByID.TryGetValue(pState, out var state))
        {
            m_current = state;
            state.Enter();
        }
        else
        {
            Debug.LogError($"{pState} is not found, existing : {m_statesByID.Keys.ToCommaSeparatedString()}");
        }
    }

    public void ChangeState(int pState)
    {
        if (m_statesByID.TryGetValue(pState, out var nextState))
        {
            // Changing to the current ID exits and re-enters it; an unknown ID is logged and the
            // current state is kept.
            m_current.Exit();
            nextState.Enter();
            m_current = nextState;
        }
        else
        {
            Debug.LogError($"{pState} is not found, existing : {m_statesByID.Keys.ToCommaSeparatedString()}");
        }
    }

    public void Update()
    {
        m_current?.Update();
    }
}

public class StatefulEntity : MonoBehaviour
{
    StateMachine m_stateMachine;
    Entity m_entity;
    IDetector m_detector;

    public Entity Entity => m_entity;
    public IDetector Detector => m_detector;

    void Awake()
    {
        m_entity = GetComponent<Entity>();
        m_entity.SetDeathStrategy(new BasicDeath(this, m_entity));
        m_entity.SetHitStrategy(new Entity.BasicHit(m_entity));
    }

    void Start()
    {
        // The detector is looked up in Start rather than Awake, so it stays null until then.
        m_detector = GetComponent<IDetector>();
    }

    public void InitState(StateMachine pStates, int pInitialState)
    {
        m_stateMachine = pStates;
        m_stateMachine.Init(pInitialState);
    }

    void Update()
    {
        // Does nothing until InitState supplies a machine.
        m_stateMachine?.Update();
    }

    public class BasicDeath : Entity.BasicDeath
    {
        StatefulEntity m_stateEntity;
        public BasicDeath(StatefulEntity stateEntity, Entity pEntity) : base(pEntity)
        {
            m_stateEntity = stateEntity;
        }

        public override void OnDeath()
        {
            base.OnDeath();
            // If no machine is set yet, only the alive flag changes.
            m_stateEntity.m_stateMachine?.ChangeState(States.DEATH);
        }
    }
}
