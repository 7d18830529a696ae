/*
 * Validates arguments and turns one rule, or a list of rules joined by AND or OR, into a single
 * true/false verdict for a detected human, using PointThreshold as the score threshold. RuleKeys
 * only re-exposes InferenceConst rule-type names. Each Calculating call obtains a fresh evaluator
 * for the current PointThreshold, so a change to the property applies from the next call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures.Abstractions;
using Zalvevan.AiSports.Postures.Things;

namespace PostureRules
{
    /// <summary>
    /// 计算者
    /// </summary>
    internal class RuleCalculator : ICalculator
    {
        /// <summary>
        /// 规则类型名称
        /// </summary>
        public static class RuleKeys
        {
            /// <summary>
            /// Each key carries the matching InferenceConst value unchanged, so the two sets of
            /// names always compare equal.
            /// </summary>
            public const string LogicAnd = InferenceConst.CalcLogicAnd;
            public const string LogicNot = InferenceConst.CalcLogicNot;
            public const string LogicOr = InferenceConst.CalcLogicOr;
            public const string Lie = InferenceConst.CalcLie;
            public const string Angle = InferenceConst.CalcAngle;
            public const string CameraView = InferenceConst.CalcCameraView;
            public const string Whole = InferenceConst.CalcWhole;
            public const string Stand = InferenceConst.CalcStand;
            public const string Horizontal = InferenceConst.CalcHorizontal;
            public const string Vertical = InferenceConst.CalcVertical;
            public const string Collide = InferenceConst.CalcCollide;
            public const string Position = InferenceConst.CalcPosition;
        }

        /// <summary>
        /// Backing field for PointThreshold. The property setter writes it directly, so only the
        /// constructor enforces the 0 to 1 range.
        /// </summary>
        private float _threshold;

        /// <summary>
        /// 如果不是置信点/关键点，识别预期设置的分数阈值
        /// </summary>
        /// <param name="threshold"></param>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public RuleCalculator(float threshold = 0.3f)
        {
            // Runs before the range check, so it is reached even when the threshold argument is
            // out of range.
            LicenseValidator.Validate();
            // Both ends are allowed: 0 and 1 pass, while -0.1 or 1.01 throw.
            if (threshold < 0 || threshold > 1)
            {
                throw new ArgumentOutOfRangeException(Messages.afl(), Messages.afm());
            }
            PointThreshold = threshold;
        }

        /// <summary>
        /// 如果不是置信点/关键点，识别预期设置的分数阈值
        /// </summary>
        public float PointThreshold { get => _threshold; set => _threshold = value; }

        /// <inheritdoc/>
        public bool Calculating(Human human, CalcBaseRule rule)
        {
            if (human == null)
            {
                throw new ArgumentNullException(Messages.uq());
            }

            if (rule == null)
            {
                throw new ArgumentNullException(Messages.un());
            }

            // PostureRuleChecker.CreateRule is called on every call with the rule and the current
            // PointThreshold, and Evaluate gives the verdict for this human.
            return PostureRuleChecker.CreateRule(rule, PointThreshold).Evaluate(human);
        }

        /// <inheritdoc/>
        public bool CalculatingAnd(Human human, IEnumerable<CalcBaseRule> rules)
        {
            if (human == null)
            {
                throw new ArgumentNullException(Messages.uq());
            }

            // Null and empty input both raise ArgumentNullException. The sequence is enumerated
            // here and again when it is copied below.
            if (rules == null || !rules.Any())
            {
                throw new ArgumentNullException(Messages.um());
            }

            // The caller's rules are copied into a new AND rule, so later changes to the caller's
            // sequence do not reach this evaluation.
            CalcLogicAndRule calcLogicAndRule = new()
            {
                Rules = [.. rules]
            };

            // The AND case builds a LogicAndEvaluator directly instead of going through
            // PostureRuleChecker.CreateRule as the OR case does.
            return new LogicAndEvaluator(calcLogicAndRule, PointThreshold).Evaluate(human);
        }

        /// <inheritdoc/>
        public bool CalculatingOr(Human human, IEnumerable<CalcBaseRule> rules)
        {
            if (human == null)
            {
                throw new ArgumentNullException(Messages.uq());
            }

            if (rules == null || !rules.Any())
            {
                throw new ArgumentNullException(Messages.um());
            }

            // Mirrors CalculatingAnd but wraps the copied rules in an OR rule, so one matching
            // rule is enough.
            CalcLogicOrRule calcLogicOrRule = new()
            {
                Rules = [.. rules]
            };

            return PostureRuleChecker.CreateRule(calcLogicOrRule, PointThreshold).Evaluate(human);
        }
    }
}
