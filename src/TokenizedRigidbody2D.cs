/*
 * Lets several callers set a Rigidbody2D's gravity scale at once by adding and removing tokens.
 * The largest token value wins, and with no tokens the serialized initial scale applies. The body
 * is looked up on first use, and AddForce applies impulses.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GravityScaleToken
{
    [SerializeField]
    private float m_value;
    public float Value
    {
        get { return m_value; }
    }

    public GravityScaleToken(float pValue)
    {
        m_value = pValue;
    }

    public override string ToString()
    {
        return string.Format("Scale : {0}", Value);
    }
}

public class LockToken
{
}

public class TokenizedRigidbody2D : MonoBehaviour
{
    [SerializeField]
    private float m_initialGravityScale;

    private Rigidbody2D m_rigidbody;
    public Rigidbody2D Rigidbody
    {
        get
        {
            if (m_rigidbody == null)
            {
                m_rigidbody = GetComponent<Rigidbody2D>();
            }
            return m_rigidbody;
        }
    }

    [SerializeField]
	private List<GravityScaleToken> m_gravityScaleStack = new List<GravityScaleToken>();
    private HashSet<LockToken> m_lockToken;

    private void Awake()
    {
        // Goes through the property, as the other methods do, so they also work before Awake; a
        // token added before Awake keeps its scale.
        Rigidbody.gravityScale = m_gravityScaleStack.Any() ? m_gravityScaleStack.Last().Value : m_initialGravityScale;
    }

    public void AddToken(GravityScaleToken pToken)
    {
        m_gravityScaleStack.Add(pToken);
        // Sorted ascending so Last() is the largest: tokens 0.5 and 2 give a scale of 2.
        m_gravityScaleStack.Sort((GravityScaleToken pA, GravityScaleToken pB)=>
        {
            return pA.Value.CompareTo(pB.Value);
        });
        Rigidbody.gravityScale = m_gravityScaleStack.Last().Value;
    }

    public void RemoveToken(GravityScaleToken pToken)
    {
        // Removes by reference, so two tokens with the same value stay separate; removing 2 from
        // tokens 0.5 and 2 drops the scale to 0.5.
        m_gravityScaleStack.Remove(pToken);

        if (m_gravityScaleStack.Any())
        {
            Rigidbody.gravityScale = m_gravityScaleStack.Last().Value;
        }
        else
        {
            Rigidbody.gravityScale = m_initialGravityScale;
        }
    }

    public void AddForce(Vector2 pPower)
    {
        Rigidbody.AddForce(pPower, ForceMode2D.Impulse);
    }

    public void AddForce(float pX, float pY)
    {
        AddForce(new Vector2(pX, pY));
    }

    /// <summary>
    /// Zeroes linear velocity only; angular velocity is kept.
    /// </summary>
    public void ClearVelocity()
    {
        Rigidbody.velocity = new Vector2(0, 0);
    }
}
