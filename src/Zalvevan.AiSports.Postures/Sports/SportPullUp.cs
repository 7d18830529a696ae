/*
 * Counts pull-up repetitions by matching each pushed frame against two stored reference poses. The
 * constructor sets the key, name, counting mode, front camera view and Equipment false. It then
 * builds a rule calculator, a pose comparer, a "TopStart" rule and the two samples. Pushing runs a
 * two-state cycle. A frame that resembles the "TopStart" sample more than the "End" sample, with
 * both shoulder parts closely matching, arms _status. A later frame similar to "End" counts one
 * repetition and emits a tick. Pushing makes these decisions through the comparer and Samples.
 */
using System.Collections.Generic;
using PostureRules;
using Yunzhi.Common;
using Zalvevan.AiSports.Common;
using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures.Abstractions;
using Zalvevan.AiSports.Postures.Things;

namespace Zalvevan.AiSports.Postures.Sports
{
    public class SportPullUp : SportBase
    {
        internal const string PullUpId = "pull-up";
        internal const string PullUpLabel = "引体向上";

        /// <summary>
        /// Fixed similarity bar used for both the TopStart and End checks; because it is a constant
        /// it cannot be changed at runtime.
        /// </summary>
        private const float _similarThreshold = 0.85F;

        /// <summary>
        /// 0 before the first start match, 1 while armed, 2 after a counted repetition; any value
        /// other than 1 turns the start check back on.
        /// </summary>
        private byte _status;
        private readonly RuleCalculator _calculator;
        /// <summary>
        /// Created once in the constructor and shared by every comparison in Pushing.
        /// </summary>
        private readonly IPoseComparer _poseComparer;

        /// <summary>
        /// pointThreshold is passed unchanged to the base constructor.
        /// </summary>
        public SportPullUp(float? pointThreshold = null)
            : base(pointThreshold)
        {
            Key = PullUpId;
            Name = PullUpLabel;
            TickMode = TickMode.Count;
            View = CameraViews.Front;
            Equipment = false;

            _calculator = new RuleCalculator(0.3F);
            _poseComparer = new PoseComparer();

            // Rules and Samples are both filled before the instance can receive frames, and
            // Pushing reads Samples by key.
            InitializingRules();
            InitializingSamples();
        }

        /// <summary>
        /// Builds one OR rule under the key "TopStart" that holds when either of its two position
        /// rules holds. Each rule pairs the nose, as PositionKey, with one wrist, as ReferenceKey,
        /// under PosePositions.Above.
        /// </summary>
        private void InitializingRules()
        {
            Rules = new Dictionary<string, CalcBaseRule>();

            var logic = new CalcLogicOrRule
            {
                Name = "HandsMatching",
                Rules = new List<CalcBaseRule>
                {
                    new CalcPositionRule
                    {
                        Name = "LeftHandTopping",
                        Position = PosePositions.Above,
                        PositionKey = Keypoint.Nose,
                        ReferenceKey = Keypoint.LeftWrist,
                    },
                    new CalcPositionRule
                    {
                        Name = "RightHandTopping",
                        Position = PosePositions.Above,
                        PositionKey = Keypoint.Nose,
                        ReferenceKey = Keypoint.RightWrist,
                    },
                },
            };
            // Stored under the same key as the first sample, but in Rules rather than Samples.
            Rules.Add("TopStart", logic);
        }

        /// <summary>
        /// Replaces Samples with two reference poses of 17 keypoints each on a 480 by 640 frame:
        /// "TopStart" for arming and "End" for counting.
        /// </summary>
        private void InitializingSamples()
        {
            Samples = new Dictionary<string, Human>();

            Samples.Add("TopStart", new Human(
                new List<Keypoint>
                {
                    new Keypoint{ Y = 152.42172f, X = 234.37494f, Score = 0.46948242f, Name = Keypoint.Nose },
                    new Keypoint{ Y = 141.79648f, X = 226.87431f, Score = 0.4375f, Name = Keypoint.LeftEye },
                    new Keypoint{ Y = 142.42148f, X = 242.18805f, Score = 0.46142578f, Name = Keypoint.RightEye },
                    new Keypoint{ Y = 151.24954f, X = 211.87462f, Score = 0.6533203f, Name = Keypoint.LeftEar },
                    new Keypoint{ Y = 152.49959f, X = 258.43893f, Score = 0.6635742f, Name = Keypoint.RightEar },
                    new Keypoint{ Y = 196.87419f, X = 179.84381f, Score = 0.50097656f, Name = Keypoint.LeftShoulder },
                    new Keypoint{ Y = 198.1242f, X = 284.0625f, Score = 0.58496094f, Name = Keypoint.RightShoulder },
                    new Keypoint{ Y = 139.84355f, X = 180.625f, Score = 0.32788086f, Name = Keypoint.LeftElbow },
                    new Keypoint{ Y = 134.37498f, X = 288.4359f, Score = 0.4633789f, Name = Keypoint.RightElbow },
                    new Keypoint{ Y = 79.53076f, X = 187.34375f, Score = 0.37939453f, Name = Keypoint.LeftWrist },
                    new Keypoint{ Y = 78.71074f, X = 282.1871f, Score = 0.37890625f, Name = Keypoint.RightWrist },
                    new Keypoint{ Y = 358.1254f, X = 194.99988f, Score = 0.6176758f, Name = Keypoint.LeftHip },
                    new Keypoint{ Y = 360.00067f, X = 262.1879f, Score = 0.7895508f, Name = Keypoint.RightHip },
                    new Keypoint{ Y = 463.125f, X = 197.50049f, Score = 0.7080078f, Name = Keypoint.LeftKnee },
                    new Keypoint{ Y = 463.43762f, X = 256.56223f, Score = 0.82275397f, Name = Keypoint.RightKnee },
                    new Keypoint{ Y = 563.7499f, X = 191.87494f, Score = 0.69628906f, Name = Keypoint.LeftAnkle },
                    new Keypoint{ Y = 566.875f, X = 251.56236f, Score = 0.734375f, Name = Keypoint.RightAnkle },
                })
            {
                Width = 480f,
                Height = 640,
                Score = 0.74044997f,
            });

            // Used twice in Pushing: as the competing score in the start check and as the target
            // of the counting check.
            Samples.Add("End", new Human(
                new List<Keypoint>
                {
                    new Keypoint{ Y = 224.58353f, X = 209.72926f, Score = 0.35791016f, Name = Keypoint.Nose },
                    new Keypoint{ Y = 214.53087f, X = 199.16132f, Score = 0.3725586f, Name = Keypoint.LeftEye },
                    new Keypoint{ Y = 218.1402f, X = 218.49394f, Score = 0.37329102f, Name = Keypoint.RightEye },
                    new Keypoint{ Y = 221.49098f, X = 179.3127f, Score = 0.74072266f, Name = Keypoint.LeftEar },
                    new Keypoint{ Y = 225.48665f, X = 233.7023f, Score = 0.57128906f, Name = Keypoint.RightEar },
                    new Keypoint{ Y = 274.39798f, X = 155.72748f, Score = 0.82177734f, Name = Keypoint.LeftShoulder },
                    new Keypoint{ Y = 278.90808f, X = 249.9415f, Score = 0.7602539f, Name = Keypoint.RightShoulder },
                    new Keypoint{ Y = 315.51093f, X = 136.00912f, Score = 0.7236328f, Name = Keypoint.LeftElbow },
                    new Keypoint{ Y = 319.1189f, X = 273.1394f, Score = 0.8066406f, Name = Keypoint.RightElbow },
                    new Keypoint{ Y = 262.4124f, X = 159.8513f, Score = 0.33666992f, Name = Keypoint.LeftWrist },
                    new Keypoint{ Y = 265.31094f, X = 247.36383f, Score = 0.3972168f, Name = Keypoint.RightWrist },
                    new Keypoint{ Y = 412.94626f, X = 170.03433f, Score = 0.65722656f, Name = Keypoint.LeftHip },
                    new Keypoint{ Y = 416.94147f, X = 226.99977f, Score = 0.8544922f, Name = Keypoint.RightHip },
                    new Keypoint{ Y = 514.11957f, X = 169.26096f, Score = 0.8457031f, Name = Keypoint.LeftKnee },
                    new Keypoint{ Y = 514.37555f, X = 222.87587f, Score = 0.83935547f, Name = Keypoint.RightKnee },
                    new Keypoint{ Y = 614.6487f, X = 164.1061f, Score = 0.6611328f, Name = Keypoint.LeftAnkle },
                    new Keypoint{ Y = 619.546f, X = 221.07173f, Score = 0.7832031f, Name = Keypoint.RightAnkle },
                })
            {
                Width = 480f,
                Height = 640,
                Score = 0.74044997f,
            });
        }

        /// <summary>
        /// Per-frame entry point that drops frames while IsCounting is false or the human is null.
        /// Example with threshold 0.85: a frame scoring 0.88 against TopStart and 0.80 against End,
        /// with both shoulders passing at 0.9, sets _status to 1. A later frame that the comparer
        /// judges similar to End at 0.85 sets _status to 2 and counts. A frame scoring 0.88 against
        /// TopStart but 0.90 against End does not arm.
        /// </summary>
        public override void Pushing(Human human)
        {
            if (!IsCounting || human == null)
            {
                return;
            }
            // Only an unarmed state looks for the start pose, so holding the top position after
            // arming neither re-arms nor counts.
            if (_status != 1)
            {
                var similarity = _poseComparer.Comparing(Samples["TopStart"], human);
                // All four conditions must hold: a TopStart score of at least 0.85, a TopStart
                // score strictly higher than the End score, and both shoulder parts passing
                // IsPartSimilar at 0.9. Because of short-circuit evaluation, End is compared only
                // after the first test passes.
                if (similarity.Score >= _similarThreshold &&
                    similarity.Score > _poseComparer.Comparing(Samples["End"], human).Score &&
                    similarity.IsPartSimilar(Keypoint.LeftShoulder, 0.9F) &&
                    similarity.IsPartSimilar(Keypoint.RightShoulder, 0.9F))
                {
                    DebugTracker.Output("Pull-down start", "Staring");
                    _status = 1;
                    // Returning here means the arming frame itself is never tested against End.
                    return;
                }
            }

            // Also reached when the start check failed; with _status not equal to 1 the condition
            // is false and the frame changes nothing.
            if (_status == 1 &&
                _poseComparer.IsSimilar(Samples["End"], human, _similarThreshold))
            {
                // Setting 2 before counting means later End-like frames are ignored until the
                // start pose is matched again.
                _status = 2;
                CountTimes();
                EmitTick();
            }
        }

        /// <summary>
        /// Thing boxes are ignored, and counting uses only the pose.
        /// </summary>
        public override void Pushing(Human human, IEnumerable<BoundingBox> thingBoxes)
        {
            Pushing(human);
        }
    }
}
