using Zalvevan.AiSports.Postures.Things;

namespace Zalvevan.AiSports.Postures.Tests;

[Collection("licensed")]
public class RuleParserTests
{
    [Fact]
    public void Parse_NestedAndOrNot_EvaluatesLikeTheRules()
    {
        // "type" picks the rule class; the other properties use Pascal case.
        var json = """
        { "type": "and", "Name": "standing, arms down", "Rules": [
            { "type": "stand", "Name": "stand" },
            { "type": "not", "Name": "not lying", "Rule": { "type": "lie", "Name": "lie" } },
            { "type": "or", "Name": "an arm straight", "Rules": [
                { "type": "angle", "Name": "left", "AngleKey": "left_elbow", "SecondKey": "left_shoulder", "ThirdKey": "left_wrist", "Angle": 180, "Offset": 10 },
                { "type": "vertical", "Name": "right", "UpperKey": "right_shoulder", "LowerKey": "right_wrist" } ] } ] }
        """;
        var rule = Assert.IsType<CalcLogicAndRule>(CalcRuleParser.Parse(json));
        Assert.Equal(["stand", "not", "or"], rule.Rules.Select(r => r.Calc));
        Assert.IsType<CalcLieRule>(((CalcLogicNotRule)rule.Rules[1]).Rule);
        Assert.Equal(180f, ((CalcAngleRule)((CalcLogicOrRule)rule.Rules[2]).Rules[0]).Angle);

        var calculator = PostureCalculate.CreateCalculator();
        Assert.True(calculator.Calculating(Poses.Standing(), rule));
        // Lying fails both the stand rule and the negated lie rule.
        Assert.False(calculator.Calculating(Poses.Lying(), rule));
    }

    [Theory]
    [InlineData("camera_view", typeof(CalcCameraViewRule))]
    [InlineData("whole", typeof(CalcWholeRule))]
    [InlineData("horizontal", typeof(CalcHorizontalRule))]
    [InlineData("collide", typeof(CalcCollideRule))]
    [InlineData("position", typeof(CalcPositionRule))]
    public void Parses_ReadsEveryListedType(string type, Type expected)
    {
        // With $$ single braces stay literal and {{type}} is interpolated.
        var rules = CalcRuleParser.Parses($$"""[ { "type": "{{type}}", "Name": "n" } ]""");
        Assert.IsType(expected, Assert.Single(rules));
    }

    [Fact]
    public void Parse_UnknownOrMissingType_Throws()
    {
        Assert.Throws<NotSupportedException>(() => CalcRuleParser.Parse("""{ "type": "circle", "Name": "n" }"""));
        // A missing type throws Exception itself, not a subclass; an unknown type throws
        // NotSupportedException.
        var error = Assert.ThrowsAny<Exception>(() => CalcRuleParser.Parse("""{ "Name": "n" }"""));
        Assert.IsType<Exception>(error);
    }
}
