/*
 * Scores how closely a test pose matches a standard pose. Comparing first rescales each human's
 * keypoints into that human's own body box through TransitHumanKeypoints. It then turns each pair
 * of keypoints with the same name into a similarity of 1 minus their Euclidean distance. Those
 * similarities are averaged per body part using KEYPOINT_CLASSIFY, and the overall score is a
 * weighted mean using KEYPOINT_WEIGHT. IsSimilar reduces the overall score to pass or fail against
 * a caller threshold, and instances hold no state beyond the two static tables.
 */
using System.Numerics;

using Yunzhi.Common;
using Zalvevan.AiSports.Common;
using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures;
using Zalvevan.AiSports.Postures.Abstractions;
using Zalvevan.AiSports.Postures.Things;

namespace PostureRules
{
    /// <summary>
    /// 提供姿态对比服务实现。
    /// </summary>
    internal class DistancePoseComparer : IPoseComparer
    {
        /// <summary>
        /// Runs LicenseValidator.Validate once, before the type is first used; an exception thrown
        /// there reaches callers as a TypeInitializationException.
        /// </summary>
        static DistancePoseComparer()
        {
            LicenseValidator.Validate();
        }

        /// <summary>
        /// 评分权重归一化的部位及其权重系数字典，单例静态实例。
        /// </summary>
        private static readonly Dictionary<string, int> KEYPOINT_WEIGHT = new()
        {
            { KeypointName.NOSE, 1 },
            { KeypointName.RIGHT_EAR, 1 },
            { KeypointName.LEFT_EAR, 1 },
            { KeypointName.RIGHT_EYE, 1 },
            { KeypointName.LEFT_EYE, 1 },
            { KeypointName.RIGHT_SHOULDER, 3 },
            { KeypointName.LEFT_SHOULDER, 3 },
            { KeypointName.RIGHT_ELBOW, 2 },
            { KeypointName.LEFT_ELBOW, 2 },
            { KeypointName.RIGHT_WRIST, 2 },
            { KeypointName.LEFT_WRIST, 2 },
            { KeypointName.RIGHT_KNEE, 2 },
            { KeypointName.LEFT_KNEE, 2 },
            { KeypointName.RIGHT_HIP, 3 },
            { KeypointName.LEFT_HIP, 3 },
            { KeypointName.RIGHT_ANKLE, 2 },
            { KeypointName.LEFT_ANKLE, 2 },
        };

        /// <summary>
        /// 综合评分归一化的部位分类及各部位的评分均值，单例静态实例。
        /// </summary>
        private static readonly Dictionary<string, string[]> KEYPOINT_CLASSIFY = new()
        {
            { $"Head@{PartClassification.Head}", [ KeypointName.NOSE, KeypointName.RIGHT_EAR, KeypointName.LEFT_EAR, KeypointName.RIGHT_EYE, KeypointName.LEFT_EYE] },
            { $"Chest@{PartClassification.Chest}", [ KeypointName.RIGHT_SHOULDER, KeypointName.LEFT_SHOULDER, KeypointName.RIGHT_HIP, KeypointName.LEFT_HIP] },
            { $"RightArm@{PartClassification.Arm}", [ KeypointName.RIGHT_ELBOW, KeypointName.RIGHT_WRIST] },
            { $"LeftArm@{PartClassification.Arm}", [ KeypointName.LEFT_ELBOW, KeypointName.LEFT_WRIST] },
            { $"RightLeg@{PartClassification.Leg}", [ KeypointName.RIGHT_KNEE, KeypointName.RIGHT_ANKLE] },
            { $"LeftLeg@{PartClassification.Leg}", [ KeypointName.LEFT_KNEE, KeypointName.LEFT_ANKLE] },
        };

        /// <summary>
        /// 转换人体关键点
        /// 中心点作为坐标原点，将关键点坐标转为该人体上的相对坐标系，而不再使用相对于画面的坐标
        /// </summary>
        /// <param name="human">人体</param>
        /// <returns>转换后的关键点列表</returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="Exception"></exception>
        private List<Keypoint> TransitHumanKeypoints(Human human)
        {
            // A null human throws ArgumentNullException, and a null or empty keypoint list throws
            // a plain Exception, so this method never returns an empty list.
            ArgumentNullException.ThrowIfNull(human);
            if (human.Keypoints?.Any() != true)
                throw new Exception("Human.Keypoints为空或者不存在");

            List<Keypoint> keypoints = [];
            // Each coordinate is shifted to the box corner and divided by the box size, so a point
            // inside the box lands in 0..1; for example box X 100, width 200 and point X 150 give
            // 0.25. This lets poses of different size and screen position be compared.
            var boundRect = human.GetBodyRange();
            foreach (var point in human.Keypoints)
            {
                // Name and Score are carried over unchanged and only X and Y are rescaled; the
                // human's own keypoints are left as they were.
                Keypoint transPoint = new()
                {
                    Name = point.Name,
                    Score = point.Score,
                    X = (point.X - boundRect.X) / boundRect.Width,
                    Y = (point.Y - boundRect.Y) / boundRect.Height,
                };
                keypoints.Add(transPoint);
            }

            return keypoints;
        }

        /// <summary>
        /// 计算两个向量的欧式几何结果，得到的就是两个关键点之间的直线距离
        /// </summary>
        /// <param name="standardValue">标准向量</param>
        /// <param name="testValue">测试向量</param>
        /// <returns>欧式距离</returns>
        private float Distance(Keypoint standardValue, Keypoint testValue)
        {
            // Only X and Y are used and Score plays no part; on normalized coordinates the
            // distance between two points inside their boxes is about 0 to 1.414.
            Vector2 standardVector = new(standardValue.X, standardValue.Y);
            Vector2 testVector = new(testValue.X, testValue.Y);
            return Vector2.Distance(standardVector, testVector);
        }

        /// <summary>
        /// 计算两个向量余弦角度结果。
        /// </summary>
        /// <param name="standardValue">标准向量。</param>
        /// <param name="testValue">测试向量。</param>
        /// <returns>余弦角度值，范围 [-1, 1]。</returns>
        /// <exception cref="ArgumentNullException">如果 standardValue 或 testValue 为空引用。</exception>
        private double Cosine(Keypoint standardValue, Keypoint testValue)
        {
            if (standardValue == null)
                throw new ArgumentNullException(nameof(standardValue));
            if (testValue == null)
                throw new ArgumentNullException(nameof(testValue));

            // Treats each normalized position as a vector from the box corner and compares
            // directions: (3,4) and (6,8) give 50 / (5 * 10) = 1, while (1,0) and (0,1) give 0.
            var dotProduct = standardValue.X * testValue.X;
            dotProduct += standardValue.Y * testValue.Y;

            var magnitudeA = Math.Sqrt(standardValue.X * standardValue.X + standardValue.Y * standardValue.Y);
            var magnitudeB = Math.Sqrt(testValue.X * testValue.X + testValue.Y * testValue.Y);

            if (magnitudeA == 0 || magnitudeB == 0)
            {
                // 如果其中一个向量是零向量，那么它们之间的余弦角度为未定义，这里返回0
                return 0;
            }

            return dotProduct / (magnitudeA * magnitudeB);
        }

        /// <summary>
        /// 对比标准关键点和测试关键点的相似程度
        /// </summary>
        /// <param name="standard">标准关键点列表</param>
        /// <param name="test">测试关键点列表</param>
        /// <param name="side">拍摄位置</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        public PoseSimilarity Comparing(Human standard, Human test, CameraViews? side = null)
        {
            ArgumentNullException.ThrowIfNull(standard);
            ArgumentNullException.ThrowIfNull(test);

            // Both humans are normalized before matching, so the exceptions for a null human or
            // empty keypoints surface from here.
            var standardKeypoints = this.TransitHumanKeypoints(standard);
            var testKeypoints = this.TransitHumanKeypoints(test);

            // 相似关键点之间的【欧式距离】转【相似度】
            PoseSimilarity similarityResult = new()
            {
                Score = 0,
                Parts = []
            };
            // Keyed by standard keypoint name; a name repeated in the standard list makes
            // Dictionary.Add throw ArgumentException.
            Dictionary<string, float> keypointMapping = [];
            foreach (var standardKeypoint in standardKeypoints)
            {
                // 计算每个点的相似系数
                var testKeypoint = testKeypoints.FirstOrDefault(x => x.Name == standardKeypoint.Name);
                if (testKeypoint == null)
                {
                    keypointMapping.Add(standardKeypoint.Name!, 0);
                    continue;
                }
                // Similarity is 1 minus distance, so it turns negative when the two points are
                // more than one box unit apart; standard (0.5,0.2) and test (0.5,0.5) are 0.3
                // apart and score 0.7.
                var similarity = 1 - Distance(standardKeypoint, testKeypoint);
                keypointMapping.Add(standardKeypoint.Name!, similarity);
            }

            // 对每个部位进行综合评分
            foreach (var poseMapping in DistancePoseComparer.KEYPOINT_CLASSIFY)
            {
                // Averages the similarities of the keypoints listed for this part; if none of them
                // occur in the standard pose, Average on the empty sequence throws
                // InvalidOperationException.
                var itemValue = keypointMapping
                                .Where(x => poseMapping.Value.Contains(x.Key))
                                .Select(x => x.Value)
                                .Average();
                // Table keys have the form Name@Classification: the text before '@' becomes Key
                // and the text after becomes Summary, so both arm entries share one Summary, as do
                // both leg entries.
                var segments = poseMapping.Key.Split('@');
                similarityResult.Parts!.Add(new PoseSimilarityPartItem()
                {
                    Key = segments[0],
                    Score = itemValue,
                    Summary = segments[1],
                });
            }

            // Weighted mean over every KEYPOINT_WEIGHT entry, whose weights sum to 33: five head
            // points at 1, shoulders and hips at 3, and the other eight at 2. A weighted keypoint
            // absent from the mapping is read with fallback 0 but still adds its weight to the
            // denominator.
            var numerator = 0f;
            var denominator = 0;
            foreach (var item in DistancePoseComparer.KEYPOINT_WEIGHT)
            {
                numerator += keypointMapping.GetOrDefault(item.Key, 0) * item.Value;
                denominator += item.Value;
            }
            similarityResult.Score = numerator / denominator;
            return similarityResult;
        }
        /// <summary>
        /// Runs the full comparison and passes when the overall Score is greater than or equal to
        /// critical; the part scores are discarded.
        /// </summary>
        public bool IsSimilar(Human standard, Human test, float critical, CameraViews? side = null)
        {
            var result = this.Comparing(standard, test, side);
            return result.Score >= critical;
        }
    }
}
