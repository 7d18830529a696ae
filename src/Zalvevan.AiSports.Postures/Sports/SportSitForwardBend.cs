using Yunzhi.Common;
using SixLabors.ImageSharp;
using Zalvevan.AiSports.Common;
using Zalvevan.AiSports.Inferences.Implement;
using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures.Things;
using PostureRules;

namespace Zalvevan.AiSports.Postures.Sports;

/// <summary>
/// 坐位体前屈
/// </summary>
public class SportSitForwardBend : SportBase
{
    #region 字段

    /// <summary>
    /// 运动标识
    /// </summary>
    internal const string SitForwardBendCode = "sit-forward-bend";

    /// <summary>
    /// 运动名称
    /// </summary>
    internal const string SitForwardBendLabel = "坐位体前屈";

    /// <summary>
    /// 判定组件
    /// </summary>
    private readonly RuleCalculator _calculator;

    /// <summary>
    /// 可用节点集合
    /// </summary>
    private readonly string[] _arrayAvailableKeys;

    /// <summary>
    /// 降落时间戳
    /// </summary>
    private long _down = -1;

    #endregion

    #region 构造

    /// <inheritdoc />
    /// 这是一个默认构造函数
    public SportSitForwardBend(float? pointThreshold = null) : base(pointThreshold)
    {
        Key = SitForwardBendCode;
        Name = SitForwardBendLabel;
        TickMode = TickMode.Count;
        View = CameraViews.Side;
        Equipment = false;
        MeasureApparatusKey = Constants.StrApparatusSitMeasure;

        _calculator = new RuleCalculator(0.3f);
        _arrayAvailableKeys =
        [
            Constants.StrKeypointLeftShoulder,
            Constants.StrKeypointRightShoulder,
            Constants.StrKeypointLeftWrist,
            Constants.StrKeypointRightWrist
        ];
        InitialRules();
    }

    #endregion

    #region 属性和方法

    /// <summary>
    /// 初始化规则
    /// </summary>
    private void InitialRules()
    {
        Rules = [];

        var ruleHorizontalLeft = new CalcHorizontalRule
        {
            Name = $"{Constants.StrKeyLeft}{Constants.StrKeyShoulder}{Constants.StrKeyNeck}{Constants.StrKeyWrist}在{Constants.StrKeyCenter}左右",
            LeftKey = Constants.StrKeyLeftHip,
            CenterKey = Constants.StrKeyLeftKnee,
            RightKey = Constants.StrKeyLeftAnkle,
            Offset = 20f,
        };
        var ruleHorizontalRight = new CalcHorizontalRule
        {
            Name = $"{Constants.StrKeyRight}{Constants.StrKeyShoulder}{Constants.StrKeyNeck}{Constants.StrKeyWrist}在{Constants.StrKeyCenter}左右",
            LeftKey = Constants.StrKeyRightHip,
            CenterKey = Constants.StrKeyRightKnee,
            RightKey = Constants.StrKeyRightAnkle,
            Offset = 20f,
        };
        var ruleHandStandLeftLeg = new CalcLogicOrRule
        {
            Name = $"{Constants.StrKeyShoulder}{Constants.StrKeyNeck}{Constants.StrKeyWrist}{Constants.StrKeyLeftKnee}{Constants.StrKeyRightKnee}在{Constants.StrKeyCenter}左右",
            Rules =
            [
                ruleHorizontalLeft,
                ruleHorizontalRight
            ]
        };

        var ruleAngleLeft = new CalcAngleRule
        {
            Name = $"{Constants.StrKeyLeft}{Constants.StrKeyKnee}{Constants.StrKeyHip}{Constants.StrKeyNeck}夹角",
            AngleKey = Constants.StrKeyLeftHip,
            SecondKey = Constants.StrKeyLeftShoulder,
            ThirdKey = Constants.StrKeyLeftKnee,
            Angle = 70f,
            Offset = 50f
        };
        var ruleAngleRight = new CalcAngleRule
        {
            Name = $"{Constants.StrKeyRight}{Constants.StrKeyKnee}{Constants.StrKeyHip}{Constants.StrKeyNeck}夹角",
            AngleKey = Constants.StrKeyRightHip,
            SecondKey = Constants.StrKeyRightShoulder,
            ThirdKey = Constants.StrKeyRightKnee,
            Angle = 70f,
            Offset = 50f
        };
        var ruleAngleLeftOrRight = new CalcLogicOrRule
        {
            Name = $"{Constants.StrKeyKnee}{Constants.StrKeyHip}{Constants.StrKeyNeck}夹角",
            Rules =
            [
                ruleAngleLeft,
                ruleAngleRight
            ]
        };

        var ruleAngleLegLeft = new CalcAngleRule
        {
            Name = $"{Constants.StrKeyLeft}{Constants.StrKeyAnkle}{Constants.StrKeyKnee}{Constants.StrKeyHip}夹角",
            AngleKey = Constants.StrKeyLeftElbow,
            SecondKey = Constants.StrKeyLeftShoulder,
            ThirdKey = Constants.StrKeyLeftWrist,
            Angle = 180f,
            Offset = 30f
        };
        var ruleAngleLegRight = new CalcAngleRule
        {
            Name = $"{Constants.StrKeyRight}{Constants.StrKeyAnkle}{Constants.StrKeyKnee}{Constants.StrKeyHip}夹角",
            AngleKey = Constants.StrKeyRightElbow,
            SecondKey = Constants.StrKeyRightShoulder,
            ThirdKey = Constants.StrKeyRightWrist,
            Angle = 180f,
            Offset = 30f
        };
        var ruleAngleLegLeftOrRight = new CalcLogicOrRule
        {
            Name = $"{Constants.StrKeyAnkle}{Constants.StrKeyKnee}{Constants.StrKeyHip}夹角",
            Rules =
            [
                ruleAngleLegLeft,
                ruleAngleLegRight
            ]
        };

        var ruleLandStand = new CalcLogicAndRule
        {
            Name = Constants.StrRuleLandOrStand,
            Rules =
            [
                new CalcWholeRule { Name = Constants.StrRuleWhole},
                ruleHandStandLeftLeg,
                ruleAngleLeftOrRight,
                ruleAngleLegLeftOrRight,
            ]
        };

        Rules.AddOrSet(Constants.StrRuleFraming, ruleLandStand);
    }

    /// <inheritdoc />
    public override void Pushing(Human? human)
    {
        if (Equals(MeasureApparatus, null)) throw new Exception("请先设置辅助测量装置");
        if (MeasureApparatus.Key != MeasureApparatusKey) throw new Exception("辅助测量装置类型错误");
        if (MeasureApparatus.IsCalibrated == false) throw new Exception("辅助测量设备未校准");
        
        if (IsCounting == false) return;

        if (human == null)
        {
            _down = -1;
            return;
        }
        
        var result = _calculator.Calculating(human, Rules[Constants.StrRuleFraming]);
        if (result == false)
        {
            _down = -1;
            return;
        }

        var bottom = MeasureApparatus.Apparatuses[0];
        var baffle = MeasureApparatus.Apparatuses[1];

        var pointsAvailable = human.Keypoints.Where(IsPointAvailable);
        if (pointsAvailable.Count() != 4)
        {
            DebugTracker.Output(Constants.StrDebugKey, Constants.StrDebugKeypointUnavailable);
            _down = -1;
            return;
        }

        var originExceedsBaffle = bottom.MaskLayer.MinX < baffle.MaskLayer.MaxX;
        Keypoint? point = null;
        if (originExceedsBaffle)
        {
            point = pointsAvailable.MaxBy(element => element.X);
        }
        else
        {
            point = pointsAvailable.MinBy(element => element.X);
        }
        
        var target = new PointF(point!.X, point.Y);
        var insideLeft = bottom.MaskLayer.IsInside(target);
        var insideRight = baffle.MaskLayer.IsInside(target);
        if (insideLeft == false && insideRight == false) 
        {
            _down = -1;
            return;
        }

        if (_down == -1)
        {
            DebugTracker.Output(Constants.StrDebugKey, Constants.StrDebugKeyDown);
            _down = Saber.Timestamp();
            return;
        }

        var diff = Saber.Timestamp() - _down;
        if (diff < 3) return;

        var coordinate = new Point((int)point.X, (int)point.Y);
        var distance = ((MeasureApparatus as ApparatusSitMeasure)!.Measuring(coordinate)) * 10;
        Counts = (int)distance;
        OnTicked?.Invoke(Counts, 0);
    }

    /// <inheritdoc />
    public override void Pushing(Human? human, IEnumerable<BoundingBox> thingBoxes) => Pushing(human);
    
    /// <inheritdoc />
    public override string GetFormatCounts()
    {
        var count = Math.Round(Counts / 10f, 2, MidpointRounding.AwayFromZero);
        return $" {count} cm";
    }

    /// <summary>
    /// 判定节点是否有效
    /// </summary>
    private bool IsPointAvailable(Keypoint keypoint) => _arrayAvailableKeys.Contains(keypoint.Name);

    #endregion
}
