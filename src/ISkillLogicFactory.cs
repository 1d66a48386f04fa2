/*
 * Makes the skill logic for a skill ID, which SkillSet pairs with that ID's controller.
 */
using UnityEngine;

public interface ISkillLogicFactory
{
    ISkillLogic Create(int pID);
}
