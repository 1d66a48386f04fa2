/*
 * Read-only bundle handed to ISkillLogic.TryBeginCast: the caster, the input that triggered the
 * cast, the damage, and the provider that scaled values come from.
 */
using UnityEngine;
public struct SkillCastModel
{
    public Entity Caster { get;}
    public InputHandle InputHandle { get;}
    public float Damage { get;}
    public ISkillValueProvider Provider { get;}

    public SkillCastModel(Entity pEntity, InputHandle pInput, float pDamage, ISkillValueProvider pProvider)
    {
        Caster = pEntity;
        InputHandle = pInput;
        Damage = pDamage;
        Provider = pProvider;
    }
}
