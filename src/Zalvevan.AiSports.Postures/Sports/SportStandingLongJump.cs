/*
 * Measures a standing long jump against a calibrated measuring apparatus, using two named
 * keypoints. In phase 0 it waits until either keypoint lies inside the take-off area's mask, then
 * resets counts, times and the start time. In phase 1 it waits until either keypoint lands inside
 * the mat's mask. It then measures both points, keeps the shorter distance and stores it in
 * Counts. Reaching the take-off area again restarts the cycle, and GetFormatCounts shows Counts
 * divided by 100 to two decimals.
 */
using SixLabors.ImageSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using Yunzhi.Common;
using Zalvevan.AiSports.Common;
using Zalvevan.AiSports.Inferences.Implement;
using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures.Things;

namespace Zalvevan.AiSports.Postures.Sports
{
    /// <summary>
    /// 锻炼类，立定跳远器材类型
    /// </summary>
    public class SportStandingLongJump : SportBase
    {
        /// <summary>
        /// 类型
        /// </summary>
        internal const string Type = "standing-long-jump";

        /// <summary>
        /// 名称
        /// </summary>
        internal const string SportName = "立定跳远";

        /// <summary>
        /// 0 before take-off, 1 after a keypoint entered the take-off area, 2 after a landing was
        /// measured.
        /// </summary>
        private byte _level;

        private int _matLength = 300;

        /// <summary>
        /// 立定跳远计算
        /// </summary>
        /// <param name="pointThreshold"></param>
        public SportStandingLongJump(float? pointThreshold = null) : base(pointThreshold)
        {
            Key = Messages.xk();
            Name = Messages.xl();
            TickMode = TickMode.Count;
            View = null;
            Equipment = false;
            // Pushing compares the assigned apparatus's Key with this value and throws on a
            // mismatch.
            MeasureApparatusKey = Messages.aey();
        }

        /// <summary>
        /// 垫子长度
        /// </summary>
        public int MatLength { get => _matLength; set => _matLength = value; }

        /// <inheritdoc/>
        public override void Pushing(Human human)
        {
            // 标定器材抛错
            if (MeasureApparatus == null)
            {
                // The three apparatus checks run before IsCounting, so they throw even when
                // counting is off.
                throw new Exception(Messages.aez());
            }

            // 判断是否是测量尺
            if (MeasureApparatus.Key != MeasureApparatusKey)
            {
                throw new Exception(Messages.afa());
            }

            if (!MeasureApparatus.IsCalibrated)
            {
                throw new Exception(Messages.adt());
            }

            if (!IsCounting)
            {
                return;
            }

            if (human == null)
            {
                return;
            }

            // Looks up the two keypoints by name. When several keypoints share a name, the first
            // one is used.
            Keypoint keypointLeft = human.Keypoints.FirstOrDefault(q => q.Name == Messages.wc());
            Keypoint keypointRight = human.Keypoints.FirstOrDefault(q => q.Name == Messages.we());

            if (keypointLeft == null || keypointRight == null)
            {
                // A frame missing either keypoint is logged and skipped, and the phase is
                // unchanged.
                DebugTracker.Output(Messages.afb(), Messages.afc());
                return;
            }

            // Covers both 0 and 2, so after a measured jump, returning to the take-off area starts
            // a new attempt.
            if (_level != 1)
            {
                // Without a take-off box or its mask, the frame is ignored and the phase stays as
                // it is.
                BoundingBox takeoffBox = MeasureApparatus.Apparatuses.FirstOrDefault(q => q.Label.Key == Messages.aka());
                if (takeoffBox == null || takeoffBox.MaskLayer == null)
                {
                    return;
                }

                bool isLeftInside = takeoffBox.MaskLayer.IsInside(new PointF(keypointLeft.X, keypointLeft.Y));
                bool isRightInside = takeoffBox.MaskLayer.IsInside(new PointF(keypointRight.X, keypointRight.Y));
                if (isLeftInside || isRightInside)
                {
                    _level = 1;
                    DebugTracker.Output(Messages.afb(), Messages.afd());
                    // Resets the results and takes a fresh StartTime. OnTicked reports the zeroed
                    // values so listeners clear the previous jump.
                    Counts = 0;
                    Times = 0;
                    StartTime = Saber.Timestamp();
                    OnTicked?.Invoke(Counts, Times);
                    return;
                }
            }
            else if (_level == 1)
            {
                // The mat box is looked up only in phase 1. A missing box or mask skips the frame.
                BoundingBox matBox = MeasureApparatus.Apparatuses.FirstOrDefault(q => q.Label.Key == Messages.akb());
                if (matBox == null || matBox.MaskLayer == null)
                {
                    return;
                }

                // 判断当前人物是否已经落在垫子之内
                bool isLeftInside = matBox.MaskLayer.IsInside(new PointF(keypointLeft.X, keypointLeft.Y));
                bool isRightInside = matBox.MaskLayer.IsInside(new PointF(keypointRight.X, keypointRight.Y));
                // Until either keypoint is inside the mat mask, the jump is still in progress.
                if (!isLeftInside && !isRightInside)
                {
                    return;
                }

                // Moves to 2 before measuring, so the same landing is not measured twice.
                _level = 2;
                DebugTracker.Output(Messages.afb(), Messages.afe());
                Point pointLeft = new((int)keypointLeft.X, (int)keypointLeft.Y);
                Point pointRight = new((int)keypointRight.X, (int)keypointRight.Y);
                ApparatusLongJumpDelineation measure = MeasureApparatus as ApparatusLongJumpDelineation;
                // The shorter of the two point distances is kept. For example, left 212.7 and
                // right 205.3 give 205.3.
                float distance = Math.Min(measure.Measuring(pointLeft), measure.Measuring(pointRight));
                // 计数
                CountTimes();
                // CountTimes runs first. Counts is then overwritten with the distance truncated to
                // an integer, so 205.3 becomes 205.
                Counts = (int)distance;
                // 触发信息
                OnTicked?.Invoke(Counts, Times);
                return;
            }
        }

        /// <inheritdoc/>
        public override void Pushing(Human human, IEnumerable<BoundingBox> thingBoxes)
        {
            Pushing(human);
        }

        /// <inheritdoc/>
        public override string GetFormatCounts()
        {
            // Counts is divided by 100 and rounded away from zero to two decimals. For example,
            // 205 gives 2.05.
            double meter = Math.Round(Counts / 100.0f, 2, MidpointRounding.AwayFromZero);
            return string.Format(Messages.aff(), meter);
        }
    }
}
