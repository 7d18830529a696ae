/*
 * Measures a medicine-ball throw from detected object boxes. On each frame while counting, it
 * requires a calibrated apparatus with the expected key, finds the ball box and checks how much of
 * the ball lies inside the first apparatus box. At 90% or more it calls Stop. It then measures the
 * ball's near edge at its vertical centre, stores the distance in Counts and raises OnTicked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalvevan.AiSports.Common;
using Zalvevan.AiSports.Inferences.Implement;
using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures.Things;

namespace Zalvevan.AiSports.Postures.Sports
{
    /// <summary>
    /// 抛实心球
    /// </summary>
    public class SportThrowMedicineBall : SportBase
    {
        /// <summary>
        /// 类型
        /// </summary>
        internal const string Type = "throw-medicine-ball";

        /// <summary>
        /// 名称
        /// </summary>
        internal const string SportName = "抛实心球";

        /// <summary>
        /// 抛实心球
        /// </summary>
        /// <param name="pointThreshold"></param>
        public SportThrowMedicineBall(float? pointThreshold = null) : base(pointThreshold)
        {
            Key = Messages.xo();
            Name = Messages.xp();
            TickMode = TickMode.Count;
            View = CameraViews.Side;
            Equipment = true;
            MeasureApparatusKey = Messages.acu();
        }

        /// <summary>
        /// Returns the share of box1's area covered by box0. For example, box0 from (0,0) to
        /// (100,100) and box1 at x 90, y 0, 20 wide and 10 high overlap 10×10 = 100 of 200, giving
        /// 0.5.
        /// </summary>
        private float MatchBox(BoundingBox box0, BoundingBox box1)
        {
            // 轴对齐盒子重叠。计算交集区域的宽度和高度
            float interWidth = Math.Min(box0.RightX, box1.RightX) - Math.Max(box0.X, box1.X);
            float interHeight = Math.Min(box0.BottomY, box1.BottomY) - Math.Max(box0.Y, box1.Y);
            // Non-overlapping boxes give a negative extent, so clamping makes the overlap 0
            // instead of a false positive.
            interWidth = Math.Max(0, interWidth);
            interHeight = Math.Max(0, interHeight);

            // 计算两者重叠面积占Box1面积的百分比
            float inter = interWidth * interHeight;
            float box1Area = box1.Width * box1.Height;
            return inter / box1Area;
        }

        /// <inheritdoc/>
        public override void Pushing(Human human, IEnumerable<BoundingBox> thingBoxes)
        {
            // Here IsCounting is checked before the apparatus checks, so nothing throws while
            // counting is off.
            if (!IsCounting)
            {
                return;
            }

            if (MeasureApparatus == null)
            {
                throw new Exception(Messages.afg());
            }

            if (MeasureApparatus.Key != MeasureApparatusKey)
            {
                throw new Exception(Messages.afh());
            }

            if (!MeasureApparatus.IsCalibrated)
            {
                throw new Exception(Messages.afi());
            }

            // Matches the ball label either by containment or by an exact key. A null thingBoxes
            // yields null, and the frame is skipped.
            BoundingBox ball = thingBoxes?.FirstOrDefault(q => q.Label.Key.Contains(Messages.akc()) || q.Label.Key == Messages.akd());

            if (ball == null)
            {
                return;
            }

            // Only the first apparatus box serves as the landing area.
            BoundingBox area = MeasureApparatus.Apparatuses[0];

            // 有垫子盒子。然后需要判定垫子是否重叠且占据实心球范围的90%以上
            float coverage = MatchBox(area, ball);
            // The ball must be at least 90% inside the area. At 0.5, as in the MatchBox example,
            // the frame is ignored.
            if (coverage < 0.9)
            {
                return;
            }

            // The landing position is measured in the same frame that Stop() is called.
            Stop();

            // 停下来就是此时的最远距离
            ApparatusRectangle measure = MeasureApparatus as ApparatusRectangle;

            // Direction chooses the ball's left edge when true and its right edge when false. The
            // vertical centre is used, for example Y 200 and height 30 give 215.
            float coordinateX = measure.Direction ? ball.X : ball.RightX;
            float coordinateY = ball.Y + (ball.Height / 2);
            SixLabors.ImageSharp.Point point = new((int)coordinateX, (int)coordinateY);
            float distance = measure.Measuring(point);
            DebugTracker.Output(Messages.afj(), Messages.afk());
            // The distance is truncated to an integer. OnTicked reports 0 as the times value.
            Counts = (int)distance;
            OnTicked?.Invoke(Counts, 0);
        }

        /// <inheritdoc/>
        public override string GetFormatCounts()
        {
            // 米保留2位小数
            double meter = Math.Round(Counts / 100.0f, 2, MidpointRounding.AwayFromZero);
            // Same format as the long jump: Counts/100 to two decimals, for example 1234 gives
            // 12.34.
            return string.Format(Messages.aff(), meter);
        }
    }
}
