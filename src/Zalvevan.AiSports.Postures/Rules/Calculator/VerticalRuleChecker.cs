/*
 * Tests whether three keypoints form a vertical straight line. The centre joint must make 180
 * degrees between the upper and lower points, and each segment from the centre must make 90
 * degrees with a horizontal reference; all angles are checked within the rule's offset. When no
 * centre key is given, a midpoint keypoint is built and appended to the human's keypoint list so
 * the angle checker can find it. Evaluate removes it again afterwards, so the list is changed only
 * while the test runs.
 */
using System;
using System.Drawing;
using System.Linq;
using Zalvevan.AiSports.Common;
using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures;
using Zalvevan.AiSports.Postures.Things;

namespace PostureRules
{
    internal class VerticalRuleChecker : PostureRuleChecker
    {
        private CalcVerticalRule rule;
        private readonly String Identifier = "vertical";

        public VerticalRuleChecker(CalcBaseRule baseRule, float threshold) : base(threshold)
        {
            if (baseRule is null)
            {
                throw new ArgumentNullException(ParameterName);
            }
            if (!(baseRule is CalcVerticalRule))
            {
                throw new ArgumentException(baseRule.Name + IdentifierInvalid);
            }
            VerticalRule = baseRule as CalcVerticalRule;
        }

        public VerticalRuleChecker(CalcVerticalRule rule, float threshold = 0.3f) : base(threshold)
        {
            VerticalRule = rule ?? throw new ArgumentNullException(ParameterName);
        }

        public override String RuleName => Identifier;
        public CalcVerticalRule VerticalRule { get => rule; set => rule = value; }

        private Boolean PoseByAngle(Human human)
        {
            var keyCenter = String.Empty;
            var ruleVert = VerticalRule;
            // A blank centre key means the centre is derived from the end points. For example,
            // upper (10, 40) and lower (30, 100) give X = 10 + 20/2 = 20 and Y = 40 + 60/2 = 70,
            // the midpoint, which is given a full score of 1.
            if (String.IsNullOrWhiteSpace(ruleVert.CenterKey))
            {
                keyCenter = ComputeZeroKey;
                var upper = FindKeypoint(human, ruleVert.UpperKey, false);
                var lower = FindKeypoint(human, ruleVert.LowerKey, false);
                // Without both end points no centre can be built, so the pose fails before
                // anything is added to the list.
                if (upper is null || lower is null)
                {
                    return false;
                }
                else
                {
                    var keypoint = new Keypoint
                    {
                        X = Math.Abs(upper.X - lower.X) / 2 + Math.Min(upper.X, lower.X),
                        Y = Math.Abs(upper.Y - lower.Y) / 2 + Math.Min(upper.Y, lower.Y),
                        Score = 1,
                        Name = keyCenter
                    };
                    // The point is appended last, and Evaluate relies on that position when it
                    // removes it.
                    human.Keypoints.Add(keypoint);
                }
            }
            else
            {
                keyCenter = ruleVert.CenterKey;
            }
            var ruleAngle = new CalcAngleRule()
            {
                Angle = 180,
                AngleKey = keyCenter,
                SecondKey = ruleVert.UpperKey,
                ThirdKey = ruleVert.LowerKey,
                Offset = ruleVert.Offset
            };
            var angleChecker = new AngleRuleChecker(ruleAngle, GetThreshold());
            if (!angleChecker.Evaluate(human))
            {
                return false;
            }

            var center = FindKeypoint(human, keyCenter, false).AsPointF();
            var pointU = FindKeypoint(human, ruleVert.UpperKey, false).AsPointF();
            var pointL = FindKeypoint(human, ruleVert.LowerKey, false).AsPointF();
            // A point at X = 0 on the centre's row gives a horizontal reference direction. The
            // angle from it to a segment is 90 degrees only when that segment is vertical in the
            // image.
            var pointV = new PointF { X = 0, Y = center.Y };
            if (!PostureUtility.AssertAngle(PostureUtility.Angle(center, pointV, pointU), 90, ruleVert.Offset))
            {
                return false;
            }
            if (!PostureUtility.AssertAngle(PostureUtility.Angle(center, pointV, pointL), 90, ruleVert.Offset))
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
            var rule = VerticalRule;
            if (rule == null)
            {
                throw new NullReferenceException(RuleInvalid);
            }
            if (!rule.Validate())
            {
                return false;
            }
            var byAngle = PoseByAngle(human);
            // Removes the built centre by dropping the final keypoint. This runs after PoseByAngle
            // whatever its result, including when the angle checks failed.
            if (human.Keypoints.Any(k => k.Name.StartsWith(ComputeZero)))
            {
                human.Keypoints.RemoveAt(human.Keypoints.Count - 1);
            }
            if (!byAngle)
            {
                // The log names all three keys so a failed line can be traced to its joints.
                DebugTracker.Output(GreaterThanError + rule.Name, ErrorDetailVertical, rule.UpperKey, rule.CenterKey, rule.LowerKey);
            }
            return byAngle;
        }
    }
}
