/*
 * Tracks the direction of a single series of values and reports when it turns. Each Track call
 * discards values outside [Min, Max] and values within Max × OffsetCoefficient of the last
 * accepted value. It then classifies the rest as rising or falling against that value. A repeat of
 * the stored trend returns a result marked unchanged. A reversal returns RisingToFalling or
 * FailingToRising and stores the new trend.
 */
using System;
using Zalvevan.AiSports.Common;
using Zalvevan.AiSports.Postures.Things;

namespace PostureRules
{
    /// <summary>
    /// 趋势变化追踪，通过2次数据的变化追踪，判定走势
    /// </summary>
    internal class TrendTracker
    {
        /// <summary>
        /// Last accepted value. Null until the first in-range Track call.
        /// </summary>
        private float? _prevValue;
        /// <summary>
        /// The first value sets this to Steady. Because later accepted values differ by more than
        /// the dead band, the first real move always counts as a turn.
        /// </summary>
        private ChangeTrend? _prevTrend;

        private float _min;
        /// <summary>
        /// The 640 default is replaced by the constructor argument.
        /// </summary>
        private float _max = 640f;
        /// <summary>
        /// The dead band is a fraction of Max. With Max 500 and 0.02, changes of 10 or less are
        /// discarded.
        /// </summary>
        private float _offsetCoefficient = 0.02f;

        /// <summary>
        /// 走势变化跟踪
        /// </summary>
        /// <param name="value">需要追踪的数据</param>
        public TrendTracker(float value)
        {
            LicenseValidator.Validate();
            // The constructor value becomes the upper bound and also scales the dead band.
            Max = value;
        }

        /// <summary>
        /// 最小值，低于这个值不追踪
        /// </summary>
        public float Min { get => _min; set => _min = value; }

        /// <summary>
        /// 最大值，高于这个值不追踪
        /// </summary>
        public float Max { get => _max; set => _max = value; }

        /// <summary>
        /// 偏移系数，需要变化的短时间内变化值怎么计算，超出这个幅度就会触发走势变化
        /// </summary>
        public float OffsetCoefficient { get => _offsetCoefficient; set => _offsetCoefficient = value; }

        /// <summary>
        /// 设置为新值并更新追踪的走势状态
        /// </summary>
        /// <param name="value">新值，超出范围会丢弃</param>
        /// <returns>如果设置了新值，返回追踪结果，否则为空</returns>
        public TrackResult? Track(float value)
        {
            // Both bounds are inclusive: Min and Max themselves are tracked.
            if (value < Min || value > Max)
            {
                return default;
            }

            // 当前值是第一次传入的值
            if (_prevValue == null)
            {
                // The first in-range value only seeds the state and is reported as Steady.
                _prevValue = value;
                _prevTrend = ChangeTrend.Steady;
                return new TrackResult(ChangeTrend.Steady, true);
            }

            // 差值如果在阈值内，则不是一次有效数据，丢弃
            if (Math.Abs(value - _prevValue.Value) <= (Max * OffsetCoefficient))
            {
                // With Max 500 and the default coefficient, moving from 100 to 108 lands here. The
                // stored value stays 100, so slow drift builds up until it crosses the band.
                DebugTracker.Output(Messages.xw(), Messages.xx());
                return default;
            }

            // With a non-negative dead band, values that reach this point always differ, so the
            // trend ends up Rising or Falling.
            ChangeTrend trend = ChangeTrend.Steady;
            if (value > _prevValue.Value)
            {
                trend = ChangeTrend.Rising;
            }
            else if (value < _prevValue.Value)
            {
                trend = ChangeTrend.Falling;
            }

            // 如果走势没改变
            if (trend == _prevTrend.Value)
            {
                // The result is built from the previous value and trend before the stored value
                // advances. The trend itself stays the same.
                TrackResult currentResult = new(_prevValue.Value, _prevTrend.Value, trend, false);
                _prevValue = value;
                DebugTracker.Output(Messages.xw(), Messages.xy());
                return currentResult;
            }

            // 走势变化转换
            ChangeTrend turn = trend == ChangeTrend.Falling ? ChangeTrend.RisingToFalling : ChangeTrend.FailingToRising;

            // Example from the seeded state at 100 with band 10: 115 is Rising, unlike Steady, so
            // it is reported as FailingToRising. A following 130 repeats Rising, and a later 110
            // gives RisingToFalling.
            TrackResult cross = new(_prevValue.Value, _prevTrend.Value, turn, true);
            _prevValue = value;
            _prevTrend = trend;

            // Logs after the update, so the logged value is the new one.
            DebugTracker.Output(Messages.xw(), $"{_prevValue}{Messages.xz()}{trend}{Messages.ya()}");
            return cross;
        }
    }
}
