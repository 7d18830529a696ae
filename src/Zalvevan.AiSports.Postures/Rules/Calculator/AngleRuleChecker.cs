/*
 * Checks whether the angle formed at three named keypoints of a human falls within a rule's target
 * angle plus or minus an offset. The constructor taking CalcBaseRule is the one
 * PostureRuleChecker.CreateRule calls, and it rejects other rule subtypes; the typed constructor
 * defaults the threshold to 0.3. Evaluate reads the rule, finds the three keypoints, leaves the
 * angle math to PostureUtility and logs the accepted range on failure.
 */
using Zalvevan.AiSports.Common;
using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures;
using Zalvevan.AiSports.Postures.Things;

namespace PostureRules
{
    /// <summary>
    /// 提供确定两条相邻向量的夹角角度的判断工具。
    /// </summary>
    internal class AngleRuleChecker : PostureRuleChecker
    {
        public AngleRuleChecker(CalcBaseRule rule, float criticalScore)
            : base(criticalScore)
        {
            // Throws ArgumentNullException for null and ArgumentException when the rule is not a
            // CalcAngleRule, so AngleRule is set right after construction.
            if (rule == null)
                throw new ArgumentNullException(nameof(rule));
            if (rule is not CalcAngleRule)
                throw new ArgumentException(rule.Name + " 无法被转换到激活函数规则 CalcAngleRule");
            AngleRule = (CalcAngleRule)rule;
        }
        public AngleRuleChecker(CalcAngleRule rule, float criticalScore = 0.3f)
            : base(criticalScore)
        {
            AngleRule = rule ?? throw new ArgumentNullException(nameof(rule));
        }

        /// <summary>
        /// 规则名称
        /// </summary>
        private const string CalcName = InferenceConst.CalcAngle;

        /// <summary>
        /// 规则属性
        /// </summary>
        public CalcAngleRule? AngleRule { get; set; }
        /// <summary>
        /// 角度逻辑名称
        /// </summary>
        public override string RuleName => CalcName;

        /// <summary>
        /// 判断人体是否符合规则逻辑
        /// </summary>
        /// <param name="human">要判断的人体</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><paramref name="human"/> 为空</exception>
        /// <exception cref="NullReferenceException"><see cref="AngleRule"/> 为空</exception>
        public override bool Evaluate(Human human)
        {
            if (human == null)
                throw new ArgumentNullException(nameof(human));
            if (this.AngleRule == null)
                throw new NullReferenceException("当前的过滤器规则为空。");
            var angleRule = this.AngleRule;
            // A rule that fails its own Validate makes the check fail instead of throwing.
            if (angleRule.Validate() != true)
                return false;

            // 获取关键点
            var firstKey = this.FindKeypoint(human, angleRule.AngleKey);
            var secondKey = this.FindKeypoint(human, angleRule.SecondKey);
            var thirdKey = this.FindKeypoint(human, angleRule.ThirdKey);
            if (firstKey == null || secondKey == null || thirdKey == null)
                return false;

            // 获取关键点之间的夹角角度
            var angle = PostureUtility.Angle(firstKey, secondKey, thirdKey);
            var result = PostureUtility.AssertAngle(angle, angleRule.Angle, angleRule.Offset);
            if (result)
                return true;

            // On failure the log records the rule name, the three keypoint names, the measured
            // angle and the accepted range; Angle 90 with Offset 15 logs 75 and 105.
            DebugTracker.Output("判断失败" + angleRule.Name, "",
                angleRule.AngleKey, angleRule.SecondKey, angleRule.ThirdKey,
                angle, angleRule.Angle - angleRule.Offset, angleRule.Angle + angleRule.Offset);
            return result;
        }
    }
}
