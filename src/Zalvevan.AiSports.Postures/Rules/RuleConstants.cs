/*
 * Groups the string constants for rule types, keypoint names, camera views, relative positions and
 * body-part categories into small static classes. Keypoint entries alias the Keypoint constants,
 * so they stay equal to those at compile time, while the other entries are literal strings. Every
 * member is const, so its value is inlined at each use when the code is compiled.
 */
using Zalvevan.AiSports.Inferences.Things;

namespace PostureRules
{
    /// <summary>
    /// 规则类型名称（与 RuleCalculator.RuleKeys 相同）
    /// </summary>
    internal static class InferenceConst
    {
        /// <summary>
        /// The example's JSON rule carries "type": "angle", the value of CalcAngle, and
        /// CalcRuleParser turns it into a CalcAngleRule.
        /// </summary>
        public const string CalcLogicAnd = "and";
        public const string CalcLogicNot = "not";
        public const string CalcLogicOr = "or";
        public const string CalcLie = "lie";
        public const string CalcAngle = "angle";
        public const string CalcCameraView = "camera_view";
        public const string CalcWhole = "whole";
        public const string CalcStand = "stand";
        public const string CalcHorizontal = "horizontal";
        public const string CalcVertical = "vertical";
        public const string CalcCollide = "collide";
        public const string CalcPosition = "position";
    }

    /// <summary>
    /// 关键点名称
    /// </summary>
    internal static class KeypointName
    {
        /// <summary>
        /// Upper-case aliases of 17 Keypoint names, including the eyes and ears.
        /// </summary>
        public const string NOSE = Keypoint.Nose;
        public const string LEFT_EYE = Keypoint.LeftEye;
        public const string RIGHT_EYE = Keypoint.RightEye;
        public const string LEFT_EAR = Keypoint.LeftEar;
        public const string RIGHT_EAR = Keypoint.RightEar;
        public const string LEFT_SHOULDER = Keypoint.LeftShoulder;
        public const string RIGHT_SHOULDER = Keypoint.RightShoulder;
        public const string LEFT_ELBOW = Keypoint.LeftElbow;
        public const string RIGHT_ELBOW = Keypoint.RightElbow;
        public const string LEFT_WRIST = Keypoint.LeftWrist;
        public const string RIGHT_WRIST = Keypoint.RightWrist;
        public const string LEFT_HIP = Keypoint.LeftHip;
        public const string RIGHT_HIP = Keypoint.RightHip;
        public const string LEFT_KNEE = Keypoint.LeftKnee;
        public const string RIGHT_KNEE = Keypoint.RightKnee;
        public const string LEFT_ANKLE = Keypoint.LeftAnkle;
        public const string RIGHT_ANKLE = Keypoint.RightAnkle;
    }

    /// <summary>
    /// 关键点名称（计算块使用）
    /// </summary>
    internal static class KeypointNames
    {
        /// <summary>
        /// A subset of eight names: shoulders, hips, knees and ankles only, with elbows, wrists and
        /// head points left out.
        /// </summary>
        public const string LeftShoulder = Keypoint.LeftShoulder;
        public const string RightShoulder = Keypoint.RightShoulder;
        public const string LeftHip = Keypoint.LeftHip;
        public const string RightHip = Keypoint.RightHip;
        public const string LeftKnee = Keypoint.LeftKnee;
        public const string RightKnee = Keypoint.RightKnee;
        public const string LeftAnkle = Keypoint.LeftAnkle;
        public const string RightAnkle = Keypoint.RightAnkle;
    }

    /// <summary>
    /// 摄像头拍摄角度
    /// </summary>
    internal static class CameraView
    {
        /// <summary>
        /// Left and Right equal PosePositions.Left and PosePositions.Right by value, so a string
        /// alone cannot tell a camera view from a position.
        /// </summary>
        public const string Front = "front";
        public const string Back = "back";
        public const string Left = "left";
        public const string Right = "right";
    }

    /// <summary>
    /// 关键点之间的位置
    /// </summary>
    internal static class PosePositions
    {
        public const string Above = "above";
        public const string Below = "below";
        public const string Left = "left";
        public const string Right = "right";
    }

    /// <summary>
    /// 姿态对比的部位分类
    /// </summary>
    internal static class PartClassification
    {
        /// <summary>
        /// The category labels are Chinese words for head, chest, arm and leg.
        /// </summary>
        public const string Head = "头部";
        public const string Chest = "胸部";
        public const string Arm = "手臂";
        public const string Leg = "腿部";
    }
}
