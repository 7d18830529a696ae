using Yunzhi.Common;
using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures.Things;
using PostureRules;

namespace Zalvevan.AiSports.Postures.Sports;

/// <summary>
/// 跳绳
/// </summary>
public class SportRopeSkipping : SportBase
{
    #region 字段

    /// <summary>
    /// 运动标识
    /// </summary>
    internal const string RopeSkippingCode = "rope-skipping";

    /// <summary>
    /// 运动名称
    /// </summary>
    internal const string RopeSkippingLabel = "跳绳";

    /// <summary>
    /// 判定组件
    /// </summary>
    private readonly RuleCalculator _calculator;

    /// <summary>
    /// 轨迹组件
    /// </summary>
    private readonly PeakTracker _trackingShake;

    #endregion

    #region 构造

    /// <inheritdoc />
    /// 这是一个默认构造函数
    public SportRopeSkipping(float? pointThreshold = null) : base(pointThreshold)
    {
        Key = RopeSkippingCode;
        Name = RopeSkippingLabel;
        TickMode = TickMode.Count;
        View = CameraViews.FrontBack;
        Equipment = false;

        _calculator = new RuleCalculator(0.3f);
        _trackingShake = new PeakTracker(Constants.StrKeyCenter, 1) { Amplitude = 0.05f };

        InitialRules();
    }

    #endregion

    #region 属性和方法

    /// <summary>
    /// 抖动幅度
    /// </summary>
    public float ShakeRate { get => _trackingShake.Amplitude; set => _trackingShake.Amplitude = value; }

    /// <summary>
    /// 初始化规则
    /// </summary>
    private void InitialRules()
    {
        Rules = [];

        var ruleWhole = new CalcWholeRule { Name = Constants.StrRuleWhole, Relaxed = true };
        var ruleStand = new CalcStandRule { Name = $"{Constants.StrKeyHip}归", Offset = 40f };
        var ruleLandOrStand = new CalcLogicAndRule
        {
            Name = Constants.StrRuleLandOrStand,
            Rules =
            [
                ruleWhole,
                ruleStand,
            ]
        };

        var ruleAngleLeft = new CalcAngleRule
        {
            Name = $"{Constants.StrKeyLeftElbow}归",
            AngleKey = Constants.StrKeyLeftElbow,
            SecondKey = Constants.StrKeyLeftWrist,
            ThirdKey = Constants.StrKeyLeftHip,
            Angle = 95f,
            Offset = 50f
        };
        var ruleAngleRight = new CalcAngleRule
        {
            Name = $"{Constants.StrKeyRightElbow}归",
            AngleKey = Constants.StrKeyRightElbow,
            SecondKey = Constants.StrKeyRightWrist,
            ThirdKey = Constants.StrKeyRightHip,
            Angle = 95f,
            Offset = 50f
        };
        var ruleArmOrArm = new CalcLogicOrRule
        {
            Name = $"{Constants.StrKeyLeftArm}或{Constants.StrKeyRightArm}归",
            Rules =
            [
                ruleAngleLeft,
                ruleAngleRight
            ]
        };

        Rules.AddOrSet(Constants.StrRuleFraming, ruleLandOrStand);
        Rules.AddOrSet(Constants.StrRuleCounting, ruleArmOrArm);
    }

    /// <inheritdoc />
    public override void Start()
    {
        if (IsCounting) return;
        base.Start();

        _trackingShake.Reset();
    }

    /// <inheritdoc />
    public override void Pushing(Human human)
    {
        if (IsCounting == false) return;
        if (Equals(human, null)) return;

        var resultFraming = _calculator.Calculating(human, Rules[Constants.StrRuleFraming]);
        if (resultFraming == false) return;

        var pointLeft = human.Keypoints.FirstOrDefault(keypoint => keypoint.Name == Constants.StrKeyLeftShoulder);
        var pointRight = human.Keypoints.FirstOrDefault(keypoint => keypoint.Name == Constants.StrKeyRightShoulder);

        if (Equals(pointLeft, null) || Equals(pointRight, null)) return;

        var minX = Math.Min(pointLeft.X, pointRight.X);
        var minY = Math.Min(pointLeft.Y, pointRight.Y);
        var width = Math.Abs(pointLeft.X - pointRight.X);
        var height = Math.Abs(pointLeft.Y - pointRight.Y);
        width /= 2f;
        height /= 2f;

        var pointCenter = new Keypoint
        {
            X = minX + width,
            Y = minY + height,
            Score = 1.0f,
            Name = Constants.StrKeyCenter
        };

        var humanPlus = human.Clone();
        humanPlus.Keypoints.Add(pointCenter);
        var flag = _trackingShake.Tracking(humanPlus);
        if (flag != 1) return;

        var resultCounting = _calculator.Calculating(human, Rules[Constants.StrRuleCounting]);
        if (resultCounting == false) return;

        CountTimes();
        EmitTick(1);
    }

    /// <inheritdoc />
    public override void Pushing(Human human, IEnumerable<BoundingBox> thingBoxes) => Pushing(human);

    #endregion
}
