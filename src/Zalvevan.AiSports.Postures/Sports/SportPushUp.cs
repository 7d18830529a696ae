/*
 * Counts push-up repetitions by evaluating pose rules through a RuleCalculator rather than
 * comparing with sample poses. Every pushed frame must first satisfy the "Whole" rule. After that,
 * a two-state cycle runs. A frame satisfying "RSRule" arms _status, and a later frame satisfying
 * the rule stored under "End" counts one repetition and emits a tick. The rule trees are built
 * once in the constructor, and Pushing looks them up by key.
 */
using System.Collections.Generic;
using PostureRules;
using Yunzhi.Common;
using Zalvevan.AiSports.Common;
using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures.Things;

namespace Zalvevan.AiSports.Postures.Sports
{
    public class SportPushUp : SportBase
    {
        internal const string PushUpId = "push-up";
        internal const string PushUpLabel = "俯卧撑";

        /// <summary>
        /// 0 initially, 1 once RSRule has matched, 2 after a counted repetition; RSRule is tested
        /// whenever the value is not 1.
        /// </summary>
        private byte _status;
        /// <summary>
        /// Constructed with 0.3 and used for every rule evaluation in Pushing.
        /// </summary>
        private readonly RuleCalculator _calculator;

        public SportPushUp(float? pointThreshold = null)
            : base(pointThreshold)
        {
            Key = PushUpId;
            Name = PushUpLabel;
            TickMode = TickMode.Count;
            View = CameraViews.Side;
            Equipment = false;

            _calculator = new RuleCalculator(0.3F);

            // Must run before Pushing, which reads Rules under the keys "Whole", "RSRule" and
            // "End"; a missing key would throw KeyNotFoundException.
            InitializingRules();
        }

        /// <summary>
        /// Builds three rule trees: a relaxed whole-body gate, an AND rule for the arming pose and
        /// an AND rule for the counting pose. Inside each AND rule, the left and right rules are
        /// paired under an OR rule, so one side meeting its rule is enough for that condition.
        /// </summary>
        private void InitializingRules()
        {
            Rules = new Dictionary<string, CalcBaseRule>();

            // Gate checked first on every frame; a frame that fails it is skipped without touching
            // _status.
            var wholeRule = new CalcWholeRule
            {
                Name = "WholeRule",
                Relaxed = true,
            };
            Rules.Add("Whole", wholeRule);

            // Arming needs all three parts: the lie rule with offset 30, either elbow-keyed angle
            // rule (115, offset 15) and either shoulder-keyed angle rule (35, offset 15).
            var rsRule = new CalcLogicAndRule
            {
                Name = "RSRule",
                Rules = new List<CalcBaseRule>
                {
                    new CalcLieRule{ Offset = 30 },
                    new CalcLogicOrRule
                    {
                        Name = "BothBodyDown",
                        Rules = new List<CalcBaseRule>
                        {
                            new CalcAngleRule
                            {
                                Name = "LeftBodyDown",
                                AngleKey = Keypoint.LeftElbow,
                                SecondKey = Keypoint.LeftShoulder,
                                ThirdKey = Keypoint.LeftWrist,
                                Angle = 115F,
                                Offset = 15F,
                            },
                            new CalcAngleRule
                            {
                                Name = "RightBodyDown",
                                AngleKey = Keypoint.RightElbow,
                                SecondKey = Keypoint.RightShoulder,
                                ThirdKey = Keypoint.RightWrist,
                                Angle = 115F,
                                Offset = 15F,
                            }
                        }
                    },
                    new CalcLogicOrRule
                    {
                        Name = "BothBodyTop",
                        Rules = new List<CalcBaseRule>
                        {
                            new CalcAngleRule
                            {
                                // Same pattern as the elbow pair, but keyed on the shoulder with
                                // elbow and hip, angle 35 and offset 15.
                                Name = "LeftBodyTop",
                                AngleKey = Keypoint.LeftShoulder,
                                SecondKey = Keypoint.LeftElbow,
                                ThirdKey = Keypoint.LeftHip,
                                Angle = 35F,
                                Offset = 15F,
                            },
                            new CalcAngleRule
                            {
                                Name = "RightBodyTop",
                                AngleKey = Keypoint.RightShoulder,
                                SecondKey = Keypoint.RightElbow,
                                ThirdKey = Keypoint.RightHip,
                                Angle = 35F,
                                Offset = 15F,
                            }
                        }
                    },
                }
            };
            // The arming rule is stored under "RSRule", the key Pushing tests while _status is not
            // 1.
            Rules.AddOrSet("RSRule", rsRule);

            // The counting rule, despite its StartRule name, needs all three parts. First, either
            // arm vertical rule with offset 20. Second, either shoulder-keyed angle rule (90,
            // offset 25). Third, either rule of the pair named LeftHip and RightHip, keyed on
            // knee, ankle and hip (160, offset 20).
            var startRule = new CalcLogicAndRule
            {
                Name = "StartRule",
                Rules = new List<CalcBaseRule>
                {
                    new CalcLogicOrRule
                    {
                        Name = "Arm1Vertical",
                        Rules = new List<CalcBaseRule>
                        {
                            new CalcVerticalRule
                            {
                                Name = "LeftArmVertical",
                                UpperKey = Keypoint.LeftShoulder,
                                CenterKey = Keypoint.LeftElbow,
                                LowerKey = Keypoint.LeftWrist,
                                Offset = 20F,
                            },
                            new CalcVerticalRule
                            {
                                Name = "RightArmVertical",
                                UpperKey = Keypoint.RightShoulder,
                                CenterKey = Keypoint.RightElbow,
                                LowerKey = Keypoint.RightWrist,
                                Offset = 20F,
                            }
                        }
                    },
                    new CalcLogicOrRule
                    {
                        Name = "BothBodyStart",
                        Rules = new List<CalcBaseRule>
                        {
                            new CalcAngleRule
                            {
                                Name = "LeftBodyStart",
                                AngleKey = Keypoint.LeftShoulder,
                                SecondKey = Keypoint.LeftElbow,
                                ThirdKey = Keypoint.LeftHip,
                                Angle = 90F,
                                Offset = 25F
                            },
                            new CalcAngleRule
                            {
                                Name = "RightBodyStart",
                                AngleKey = Keypoint.RightShoulder,
                                SecondKey = Keypoint.RightElbow,
                                ThirdKey = Keypoint.RightHip,
                                Angle = 90F,
                                Offset = 25F
                            }
                        }
                    },
                    new CalcLogicOrRule
                    {
                        Name = "ArmBodyAngle",
                        Rules = new List<CalcBaseRule>
                        {
                            new CalcAngleRule
                            {
                                Name = "LeftHip",
                                AngleKey = Keypoint.LeftKnee,
                                SecondKey = Keypoint.LeftAnkle,
                                ThirdKey = Keypoint.LeftHip,
                                Angle = 160F,
                                Offset = 20F
                            },
                            new CalcAngleRule
                            {
                                Name = "RightHip",
                                AngleKey = Keypoint.RightKnee,
                                SecondKey = Keypoint.RightAnkle,
                                ThirdKey = Keypoint.RightHip,
                                Angle = 160F,
                                Offset = 20F
                            }
                        }
                    }
                }
            };
            // "End" is the key Pushing reads for the counting stage.
            Rules.AddOrSet("End", startRule);
        }

        /// <summary>
        /// Per-frame entry point. The order is the null and IsCounting guard, then the Whole gate,
        /// the arming check and the counting check. Example: frame A passes Whole and RSRule, so
        /// _status becomes 1 and the method returns. Frame B passes Whole and End, so _status
        /// becomes 2 and one repetition is counted. A frame failing Whole between them changes
        /// nothing, so the armed state survives it.
        /// </summary>
        public override void Pushing(Human human)
        {
            if (!IsCounting || human == null)
            {
                return;
            }
            // Frames that fail the whole-body gate are dropped before any state change.
            if (!_calculator.Calculating(human, Rules["Whole"]))
            {
                return;
            }

            // Tested only when the state is not armed; after a count, _status is 2, so RSRule is
            // tested again.
            if (_status != 1 && _calculator.Calculating(human, Rules["RSRule"]))
            {
                _status = 1;
                // Returning keeps the arming frame from also being counted.
                return;
            }

            // A frame that fails both checks leaves _status unchanged.
            if (_status == 1 && _calculator.Calculating(human, Rules["End"]))
            {
                // Moving to 2 stops later End-matching frames from counting until RSRule matches
                // again.
                _status = 2;
                CountTimes();
                EmitTick();
            }
        }

        /// <summary>
        /// Thing boxes are not used by this sport.
        /// </summary>
        public override void Pushing(Human human, IEnumerable<BoundingBox> thingBoxes)
        {
            Pushing(human);
        }
    }
}
