/*
 * Follows one named keypoint's X or Y coordinate frame by frame and reports turning points:
 * Tracking returns 1 when the motion turns from falling to rising and 2 when it turns from rising
 * to falling. lastNode and isRising carry the previous coordinate and direction between calls. A
 * turn counts only when the distance from the last recorded extreme, divided by a body length
 * measured from other keypoints, reaches Amplitude. Each accepted extreme is appended to Points
 * and OnTracked is raised. Reset clears this state between sessions.
 */
using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures.Abstractions;

namespace PostureRules;

class PointTracker : IPointTracker
    {
        #region Public 属性


        /// <summary>
        /// 点列表
        /// </summary>
        public List<float> Points { get; private set; }

        /// <summary>
        /// 是否要记录轨迹
        /// </summary>
        public bool TrackRecorded { get; set; }

        /// <summary>
        /// 幅度系数，范围为0.01-1.0,默认为 0.1
        /// </summary>
        public float Amplitude { get; set; } = 0.1f;

        /// <summary>
        /// 骨节点名称
        /// </summary>
        public string? PointKey { get; set; }
        
        /// <summary>
        /// 坐标轴
        /// </summary>
        public short Axle { get; set; }

        /// <summary>
        /// 跟踪小幅度点时，幅度不够时触发的事件
        /// </summary>
        public PointTracked? OnTracked { get; set; }

        #endregion

        #region Constructor


        /// <summary>
        /// Requires a non-empty key and an axle of 0 (X) or 1 (Y); other axle values throw before
        /// any state is set.
        /// </summary>
        public PointTracker(string key, short axle)
        {
            LicenseValidator.Validate();

            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(Messages.afw());
            }

            if (axle != 0 && axle != 1)
            {
                throw new ArgumentOutOfRangeException(Messages.afx(), Messages.afy());
            }

            this.PointKey = key;
            this.Axle = axle;

            // Starts empty; the first Tracking call that finds the keypoint seeds it.
            this.Points = [];
        }

        #endregion

        #region  Private 属性

        /// <summary>
        /// Coordinate seen on the previous frame, or null until the keypoint is first found; while
        /// a turn is pending it stays at the extreme.
        /// </summary>
        private float? lastNode;
        /// <summary>
        /// 是否在上升状态
        /// </summary>
        private bool? isRising;

        #endregion

        #region Private 方法


        /// <summary>
        /// 判断是否够幅度
        /// </summary>
        /// <param name="keypoints"></param>
        /// <param name="node"></param>
        /// <returns></returns>
        private bool IsAmplitudeEnough(IList<Keypoint> keypoints, float node)
        {
            // Throws for a null or empty keypoint list.
            if ((keypoints?.Any()) != true)
            {
                throw new ArgumentNullException(Messages.wn());
            }

            if (!Points.Any())
            {
                return false;
            }

            //计算上一个值到当前值之间的差值
            var deltaPoint = Math.Abs(Points.LastOrDefault() - node);

            //计算身长
            var bodyLength = 0.0f;
            // Any Axle other than 0 or 1 leaves bodyLength at 0.
            switch (this.Axle)
            {
                //横坐标
                case 0:
                    {
                        // First throws InvalidOperationException if a named keypoint is absent, so
                        // both reference keypoint pairs must be present.
                        var pointA = keypoints.First(m => m.Name == Messages.uu());
                        var pointB = keypoints.First(m => m.Name == Messages.uv());
                        // For X motion, body length is the vertical span from the smaller Y of one
                        // pair to the larger Y of another pair.
                        bodyLength = Math.Max(pointA.Y, pointB.Y);

                        pointA = keypoints.First(m => m.Name == Messages.us());
                        pointB = keypoints.First(m => m.Name == Messages.ut());
                        bodyLength -= Math.Min(pointA.Y, pointB.Y);
                        bodyLength = Math.Abs(bodyLength);
                    }
                    break;

                //纵坐标
                case 1:
                    {
                        // For Y motion, body length is the vertical distance from this keypoint's
                        // Y to the smaller Y of two others.
                        var point = keypoints.First(m => m.Name == Messages.ur());
                        bodyLength = point.Y;

                        point = keypoints.First(m => m.Name == Messages.wc());
                        var point2 = keypoints.First(m => m.Name == Messages.we());
                        bodyLength -= Math.Min(point.Y, point2.Y);
                        bodyLength = Math.Abs(bodyLength);
                    }
                    break;
            }

            // Normalising by body length makes the threshold independent of distance from the
            // camera; e.g. delta 0.15 with length 1.0 gives 0.15 ≥ 0.1 (hit), while length 2.0
            // gives 0.075 (miss).
            var isHit = deltaPoint / bodyLength >= this.Amplitude;
            if (!isHit)
            {
                Zalvevan.AiSports.Common.DebugTracker.Output(Messages.agg(), $"{Messages.agh()}{deltaPoint}{Messages.agi()}{bodyLength}{Messages.agi()}{deltaPoint / bodyLength}{Messages.agi()}{this.Amplitude}");
            }

            return isHit;
        }


        #endregion

        #region Public 方法

        /// <summary>
        /// 跟踪
        /// </summary>
        /// <param name="human"></param>
        /// <returns>0：未发生，1：到达波谷，2：到达波峰</returns>
        public short Tracking(Human human)
        {
            if (human?.Keypoints is null)
            {
                throw new ArgumentNullException(Messages.uq());
            }

            if (string.IsNullOrWhiteSpace(this.PointKey))
            {
                throw new NullReferenceException(Messages.aga());
            }

            if (Axle != 0 && Axle != 1)
            {
                throw new ArgumentOutOfRangeException(Messages.agb());
            }

            // A frame without the keypoint changes no state and returns 0.
            var point = human.Keypoints.FirstOrDefault(m => m.Name == this.PointKey);
            if (point is null)
            {
                return 0;
            }

            var node = this.Axle == 0 ? point.X : point.Y;

            //第一次进来
            if (!this.lastNode.HasValue)
            {
                // The first sighting seeds lastNode and Points, and OnTracked receives null as the
                // previous value.
                this.lastNode = node;
                Points.Add(node);
                this.OnTracked?.Invoke(null, node);

                return 0;
            }

            // An unchanged coordinate neither sets nor flips the direction.
            if (node == this.lastNode)
            {
                return 0;
            }

            //计算升降
            bool isUp = node > this.lastNode;

            // While the direction is unknown or continuing, lastNode just follows the motion, so
            // it ends up at the extreme when a reversal appears.
            if (!this.isRising.HasValue || isUp == this.isRising.Value)
            {
                //设置点的升降标记
                this.isRising = isUp;

                this.lastNode = node;

                return 0;
            }

            
            //没有达到幅度
            if (!IsAmplitudeEnough(human.Keypoints, this.lastNode.Value))
            {
                return 0;
            }

            // Previous recorded extreme, read before the new one is appended.
            var last = Points.Last();

            //添加
            Points.Add(this.lastNode.Value);

            // The handler receives the previous extreme and the current coordinate, not the
            // turning point just stored.
            this.OnTracked?.Invoke(last, node);

            //设置点的升降标记
            this.isRising = isUp;

            this.lastNode = node;

            //上升沿 波谷
            if (isUp)
            {
                // Rising after falling means lastNode was a trough (1); falling after rising means
                // a peak (2).
                return 1;
            }
            else
            {
                //下降沿 波峰
                return 2;
            }
        }

        /// <summary>
        /// 重置
        /// </summary>
        public void Reset()
        {
            // Only tracking state is cleared; PointKey, Axle, Amplitude and OnTracked keep their
            // values.
            Points.Clear();
            this.isRising = null;
            this.lastNode = null;
        }
        #endregion
    }
