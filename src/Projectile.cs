using UnityEngine;

/// <summary>
/// Projectile은 자신의 Instance를 알고 있는 spawner가 있어야한다.
/// 일정 거리, 시간 혹은 피격 이후에 자신을 release해준다
/// 자신의 역할과 책임만 있을 뿐, 파괴나 생성의 책임은 없다.
/// </summary>
public class Projectile : MonoBehaviour
{
    /// <summary>
    /// Projectile은 발사된 이후 발사체 자신의 행동 전략에 대한 참조를 가지고 있다.
    /// 타입에 따라서 맞았을경우, 터지는 경우, 나아가는 경우 등 다양한 전략이 가능해진다.
    /// </summary>
    private IOnCollide m_collideStrategy = null;
    /// <summary>
    /// Runs only for hits on an Entity other than the excluded one, after damage is applied.
    /// </summary>
    private IOnEntityCollide m_entityCollideStrategy = null;
    protected Rigidbody2D m_rigidbody;

    private float m_damage = 0f;
    /// <summary>
    /// Usually the caster, so its own projectile never damages or triggers on it.
    /// </summary>
    private Entity m_excludeEntity = null;

    /// <summary>
    /// Any value at or below zero also disables expiry, since Update only counts down while
    /// positive.
    /// </summary>
    private float m_leftLifeTime; // -1f means inifinite

    void Awake()
    {
        m_rigidbody = GetComponent<Rigidbody2D>();
        OnAwake();
    }

    public void LookAt(Vector2 pVelocity)
    {
        // Aims at a point three velocity lengths ahead; only the direction matters to LookAt2D.
        TransformUtility.LookAt2D(transform, (Vector2)(this.transform.position) + pVelocity * 3f);
    }

    public void SetDamage(float pDamage)
    {
        m_damage = pDamage;
    }

    public void Bind(Vector2 pHeading, float pSpeed, Entity pExcludeEntity)
    {
        m_excludeEntity = pExcludeEntity;
        // Heading is normalized so speed alone sets magnitude; a zero heading leaves the
        // projectile still.
        m_rigidbody.velocity = pHeading.normalized * pSpeed;
        // Called last so subclasses see the exclude entity and velocity already set.
        Init();
    }

    public void SetStrategy(IOnCollide pOnCollide)
    {
        m_collideStrategy = pOnCollide;
    }

    public void SetStrategy(IOnEntityCollide pOnCollide)
    {
        m_entityCollideStrategy = pOnCollide;
    }

    public void SetLifeTime(float pTime)
    {
        m_leftLifeTime = pTime;
    }

    void Update()
    {
        // With 0.5 left and a 0.6 frame, the value drops to -0.1 and Release runs once; a frame
        // that lands exactly on zero releases too. Afterwards the guard stops further countdown.
        if (m_leftLifeTime != -1f && m_leftLifeTime > 0f)
        {
            m_leftLifeTime -= Time.deltaTime;
            if (m_leftLifeTime <= 0f) Release();
        }

        OnUpdate();
    }

    protected virtual void OnUpdate() {}
    protected virtual void OnAwake() {}
    protected virtual void Init() {}
    public virtual void Release() {}

    void OnTriggerEnter2D(Collider2D collision)
    {
        // Fires for every collider, including the excluded entity and non-entities.
        m_collideStrategy?.OnCollide(collision);

        if (collision.TryGetComponent(out Entity entity))
        {
            if (m_excludeEntity == entity) return;

            // Zero damage skips TakeDamage but the entity strategy still runs.
            if (m_damage != 0) entity.TakeDamage(m_damage);
            m_entityCollideStrategy?.OnCollide(entity);
        }
    }
}
