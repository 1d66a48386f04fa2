/*
 * Maps game actions to keyboard and mouse keys and answers key queries by action instead of by
 * key. GameInput.Init must run before any other call, because it creates the binding table, the
 * lock set and the emitter table. InputHandle is a small value that carries one action and
 * forwards its queries to GameInput. Any held InputLock makes the ordinary queries return false,
 * while GetKeyDownForced still reads the key. An action with no binding is logged as an error and
 * reads as not pressed.
 */
using System.Collections.Generic;
using System.Linq;
using DependencyInjection;
using UnityEngine;

/// <summary>
/// Stores only the action, so copies behave the same as the original.
/// </summary>
public struct InputHandle
{
    InputTypes m_inputType;

    public InputHandle(InputTypes pType)
    {
        m_inputType = pType;
    }

    public bool GetKeyDown()
    {
        return GameInput.GetKeyDown(m_inputType);
    }

    public bool GetKeyDownForced()
    {
        return GameInput.GetKeyDownForced(m_inputType);
    }

    public bool GetKeyUp()
    {
        return GameInput.GetKeyUp(m_inputType);
    }

    public bool GetKey()
    {
        return GameInput.GetKey(m_inputType);
    }
}

/// <summary>
/// Keycode is for dynamic key bind
/// </summary>
public static class GameInput
{
    static Dictionary<InputTypes, KeyCode> m_keyCodeByInputType;
    static Dictionary<InputTypes, Emitter<KeyCode>> m_keyCodeChangeEmitter;
    /// <summary>
    /// Each held lock is a distinct token, and the set keeps a token that is added twice as one
    /// entry.
    /// </summary>
    static HashSet<InputLock> m_locks;
    static bool m_isLocked;
    static ILogger m_logger;

    public static bool IsLocked => m_isLocked;

    public static void Init()
    {
        m_logger = ServiceProvider.Global.GetService<ILogger>();
        m_keyCodeChangeEmitter = new Dictionary<InputTypes, Emitter<KeyCode>>();
        m_keyCodeByInputType = new Dictionary<InputTypes, KeyCode>();
        // Default bindings; an action not listed here has no key.
        m_keyCodeByInputType.Add(InputTypes.MoveLeft, KeyCode.A);
        m_keyCodeByInputType.Add(InputTypes.MoveRight, KeyCode.D);
        m_keyCodeByInputType.Add(InputTypes.Jump, KeyCode.Space);
        m_keyCodeByInputType.Add(InputTypes.Float, KeyCode.Mouse1);
        m_keyCodeByInputType.Add(InputTypes.BasicAttack, KeyCode.Mouse0);
        m_keyCodeByInputType.Add(InputTypes.Skill1, KeyCode.LeftShift);
        m_keyCodeByInputType.Add(InputTypes.Skill2, KeyCode.E);
        m_keyCodeByInputType.Add(InputTypes.Skill3, KeyCode.Q);
        m_locks = new HashSet<InputLock>();
        m_isLocked = false;
        m_logger.System("Game Input Init");
    }

    public static Emitter<KeyCode> GetKeyCodeEmitter(InputTypes pType)
    {
        if (m_keyCodeChangeEmitter.TryGetValue(pType, out var emitter))
        {
            return emitter;
        }
        // The emitter is built on first request from the current binding; an action with no
        // binding makes the indexer throw KeyNotFoundException.
        emitter = new Emitter<KeyCode>(m_keyCodeByInputType[pType]);
        m_keyCodeChangeEmitter[pType] = emitter;
        return emitter;
    }

    public static void Lock(InputLock pLock)
    {
        // Input stays locked until every added lock is released or ClearLocks runs.
        m_locks.Add(pLock);
        m_isLocked = true;
    }

    public static void Unlock(InputLock pLock)
    {
        m_locks.Remove(pLock);
        // Removing a token that was never added leaves the other locks in force.
        if (m_locks.Any())
        {
            m_isLocked = true;
            return;
        }
        m_isLocked = false;
    }

    public static void ClearLocks()
    {
        // Drops every lock at once, whoever added it.
        m_locks.Clear();
        m_isLocked = false;
    }

    public static bool GetKeyDown(InputTypes pType)
    {
        if (m_isLocked)
        {
            return false;
        }
        if (m_keyCodeByInputType.TryGetValue(pType, out var code))
        {
            // Unity reports true only in the frame the key went down.
            return Input.GetKeyDown(code);
        }
        m_logger.Error($"GAMEINPUT :: {pType} is not found");
        return false;
    }

    public static bool GetKeyDownForced(InputTypes pType)
    {
        // Skips the lock check, for input that must work even while locked.
        if (m_keyCodeByInputType.TryGetValue(pType, out var code))
        {
            return Input.GetKeyDown(code);
        }
        m_logger.Error($"GAMEINPUT :: {pType} is not found");
        return false;
    }

    public static bool GetKeyUp(InputTypes pType)
    {
        if (m_isLocked)
        {
            return false;
        }
        if (m_keyCodeByInputType.TryGetValue(pType, out var code))
        {
            return Input.GetKeyUp(code);
        }
        m_logger.Error($"GAMEINPUT :: {pType} is not found");
        return false;
    }

    public static bool GetKey(InputTypes pType)
    {
        if (m_isLocked)
        {
            return false;
        }
        if (m_keyCodeByInputType.TryGetValue(pType, out var code))
        {
            return Input.GetKey(code);
        }
        m_logger.Error($"GAMEINPUT :: {pType} is not found");
        return false;
    }
}
