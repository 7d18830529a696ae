using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures.Abstractions;
using Zalvevan.AiSports.Postures.Things;

namespace Zalvevan.AiSports.Postures.Tests;

[Collection("licensed")]
public class RuleTests
{
    private readonly ICalculator _calculator = PostureCalculate.CreateCalculator();

    private bool Check(Human human, CalcBaseRule rule) => _calculator.Calculating(human, rule);

    [Fact]
    public void Angle_MatchesTheJointAngle()
    {
        // The angle is at the elbow between shoulder and wrist, 180 ± 10; the moved wrist (360,
        // 220) bends it to about 98 degrees.
        var rule = new CalcAngleRule { AngleKey = "left_elbow", SecondKey = "left_shoulder", ThirdKey = "left_wrist", Angle = 180, Offset = 10 };
        Assert.True(Check(Poses.Standing(), rule));
        Assert.False(Check(Poses.Standing().With("left_wrist", 360, 220), rule));
    }

    [Theory]
    [InlineData("front", 280, 200, 240)]
    [InlineData("back", 200, 280, 240)]
    [InlineData("right", 240, 240, 275)]
    [InlineData("left", 240, 240, 205)]
    public void CameraView_ClassifiesFromNoseAndShoulders(string view, float leftShoulderX, float rightShoulderX, float noseX)
    {
        var human = Poses.Standing().With("left_shoulder", leftShoulderX, 150).With("right_shoulder", rightShoulderX, 150).With("nose", noseX, 100);
        Assert.True(Check(human, new CalcCameraViewRule { Position = view }));
        var other = view == "front" ? "back" : "front";
        Assert.False(Check(human, new CalcCameraViewRule { Position = other }));
        // A faint shoulder alone makes the view check fail.
        human.Keypoints.First(k => k.Name == "right_shoulder").Score = 0.1f;
        Assert.False(Check(human, new CalcCameraViewRule { Position = view }));
    }

    [Theory]
    [InlineData("left", 200, "right")]
    [InlineData("right", 280, "left")]
    public void CameraView_SideViewNamesTheSeenSide_WholeNeedsOnlyThatSide(string view, float noseX, string hidden)
    {
        Human SideOn(string faint)
        {
            // The faint side's shoulder keeps 0.9, since the view check needs both shoulders
            // scored.
            var human = Poses.Side(("nose", noseX, 100), ("shoulder", 240, 150), ("hip", 240, 300), ("knee", 240, 400), ("ankle", 240, 500));
            human.Keypoints.Where(k => k.Name.StartsWith(faint) && k.Name != faint + "_shoulder").ToList().ForEach(k => k.Score = 0.2f);
            return human;
        }
        Assert.True(Check(SideOn(hidden), new CalcCameraViewRule { Position = view }));
        Assert.False(Check(SideOn(hidden), new CalcCameraViewRule { Position = hidden }));
        // Whole needs only the seen side, so it fails once that side is the faint one.
        Assert.True(Check(SideOn(hidden), new CalcWholeRule()));
        Assert.False(Check(SideOn(view), new CalcWholeRule()));
    }

    [Fact]
    public void Whole_NeedsEveryPointInFrameAndScoredUnlessRelaxed()
    {
        Assert.True(Check(Poses.Standing(), new CalcWholeRule()));
        // Y 700 lies outside the 640-high frame.
        Assert.False(Check(Poses.Standing().With("left_ankle", 265, 700), new CalcWholeRule()));

        var faint = Poses.Standing();
        faint.Keypoints.First(k => k.Name == "left_ear").Score = 0.1f;
        Assert.False(Check(faint, new CalcWholeRule()));
        Assert.True(Check(faint, new CalcWholeRule { Relaxed = true }));

        // A range 400 high cuts off the ankles at Y 500.
        var range = new FlatRange { Left = 0, Top = 0, Width = 480, Height = 400 };
        Assert.False(Check(Poses.Standing(), new CalcWholeRule { Range = range }));
    }

    [Fact]
    public void Horizontal_WithAndWithoutCenterKey_LeavesThePoseAsItWas()
    {
        var standing = Poses.Standing();
        var count = standing.Keypoints.Count;
        Assert.True(Check(standing, new CalcHorizontalRule { LeftKey = "left_shoulder", RightKey = "right_shoulder" }));
        Assert.False(Check(standing, new CalcHorizontalRule { LeftKey = "left_shoulder", RightKey = "left_hip" }));
        // The rule must not add keypoints to the pose it checks.
        Assert.Equal(count, standing.Keypoints.Count);

        var lying = Poses.Lying();
        Assert.True(Check(lying, new CalcHorizontalRule { LeftKey = "left_shoulder", CenterKey = "left_hip", RightKey = "left_knee" }));
        // Lying keeps shoulder, hip and knee on Y 400; lifting the hip to 300 breaks the line.
        Assert.False(Check(lying.With("left_hip", 250, 300), new CalcHorizontalRule { LeftKey = "left_shoulder", CenterKey = "left_hip", RightKey = "left_knee" }));
    }

    [Fact]
    public void Vertical_WithAndWithoutCenterKey_LeavesThePoseAsItWas()
    {
        var standing = Poses.Standing();
        var count = standing.Keypoints.Count;
        // Knee (265, 400) and ankle (265, 500) share X; the shoulders lie side by side instead.
        Assert.True(Check(standing, new CalcVerticalRule { UpperKey = "left_knee", LowerKey = "left_ankle" }));
        Assert.False(Check(standing, new CalcVerticalRule { UpperKey = "left_shoulder", LowerKey = "right_shoulder" }));
        Assert.Equal(count, standing.Keypoints.Count);

        Assert.True(Check(standing, new CalcVerticalRule { UpperKey = "left_hip", CenterKey = "left_knee", LowerKey = "left_ankle" }));
        Assert.False(Check(Poses.Lying(), new CalcVerticalRule { UpperKey = "left_hip", CenterKey = "left_knee", LowerKey = "left_ankle" }));
    }

    [Fact]
    public void Lie_SeesEitherSideLying()
    {
        Assert.True(Check(Poses.Lying("left"), new CalcLieRule()));
        Assert.True(Check(Poses.Lying("right"), new CalcLieRule()));
        Assert.False(Check(Poses.Standing(), new CalcLieRule()));
    }

    [Fact]
    public void Stand_NeedsLowerLegAndFootVertical()
    {
        Assert.True(Check(Poses.Standing(), new CalcStandRule()));
        // The knees move forward from the ankles, so the shins are no longer vertical.
        var sitting = Poses.Standing().With("left_knee", 340, 380).With("right_knee", 290, 380);
        Assert.False(Check(sitting, new CalcStandRule()));
        Assert.False(Check(Poses.Lying(), new CalcStandRule()));
    }

    [Fact]
    public void Collide_FixedPointOrFirstPoint_WithAndWithoutScope()
    {
        var standing = Poses.Standing();
        // left_wrist (295, 290) is about 11.2 from (300, 280): inside 20, outside 2.
        Assert.True(Check(standing, new CalcCollideRule { CollideX = 300, CollideY = 280, Points = ["left_wrist"], Scope = 20 }));
        Assert.False(Check(standing, new CalcCollideRule { CollideX = 300, CollideY = 280, Points = ["left_wrist"], Scope = 2 }));

        var clapping = standing.With("left_wrist", 245, 200).With("right_wrist", 235, 205);
        // Without CollideX the first point is the target: the wrists here are about 11.2 apart, in
        // Standing 110.
        Assert.True(Check(clapping, new CalcCollideRule { Points = ["left_wrist", "right_wrist"] }));
        Assert.False(Check(standing, new CalcCollideRule { Points = ["left_wrist", "right_wrist"] }));
    }

    [Theory]
    [InlineData("above", "nose", "left_hip")]
    [InlineData("below", "left_ankle", "left_hip")]
    [InlineData("left", "right_shoulder", "left_shoulder")]
    [InlineData("right", "left_shoulder", "right_shoulder")]
    public void Position_ComparesTwoKeypoints(string position, string positionKey, string referenceKey)
    {
        var standing = Poses.Standing();
        Assert.True(Check(standing, new CalcPositionRule { Position = position, PositionKey = positionKey, ReferenceKey = referenceKey }));
        Assert.False(Check(standing, new CalcPositionRule { Position = position, PositionKey = referenceKey, ReferenceKey = positionKey }));
    }

    [Fact]
    public void Logic_AndOrNot_NestRules()
    {
        var standing = Poses.Standing();
        CalcBaseRule yes = new CalcStandRule();
        CalcBaseRule no = new CalcLieRule();
        Assert.True(Check(standing, new CalcLogicAndRule { Rules = [yes, new CalcLogicNotRule { Rule = no }] }));
        Assert.False(Check(standing, new CalcLogicAndRule { Rules = [yes, no] }));
        Assert.True(Check(standing, new CalcLogicOrRule { Rules = [no, yes] }));
        Assert.False(Check(standing, new CalcLogicNotRule { Rule = yes }));
        Assert.True(_calculator.CalculatingAnd(standing, [yes, new CalcWholeRule()]));
        Assert.False(_calculator.CalculatingAnd(standing, [yes, no]));
        Assert.True(_calculator.CalculatingOr(standing, [no, yes]));
        Assert.False(_calculator.CalculatingOr(standing, [no, no]));
    }

    [Fact]
    public void Errors_InvalidRulesThrow_MissingKeypointsAreFalse()
    {
        var standing = Poses.Standing();
        // A rule without AngleKey throws; only an unknown keypoint name gives false.
        Assert.Throws<NullReferenceException>(() => Check(standing, new CalcAngleRule { SecondKey = "a", ThirdKey = "b" }));
        Assert.Throws<Exception>(() => Check(standing, new CalcPositionRule { Position = "center", PositionKey = "nose", ReferenceKey = "left_hip" }));
        Assert.Throws<IndexOutOfRangeException>(() => new CalcCameraViewRule { Position = "side" }.Validate());
        // An and-rule with one inner rule is refused.
        Assert.Throws<Exception>(() => Check(standing, new CalcLogicAndRule { Rules = [new CalcLieRule()] }));
        // An empty rule list gives ArgumentNullException.
        Assert.Throws<ArgumentNullException>(() => _calculator.CalculatingOr(standing, []));
        Assert.Throws<ArgumentOutOfRangeException>(() => PostureCalculate.CreateCalculator(1.5f));

        Assert.False(Check(standing, new CalcAngleRule { AngleKey = "neck", SecondKey = "nose", ThirdKey = "left_hip" }));
        Assert.False(Check(Poses.Of(("nose", 10, 10), ("left_hip", 10, 90)), new CalcStandRule()));
        // Position left unset gives false, while an unknown value such as center throws.
        Assert.False(Check(Poses.Of(("nose", 240, 100), ("left_hip", 265, 300)), new CalcPositionRule { PositionKey = "nose", ReferenceKey = "left_hip" }));
    }
}
