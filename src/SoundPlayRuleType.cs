#if UNITY_EDITOR
using Object = UnityEngine.Object;
#endif

using UnityEngine;

public enum SoundPlayRuleType
{
    Sequential,
    Random
}
