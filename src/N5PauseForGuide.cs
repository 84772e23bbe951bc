/*
 * Stops game time while this component is enabled and, on disable, restores the saved time scale,
 * raising anything below 1 to 1.
 */
using UnityEngine;

/// <summary>
/// N5 关卡在操作引导期间暂停游戏时间。
/// 引导结束后恢复原有 timeScale（不低于 1）。
/// </summary>
public class N5PauseForGuide : MonoBehaviour
{
    private float oldTimeScale = 1f;
    private void OnEnable()
    {
        oldTimeScale = Time.timeScale;
        Time.timeScale = 0f;
    }
    private void OnDisable()
    {
        Time.timeScale = oldTimeScale < 1f ? 1f : oldTimeScale;
    }
}
