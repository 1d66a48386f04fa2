/*
 * Tests the quest controller and the skill system with in-memory fakes instead of tables or
 * scenes. StepFactory keeps the two StepQuest steps it builds for each quest ID, while the
 * controller sees only the SequentialConditionQuest that wraps them. A test can therefore push
 * events into a single step and read its counters. FakeSkillFactory keeps every FakeSkill in
 * creation order, so the skill tests can index slots by position and inspect the cast models each
 * one received.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class QuestSkillTests
{
    /// <summary>One quest step: the test queues its events; Enable queues an Update.</summary>
    class StepQuest : Queue<QuestUpdateEventType>, IQuest
    {
        /// <summary>
        /// Disabled counts Disable calls. Progress and Note are the only saved state and make up
        /// StateText: Progress 2 with Note x reads '2 x', and an empty Note leaves a trailing
        /// space.
        /// </summary>
        public int ID, Progress, Disabled;
        public string Note = "";
        public void Enable() => Enqueue(QuestUpdateEventType.Update);
        public void Disable() => Disabled++;
        public QuestData GetQuestData() => new QuestData { ID = ID };
        public QuestState GetQuestState() => new QuestState { StateText = Progress + " " + Note };
        /// <summary>
        /// An idle step yields None rather than throwing.
        /// </summary>
        public QuestUpdateEventType PollEvent() => Count > 0 ? Dequeue() : QuestUpdateEventType.None;
        /// <summary>
        /// A step counts as cleared once Progress is above zero.
        /// </summary>
        public bool IsConditionCleared() => Progress > 0;
        /// <summary>
        /// Writes Progress and then Note, and Deserialize reads them back in that same order.
        /// </summary>
        public void Serialize(ISerializeWriter pWriter) { pWriter.WriteInt(Progress); pWriter.WriteString(Note); }
        public void Deserialize(ISerializeReader pReader) { Progress = pReader.ReadInt(); Note = pReader.ReadString(); }
    }

    /// <summary>Each quest is two sequential steps.</summary>
    class StepFactory : Dictionary<int, StepQuest[]>, IQuestFactory
    {
        public IQuest CreateQuest(int pID)
        {
            // Replaces any earlier entry for the same ID, so the dictionary always holds the steps
            // of the latest quest created under that ID. The load test relies on this to reach the
            // steps that Deserialize recreated.
            this[pID] = new[] { new StepQuest { ID = pID }, new StepQuest { ID = pID } };
            return new SequentialConditionQuest(this[pID].ToList<IQuest>());
        }
    }

    class FakeSkill : List<SkillCastModel>, ISkillLogic
    {
        public int ID, Ticks;
        public float Left;
        public bool IsCastable() => Left <= 0;
        public void ForceCast(SkillCastModel pModel) { }
        /// <summary>
        /// Records every attempt, including refused ones, so a cast count includes casts made while
        /// on cooldown.
        /// </summary>
        public bool TryBeginCast(SkillCastModel pModel) { Add(pModel); return IsCastable(); }
        public void SetLeftCooldown(float pCooldown) => Left = pCooldown;
        public float GetLeftCooldown() => Left;
        /// <summary>
        /// The max cooldown is the skill ID, which lets the published MaxCooldown identify the
        /// skill in each slot.
        /// </summary>
        public float GetMaxCooldown() => ID;
        /// <summary>
        /// Each tick lowers the remaining cooldown by one and stops at zero, so 3 becomes 2.
        /// </summary>
        public void Tick() { Ticks++; Left = Math.Max(0, Left - 1); }
    }

    class FakeSkillFactory : List<FakeSkill>, ISkillLogicFactory
    {
        public ISkillLogic Create(int pID)
        {
            Add(new FakeSkill { ID = pID });
            // Returns the skill it just added, so list positions follow the order in which the
            // system creates skills.
            return this.Last();
        }
    }

    /// <summary>
    /// Hands back the factory through out so the test can reach the steps the controller creates.
    /// </summary>
    static QuestController NewController(out StepFactory oSteps) => new QuestController(new DefaultQuestStateController(), oSteps = new StepFactory());

    /// <summary>
    /// Puts saved bytes into a reader that is ready for a controller's Deserialize.
    /// </summary>
    static BinarySerializeReader ReaderOf(byte[] pBytes)
    {
        var reader = new BinarySerializeReader();
        reader.Deserialize(pBytes);
        return reader;
    }

    [Fact]
    public void QuestController_SaveAndLoad()
    {
        var saved = NewController(out var savedSteps);
        saved.Add(7);
        saved.Add(9);
        // Polling drains the Add and Update events first. The QuestClear queued on step 0 of quest
        // 7 then moves quest 7 to its second step on the next poll.
        saved.PollEvent().ToList();
        savedSteps[7][0].Enqueue(QuestUpdateEventType.QuestClear);
        saved.PollEvent().ToList();
        savedSteps[7][1].Note = "열쇠 찾기";
        savedSteps[7][1].Progress = 2;
        savedSteps[9][0].Progress = 5;
        var writer = new BinarySerializeWriter();
        saved.Serialize(writer);

        var loaded = NewController(out var loadedSteps);
        // Quest 1 exists before loading, so the test can check that Deserialize disables it
        // exactly once and drops it.
        loaded.Add(1);
        loaded.Deserialize(ReaderOf(writer.Serialize()));
        Assert.Equal(1, loadedSteps[1][0].Disabled);
        Assert.False(loaded.TryGet(out _, 1));
        // Quests come back in saved order. Quest 7 resumes on its second step, whose Progress 2
        // and note form its text. Quest 9 is still on its first step, with Progress 5 and no note.
        Assert.Equal(new[] { 7, 9 }, loaded.Quests.Select(q => q.GetQuestData().ID));
        Assert.True(loaded.TryGet(out var seven, 7) & loaded.TryGet(out var nine, 9));
        Assert.Equal(("2 열쇠 찾기", "5 "), (seven.GetQuestState().StateText, nine.GetQuestState().StateText));
        seven.Enable();
        // Enabling the loaded quest 7 queues an Update only on step index 1. This confirms the
        // saved step position was restored.
        Assert.Equal((0, 1), (loadedSteps[7][0].Count, loadedSteps[7][1].Count));
    }

    [Fact]
    public void QuestController_PollEventOrder()
    {
        var controller = NewController(out var factory);
        controller.Add(3);
        var steps = factory[3];
        // Add is followed by the Update that Enable queued on the first step. A second poll with
        // nothing queued is empty.
        Assert.Equal(new[] { QuestUpdateEventType.Add, QuestUpdateEventType.Update }, controller.PollEvent().Select(e => e.Type));
        Assert.Empty(controller.PollEvent());

        steps[0].Enqueue(QuestUpdateEventType.QuestClear);
        // Clearing a step that is not the last is reported as an Update of quest 3 and disables
        // that step. The following poll passes on the Update queued when step 1 was enabled.
        var moved = controller.PollEvent().Single();
        Assert.Equal((QuestUpdateEventType.Update, 3), (moved.Type, moved.Quest.GetQuestData().ID));
        Assert.Equal(1, steps[0].Disabled);
        Assert.Equal(QuestUpdateEventType.Update, controller.PollEvent().Single().Type);
        steps[1].Enqueue(QuestUpdateEventType.QuestClear);
        // Only clearing the last step surfaces as QuestClear.
        Assert.Equal(QuestUpdateEventType.QuestClear, controller.PollEvent().Single().Type);
        Assert.Empty(controller.PollEvent());
        controller.Remove(3);
        Assert.Equal(QuestUpdateEventType.Remove, controller.PollEvent().Single().Type);
        Assert.Empty(controller.Quests);
    }

    [Fact]
    public void QuestController_CorruptCheckNumberThrows()
    {
        var saved = NewController(out _);
        saved.Add(4);
        var writer = new BinarySerializeWriter();
        saved.Serialize(writer);
        var bytes = writer.Serialize();
        // XOR with 0x40 flips one bit in the last byte, which belongs to the trailing check
        // number. The exception quotes the int read from the final four bytes.
        bytes[^1] ^= 0x40;
        var error = Assert.Throws<InvalidDataException>(() => NewController(out _).Deserialize(ReaderOf(bytes)));
        Assert.Equal($"check num is {BitConverter.ToInt32(bytes, bytes.Length - 4)}", error.Message);
    }

    [Fact]
    public void SkillSystem_SetSkillset_Tick_Publish()
    {
        var skills = new FakeSkillFactory();
        var system = new SkillSystem(skills, new MockSkillLevelControllerFactory(), new MockSkillsetProvider());
        // Skillset 1 fills four slots with skills 10002, 10001, 10001, 10002, created in slot
        // order. Each ID emitter publishes its ID as text.
        system.SetSkillset(1);
        Assert.Equal(new[] { "10002", "10001", "10001", "10002" }, system.SkillIDEmitters.Select(e => e.LastValue));
        Assert.Equal(new[] { 10002, 10001, 10001, 10002 }, skills.Select(s => s.ID));

        // After one Tick every skill has ticked once, and slot 2 drops from 3 to 2. The others
        // stay at 0, and MaxCooldown mirrors each skill ID.
        skills[2].SetLeftCooldown(3);
        system.Tick();
        Assert.All(skills, s => Assert.Equal(1, s.Ticks));
        Assert.Equal(new[] { (10002f, 0f), (10001f, 0f), (10001f, 2f), (10002f, 0f) },
            system.SkillEmitters.Select(e => (e.LastValue.MaxCooldown, e.LastValue.CurrentCooldown)));
    }

    [Fact]
    public void SkillSystem_TryBeginCast_RoutesToSlots()
    {
        Kit.CleanScene();
        var caster = new GameObject("caster").AddComponent<Entity>();
        var skills = new FakeSkillFactory();
        var system = new SkillSystem(skills, new MockSkillLevelControllerFactory(), new MockSkillsetProvider());
        system.SetSkillset(1);
        // The mode and range level set on slot 2's level controller must reach that slot's cast
        // provider, where range level 3 reads 30.
        system.Skills.Skill2.LevelController.SetMode("burst");
        system.Skills.Skill2.LevelController.SetValueLevel("range", 3);

        // All six inputs succeed but produce cast counts of 3, 1, 1, 1, so three of the inputs
        // reach the first skill.
        foreach (var input in new[] { InputTypes.BasicAttack, InputTypes.Skill1, InputTypes.Skill2, InputTypes.Skill3, InputTypes.MoveLeft, InputTypes.Jump })
            Assert.True(system.TryBeginCast(caster, input, 12));
        Assert.Equal(new[] { 3, 1, 1, 1 }, skills.Select(s => s.Count));
        var cast = skills[2].Single();
        Assert.Equal((caster, 12f, "burst", 30f), (cast.Caster, cast.Damage, cast.Provider.GetMode(), cast.Provider.GetValue("range")));
        // Slot 1's provider has no range value, so reading it throws.
        Assert.Throws<KeyNotFoundException>(() => skills[1].Single().Provider.GetValue("range"));

        skills[1].SetLeftCooldown(1);
        // With cooldown left on slot 1, TryBeginCast reports false.
        Assert.False(system.TryBeginCast(caster, InputTypes.Skill1, 12));
    }
}
