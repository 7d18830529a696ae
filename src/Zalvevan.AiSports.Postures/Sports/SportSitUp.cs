using Yunzhi.Common;
using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures.Things;
using PostureRules;

namespace Zalvevan.AiSports.Postures.Sports;

/// <summary>
/// 仰卧起坐
/// </summary>
public class SportSitUp : SportBase
{
    #region 字段

    /// <summary>
    /// 运动标识
    /// </summary>
    internal const string SitUpCode = "sit-up";

    /// <summary>
    /// 运动名称
    /// </summary>
    internal const string SitUpLabel = "仰卧起坐";

    /// <summary>
    /// 仰卧起坐状态
    /// </summary>
    private byte _statePrev;

    /// <summary>
    /// 判定组件
    /// </summary>
    private readonly RuleCalculator _calculator;

    #endregion

    #region 构造

    /// <inheritdoc />
    /// 这是一个默认构造函数
    public SportSitUp(float? pointThreshold = null) : base(pointThreshold)
    {
        Key = SitUpCode;
        Name = SitUpLabel;
        TickMode = TickMode.Count;
        View = CameraViews.Side;
        Equipment = false;

        _calculator = new RuleCalculator(0.3f);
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

        var ruleLandOrStand = new CalcLogicAndRule
        {
            Name = Constants.StrRuleLandOrStand,
            Rules =
            [
                new CalcWholeRule(),
                new CalcLogicOrRule
                {
                    Name = $"{Constants.StrKeyAnkle}任一块并拢",
                    Rules =
                    [
                        new CalcHorizontalRule
                        {
                            Name = $"{Constants.StrKeyLeftAnkle}{Constants.StrKeyRightAnkle}并拢",
                            LeftKey = Constants.StrKeyRightHip,
                            RightKey = Constants.StrKeyRightAnkle
                        },
                        new CalcHorizontalRule
                        {
                            Name = $"{Constants.StrKeyLeftKnee}{Constants.StrKeyRightKnee}并拢",
                            LeftKey = Constants.StrKeyLeftHip,
                            RightKey = Constants.StrKeyLeftAnkle
                        },
                    ]
                },
                new CalcLogicOrRule
                {
                    Name = $"{Constants.StrRuleStand}或{Constants.StrRuleLand}",
                    Rules =
                    [
                        new CalcAngleRule
                        {
                            AngleKey = Constants.StrKeyLeftKnee,
                            SecondKey = Constants.StrKeyLeftHip,
                            ThirdKey = Constants.StrKeyLeftAnkle,
                            Angle = 90f,
                            Offset = 20f
                        },
                        new CalcAngleRule
                        {
                            AngleKey = Constants.StrKeyRightKnee,
                            SecondKey = Constants.StrKeyRightHip,
                            ThirdKey = Constants.StrKeyRightAnkle,
                            Angle = 90f,
                            Offset = 20f
                        }
                    ]
                }
            ]
        };
        Rules.AddOrSet(Constants.StrRuleLandOrStand, ruleLandOrStand);

        var ruleStand = new CalcLogicOrRule
        {
            Name = "躺地休息",
            Rules =
            [
                new CalcHorizontalRule
                {
                    Name = $"{Constants.StrKeyLeftKnee}{Constants.StrKeyLeftShoulder}{Constants.StrKeyRightWrist}躺地平视",
                    CenterKey = Constants.StrKeyLeftHip,
                    LeftKey = Constants.StrKeyLeftShoulder ,
                    RightKey = Constants.StrKeyLeftAnkle,
                },
                new CalcHorizontalRule
                {
                    Name = $"{Constants.StrKeyRightKnee}{Constants.StrKeyRightShoulder}{Constants.StrKeyLeftWrist}在{Constants.StrKeyCenter}左右",
                    CenterKey = Constants.StrKeyRightHip,
                    LeftKey = Constants.StrKeyRightShoulder ,
                    RightKey = Constants.StrKeyRightAnkle,
                }
            ]
        };
        Rules.AddOrSet(Constants.StrRuleStand, ruleStand);

        var ruleCounting = new CalcLogicOrRule
        {
            Name = $"{Constants.StrKeyShoulder}{Constants.StrKeyHip}{Constants.StrKeyKnee}夹角",
            Rules =
            [
                new CalcAngleRule
                {
                    Name = $"{Constants.StrKeyLeft}{Constants.StrKeyShoulder}{Constants.StrKeyHip}{Constants.StrKeyKnee}夹角",
                    AngleKey = Constants.StrKeyLeftHip,
                    SecondKey = Constants.StrKeyLeftShoulder ,
                    ThirdKey = Constants.StrKeyLeftKnee,
                    Angle = 35f,
                    Offset = 15f
                },
                new CalcAngleRule
                {
                    Name = $"{Constants.StrKeyRight}{Constants.StrKeyShoulder}{Constants.StrKeyHip}{Constants.StrKeyKnee}夹角",
                    AngleKey = Constants.StrKeyRightHip,
                    SecondKey = Constants.StrKeyRightShoulder,
                    ThirdKey = Constants.StrKeyRightKnee,
                    Angle = 35f,
                    Offset = 15f
                },
            ]
        };
        Rules.AddOrSet(Constants.StrRuleCounting, ruleCounting);
    }

    /// <inheritdoc />
    public override void Pushing(Human? human)
    {
        if (IsCounting == false) return;
        if (Equals(human, null)) return;

        var resultLand = _calculator.Calculating(human, Rules[Constants.StrRuleLandOrStand]);
        if (resultLand == false) return;

        if (_statePrev != 1)
        {
            var resultStand = _calculator.Calculating(human, Rules[Constants.StrRuleStand]);
            if (resultStand)
            {
                _statePrev = 1;
                return;
            }
        }

        if (_statePrev == 1)
        {
            var resultCount = _calculator.Calculating(human, Rules[Constants.StrRuleCounting]);
            if (resultCount)
            {
                _statePrev = 2;
                CountTimes();
                EmitTick(1);
                return;
            }
        }
    }

    /// <inheritdoc />
    public override void Pushing(Human? human, IEnumerable<BoundingBox> thingBoxes) => Pushing(human);

    #endregion
}
