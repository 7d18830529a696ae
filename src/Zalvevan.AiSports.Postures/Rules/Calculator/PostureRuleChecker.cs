/*
 * Base class for posture rule checkers: each subclass names its rule and decides through Evaluate
 * whether a Human satisfies it. The class keeps the score threshold passed at construction and
 * offers keypoint lookup by name, with an optional threshold check. It also holds message and name
 * constants for subclasses. CreateRule is the factory that maps a rule's Calc value to a concrete
 * checker and passes the rule and threshold along.
 */
using Zalvevan.AiSports.Common;
using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures.Things;

namespace PostureRules
{
    /// <summary>
    /// 提供规则基础类。
    /// </summary>
    internal abstract class PostureRuleChecker(float criticalScore)
    {
        /// <summary>
        /// 规则名称
        /// </summary>
        public abstract string RuleName { get; }

        /// <summary>
        /// 判断关键点的临界阈值，低于该阈值则人体姿态判断不通过
        /// </summary>
        public float Threshold { get; set; } = criticalScore;

        /// <summary>
        /// Subclasses return true when the human satisfies their rule; AngleRuleChecker and
        /// CameraViewRuleChecker throw for a null human or a null rule and return false when
        /// keypoints are missing.
        /// </summary>
        public abstract bool Evaluate(Human human);

        protected const string ParameterName = "rule";
        protected const string ParameterHuman = "human";
        protected const string IdentifierInvalid = " 无法被转换到当前的激活函数规则";
        protected const string RuleInvalid = "当前的过滤器规则为空。";
        protected const string GreaterThanError = "判断失败";
        protected const string ErrorDetailTracker = "左右脚的小腿和脚掌都不垂直";
        protected const string ErrorDetailVertical = "三个关键点（上、中、下）不垂直";
        protected const string ErrorDetailGreater = "有关键点超出范围";

        /// <summary>
        /// 水平、垂直计算时添加的虚拟中心点的名称前缀及名称
        /// </summary>
        protected const string ComputeZero = "compute_zero";
        /// <summary>
        /// Joined name of the virtual center point, compute_zero_center.
        /// </summary>
        protected const string ComputeZeroKey = ComputeZero + "_center";

        protected float GetThreshold() => Threshold;

        /// <summary>
        /// A null or empty keypoint sequence and a blank name both throw ArgumentNullException, so
        /// an empty pose is an error here and does not yield null.
        /// </summary>
        protected Keypoint? FindKeypoint(IEnumerable<Keypoint> keypoints, string keyName, bool checkCritical = false)
        {
            if (keypoints == null || !keypoints.Any())
                throw new ArgumentNullException(nameof(keypoints));
            if (string.IsNullOrWhiteSpace(keyName))
                throw new ArgumentNullException(nameof(keyName));

            // Names match case-insensitively and the first match wins. With checkCritical the
            // point must also score at least Threshold: at 0.3, a score of 0.25 returns null and
            // is logged, just as a name that is not found.
            var key = keypoints.FirstOrDefault(x => x.Name.Equals(keyName, StringComparison.OrdinalIgnoreCase));
            if (key != null && (!checkCritical || key.Score >= GetThreshold()))
                return key;

            DebugTracker.Output(this.RuleName, "无法在身体姿态中找到关键点【{0}】.", keyName);

            return null;
        }

        protected Keypoint? FindKeypoint(Human human, string keyName, bool checkCritical = false)
        {
            // A human with null Keypoints reaches the null check above and throws
            // ArgumentNullException.
            return FindKeypoint(human.Keypoints!, keyName, checkCritical);
        }


        /// <summary>
        /// 创建规则
        /// </summary>
        /// <param name="rule"></param>
        /// <param name="criticalScore"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="NotSupportedException"></exception>
        public static PostureRuleChecker CreateRule(CalcBaseRule rule, float criticalScore)
        {
            if (rule == null)
                throw new ArgumentNullException(nameof(rule));

            // Dispatches on rule.Calc and hands each checker the base rule; the angle and
            // camera-view constructors reject a rule of the wrong subtype with ArgumentException.
            switch (rule.Calc)
            {
                case InferenceConst.CalcLogicAnd:
                    return new LogicAndEvaluator(rule, criticalScore);
                case InferenceConst.CalcLogicOr:
                    return new LogicOrEvaluator(rule, criticalScore);
                case InferenceConst.CalcLogicNot:
                    return new LogicNotEvaluator(rule, criticalScore);
                case InferenceConst.CalcAngle:
                    return new AngleRuleChecker(rule, criticalScore);
                case InferenceConst.CalcCameraView:
                    return new CameraViewRuleChecker(rule, criticalScore);
                case InferenceConst.CalcWhole:
                    return new WholeRuleChecker(rule, criticalScore);
                case InferenceConst.CalcHorizontal:
                    return new HorizontalRuleEvaluator(rule, criticalScore);
                case InferenceConst.CalcVertical:
                    return new VerticalRuleChecker(rule, criticalScore);
                case InferenceConst.CalcLie:
                    return new LieRuleEvaluator(rule, criticalScore);
                case InferenceConst.CalcStand:
                    return new StandRuleChecker(rule, criticalScore);
                case InferenceConst.CalcCollide:
                    return new CollideRuleEvaluator(rule, criticalScore);
                case InferenceConst.CalcPosition:
                    return new PositionRuleEvaluator(rule, criticalScore);
            }

            // Any Calc value without a case throws NotSupportedException naming the rule.
            throw new NotSupportedException($"不支持的计算方式，CalcRule的Calc属性 {rule.Name} 必须使用其中一种计算方式：{InferenceConst.CalcAngle}|{InferenceConst.CalcCameraView}");
        }
    }
}
