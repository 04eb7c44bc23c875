namespace DragonBones
{
    /// <summary>
    /// @language zh_CN
    /// 动作类型。
    /// </summary>
    public enum ActionType
    {
        /// <summary>
        /// @language zh_CN
        /// 没有任何行为。
        /// </summary>
        None = -1,
        /// <summary>
        /// @language zh_CN
        /// 播放指定的骨架动画数据。
        /// </summary>
        Play = 0
    }

    /// <summary>
    /// @language zh_CN
    /// 骨架类型。
    /// </summary>
    public enum ArmatureType
    {
        /// <summary>
        /// @language zh_CN
        /// 无效的骨架类型。
        /// </summary>
        None = -1,
        /// <summary>
        /// @language zh_CN
        /// 骨架类型。
        /// </summary>
        Armature = 0,
        /// <summary>
        /// @language zh_CN
        /// 影片剪辑类型。
        /// </summary>
        MovieClip = 1,
        /// <summary>
        /// @language zh_CN
        /// 舞台类型。
        /// </summary>
        Stage = 2
    }

    /// <summary>
    /// Internal dirty level for bone transforms. None is 0, unlike the public enums here whose None
    /// is -1, so a default-initialised field reads as None.
    /// </summary>
    internal enum BoneTransformDirty
    {
        None = 0,
        Self = 1,
        All = 2
    }

    /// <summary>
    /// @language zh_CN
    /// 规定了显示对象支持的动画数据类型。
    /// </summary>
    public enum DisplayType
    {
        /// <summary>
        /// @language zh_CN
        /// 无效的显示对象类型。
        /// </summary>
        None = -1,
        /// <summary>
        /// @language zh_CN
        /// 图像类型。
        /// </summary>
        Image = 0,
        /// <summary>
        /// @language zh_CN
        /// 骨架类型。
        /// </summary>
        Armature = 1,
        /// <summary>
        /// @language zh_CN
        /// 网格类型。
        /// </summary>
        Mesh = 2,
        /// <summary>
        /// @language zh_CN
        /// 边界盒类型。
        /// </summary>
        BoundingBox = 3,
    }

    /// <summary>
    /// @language zh_CN
    /// 事件类型，可组合。
    /// </summary>
    public enum EventType
    {
        /// <summary>
        /// @language zh_CN
        /// 无效的事件类型。
        /// </summary>
        None = -1,
        /// <summary>
        /// @language zh_CN
        /// 帧事件。
        /// </summary>
        Frame = 10,
        /// <summary>
        /// @language zh_CN
        /// 声音事件。
        /// </summary>
        Sound = 11
    }

    /// <summary>
    /// @language zh_CN
    /// 边框信息类型。
    /// </summary>
    public enum BoundingBoxType
    {
        /// <summary>
        /// @language zh_CN
        /// 无效的边框类型。
        /// </summary>
        None = -1,
        /// <summary>
        /// @language zh_CN
        /// 矩形边框类型。
        /// </summary>
        Rectangle = 0,
        /// <summary>
        /// @language zh_CN
        /// 椭圆边框类型。
        /// </summary>
        Ellipse = 1,
        /// <summary>
        /// @language zh_CN
        /// 多边边框类型。
        /// </summary>
        Polygon = 2
    }

    /// <summary>
    /// Internal tween mode. Its None is also 0, so a zero-initialised value means no tween.
    /// </summary>
    internal enum TweenType
    {
        None = 0,
        Once = 1,
        Always = 2
    }

    /// <summary>
    /// @language zh_CN
    /// 混合模式。
    /// </summary>
    public enum BlendMode
    {
        /// <summary>
        /// @language zh_CN
        /// 无效的混合模式。
        /// </summary>
        None = -1,
        /// <summary>
        /// @language zh_CN
        /// 一般。
        /// </summary>
        Normal = 0,
        /// <summary>
        /// @language zh_CN
        /// 添加。
        /// </summary>
        Add = 1,
        /// <summary>
        /// @language zh_CN
        /// 透明。
        /// @version 4.5
        /// </summary>
        Alpha = 2,
        /// <summary>
        /// @language zh_CN
        /// 变暗。
        /// @version 4.5
        /// </summary>
        Darken = 3,
        /// <summary>
        /// @language zh_CN
        /// 差异。
        /// @version 4.5
        /// </summary>
        Difference = 4,
        /// <summary>
        /// @language zh_CN
        /// 擦除。
        /// @version 4.5
        /// </summary>
        Erase = 5,
        /// <summary>
        /// @language zh_CN
        /// 强光。
        /// @version 4.5
        /// </summary>
        HardLight = 6,
        /// <summary>
        /// @language zh_CN
        /// 反色。
        /// @version 4.5
        /// </summary>
        Invert = 7,
        /// <summary>
        /// @language zh_CN
        /// 层叠。
        /// @version 4.5
        /// </summary>
        Layer = 8,
        /// <summary>
        /// @language zh_CN
        /// 变亮。
        /// @version 4.5
        /// </summary>
        Lighten = 9,
        /// <summary>
        /// @language zh_CN
        /// 正片叠底。
        /// @version 4.5
        /// </summary>
        Multiply = 10,
        /// <summary>
        /// @language zh_CN
        /// 叠加。
        /// @version 4.5
        /// </summary>
        Overlay = 11,
        /// <summary>
        /// @language zh_CN
        /// 屏幕。
        /// @version 4.5
        /// </summary>
        Screen = 12,
        /// <summary>
        /// @language zh_CN
        /// 减去。
        /// @version 4.5
        /// </summary>
        Subtract = 13
    }

    /// <summary>
    /// @language zh_CN
    /// 动画补间淡出模式。
    /// </summary>
    public enum AnimationFadeOutMode
    {
        /// <summary>
        /// @language zh_CN
        /// 不淡出动画。
        /// </summary>
        None = 0,
        /// <summary>
        /// @language zh_CN
        /// 淡出同层动画。
        /// </summary>
        SameLayer = 1,
        /// <summary>
        /// @language zh_CN
        /// 淡出同组动画。
        /// </summary>
        SameGroup = 2,
        /// <summary>
        /// @language zh_CN
        /// 淡出同层并且同组动画。
        /// </summary>
        SameLayerAndGroup = 3,
        /// <summary>
        /// @language zh_CN
        /// 淡出所有动画。
        /// </summary>
        All = 4
    }

    /// <summary>
    /// Bit flags, so one code can combine a horizontal and a vertical side, e.g. Left | Top = 5.
    /// </summary>
    internal enum OutCode
    {
        /// <summary>
        /// Zero means no bits are set, so an inside test compares for equality with 0 rather than
        /// masking.
        /// </summary>
        InSide = 0,
        Left = 1,
        Right = 2,
        /// <summary>
        /// Top and Bottom sit above the horizontal bits, so masking with 3 isolates Left/Right and
        /// masking with 12 isolates Top/Bottom.
        /// </summary>
        Top = 4,
        Bottom = 8
    }

    /// <summary>
    /// @language zh_CN
    /// 排序模式。
    /// </summary>
    public enum SortingMode
    {
        /// <summary>
        /// @language zh_CN
        /// 根据 z 排序。
        /// </summary>
        SortByZ = 0,
        /// <summary>
        /// @language zh_CN
        /// 根据显示树顺序排序。
        /// </summary>
        SortByOrder = 1
    }
}
