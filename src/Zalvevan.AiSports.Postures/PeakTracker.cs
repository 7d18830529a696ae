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
        private float? _lastPoint;
        private readonly Queue<float> _lasttrackeds = [];
        private readonly Queue<float> _trackeds = [];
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
        private float GetHumanCenter(Human human)
        {
            var keykoints = human?.Keypoints;
            if (keykoints == null || !keykoints.Any())
            {
                throw new ArgumentNullException(Messages.uq());
            }

            float r = 0;
            switch (_axle)
            {
                case 0:
                    var l = keykoints!.First(x => x.Name == Messages.uu());
                    var r1 = keykoints!.First(x => x.Name == Messages.uv());
                    r = Math.Max(l.Y, r1.Y);
                    l = keykoints!.First(x => x.Name == Messages.us());
                    r1 = keykoints!.First(x => x.Name == Messages.ut());
                    r -= Math.Min(l.Y, r1.Y);
                    r = Math.Abs(r);
                    if (r < human.Width * 0.1f || r > human.Width)
                    {
                        return -1;
                    }
                    break;
                case 1:
                    l = keykoints!.First(x => x.Name == Messages.ur());
                    r = l.Y;
                    l = keykoints!.First(x => x.Name == Messages.wc());
                    r1 = keykoints!.First(x => x.Name == Messages.we());
                    r -= Math.Min(l.Y, r1.Y);
                    r = Math.Abs(r);
                    if (r < human.Height * 0.1f || r > human.Height)
                    {
                        return -1;
                    }
                    break;
                default:
                    break;
            }

            return r;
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
                return 0;
            }
            var point0 = GetPointImage(point, human.Height);
            if (!_lastPoint.HasValue)
            {
                _lastPoint = point0;
                if (TrackRecorded)
                {
                    _points.Add(point0);
                }
                return 0;
            }
            _trackeds.Enqueue(point0);
            if (_trackeds.Count < 3)
            {
                return 0;
            }
            if (_trackeds.Count > 3)
            {
                _ = _trackeds.Dequeue();
            }
            var ppp = _trackeds.ToArray();
            var p1 = ppp[0];
            var p2 = ppp[1];
            var p3 = ppp[2];
            short flag = 0;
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
            var s = GetHumanCenter(human);
            if (s == -1)
            {
                return 0;
            }
            float avg = s;
            if (_lasttrackeds.Count >= 5)
            {
                avg += _lasttrackeds.TakeLast(4).Sum();
                avg /= 5;
            }
            else if (_lasttrackeds.Count > 0)
            {
                avg += _lasttrackeds.Sum();
                avg /= _lasttrackeds.Count + 1;
            }

            var delta = Math.Abs(p2 - _lastPoint!.Value);
            if (delta / avg < Amplitude)
            {
                var tag = Messages.agc();
                DebugTracker.Output(tag, $"{Messages.agd()}{delta}{Messages.age()}{avg}{Messages.agf()}{delta / avg}{Messages.agf()}{Amplitude}");
                return 0;
            }
            if (TrackRecorded)
            {
                _points.Add(p2);
            }
            var previous = _lastPoint;
            _lastPoint = p2;
            _lasttrackeds.Enqueue(s);
            if (_lasttrackeds.Count > 5)
            {
                _ = _lasttrackeds.Dequeue();
            }
            OnTracked?.Invoke(previous, p2);
            return flag;
        }

        /// <summary>
        /// 重置点追踪，并清空记录的轨迹
        /// </summary>
        public void Reset()
        {
            _lastPoint = null;
            _lasttrackeds.Clear();
            _trackeds.Clear();
            _points.Clear();
        }
        #endregion
    }
    #endregion
}
