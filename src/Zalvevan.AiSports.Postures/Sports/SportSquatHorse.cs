/*
 * Times how long a horse-stance posture is held. On each frame the single stance rule is
 * evaluated: a match calls EmitTime and a miss calls PauseTime, so only frames that hold the pose
 * add time. The rule ANDs a whole-body check with knee-bend, straight-arm and arm-forward groups.
 * Each group accepts either side, and Threshold is the angle offset throughout.
 */
using System.Collections.Generic;
using PostureRules;
using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures.Abstractions;
using Zalvevan.AiSports.Postures.Things;

namespace Zalvevan.AiSports.Postures.Sports
{
    /// <summary>
    /// 锻炼类，马步蹲类型
    /// </summary>
    public class SportSquatHorse : SportBase
    {
        /// <summary>
        /// 类型
        /// </summary>
        internal const string Type = "squat-horse";

        /// <summary>
        /// 名称
        /// </summary>
        internal const string SportName = "马步蹲";

        /// <summary>
        /// Created with RuleCalculator's default threshold of 0.3, not with the constructor's
        /// pointThreshold.
        /// </summary>
        private readonly ICalculator _calculator;

        /// <summary>
        /// Offset given to every angle rule. A change takes effect only through the Threshold
        /// setter, which rebuilds the rules.
        /// </summary>
        private float _threshold = 30;

        /// <summary>
        /// 马步蹲计算
        /// </summary>
        /// <param name="pointThreshold"></param>
        public SportSquatHorse(float? pointThreshold = null) : base(pointThreshold)
        {
            Key = Messages.xe();
            Name = Messages.xf();
            TickMode = TickMode.Time;
            View = CameraViews.Side;
            Equipment = false;
            // The calculator must exist before InitializeRules, though only Pushing uses it.
            _calculator = new RuleCalculator();
            InitializeRules();
        }

        /// <summary>
        /// 计算阈值
        /// </summary>
        public float Threshold { get => _threshold; set { _threshold = value; InitializeRules(); } }

        /// <summary>
        /// Rebuilds the single stance rule from the current Threshold.
        /// </summary>
        private void InitializeRules()
        {
            // Cleared first, so a rebuild does not meet the key added by an earlier run.
            Rules = [];

            // Knee angle near 90° on either side satisfies this group.
            CalcLogicOrRule kneeBendRule = new()
            {
                Name = Messages.aeu(),
                Rules =
                [
                    // 左侧
                    new CalcAngleRule(){ Name=Messages.aev(), AngleKey=Messages.vy(),SecondKey=Messages.us(),ThirdKey=Messages.wc(),Angle=90f, Offset=Threshold },
                    // 右侧
                    new CalcAngleRule(){ Name=Messages.aew() ,AngleKey=Messages.wa(),SecondKey=Messages.ut(),ThirdKey=Messages.we(),Angle=90f, Offset=Threshold } ,
                ]
            };

            // Same straight-arm group as in the squat exercise: 180° target, either side.
            CalcLogicOrRule armStraightRule = new()
            {
                Name = Messages.aek(),
                Rules =
                [
                    // 左侧
                    new CalcAngleRule(){ Name=Messages.ael(),AngleKey=Messages.vo(),SecondKey=Messages.uu(),ThirdKey=Messages.vs(),Angle=180f, Offset=Threshold } ,
                    // 右侧
                    new CalcAngleRule(){Name=Messages.aem(),AngleKey=Messages.vq(),SecondKey=Messages.uv(),ThirdKey=Messages.vu(),Angle=180f, Offset=Threshold } ,
                ]
            };


            // Arm angle near 90° on either side.
            CalcLogicOrRule armForwardRule = new()
            {
                Name = Messages.aen(),
                Rules =
                [
                    // 左侧
                    new CalcAngleRule(){ Name=Messages.aeo(), AngleKey=Messages.uu(),SecondKey=Messages.vo(),ThirdKey=Messages.us(),Angle=90f, Offset=Threshold },
                    // 右侧
                    new CalcAngleRule(){ Name=Messages.aep() ,AngleKey=Messages.uv(),SecondKey=Messages.vq(),ThirdKey=Messages.ut(),Angle=90f, Offset=Threshold } ,
                ]
            };

            // All four parts must hold at once for a frame to count as holding the stance.
            CalcLogicAndRule horseStanceRule = new()
            {
                Name = Messages.aex(),
                Rules =
                [
                    // 以开始的规则为准
                    new CalcWholeRule(){ Name=Messages.abt()}  ,
                    // 站姿
                    kneeBendRule,
                    armStraightRule,
                    armForwardRule,
                ]
            };

            // Registered under a key different from this exercise's Key. Pushing reads it back by
            // the same message value.
            Rules.Add(Messages.adq(), horseStanceRule);
        }

        /// <inheritdoc/>
        public override void Pushing(Human human)
        {
            if (!IsCounting || human == null)
            {
                return;
            }

            // Checked on every frame, with no memory between frames: each frame either extends or
            // pauses the timer.
            if (_calculator.Calculating(human, Rules[Messages.adq()]))
            {
                EmitTime();
            }
            else
            {
                PauseTime();
            }
        }

        /// <inheritdoc/>
        public override void Pushing(Human human, IEnumerable<BoundingBox> thingBoxes)
        {
            // The thing boxes are ignored. The stance is judged from the pose alone.
            Pushing(human);
        }
    }
}
