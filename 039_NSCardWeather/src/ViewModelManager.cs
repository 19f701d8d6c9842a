/*
 * Holds view models in one static dictionary shared by all callers, so a view model stored under a
 * key is returned to any later caller asking for that key.
 */
using System.Collections.Generic;
using Prism.Mvvm;

namespace NS_CardWeather
{
    class ViewModelManager
    {
        private static readonly Dictionary<string, BindableBase> Dic = new Dictionary<string, BindableBase>();

        /// <summary>
        /// 创建并存储一个viewModel
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void Add(string key, BindableBase value)
        {
            // A duplicate key is skipped without error, which keeps the first view model stored
            // rather than replacing it.
            if (Dic.ContainsKey(key))
            {
                return;
            }
            Dic.Add(key, value);
        }

        /// <summary>
        /// 获取对应key的viewModel，没有则返回null
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static BindableBase GetByKey(string key)
        {
            // Unknown keys yield null, so callers must check the result before casting or using
            // it.
            if (!Dic.ContainsKey(key))
            {
                return null;
            }
            Dic.TryGetValue(key, out var res);
            return res;
        }

    }
}
