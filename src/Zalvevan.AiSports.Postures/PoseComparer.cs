/*
 * Compares two detected human poses and returns a weighted similarity score in 0..1 with a
 * per-part breakdown. Comparing wraps both in PostureAnalyzer. It scores the overall posture label
 * as an exact match, 1 or 0, then scores each part rule in parts as the mean of per-angle
 * similarities, weighted by the rule's Weight. An optional camera side drops rules and angle keys
 * by name prefix. IsSimilar thresholds the overall score.
 */
using Zalvevan.AiSports.Inferences.Abstractions;
using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures.Abstractions;
using Zalvevan.AiSports.Postures.Things;
namespace PostureRules;

class PoseComparer : IPoseComparer
    {
        #region Embed struct

        /// <summary>
        /// Keypoints are the angle keys averaged for the part, and Weight is its share of the
        /// overall score; IsSided marks rules that can be filtered by camera side.
        /// </summary>
        private record struct PartRule(string Name, string[] Keypoints, float Weight, bool IsSided, string Summary);

        #endregion

        #region Private 属性
        private readonly IList<PartRule> parts;
        #endregion

        #region Constructors

        public PoseComparer()
        {
            LicenseValidator.Validate();

            // Seven rules in total; one weighs 2 and is not sided, the rest weigh 1 and are sided.
            this.parts =
                [
                    new() { Name=Messages.agj(), Keypoints=[Messages.agk(), Messages.agl()], Weight=1, IsSided=true, Summary=Messages.agm() },
                    new() { Name=Messages.agn(), Keypoints=[Messages.ago(),Messages.agp(),Messages.agq(),Messages.agr()], Weight=2, IsSided=false, Summary=Messages.ags() },
                    new() { Name=Messages.agt(), Keypoints=[Messages.agu(),Messages.agv()], Weight=1, IsSided=true, Summary=Messages.agw() },
                    new() { Name=Messages.abp(), Keypoints=[Messages.agx(),Messages.agy()], Weight=1, IsSided=true, Summary=Messages.agz() },
                    new() { Name=Messages.abq(), Keypoints=[Messages.aha(),Messages.ahb()], Weight=1, IsSided=true, Summary=Messages.ahc() },
                    new() { Name=Messages.ahd(), Keypoints=[Messages.ahe(),Messages.ahf()], Weight=1, IsSided=true, Summary=Messages.ahg() },
                    new() { Name=Messages.ahh(), Keypoints=[Messages.ahi(),Messages.ahj()], Weight=1, IsSided=true, Summary=Messages.ahk() },
                ];
        }


        #endregion

        #region Private 方法

        /// <summary>
        /// 计算角度的分值
        /// </summary>
        /// <param name="standard"></param>
        /// <param name="test"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private float Score(PostureAnalyzer standard, PostureAnalyzer test, string key)
        {
            //拿到角度
            var standardAngle = standard.Angles.FirstOrDefault(x => x.Key == key);
            // Angles are matched by key; FirstOrDefault yields null when the key is missing.
            var testAngle = test.Angles.FirstOrDefault(x => x.Key == key);

            // A missing standard angle, or one marked -1, imposes nothing and scores full marks.
            if (standardAngle is null || standardAngle.Angle == -1)
            {
                return 1.0f;
            }

            if (testAngle is null)
            {
                return 0.0f;
            }

            //计算差值
            var deltaHeight = standardAngle.Angle - testAngle.Angle;

            if (deltaHeight == 0)
            {
                return 1;
            }

            //计算差值的绝对值
            deltaHeight = Math.Abs(deltaHeight);

            // Relative error against the standard: standard 90 and test 72 give 18/90 = 0.2, so
            // similarity 0.8. A test of 200 gives 1 - 110/90 < 0, which is clamped to 0.
            deltaHeight /= standardAngle.Angle;

            //计算相似度
            deltaHeight = 1 - deltaHeight;
            deltaHeight = Math.Max(0, deltaHeight);
            deltaHeight = Math.Min(1, deltaHeight);

            return deltaHeight;
        }


        private PoseSimilarityPartItem? Score(PostureAnalyzer standard, PostureAnalyzer test)
        {
            // No posture item is produced when the standard has no posture label, so it adds no
            // weight.
            if (string.IsNullOrWhiteSpace(standard.Posture))
            {
                return null;
            }

            var item = new PoseSimilarityPartItem
            {
                Key = Messages.ahl(),
                Score = 0,
                Summary = Messages.ahm()
            };

            // Labels must match exactly as strings; any difference scores 0.
            if (standard.Posture == test.Posture)
            {
                item.Score = 1;
            }
            return item;
        }

        private float Score(PostureAnalyzer standard, PostureAnalyzer test, string[] keypoints)
        {
            // Throws on a null or empty key list, which includes a part whose keys are all removed
            // by side filtering.
            if ((keypoints?.Any()) != true)
            {
                throw new ArgumentNullException(Messages.ahn());
            }
            float score = 0;

            foreach (var node in keypoints)
            {
                score += Score(standard, test, node);
            }

            // A plain mean, so each angle within a part counts equally.
            score /= keypoints.Length;

            return score;
        }
        #endregion

        #region Public 方法
        public PoseSimilarity Comparing(Human standard, Human test, CameraViews? side = null)
        {
            if (standard is null)
            {
                throw new ArgumentNullException(Messages.aho());
            }
            if (test is null)
            {
                throw new ArgumentNullException(Messages.ahp());
            }

            // Only Left or Right are accepted as a side; null means both sides.
            if (side is not null && (side != CameraViews.Left && side != CameraViews.Right))
            {
                throw new ArgumentException(Messages.ahq(), Messages.ahr());
            }

            var result = new PoseSimilarity()
            {
                Parts = []
            };

            // count accumulates weights, not part counts; the posture item contributes weight 1.
            float score = 0, count = 0;

            var standardAnalyzer = new PostureAnalyzer(standard);
            var testAnalyzer = new PostureAnalyzer(test);

            var scorePart = Score(standardAnalyzer, testAnalyzer);

            if (scorePart is not null)
            {
                count++;
                score += scorePart.Score;
                result.Parts.Add(scorePart);
            }

            string? prefix = null;
            if (side is not null)
            {
                prefix = side == CameraViews.Left ? Messages.afp() : Messages.afo();
            }

            foreach (var (name, keypoints, weight, isSided, summary) in this.parts)
            {
                // With no side, every rule is scored. With a side, only sided rules whose name
                // lacks the prefix are kept, and unsided rules are skipped.
                if (prefix is null || (isSided && !name.StartsWith(prefix)))
                {
                    var sideKeypoints = keypoints;
                    if (prefix is not null)
                    {
                        // Angle keys beginning with the side prefix are dropped from the kept
                        // rule.
                        sideKeypoints = keypoints.Where(x => !x.StartsWith(prefix)).ToArray();
                    }
                    {
                        scorePart = new PoseSimilarityPartItem()
                        {
                            Key = name,
                            Score = Score(standardAnalyzer, testAnalyzer, sideKeypoints),
                            Summary = summary
                        };

                        result.Parts.Add(scorePart);
                        score += scorePart.Score * weight;
                        count += weight;
                    }
                }
            }

            // Weighted mean: posture 1, a weight-2 part at 0.5 and a weight-1 part at 0.8 give (1
            // + 1.0 + 0.8) / 4 = 0.7.
            result.Score = score / count;
            return result;
        }

        public bool IsSimilar(Human standard, Human test, float critical, CameraViews? side = null)
        {
            // The threshold is inclusive; a score equal to critical counts as similar.
            return Comparing(standard, test, side).Score >= critical;
        }
        #endregion
    }
