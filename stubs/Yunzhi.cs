// Stand-in for the maker's Yunzhi.Common and Yunzhi.Security helpers, which are not part of this source:
// only the members the library calls.
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace Yunzhi.Common
{
    public static class Saber
    {
        /// <summary>
        /// Unix 时间戳（秒）
        /// </summary>
        public static long Timestamp() => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        public static void AddOrSet<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            dictionary[key] = value;
        }

        public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
        {
            return dictionary.TryGetValue(key, out var value) ? value : defaultValue;
        }

        public static string GetVersion(this Assembly assembly) => assembly.GetName().Version?.ToString();
    }
}

namespace Yunzhi.Security
{
    public static class EncryptSaber
    {
        /// <summary>
        /// 摘要（小写十六进制）
        /// </summary>
        public static string Hash(string text, string algorithm)
        {
            using var hash = (HashAlgorithm)CryptoConfig.CreateFromName(algorithm);
            return Convert.ToHexString(hash.ComputeHash(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }
    }
}
