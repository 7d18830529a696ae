/*
 * Counts jumping-jack repetitions by comparing each pushed pose against two stored reference poses
 * and advancing a small state machine. The constructor sets the sport's key, name, counting mode
 * and camera view, creates a PoseComparer and fills Samples once. Pushing compares the frame with
 * the "HandsUp" sample, and a passing check arms the state. Only a later frame that also passes
 * against the "HandsDown" sample counts a repetition and emits a tick. CalculateHandsUp is the
 * acceptance test for both stages, applying SimilarThreshold to the overall score and to each hand
 * part.
 */
using System;
using System.Collections.Generic;
using PostureRules;
using Yunzhi.Common;
using Zalvevan.AiSports.Common;
using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures.Abstractions;
using Zalvevan.AiSports.Postures.Things;

namespace Zalvevan.AiSports.Postures.Sports
{
    public class SportJumpingJack : SportBase
    {
        /// <summary>
        /// Key under which this sport is identified; the constructor assigns it to Key.
        /// </summary>
        internal const string JumpingJackId = "jumping-jack";
        /// <summary>
        /// Display label assigned to Name; it is also the tag passed to DebugTracker whenever a
        /// similarity check fails.
        /// </summary>
        internal const string JumpingJackLabel = "开合跳";

        /// <summary>
        /// Created once in the constructor and reused for every comparison in Pushing.
        /// </summary>
        private readonly IPoseComparer _poseComparer;

        /// <summary>
        /// Minimum similarity, applied to the overall comparison score and to each hand part score
        /// in CalculateHandsUp; 0.78 unless SimilarThreshold is set.
        /// </summary>
        private float _similarThreshold = 0.78F;
        /// <summary>
        /// Repetition state: 0 before the first arming, 1 after a HandsUp match, 2 after a counted
        /// repetition. Any value other than 1 sends the next frame back to the HandsUp test.
        /// </summary>
        private byte _status;

        /// <summary>
        /// pointThreshold is passed unchanged to the base constructor.
        /// </summary>
        public SportJumpingJack(float? pointThreshold = null)
            : base(pointThreshold)
        {
            Key = JumpingJackId;
            Name = JumpingJackLabel;
            TickMode = TickMode.Count;
            View = CameraViews.FrontBack;
            _poseComparer = new PoseComparer();
            // Samples must be filled before any Pushing call, because Pushing reads Samples by key
            // and a missing key would throw KeyNotFoundException.
            InitializingSamples();
        }

        /// <summary>
        /// The setter stores any value without a range check; the new value applies to both stages
        /// from the next CalculateHandsUp call.
        /// </summary>
        public float SimilarThreshold
        {
            get => _similarThreshold;
            set => _similarThreshold = value;
        }

        /// <summary>
        /// Replaces Samples with a new dictionary holding two reference poses of 17 named keypoints
        /// each, both on a 480 by 640 frame.
        /// </summary>
        private void InitializingSamples()
        {
            Samples = new Dictionary<string, Human>();

            // Reference for the arming stage of Pushing.
            Samples.Add("HandsUp", new Human(
                new List<Keypoint>
                {
                    new Keypoint{ Y = 66.01563f, X = 196.25f, Score = 0.39746094f, Name = Keypoint.Nose },
                    new Keypoint{ Y = 56.992195f, X = 204.6875f, Score = 0.39526367f, Name = Keypoint.LeftEye },
                    new Keypoint{ Y = 56.484375f, X = 188.125f, Score = 0.35375977f, Name = Keypoint.RightEye },
                    new Keypoint{ Y = 63.86719f, X = 217.18752f, Score = 0.6533203f, Name = Keypoint.LeftEar },
                    new Keypoint{ Y = 60.781254f, X = 175f, Score = 0.49560547f, Name = Keypoint.RightEar },
                    new Keypoint{ Y = 117.109375f, X = 243.125f, Score = 0.51220703f, Name = Keypoint.LeftShoulder },
                    new Keypoint{ Y = 124.92188f, X = 140.62502f, Score = 0.5078125f, Name = Keypoint.RightShoulder },
                    new Keypoint{ Y = 196.40625f, X = 251.25f, Score = 0.4506836f, Name = Keypoint.LeftElbow },
                    new Keypoint{ Y = 207.65625f, X = 136.875f, Score = 0.49609378f, Name = Keypoint.RightElbow },
                    new Keypoint{ Y = 276.5625f, X = 260.3125f, Score = 0.60498047f, Name = Keypoint.LeftWrist },
                    new Keypoint{ Y = 280f, X = 132.34375f, Score = 0.48706058f, Name = Keypoint.RightWrist },
                    new Keypoint{ Y = 265.31253f, X = 224.68752f, Score = 0.5830078f, Name = Keypoint.LeftHip },
                    new Keypoint{ Y = 266.25f, X = 167.8125f, Score = 0.6347656f, Name = Keypoint.RightHip },
                    new Keypoint{ Y = 416.25f, X = 221.25f, Score = 0.6791992f, Name = Keypoint.LeftKnee },
                    new Keypoint{ Y = 418.4375f, X = 170.9375f, Score = 0.55908203f, Name = Keypoint.RightKnee },
                    new Keypoint{ Y = 549.6875f, X = 223.43752f, Score = 0.51123047f, Name = Keypoint.LeftAnkle },
                    new Keypoint{ Y = 553.125f, X = 178.59375f, Score = 0.58691406f, Name = Keypoint.RightAnkle },
                })
            {
                Width = 480f,
                Height = 640,
                Score = 0.74044997f,
            });

            // Reference for the counting stage; it is compared only once _status is 1.
            Samples.Add("HandsDown", new Human(
                new List<Keypoint>
                {
                    new Keypoint{ Y = 177.65625f, X = 231.71877f, Score = 0.71484375f, Name = Keypoint.Nose },
                    new Keypoint{ Y = 167.1875f, X = 236.87502f, Score = 0.72509766f, Name = Keypoint.LeftEye },
                    new Keypoint{ Y = 169.53125f, X = 219.84375f, Score = 0.8808594f, Name = Keypoint.RightEye },
                    new Keypoint{ Y = 172.1875f, X = 249.6875f, Score = 0.60009766f, Name = Keypoint.LeftEar },
                    new Keypoint{ Y = 175.15625f, X = 209.06252f, Score = 0.6713867f, Name = Keypoint.RightEar },
                    new Keypoint{ Y = 212.65625f, X = 266.5625f, Score = 0.6328125f, Name = Keypoint.LeftShoulder },
                    new Keypoint{ Y = 212.03125f, X = 190.46875f, Score = 0.7578125f, Name = Keypoint.RightShoulder },
                    new Keypoint{ Y = 140.85939f, X = 271.25f, Score = 0.5991211f, Name = Keypoint.LeftElbow },
                    new Keypoint{ Y = 138.98439f, X = 185.625f, Score = 0.76660156f, Name = Keypoint.RightElbow },
                    new Keypoint{ Y = 72.304695f, X = 244.0625f, Score = 0.6308594f, Name = Keypoint.LeftWrist },
                    new Keypoint{ Y = 70.78126f, X = 220.46875f, Score = 0.5390625f, Name = Keypoint.RightWrist },
                    new Keypoint{ Y = 347.1875f, X = 252.5f, Score = 0.85546875f, Name = Keypoint.LeftHip },
                    new Keypoint{ Y = 348.75f, X = 206.25f, Score = 0.87646484f, Name = Keypoint.RightHip },
                    new Keypoint{ Y = 475.625f, X = 285f, Score = 0.8930664f, Name = Keypoint.LeftKnee },
                    new Keypoint{ Y = 476.875f, X = 181.875f, Score = 0.8886719f, Name = Keypoint.RightKnee },
                    new Keypoint{ Y = 568.125f, X = 329.375f, Score = 0.8852539f, Name = Keypoint.LeftAnkle },
                    new Keypoint{ Y = 568.125f, X = 148.59377f, Score = 0.68408203f, Name = Keypoint.RightAnkle },
                })
            {
                Width = 480f,
                Height = 640,
                Score = 0.74044997f,
            });
        }

        /// <summary>
        /// Accepts a comparison only if the overall Score, the LeftHand part and the RightHand part
        /// all reach SimilarThreshold, checked in that order and stopping at the first failure.
        /// Each failure writes the failing score to DebugTracker. Example with threshold 0.78: a
        /// total of 0.80 and a left hand of 0.70 logs the left-hand score and returns false, so the
        /// right hand is never checked.
        /// </summary>
        private bool CalculateHandsUp(PoseSimilarity similarity)
        {
            // A null comparison throws ArgumentNullException instead of failing later on Score.
            _ = similarity ?? throw new ArgumentNullException(nameof(similarity));

            if (similarity.Score < SimilarThreshold)
            {
                DebugTracker.Output(Name, $"Similar Total {similarity.Score}");
                return false;
            }
            // Parts are searched by key, and a null result is treated as dissimilar by the check
            // below.
            var part = similarity.Parts.Find(p => p.Key == Keypoint.LeftHand);
            if (part == null || part.Score < SimilarThreshold)
            {
                // When the part is absent, part?.Score is null and the message shows an empty
                // value.
                DebugTracker.Output(Name, $"Similar Left Hand {part?.Score}");
                return false;
            }
            part = similarity.Parts.Find(p => p.Key == Keypoint.RightHand);
            if (part == null || part.Score < SimilarThreshold)
            {
                DebugTracker.Output(Name, $"Similar Right Hand {part?.Score}");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs once per frame and ignores frames while IsCounting is false or the human is null. A
        /// frame that passes against HandsUp sets _status to 1 and returns without counting. A
        /// later frame that passes against HandsDown sets _status to 2, counts and ticks. Because 2
        /// is not 1, the next repetition must pass the HandsUp test again, so holding one pose adds
        /// nothing.
        /// </summary>
        public override void Pushing(Human human)
        {
            if (!IsCounting || human == null)
            {
                return;
            }
            var similarity = _poseComparer.Comparing(Samples["HandsUp"], human);
            // The _status != 1 test is evaluated first, so once the state is armed the HandsUp
            // test is skipped and the frame moves on to the HandsDown stage.
            if (_status != 1 && CalculateHandsUp(similarity))
            {
                _status = 1;
                return;
            }

            // The state is not armed and the HandsUp test failed, so there is nothing to count for
            // this frame.
            if (_status != 1)
            {
                return;
            }
            similarity = _poseComparer.Comparing(Samples["HandsDown"], human);
            // The HandsDown comparison goes through the same threshold test as the arming stage.
            if (!CalculateHandsUp(similarity))
            {
                return;
            }
            // Leaving state 1 before counting stops later frames that still match HandsDown from
            // counting again.
            _status = 2;
            // Counting and ticking happen only here, once for each HandsUp-then-HandsDown
            // sequence.
            CountTimes();
            EmitTick();
        }

        /// <summary>
        /// Thing bounding boxes are ignored, and only the pose drives the count.
        /// </summary>
        public override void Pushing(Human human, IEnumerable<BoundingBox> thingBoxes)
        {
            Pushing(human);
        }
    }
}
