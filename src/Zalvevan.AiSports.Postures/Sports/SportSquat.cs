/*
 * Counts squats with a two-step state machine over successive frames. A standing check (whole-body
 * and stand rules) arms the counter. The next frame that matches the squat rule counts one
 * repetition and fires a tick. Every angle rule uses Threshold as its offset. Changing Threshold
 * rebuilds the whole rule set.
 */
using System.Collections.Generic;
using PostureRules;
using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures.Abstractions;
using Zalvevan.AiSports.Postures.Things;

namespace Zalvevan.AiSports.Postures.Sports
{
    /// <summary>
    /// 锻炼类，深蹲器材类型
    /// </summary>
    public class SportSquat : SportBase
    {
        /// <summary>
        /// 类型
        /// </summary>
        internal const string Type = "squat";

        /// <summary>
        /// 名称
        /// </summary>
        internal const string SportName = "深蹲起";

        /// <summary>
        /// 0 before the first stand, 1 once standing has matched, 2 after a repetition was counted.
        /// Any value other than 1 lets the standing rule re-arm the counter.
        /// </summary>
        private byte _state;

        /// <summary>
        /// Built with RuleCalculator's default threshold of 0.3, not with the pointThreshold passed
        /// to this constructor.
        /// </summary>
        private readonly ICalculator _calculator;

        /// <summary>
        /// Passed as Offset to every angle rule built in InitializeRules. It only takes effect
        /// through a rebuild, which the Threshold setter triggers.
        /// </summary>
        private float _threshold = 30;

        /// <summary>
        /// 深蹲计算
        /// </summary>
        /// <param name="pointThreshold"></param>
        public SportSquat(float? pointThreshold = null) : base(pointThreshold)
        {
            // Key uses the same message value as the squat rule registered at the end of
            // InitializeRules.
            Key = Messages.xc();
            Name = Messages.xd();
            TickMode = TickMode.Count;
            View = CameraViews.Side;
            Equipment = false;
            _calculator = new RuleCalculator();
            // Builds the rules once here. Later changes come only through the Threshold setter.
            InitializeRules();
        }

        /// <summary>
        /// 计算阈值
        /// </summary>
        public float Threshold { get => _threshold; set { _threshold = value; InitializeRules(); } }

        /// <summary>
        /// Builds two named entries in Rules: a standing rule and a squat rule. Every angle rule
        /// takes the current Threshold as its Offset.
        /// </summary>
        private void InitializeRules()
        {
            // Starts from an empty collection, so a rebuild after a Threshold change does not meet
            // keys left from an earlier run.
            Rules = [];

            // Both the whole-body rule and the stand rule must hold for the counter to arm.
            CalcLogicAndRule standRule = new()
            {
                Name = Messages.aej(),
                Rules =
                [
                    new CalcWholeRule(){ Name=Messages.abt()},
                    new CalcStandRule(){ Name=Messages.acn()},
                ]
            };
            Rules.Add(Messages.ui(), standRule);

            // An OR group with one angle rule per side targeting 180°, so one qualifying side is
            // enough.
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


            // Same left/right OR pattern, with a 90° target and the same Threshold offset.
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


            // Left/right OR group targeting 80°. The top rule below joins it with the other groups
            // by AND.
            CalcLogicOrRule hipBendRule = new()
            {
                Name = Messages.aeq(),
                Rules =
                [
                    // 左侧
                    new CalcAngleRule(){ Name=Messages.aer() ,AngleKey =Messages.us(),SecondKey=Messages.uu(),ThirdKey=Messages.vy(),Angle=80f, Offset=Threshold } ,
                    // 右侧
                    new CalcAngleRule(){ Name=Messages.aes() ,AngleKey =Messages.ut(),SecondKey=Messages.uv(),ThirdKey=Messages.wa(),Angle=80f, Offset=Threshold} ,
                ]
            };

            // 顶端规则
            CalcLogicAndRule squatRule = new()
            {
                Name = Messages.aet(),
                Rules =
                [
                    // 以开始的规则为准
                    new CalcWholeRule(){ Name=Messages.abt()}  ,
                    // 站姿
                    armStraightRule,
                    armForwardRule,
                    hipBendRule
                ]
            };

            // The squat rule ANDs the whole-body rule with the three OR groups, so each group
            // needs at least one matching side.
            Rules.Add(Messages.xc(), squatRule);
        }

        /// <inheritdoc/>
        public override void Pushing(Human human)
        {
            if (!IsCounting || human == null)
            {
                return;
            }

            // Trace: a standing frame sets 1. A squat frame then counts and sets 2. Further squat
            // frames fail the standing test, and the else branch needs 1, so nothing more is
            // counted until standing is matched again.
            if (_state != 1 && _calculator.Calculating(human, Rules[Messages.ui()]))
            {
                _state = 1;
            }
            else if (_state == 1 && _calculator.Calculating(human, Rules[Messages.xc()]))
            {
                // Setting 2 before counting makes each stand-then-squat cycle count exactly once.
                _state = 2;
                // 计数
                CountTimes();
                // 触发事件
                EmitTick(1);
            }
        }

        /// <inheritdoc/>
        public override void Pushing(Human human, IEnumerable<BoundingBox> thingBoxes)
        {
            // The thing boxes are ignored. Squats are judged from the pose alone.
            Pushing(human);
        }
    }
}
