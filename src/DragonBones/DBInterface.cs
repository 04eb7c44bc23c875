namespace DragonBones
{
    /// <summary>
    /// @private
    /// </summary>
    public interface IAnimateble
    {
        /// <private/>
        void AdvanceTime(float passedTime);
        /// <private/>
        WorldClock clock { get; set; }
    }

    /// <summary>
    /// @implementation
    /// </summary>
    public interface IArmatureProxy : IEventDispatcher<EventObject>
    {
        /// <summary>
        /// @language zh_CN
        /// 内部方法。
        /// </summary>
        void _onClear();
        /// <summary>
        /// @private
        /// </summary>
        void Dispose(bool disposeProxy);
        /// <summary>
        /// @language zh_CN
        /// 获得此实例所包含的 Armature 实例。
        /// </summary>
        Armature armature { get; }
        /// <summary>
        /// @language zh_CN
        /// 获得 Armature 实例的 Animation 实例。
        /// </summary>
        /// @see DragonBones.Animation
        Animation animation { get; }
    }

    /// <summary>
    /// @language zh_CN
    /// 事件侦听器接口。
    /// </summary>
    public delegate void ListenerDelegate<T>(string type, T eventObject);
    /// <summary>
    /// @language zh_CN
    /// 事件派发器接口。
    /// </summary>
    public interface IEventDispatcher<T>
    {
        /// <summary>
        /// @language zh_CN
        /// 检查是否存在指定类型的事件侦听器。
        /// </summary>
        /// <returns>
        /// 是否存在指定类型的事件侦听器。
        /// </returns>
        bool HasEventListener(string type);
        /// <summary>
        /// @language zh_CN
        /// 添加指定类型的事件侦听器。
        /// </summary>
        void AddEventListener(string type, ListenerDelegate<T> listener);
        /// <summary>
        /// @language zh_CN
        /// 移除指定类型的事件侦听器。
        /// </summary>
        void RemoveEventListener(string type, ListenerDelegate<T> listener);
        /// <summary>
        /// @language zh_CN
        /// 派发事件。
        /// </summary>
        void DispatchEvent(string type, T eventObject);
    }
}
