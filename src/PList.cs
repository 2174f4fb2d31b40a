using System;
using System.Collections.Generic;

namespace Jalnovik.EDS.ExcelAddIn.Core
{
    /// <summary>
    /// 自带事件消息机制的泛型默认List.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class PList<T> : List<T> where T:new()
    {
        //
        // 摘要:
        //     初始化 System.Collections.Generic.List`1 类的新实例，该类为空并且具有默认的初始容量。
        public PList()
        { }
        //
        // 摘要:
        //     初始化 System.Collections.Generic.List`1 类的新实例，该类包含从指定的集合复制的元素
        //     并且具有足够的容量来容纳所复制的元素数。
        //
        // 参数:
        //   collection:
        //     其元素被复制到新列表中的集合。
        //
        // 异常:
        //   T:System.ArgumentNullException:
        //     collection 为 null。
        public PList(IEnumerable<T>  list)
        {
            // Goes through the overridden AddRange. No handler can be subscribed yet during
            // construction, so no insert events fire.
            AddRange(list);
        }

        public event EventHandler<NListEventArgs<T>> OnDelete;
        public event EventHandler<NListEventArgs<T>>  OnInsert;
        //
        // 摘要:
        //     将对象添加到 System.Collections.Generic.List`1 的结尾处。
        //
        // 参数:
        //   item:
        //     要添加到 System.Collections.Generic.List`1 的末尾处的对象。对于引用类型，该值可以为 null。
        public new  void Add(T item)
        {
            // The item's index is Count - 1 after adding, as Insert and AddRange report it.
            base.Add(item);
            if (OnInsert != null)
                OnInsert(this, new NListEventArgs<T>(item, this.Count - 1));
        }
        //
        // 摘要:
        //     将元素插入 System.Collections.Generic.List`1 的指定索引处。
        //
        // 参数:
        //   index:
        //     从零开始的索引，应在该位置插入 item。
        //
        //   item:
        //     要插入的对象。对于引用类型，该值可以为 null。
        //
        // 异常:
        //   T:System.ArgumentOutOfRangeException:
        //     index 小于零。-或- index 大于 System.Collections.Generic.List`1.Count。
        public  new  void Insert(int index, T item)
        {
            base.Insert(index, item);
            if (OnInsert != null)
                OnInsert(this, new NListEventArgs<T>(item, index));
        }
        //
        // 摘要:
        //     从 System.Collections.Generic.List`1 中移除特定对象的第一个匹配项。
        //
        // 参数:
        //   item:
        //     要从 System.Collections.Generic.List`1 中移除的对象。对于引用类型，该值可以为 null。
        public new  void Remove(T item)
        {
            // The index is read before removal. An item that is not in the list is not removed,
            // and no delete event fires.
            var index = base.IndexOf(item);
            if (base.Remove(item) && OnDelete != null)
                OnDelete(this, new NListEventArgs<T>(item, index));
        }
        //
        // 摘要:
        //     移除 System.Collections.Generic.List`1 的指定索引处的元素。
        //
        // 参数:
        //   index:
        //     要移除的元素的从零开始的索引。
        //
        // 异常:
        //   T:System.ArgumentOutOfRangeException:
        //     index 小于零。-或- index 等于或大于 System.Collections.Generic.List`1.Count。
        public new  void RemoveAt(int index)
        {
            // The base indexer is read before removal so the event can carry the removed item.
            var item = this[index];
            base.RemoveAt(index);
            if (OnDelete != null)
                OnDelete(this, new NListEventArgs<T>(item, index));
        }

        /// <summary>
        /// Removes one item at a time at the same index, so each removed element raises its own
        /// delete event with that index. Example: index 2, count 3 raises three events, all at
        /// index 2.
        /// </summary>
        public new void RemoveRange(int index, int count)
        {
            for (int i = 0; i < count; i++)
            {
                RemoveAt(index);
            }
        }
        
        //
        // 摘要:
        //     将指定集合的元素添加到 System.Collections.Generic.List`1 的末尾。
        //
        // 参数:
        //   collection:
        //     应将其元素添加到 System.Collections.Generic.List`1 末尾的集合。该集合自身不能为 null，但它可以包含为 null
        //     的元素（如果类型 `0 为引用类型）。
        //
        // 异常:
        //   T:System.ArgumentNullException:
        //     collection 为 null。
        public new  void AddRange(IEnumerable<T> collection)
        {
            // Appending is inserting at the old Count, so the events report each item's real
            // position, starting from there.
            InsertRange(this.Count, collection);
        }
        //
        // 摘要:
        //     将集合中的元素插入 System.Collections.Generic.List`1 的指定索引处。
        //
        // 参数:
        //   index:
        //     应该从零开始插入新元素的索引。
        //
        //   collection:
        //     应将其元素插入到 System.Collections.Generic.List`1 中去的集合。该集合自身不能为 null，但它可以包含为 null
        //     的元素（如果类型 `0 为引用类型）。
        //
        // 异常:
        //   T:System.ArgumentNullException:
        //     collection 为 null。
        //
        //   T:System.ArgumentOutOfRangeException:
        //     index 小于零。-或- index 大于 System.Collections.Generic.List`1.Count。
        public new  void InsertRange(int index, IEnumerable<T> collection)
        {
            // Events are raised only after the whole range is inserted, one per stored item (not a
            // second pass over the collection), with consecutive indexes starting at the given index.
            var count = this.Count;
            base.InsertRange(index, collection);
            var end = index + this.Count - count;
            for (; index < end; index++)
            {
                if (OnInsert != null)
                    OnInsert(this, new NListEventArgs<T>(this[index], index));
            }
        }
    }
    /// <summary>
    /// 一个扩展了 System.EventArgs 的对象，它可以存放列表变动参数，如变动的对象和它的索引。
    /// </summary>
    /// <typeparam name="T">数据类型。</typeparam>
    public class NListEventArgs<T>: EventArgs
    {
        /// <summary>
        /// 初始化 NListEventArgs 类的新示例。
        /// </summary>
        /// <param name="item">数据对象。</param>
        /// <param name="index">索引。</param>
        public NListEventArgs(T item, int index)
        {
            this.Item = item;
            this.Index = index;
        }
        /// <summary>
        /// 对象
        /// </summary>
        public T  Item { get; set; }
        /// <summary>
        /// 索引
        /// </summary>
        public int Index { get; set; }
    }
}
