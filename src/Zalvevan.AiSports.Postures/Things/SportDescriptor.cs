/*
 * An immutable key and name pair that GetSports returns to describe registered sport detectors.
 * The constructor rejects null values, and ToString returns the name so it can appear directly in
 * lists.
 */
using System;

namespace Zalvevan.AiSports.Postures.Things
{
    /// <summary>
    /// 运动项目的索引
    /// </summary>
    /// <param name="Key">项目的唯一Key</param>
    /// <param name="Name">项目的展示名称</param>
    public class SportDescriptor
    {
        /// <summary>
        /// 运动项目的唯一Key
        /// </summary>
        private readonly string key;
        /// <summary>
        /// 运动项目的展示名称
        /// </summary>
        private readonly string name;

        /// <summary>
        /// 运动项目的唯一Key
        /// </summary>
        public string Key
        {
            get
            {
                return key;
            }
            init
            {
                key = value;
            }
        }

        /// <summary>
        /// 运动项目的展示名称
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            init
            {
                name = value;
            }
        }

        public SportDescriptor(string key, string name)
        {
            // Only null is rejected. Empty strings pass here, though Registr has already refused
            // empty keys and names.
            Key = key ?? throw new ArgumentNullException(nameof(key));
            Name = name ?? throw new ArgumentNullException(nameof(name));
        }

        /// <summary>
        /// Returns the display name rather than the key, so bound lists show readable names.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
