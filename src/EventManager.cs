/*
 * Routes string-keyed events to callbacks. Each key owns a ListenerWrap that holds its callbacks
 * in registration order; Register and UnRegister edit that list, and Send calls each callback in
 * turn with the same arguments. The object survives scene loads, so listeners stay registered
 * until they are removed or OnRecycled clears the map.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 事件管理
/// 支持传参
/// </summary>
public class EventManager : MonoSingleton<EventManager>
{
    public delegate void OnEvent(params object[] param);


    private class ListenerWrap
    {
        private LinkedList<OnEvent> mEventList;


        public bool Fire(params object[] param)
        {
            // Returns false only when nothing was ever added to this key; a list emptied by Remove
            // still reports true.
            if (mEventList is null) return false;

            LinkedListNode<OnEvent> node = mEventList.First;
            LinkedListNode<OnEvent> nextNode = null;
            while (node != null)
            {
                OnEvent eventCallBack = node.Value;
                // The next node is saved before the call. If the callback removes its own node,
                // that node's Next becomes null and the walk continues from the saved node.
                // Otherwise the live Next is used, so listeners added during the call also run.
                nextNode = node.Next;
                eventCallBack(param);
                node = node.Next == null ? nextNode : node.Next;
            }

            return true;
        }

        /// <summary>
        /// 添加事件函数
        /// </summary>
        /// <param name="listener">监听事件的回调函数</param>
        /// <returns>添加成功为true,否则返回false</returns>
        public bool Add(OnEvent listener)
        {
            if (mEventList is null) mEventList = new LinkedList<OnEvent>();

            // Delegate equality rejects the same method on the same target a second time.
            if (mEventList.Contains(listener)) return false;
            mEventList.AddLast(listener);
            return true;
        }

        /// <summary>
        /// 删除事件函数
        /// </summary>
        /// <param name="listener">监听事件的回调函数</param>
        public void Remove(OnEvent listener)
        {
            if (mEventList is null) return;
            mEventList.Remove(listener);
        }

        public void RemoveAll()
        {
            if (mEventList is null) return;
            mEventList.Clear();
        }
    }

    private Dictionary<string, ListenerWrap> mAllListenerMap = new Dictionary<string, ListenerWrap>(50);

    void Awake()
    {
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// 注册监听事件
    /// </summary>
    /// <param name="key">关键字</param>
    /// <param name="fun">回调函数</param>
    /// <returns>注册成功返回true,否则返回false</returns>
    public bool Register(string key, OnEvent fun)
    {
        ListenerWrap wrap;
        if (!mAllListenerMap.TryGetValue(key, out wrap))
        {
            wrap = new ListenerWrap();
            mAllListenerMap.Add(key, wrap);
        }

        // A duplicate is logged as an error, and the existing registration stays.
        if (wrap.Add(fun)) return true;
        Debug.LogError("Already Register Same Event:" + key);
        return false;
    }

    /// <summary>
    /// 取消注册监听事件
    /// </summary>
    /// <param name="key">关键字</param>
    /// <param name="fun">回调函数</param>
    public void UnRegister(string key, OnEvent fun)
    {
        ListenerWrap wrap;
        // The emptied wrap stays in the map, so Send for this key keeps returning true.
        if (mAllListenerMap.TryGetValue(key, out wrap)) wrap.Remove(fun);
    }

    /// <summary>
    /// 取消所有对应key的回调
    /// </summary>
    /// <param name="key"></param>
    public void UnRegister(string key)
    {
        ListenerWrap wrap;
        if (mAllListenerMap.TryGetValue(key, out wrap))
        {
            wrap.RemoveAll();
            wrap = null;
            // The key is gone afterwards, so Send for it returns false.
            mAllListenerMap.Remove(key);
        }
    }

    /// <summary>
    /// 事件触发
    /// </summary>
    /// <param name="key">关键字</param>
    /// <param name="param"></param>
    /// <returns>true:派发成功；false:派发失败（没有被监听的事件）</returns>
    public bool Send(string key, params object[] param)
    {
        ListenerWrap wrap;
        // The same param array reaches every callback, so a change one listener makes to it is
        // seen by the next.
        return mAllListenerMap.TryGetValue(key, out wrap) ? wrap.Fire(param) : false;
    }

    public void OnRecycled()
    {
        mAllListenerMap.Clear();
    }
}
