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

        public StandRuleChecker(CalcBaseRule baseRule, float verbosity) : base(verbosity)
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

        public StandRuleChecker(CalcStandRule rule, float verbosity = 0.3f) : base(verbosity)
        {
            StandRule = rule ?? throw new ArgumentNullException(ParameterName);
        }

        public override String RuleName => Identifier;
        public CalcStandRule StandRule { get => rule; set => rule = value; }

        private Boolean PoseByLeftFoot(Human human)
        {
            var ruleVert = StandRule;
            var ruleFristVert = new CalcVerticalRule
            {
                CenterKey = Keypoint.ANKLE_LEFT,
                UpperKey = Keypoint.KNEE_LEFT,
                LowerKey = Keypoint.HEEL_FOOT_LEFT,
                Offset = ruleVert.Offset
            };
            var processor = new VerticalRuleChecker(ruleFristVert, GetThreshold());
            if (!processor.Evaluate(human))
            {
                return false;
            }
            ruleFristVert.CenterKey = Keypoint.HEEL_FOOT_LEFT;
            ruleFristVert.UpperKey = Keypoint.ANKLE_LEFT;
            ruleFristVert.LowerKey = Keypoint.TIPTOE_LEFT;
            if (!processor.Evaluate(human))
            {
                return false;
            }
            return true;
        }

        private Boolean PoseByRightFoot(Human human)
        {
            var ruleVert = StandRule;
            var ruleFristVert = new CalcVerticalRule
            {
                CenterKey = Keypoint.ANKLE_RIGHT,
                UpperKey = Keypoint.KNEE_RIGHT,
                LowerKey = Keypoint.HEEL_FOOT_RIGHT,
                Offset = ruleVert.Offset
            };
            var processor = new VerticalRuleChecker(ruleFristVert, GetThreshold());
            if (!processor.Evaluate(human))
            {
                return false;
            }
            ruleFristVert.CenterKey = Keypoint.HEEL_FOOT_RIGHT;
            ruleFristVert.UpperKey = Keypoint.ANKLE_RIGHT;
            ruleFristVert.LowerKey = Keypoint.TIPTOE_RIGHT;
            if (!processor.Evaluate(human))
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
            if (!rule.Validate())
            {
                return false;
            }
            var result = PoseByLeftFoot(human) || PoseByRightFoot(human);
            if (!result)
            {
                DebugTracker.Output(GreaterThanError + rule.Name, ErrorDetailTracker);
            }
            return result;
        }
    }
}
