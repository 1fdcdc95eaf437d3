/*
 * Keeps string settings in one static ConcurrentDictionary; a missing key reads as "" and a null
 * write is stored as "", so GetCache never returns null.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace bridatra.User
{
    /// <summary>
    /// 进程内共享的字符串缓存，界面线程与识别线程共用
    /// </summary>
    class Cache
    {
        private static readonly ConcurrentDictionary<string, string> cache = new ConcurrentDictionary<string, string>();

        //读取缓存，未设置时返回""
        public static string GetCache(string key)
        {
            string value;
            return cache.TryGetValue(key, out value) && value != null ? value : "";
        }

        //更新缓存
        public static void UpdateContent(string key, string value)
        {
            cache[key] = value ?? "";
        }

        //添加缓存
        public static void AddCache(string key, string value)
        {
            // AddCache overwrites an existing key exactly as UpdateContent does.
            UpdateContent(key, value);
        }

        //删除缓存
        public static void Delkey(string key)
        {
            string value;
            // Removing a key that is not present does nothing.
            cache.TryRemove(key, out value);
        }

        //保存一组字符串，以"|"分隔（文件名中不会出现"|"）
        public static void UpdateList(string key, List<string> list)
        {
            // Example: ["a.jpg", "b.jpg"] is stored as "a.jpg|b.jpg"; a null list or an empty list
            // stores "".
            UpdateContent(key, list == null ? "" : string.Join("|", list));
        }
    }
}
