/*
 * Recycles VerifiedList objects through a singleton queue, with every access locked on that queue.
 * Get hands back a queued object, or a new one when the queue is empty. Put clears both lists and
 * queues the object again. A caller must stop using an object after Put, since a later Get can
 * hand it to another caller. The queue has no size limit, so it keeps every object that is put
 * back.
 */
namespace QuaroTec.NOP.UM
{
    using System.Collections.Generic;

    /// <summary>
    /// VerifiedList使用池，用对象池复用VerifiedList对象，减少GC的负担
    /// </summary>
    internal class VerifiedListPool
    {
        /// <summary>
        /// 单例实例
        /// </summary>
        private static VerifiedListPool instance = new VerifiedListPool();
        /// <summary>
        /// 获取VerifiedListPoolinstance方法
        /// </summary>
        /// <returns></returns>
        public static VerifiedListPool GetInstance()
        {
            return instance;
        }

        private Queue<VerifiedList> verifiedListQueue = new Queue<VerifiedList>();

        /// <summary>
        /// 获取一个VerifiedList对象
        /// </summary>
        /// <returns></returns>
        public VerifiedList Get()
        {
            //添加锁保证线程安全
            lock (verifiedListQueue)
            {
                if (verifiedListQueue.Count > 0)
                {
                    return verifiedListQueue.Dequeue();
                }
                VerifiedList list = new VerifiedList();
                return list;
            }
        }
        /// <summary>
        /// 放回一个VerifiedList对象进行复用
        /// </summary>
        /// <param name="verifiedList"></param>
        public void Put(VerifiedList verifiedList)
        {
            //添加锁保证线程安全
            lock (verifiedListQueue)
            {
                verifiedList.VerifiedRoles.Clear();
                verifiedList.VerifiedUserGroups.Clear();
                verifiedListQueue.Enqueue(verifiedList);
            }
        }
    }
}
