/*
 * Accepts a whole-body pose only when the keypoints are confident enough for the detected camera
 * view and all of them lie inside a bounding area. Evaluate first runs the view-based confidence
 * check, unless the rule is relaxed. It then compares every keypoint against the rule's Range, or
 * against the human's full Width and Height when no Range is set.
 */
using System;
using System.Linq;
using Zalvevan.AiSports.Common;
using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures.Things;

namespace PostureRules
{
    internal class WholeRuleChecker : PostureRuleChecker
    {
        private CalcWholeRule rule;
        private readonly String Identifier = "whole";

        public WholeRuleChecker(CalcBaseRule baseRule, float threshold) : base(threshold)
        {
            if (baseRule is null)
            {
                throw new ArgumentNullException(ParameterName);
            }
            if (!(baseRule is CalcWholeRule))
            {
                throw new ArgumentException(baseRule.Name + IdentifierInvalid);
            }
            WholeRule = baseRule as CalcWholeRule;
        }

        public WholeRuleChecker(CalcWholeRule rule, float threshold = 0.3f) : base(threshold)
        {
            WholeRule = rule ?? throw new ArgumentNullException(ParameterName);
        }

        public override String RuleName => Identifier;
        public CalcWholeRule WholeRule { get => rule; set => rule = value; }

        private Boolean PoseByCameraView(Human human)
        {
            // Only ClassifyCameraView is called on this checker, to label the view.
            var checker = new CameraViewRuleChecker(new CalcCameraViewRule { Position = CameraView.Front }, GetThreshold());
            var position = checker.ClassifyCameraView(human);
            // In a left view, only keypoints whose names start with the left prefix must meet the
            // threshold; all others pass whatever their score. The right view mirrors this, front
            // and back views require every keypoint to meet it, and any other view fails. An empty
            // keypoint list passes the All checks.
            if (position == CameraView.Left)
            {
                return human.Keypoints.All(k => !k.Name.StartsWith(Keypoint.LEFT) || k.Score >= GetThreshold());
            }
            else if (position == CameraView.Right)
            {
                return human.Keypoints.All(k => !k.Name.StartsWith(Keypoint.RIGHT) || k.Score >= GetThreshold());
            }
            else if (position == CameraView.Front || position == CameraView.Back)
            {
                return human.Keypoints.All(k => k.Score >= GetThreshold());
            }
            else
            {
                return false;
            }
        }

        public override Boolean Evaluate(Human human)
        {
            if (human is null)
            {
                throw new ArgumentNullException(ParameterHuman);
            }
            var rule = WholeRule;
            if (rule == null)
            {
                throw new NullReferenceException(ParameterName);
            }
            if (!rule.Validate())
            {
                return false;
            }

            // A relaxed rule skips the confidence check entirely, leaving only the bounds test.
            if (!rule.Relaxed && !PoseByCameraView(human))
            {
                return false;
            }

            // The bounds default to the full frame, from 0 to Width and from 0 to Height.
            var left = 0f;var right = human.Width; var top = 0f; var bottom = human.Height;
            if (rule.Range.HasValue)
            {
                var range = rule.Range.Value;
                // Range is turned into edges; for example, Left 10 and Width 100 give right = 110.
                left = range.Left;right = range.Left + range.Width; top = range.Top; bottom = range.Top + range.Height;
            }
            // The edges are inclusive: with right = 110, a keypoint at X = 110 passes and one at
            // 110.5 fails. An empty keypoint list finds no outlier, so it passes.
            var result = human.Keypoints.Any(k => k.X < left || k.X > right || k.Y < top || k.Y > bottom);
            if (result)
            {
                DebugTracker.Output(GreaterThanError + rule.Name, ErrorDetailGreater);
            }
            return !result;
        }
    }
}
