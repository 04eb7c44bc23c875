namespace DragonBones_solvavel
{
    /// <language>zh_CN</language>
    /// <summary>
    /// 动作类型。
    /// </summary>
    public enum ActionType
    {
        /// <language>zh_CN</language>
        /// <summary>
        /// 没有任何行为。
        /// </summary>
        None = -1,
        /// <language>zh_CN</language>
        /// <summary>
        /// 播放指定的骨架动画数据。
        /// </summary>
        Play = 0
    }

    /// <language>zh_CN</language>
    /// <summary>
    /// 骨架类型。
    /// </summary>
    public enum ArmatureType
    {
        /// <language>zh_CN</language>
        /// <summary>
        /// 无效的骨架类型。
        /// </summary>
        None = -1,
        /// <language>zh_CN</language>
        /// <summary>
        /// 骨架类型。
        /// </summary>
        Armature = 0,
        /// <language>zh_CN</language>
        /// <summary>
        /// 影片剪辑类型。
        /// </summary>
        MovieClip = 1,
        /// <language>zh_CN</language>
        /// <summary>
        /// 舞台类型。
        /// </summary>
        Stage = 2
    }

    /// <language>zh_CN</language>
    /// <summary>
    /// 动画补间淡出模式。
    /// </summary>
    public enum AnimationFadeOutMode
    {
        /// <language>zh_CN</language>
        /// <summary>
        /// 不淡出动画。
        /// </summary>
        None = 0,
        /// <language>zh_CN</language>
        /// <summary>
        /// 淡出同层动画。
        /// </summary>
        SameLayer = 1,
        /// <language>zh_CN</language>
        /// <summary>
        /// 淡出同组动画。
        /// </summary>
        SameGroup = 2,
        /// <language>zh_CN</language>
        /// <summary>
        /// 淡出同层并且同组动画。
        /// </summary>
        SameLayerAndGroup = 3,
        /// <language>zh_CN</language>
        /// <summary>
        /// 淡出所有动画。
        /// </summary>
        All = 4
    }
}
