/*
 * A value that reports how a tracked number is moving: the current Trend and whether it changed,
 * plus an optional previous number and trend. PrevNumber and PrevTrend are set only through the
 * four-argument constructor or an initializer, while Trend stays settable afterwards. A default
 * instance has null previous values and IsChanged false.
 */
namespace Zalvevan.AiSports.Postures.Things
{
    /// <summary>
    /// 数值变化轨迹结果
    /// </summary>
    /// <param name="Trend">变化趋势</param>
    /// <param name="IsChanged">是否发生变化</param>
    public struct TrackResult
    {
        /// <summary>
        /// 上一个数值（初始化传入值）
        /// </summary>
        private readonly float? prevNumber;

        /// <summary>
        /// 上一个变化趋势（初始化传入值）
        /// </summary>
        private readonly ChangeTrend? prevTrend;

        /// <summary>
        /// 变化趋势（初始化传入值）
        /// </summary>
        private ChangeTrend trend;

        /// <summary>
        /// 是否发生变化（初始化传入值）
        /// </summary>
        private readonly bool isChanged;

        /// <summary>
        /// 上一个数值
        /// </summary>
        public float? PrevNumber
        {
            readonly get
            {
                return prevNumber;
            }
            init
            {
                prevNumber = value;
            }
        }

        /// <summary>
        /// 上一个变化趋势
        /// </summary>
        public ChangeTrend? PrevTrend
        {
            readonly get
            {
                return prevTrend;
            }
            init
            {
                prevTrend = value;
            }
        }

        /// <summary>
        /// 是否发生变化
        /// </summary>
        public bool IsChanged
        {
            readonly get
            {
                return isChanged;
            }
            init
            {
                isChanged = value;
            }
        }

        /// <summary>
        /// 变化趋势
        /// </summary>
        public ChangeTrend Trend
        {
            readonly get
            {
                return trend;
            }
            set
            {
                trend = value;
            }
        }

        /// <summary>
        /// Used when no earlier value exists: both previous members stay null, so readers can tell
        /// a first reading from a tracked change.
        /// </summary>
        public TrackResult(ChangeTrend trend, bool isChanged)
        {
            PrevNumber = null;
            PrevTrend = null;
            Trend = trend;
            IsChanged = isChanged;
        }

        /// <summary>
        /// Records the prior number and trend together with the new result, so callers can compare
        /// both states from one value.
        /// </summary>
        public TrackResult(float prevNumber, ChangeTrend prevTrend, ChangeTrend trend, bool isChanged)
        {
            PrevNumber = prevNumber;
            PrevTrend = prevTrend;
            Trend = trend;
            IsChanged = isChanged;
        }
    }
}
