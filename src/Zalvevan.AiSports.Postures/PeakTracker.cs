/*
 * Follows one named keypoint frame by frame, along X (axle 0) or along an upward-positive Y (axle
 * 1), and reports turning points. Tracking keeps the last three samples in a sliding window. It
 * returns 1 when the middle sample is a local minimum, 2 when it is a local maximum, and 0
 * otherwise. A turning point counts only if its distance from the last accepted one, divided by an
 * averaged body reference length, reaches Amplitude. State carries across calls until Reset, so
 * frames must be fed in order.
 */
using Zalvevan.AiSports.Common;
using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures.Abstractions;

namespace PostureRules
{
    #region Point Tracking
    /// <summary>
    /// 点追踪。
    /// </summary>
    internal class PeakTracker : IPointTracker
    {
        #region Private Fields
        /// <summary>
        /// Last accepted turning point. The very first sample only seeds it and never enters
        /// _window.
        /// </summary>
        private float? _lastPoint;
        /// <summary>
        /// Reference lengths from the up to five most recent accepted turning points.
        /// </summary>
        private readonly Queue<float> _referenceLengths = [];
        private readonly Queue<float> _window = [];
        private List<float> _points = [];
        private bool _trackrecorded;
        private string _pointkey;
        private short _axle;
        private PointTracked _ontracked;
        private float _amplitude = 0.1f;
        #endregion

        #region Construction
        public PeakTracker(string pointKey, short axle)
        {
            LicenseValidator.Validate();
            if (string.IsNullOrEmpty(pointKey))
            {
                throw new ArgumentNullException(Messages.afw());
            }
            if (axle != 0 && axle != 1)
            {
                throw new ArgumentOutOfRangeException(Messages.afx(), Messages.afy());
            }
            PointKey = pointKey;
            Axle = axle;
        }
        #endregion

        #region IPointTracker
        public List<float> Points { get => _points; private set => _points = value; }
        /// <summary>
        /// 记录点运动轨迹
        /// </summary>
        public bool TrackRecorded { get => _trackrecorded; set => _trackrecorded = value; }
        /// <summary>
        /// 认可的运动微小振幅
        /// </summary>
        public float Amplitude { get => _amplitude; set => _amplitude = value; }
        /// <summary>
        /// 追踪点的名字
        /// </summary>
        public string PointKey { get => _pointkey; set => _pointkey = value; }
        public short Axle { get => _axle; set => _axle = value; }
        public PointTracked OnTracked { get => _ontracked; set => _ontracked = value; }
        #endregion

        #region Private Methods
        private float GetPointImage(Keypoint keyPoint, float height)
        {
            if (keyPoint == null)
            {
                throw new ArgumentNullException(Messages.afz());
            }
            if (_axle == 0)
            {
                return keyPoint.X;
            }
            float p = keyPoint.Y;
            var y2 = height / 2f;
            // Both branches then yield (height - 1) - p for heights of at least 2, so higher on
            // screen means larger. With height 480, Y = 100 gives 379 and Y = 400 gives 79.
            height--;
            if (p < y2)
            {
                p -= height;
                p = Math.Abs(p);
            }
            else
            {
                p = height - p;
            }
            return p;
        }

        /// <summary>
        /// 获取人体的参考长度
        /// </summary>
        private float GetReferenceLength(Human human)
        {
            var keypoints = human?.Keypoints;
            if (keypoints == null || !keypoints.Any())
            {
                throw new ArgumentNullException(Messages.uq());
            }

            float length = 0;
            // First throws when a named keypoint is missing. Axle 0 compares a vertical gap
            // between two keypoint pairs with the pose width; axle 1 compares one keypoint's gap
            // to the higher of two others with the pose height. A gap outside 10% to 100% of that
            // size returns -1, and Tracking then skips the frame.
            switch (_axle)
            {
                case 0:
                    var first = keypoints.First(x => x.Name == Messages.uu());
                    var second = keypoints.First(x => x.Name == Messages.uv());
                    length = Math.Max(first.Y, second.Y);
                    first = keypoints.First(x => x.Name == Messages.us());
                    second = keypoints.First(x => x.Name == Messages.ut());
                    length -= Math.Min(first.Y, second.Y);
                    length = Math.Abs(length);
                    if (length < human.Width * 0.1f || length > human.Width)
                    {
                        return -1;
                    }
                    break;
                case 1:
                    first = keypoints.First(x => x.Name == Messages.ur());
                    length = first.Y;
                    first = keypoints.First(x => x.Name == Messages.wc());
                    second = keypoints.First(x => x.Name == Messages.we());
                    length -= Math.Min(first.Y, second.Y);
                    length = Math.Abs(length);
                    if (length < human.Height * 0.1f || length > human.Height)
                    {
                        return -1;
                    }
                    break;
                default:
                    break;
            }

            return length;
        }

        private bool NameIs(Keypoint keypoint)
        {
            return keypoint.Name == PointKey;
        }
        #endregion

        #region Public Methods

        public short Tracking(Human human)
        {
            if (human == null || human.Keypoints == null)
            {
                throw new ArgumentNullException(Messages.uq());
            }

            // The properties are settable without checks after construction, so the key and axle
            // are validated again on every call.
            if (string.IsNullOrWhiteSpace(_pointkey))
            {
                throw new NullReferenceException(Messages.aga());
            }
            if (_axle != 0 && _axle != 1)
            {
                throw new ArgumentOutOfRangeException(Messages.agb());
            }
            var point = human.Keypoints.FirstOrDefault(NameIs);
            if (point == null)
            {
                // A frame without the tracked keypoint leaves all state untouched.
                return 0;
            }
            var value = GetPointImage(point, human.Height);
            if (!_lastPoint.HasValue)
            {
                _lastPoint = value;
                if (TrackRecorded)
                {
                    _points.Add(value);
                }
                return 0;
            }
            _window.Enqueue(value);
            // The window needs three samples, so the first detection can come on the fourth call,
            // counting the seeding one.
            if (_window.Count < 3)
            {
                return 0;
            }
            if (_window.Count > 3)
            {
                _ = _window.Dequeue();
            }
            var window = _window.ToArray();
            var p1 = window[0];
            var p2 = window[1];
            var p3 = window[2];
            short flag = 0;
            // The left comparison allows equality and the right one is strict, so a flat run
            // followed by a turn is reported once, at the run's last sample.
            if (p2 <= p1 && p2 < p3)
            {
                flag = 1;
            }
            else if (p2 >= p1 && p2 > p3)
            {
                flag = 2;
            }
            if (flag == 0)
            {
                return 0;
            }
            var referenceLength = GetReferenceLength(human);
            if (referenceLength == -1)
            {
                return 0;
            }
            float avg = referenceLength;
            // Averages the current length with up to four stored ones. Stored [90, 102, 98, 101,
            // 99] and current 100 use the last four: (100 + 102 + 98 + 101 + 99) / 5 = 100. Stored
            // [100, 110] and current 90 give 300 / 3 = 100.
            if (_referenceLengths.Count >= 5)
            {
                avg += _referenceLengths.TakeLast(4).Sum();
                avg /= 5;
            }
            else if (_referenceLengths.Count > 0)
            {
                avg += _referenceLengths.Sum();
                avg /= _referenceLengths.Count + 1;
            }

            var delta = Math.Abs(p2 - _lastPoint!.Value);
            // Movement is measured against the last accepted turning point, not the last sample.
            // With avg 100 and Amplitude 0.1, a delta of 8 is rejected and 15 accepted. A rejected
            // point changes no state beyond the window.
            if (delta / avg < Amplitude)
            {
                var tag = Messages.agc();
                DebugTracker.Output(tag, $"{Messages.agd()}{delta}{Messages.age()}{avg}{Messages.agf()}{delta / avg}{Messages.agf()}{Amplitude}");
                return 0;
            }
            // The trajectory holds only the seeding sample and accepted turning points, not every
            // frame.
            if (TrackRecorded)
            {
                _points.Add(p2);
            }
            var previous = _lastPoint;
            _lastPoint = p2;
            _referenceLengths.Enqueue(referenceLength);
            if (_referenceLengths.Count > 5)
            {
                _ = _referenceLengths.Dequeue();
            }
            OnTracked?.Invoke(previous, p2);
            return flag;
        }

        /// <summary>
        /// 重置点追踪，并清空记录的轨迹
        /// </summary>
        public void Reset()
        {
            // Only tracking state is cleared. PointKey, Axle, Amplitude, TrackRecorded and
            // OnTracked keep their values.
            _lastPoint = null;
            _referenceLengths.Clear();
            _window.Clear();
            _points.Clear();
        }
        #endregion
    }
    #endregion
}
