/*
 * Collects the keypoint, body-part, rule, apparatus and debug strings used by the sports code as
 * constants. Keypoint entries alias the Keypoint constants, and several appear twice under the
 * StrKey and StrKeypoint prefixes with equal values.
 */
using Zalvevan.AiSports.Inferences.Things;

namespace Zalvevan.AiSports.Postures.Sports;

/// <summary>
/// 运动项目使用的名称
/// </summary>
internal static class Constants
{
    public const string StrKeyLeftShoulder = Keypoint.LeftShoulder;
    public const string StrKeyRightShoulder = Keypoint.RightShoulder;
    public const string StrKeyLeftElbow = Keypoint.LeftElbow;
    public const string StrKeyRightElbow = Keypoint.RightElbow;
    public const string StrKeyLeftWrist = Keypoint.LeftWrist;
    public const string StrKeyRightWrist = Keypoint.RightWrist;
    public const string StrKeyLeftHip = Keypoint.LeftHip;
    public const string StrKeyRightHip = Keypoint.RightHip;
    public const string StrKeyLeftKnee = Keypoint.LeftKnee;
    public const string StrKeyRightKnee = Keypoint.RightKnee;
    public const string StrKeyLeftAnkle = Keypoint.LeftAnkle;
    public const string StrKeyRightAnkle = Keypoint.RightAnkle;
    /// <summary>
    /// These repeat the four StrKey shoulder and wrist aliases above, and both names compile to the
    /// same value.
    /// </summary>
    public const string StrKeypointLeftShoulder = Keypoint.LeftShoulder;
    public const string StrKeypointRightShoulder = Keypoint.RightShoulder;
    public const string StrKeypointLeftWrist = Keypoint.LeftWrist;
    public const string StrKeypointRightWrist = Keypoint.RightWrist;

    public const string StrKeyLeft = Keypoint.LEFT;
    public const string StrKeyRight = Keypoint.RIGHT;
    /// <summary>
    /// Part names without a side, such as hip or knee, unlike the left_ and right_ keypoint names
    /// above.
    /// </summary>
    public const string StrKeyLeftArm = "left_arm";
    public const string StrKeyRightArm = "right_arm";
    public const string StrKeyShoulder = "shoulder";
    public const string StrKeyNeck = "neck";
    public const string StrKeyWrist = "wrist";
    public const string StrKeyHip = "hip";
    public const string StrKeyKnee = "knee";
    public const string StrKeyAnkle = "ankle";
    /// <summary>两肩中心（虚拟关键点）</summary>
    public const string StrKeyCenter = "center";
    /// <summary>篮球的物体标签</summary>
    public const string StrKeyBasketball = "basketball";

    /// <summary>
    /// StrRuleWhole and StrRuleStand match InferenceConst.CalcWhole and CalcStand by value; land,
    /// land_or_stand, framing and counting have no rule type counterpart there.
    /// </summary>
    public const string StrRuleWhole = "whole";
    public const string StrRuleStand = "stand";
    public const string StrRuleLand = "land";
    public const string StrRuleLandOrStand = "land_or_stand";
    public const string StrRuleFraming = "framing";
    public const string StrRuleCounting = "counting";

    /// <summary>
    /// Apparatus identifiers, hyphenated like those in Messages.
    /// </summary>
    public const string StrApparatusSideLine = "side-line";
    public const string StrApparatusSitMeasure = "sit-measure";

    /// <summary>
    /// Debug texts: sit-and-reach, bent forward to the ruler, and incomplete shoulder and wrist
    /// keypoints.
    /// </summary>
    public const string StrDebugKey = "坐位体前屈";
    public const string StrDebugKeyDown = "已前屈到刻度尺";
    public const string StrDebugKeypointUnavailable = "肩和腕的关键点不完整";
}
