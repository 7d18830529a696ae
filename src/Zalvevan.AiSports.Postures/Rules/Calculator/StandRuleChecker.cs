/*
 * Decides whether a detected human is standing by checking that one foot's joints line up
 * vertically. Evaluate tries the left foot and turns to the right foot only if the left fails.
 * Each foot check reuses one vertical checker over two joint chains: first knee–ankle–heel, then
 * ankle–heel–tiptoe. Both chains must pass for that foot to count. The stand rule supplies the
 * angular offset, and the base class supplies the confidence threshold; both are passed on
 * unchanged to the vertical checks.
 */
using System;
using Zalvevan.AiSports.Common;
using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures.Things;

namespace PostureRules
{
    internal class StandRuleChecker : PostureRuleChecker
    {
        private CalcStandRule rule;
        private readonly String Identifier = "stand";

        /// <summary>
        /// Takes the base rule type so that callers holding only a generic rule can build this
        /// checker. Any rule that is not a stand rule is rejected, with its name in the message,
        /// instead of being cast to null.
        /// </summary>
        public StandRuleChecker(CalcBaseRule baseRule, float threshold) : base(threshold)
        {
            if (baseRule is null)
            {
                throw new ArgumentNullException(ParameterName);
            }
            if (!(baseRule is CalcStandRule))
            {
                throw new ArgumentException(baseRule.Name + IdentifierInvalid);
            }
            StandRule = baseRule as CalcStandRule;
        }

        public StandRuleChecker(CalcStandRule rule, float threshold = 0.3f) : base(threshold)
        {
            StandRule = rule ?? throw new ArgumentNullException(ParameterName);
        }

        public override String RuleName => Identifier;
        public CalcStandRule StandRule { get => rule; set => rule = value; }

        private Boolean PoseByLeftFoot(Human human)
        {
            // The Offset is the only part of the stand rule the foot checks use. The first chain
            // centres on the ankle, between the knee and the heel.
            var verticalRule = new CalcVerticalRule
            {
                CenterKey = Keypoint.ANKLE_LEFT,
                UpperKey = Keypoint.KNEE_LEFT,
                LowerKey = Keypoint.HEEL_FOOT_LEFT,
                Offset = StandRule.Offset
            };
            var checker = new VerticalRuleChecker(verticalRule, GetThreshold());
            if (!checker.Evaluate(human))
            {
                return false;
            }
            // The checker keeps a reference to this same rule object. Changing its keys here
            // points the second evaluation at the ankle–heel–tiptoe chain without building another
            // checker.
            verticalRule.CenterKey = Keypoint.HEEL_FOOT_LEFT;
            verticalRule.UpperKey = Keypoint.ANKLE_LEFT;
            verticalRule.LowerKey = Keypoint.TIPTOE_LEFT;
            if (!checker.Evaluate(human))
            {
                return false;
            }
            return true;
        }

        private Boolean PoseByRightFoot(Human human)
        {
            var verticalRule = new CalcVerticalRule
            {
                CenterKey = Keypoint.ANKLE_RIGHT,
                UpperKey = Keypoint.KNEE_RIGHT,
                LowerKey = Keypoint.HEEL_FOOT_RIGHT,
                Offset = StandRule.Offset
            };
            var checker = new VerticalRuleChecker(verticalRule, GetThreshold());
            if (!checker.Evaluate(human))
            {
                return false;
            }
            verticalRule.CenterKey = Keypoint.HEEL_FOOT_RIGHT;
            verticalRule.UpperKey = Keypoint.ANKLE_RIGHT;
            verticalRule.LowerKey = Keypoint.TIPTOE_RIGHT;
            if (!checker.Evaluate(human))
            {
                return false;
            }
            return true;
        }

        public override Boolean Evaluate(Human human)
        {
            if (human is null)
            {
                throw new ArgumentNullException(ParameterHuman);
            }
            var rule = StandRule;
            // An invalid rule returns false without logging, unlike a failed pose.
            if (!rule.Validate())
            {
                return false;
            }
            // Short-circuit evaluation means that when the left foot passes, the right foot is
            // never checked.
            var result = PoseByLeftFoot(human) || PoseByRightFoot(human);
            if (!result)
            {
                DebugTracker.Output(GreaterThanError + rule.Name, ErrorDetailTracker);
            }
            return result;
        }
    }
}
