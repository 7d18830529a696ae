using SixLabors.ImageSharp;
using Zalvevan.AiSports.Inferences.Implement;
using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures.Sports;

namespace Zalvevan.AiSports.Postures.Tests;

[Collection("licensed")]
public class SportTests
{
    private static SportBase Started(string key, Action<SportBase> setup = null)
    {
        var sport = SportBase.Create(key);
        setup?.Invoke(sport);
        sport.Start();
        return sport;
    }

    private static int Feed(SportBase sport, params Human[] frames)
    {
        var ticks = 0;
        sport.OnTicked += (_, _) => ticks++;
        foreach (var frame in frames)
            sport.Pushing(frame);
        return ticks;
    }

    private static BoundingBox Box(string key, float x, float y, float width, float height) => new()
    {
        X = x, Y = y, Width = width, Height = height,
        Label = new ThingLabel { Key = key, Name = key },
        MaskLayer = new MaskLayer(new PointF(x, y), new PointF(x + width, y), new PointF(x + width, y + height), new PointF(x, y + height))
    };

    [Fact]
    public void Registry_ListsAndCreatesTheTwelveSports()
    {
        var sports = SportBase.GetSports();
        Assert.Equal(["rope-skipping", "jumping-jack", "push-up", "sit-up", "pull-up", "squat", "squat-horse", "sit-forward-bend",
            "slap-basketball", "standing-long-jump", "short-running", "throw-medicine-ball"], sports.Select(s => s.Key));
        Assert.Equal("跳绳", sports[0].Name);
        Assert.All(sports, s => Assert.Equal(s.Key, SportBase.Create(s.Key.ToUpperInvariant()).Key));
        Assert.IsType<SportThrowMedicineBall>(SportBase.Create("throw-medicine-ball"));
        Assert.Throws<KeyNotFoundException>(() => SportBase.Create("swimming"));
    }

    [Fact]
    public void RopeSkipping_CountsEachLanding()
    {
        var skipping = Poses.Standing().With("left_wrist", 330, 240).With("right_wrist", 150, 240);
        var sport = Started("rope-skipping");
        var hops = new[] { 0, -40, 0, -40, 0, -40, 0, -40 };
        Assert.Equal(2, Feed(sport, hops.Select(dy => skipping.Shift(0, dy)).ToArray()));
        Assert.Equal(2, sport.Counts);
        var oneArm = Poses.Standing().With("left_wrist", 330, 240);
        Assert.Equal(2, Feed(Started("rope-skipping"), hops.Select(dy => oneArm.Shift(0, dy)).ToArray()));
        Assert.Equal(0, Feed(Started("rope-skipping"), hops.Select(dy => Poses.Standing().Shift(0, dy)).ToArray()));
    }

    [Fact]
    public void JumpingJack_CountsEachCycleOfItsSamples()
    {
        var sport = Started("jumping-jack");
        var (start, open) = (sport.Samples["HandsUp"], sport.Samples["HandsDown"]);
        Feed(sport, start, open, open, start, open);
        Assert.Equal(2, sport.Counts);
    }

    [Fact]
    public void PushUp_CountsBentThenStraightArms()
    {
        var down = Poses.Of(("left_shoulder", 100, 300), ("left_elbow", 149, 334), ("left_wrist", 139, 393),
            ("left_hip", 250, 300), ("left_knee", 350, 300), ("left_ankle", 450, 300));
        var up = Poses.Of(("left_shoulder", 100, 250), ("left_elbow", 100, 300), ("left_wrist", 100, 350),
            ("left_hip", 250, 290), ("left_knee", 350, 310), ("left_ankle", 450, 330));
        var sport = Started("push-up");
        Feed(sport, down, up, up, down, up);
        Assert.Equal(2, sport.Counts);
    }

    [Fact]
    public void SitUp_CountsLyingThenSittingUp()
    {
        var lying = Poses.Side(("nose", 60, 395), ("shoulder", 100, 400), ("hip", 250, 400), ("knee", 325, 325), ("ankle", 400, 400));
        var sitting = lying.With("left_shoulder", 276, 252).With("right_shoulder", 276, 252).With("nose", 280, 210);
        var sport = Started("sit-up");
        Feed(sport, sitting, lying, sitting, sitting, lying, sitting);
        Assert.Equal(2, sport.Counts);
    }

    [Fact]
    public void PullUp_CountsTopStartThenEnd()
    {
        var sport = Started("pull-up");
        var (top, end) = (sport.Samples["TopStart"], sport.Samples["End"]);
        Feed(sport, Poses.Standing(), top, end, end, end, top, end);
        Assert.Equal(2, sport.Counts);

        var rightHandUnderNose = Poses.Standing().With("left_wrist", 295, 90);
        Assert.True(PostureCalculate.CreateCalculator().Calculating(rightHandUnderNose, sport.Rules["TopStart"]));
    }

    [Fact]
    public void Squat_CountsStandingThenSquattingWithArmsForward()
    {
        var squat = Poses.Side(("nose", 260, 200), ("shoulder", 240, 250), ("elbow", 300, 250), ("wrist", 360, 250),
            ("hip", 240, 400), ("knee", 338, 383), ("ankle", 300, 480));
        var sport = Started("squat");
        Feed(sport, squat, Poses.Standing(), squat, squat, Poses.Standing(), squat);
        Assert.Equal(2, sport.Counts);
        sport.Reset();
        Assert.Equal(0, sport.Counts);
        sport.Stop();
        Assert.False(sport.IsCounting);
    }

    [Theory]
    [InlineData("squat", "squat")]
    [InlineData("squat-horse", "horse-stance")]
    public void SquatAndSquatHorse_ThresholdSetLaterJudgesTheArms(string key, string rule)
    {
        var armsRaised20 = Poses.Side(("nose", 260, 170), ("shoulder", 240, 220), ("elbow", 296.4f, 199.5f), ("wrist", 352.8f, 179f),
            ("hip", 240, 350), ("knee", 320, 350), ("ankle", 320, 430));
        var sport = SportBase.Create(key);
        var calculator = PostureCalculate.CreateCalculator();
        Assert.True(calculator.Calculating(armsRaised20, sport.Rules[rule]));
        ((dynamic)sport).Threshold = 10f;
        Assert.False(calculator.Calculating(armsRaised20, sport.Rules[rule]));
    }

    [Fact]
    public void SquatHorse_TimesWhileTheStanceHolds()
    {
        var horse = Poses.Side(("nose", 260, 170), ("shoulder", 240, 220), ("elbow", 300, 220), ("wrist", 360, 220),
            ("hip", 240, 350), ("knee", 320, 350), ("ankle", 320, 430));
        var sport = Started("squat-horse");
        sport.Pushing(horse);
        Thread.Sleep(1100);
        sport.Pushing(horse);
        Assert.InRange(sport.Times, 1, 2);
        sport.Pushing(Poses.Standing());
        var held = sport.Times;
        Thread.Sleep(1100);
        sport.Pushing(Poses.Standing());
        Assert.Equal(held, sport.Times);
        Assert.Equal($"00:0{held}", sport.GetFormatTimes());
        sport.Pushing(horse);
        Thread.Sleep(1100);
        sport.Stop();
        Assert.InRange(sport.Times, held + 1, held + 2);
    }

    [Fact]
    public void SitForwardBend_MeasuresTheReachHeldForThreeSeconds()
    {
        var reach = Poses.Side(("nose", 250, 290), ("shoulder", 235, 315), ("elbow", 290, 337), ("wrist", 345, 359),
            ("hip", 150, 400), ("knee", 250, 400), ("ankle", 350, 400));
        var scale = Box("scale", 300, 340, 200, 40);
        var sport = Started("sit-forward-bend", s => s.MeasureApparatus = new ApparatusSitMeasure("sit-measure", scale, Box("baffle", 340, 300, 20, 100), 50));
        var overBaffleOnly = Started("sit-forward-bend", s => s.MeasureApparatus = new ApparatusSitMeasure("sit-measure", Box("scale", 300, 365, 200, 40), Box("baffle", 340, 300, 20, 100), 50));
        sport.Pushing(reach);
        overBaffleOnly.Pushing(reach);
        Thread.Sleep(3100);
        Assert.Equal(1, Feed(sport, reach));
        Assert.Equal(112, sport.Counts);
        Assert.Equal(" 11.2 cm", sport.GetFormatCounts());
        Assert.Equal(1, Feed(overBaffleOnly, reach));
    }

    [Fact]
    public void SlapBasketball_CountsOncePerBounce()
    {
        var sport = Started("slap-basketball");
        var counts = new[] { 300, 300, 400, 500, 400, 300 }.Select(y =>
        {
            var hand = Poses.Of(("left_wrist", 280, 300), ("right_wrist", 100, 500));
            sport.Pushing(hand, [new BoundingBox { X = 250, Y = y, Width = 60, Height = 60, Label = new ThingLabel { Name = "basketball" } }]);
            return sport.Counts;
        });
        Assert.Equal([1, 1, 1, 1, 1, 2], counts);
        Assert.Throws<NotImplementedException>(() => sport.Pushing(Poses.Standing()));

        var onPerson = Started("slap-basketball");
        onPerson.Pushing(Poses.Of(("left_wrist", 280, 300), ("right_wrist", 100, 500)), [Box("person", 250, 300, 60, 60), Box("basketball", 400, 560, 60, 60)]);
        Assert.Equal(0, onPerson.Counts);

        var lifted = Started("slap-basketball");
        foreach (var y in new[] { 300, 200, 300 })
            lifted.Pushing(Poses.Of(("left_wrist", 280, 300), ("right_wrist", 100, 500)), [Box("basketball", 250, y, 60, 60)]);
        Assert.Equal(1, lifted.Counts);
    }

    [Fact]
    public void StandingLongJump_MeasuresFromTheTakeOffLine()
    {
        var sport = Started("standing-long-jump", s => s.MeasureApparatus = new ApparatusLongJumpDelineation("long-jump-delineation",
            Box("takeoff-area", 0, 400, 100, 100), Box("landing-mat", 120, 400, 300, 100), 300));
        var ticks = Feed(sport, Poses.Of(("left_ankle", 50, 450), ("right_ankle", 60, 450)), Poses.Of(("left_ankle", 300, 450), ("right_ankle", 320, 450)));
        Assert.Equal(2, ticks);
        Assert.Equal(200, sport.Counts);
        Assert.Equal("2 米", sport.GetFormatCounts());
    }

    [Fact]
    public void ShortRunning_TimesFromLeavingTheStartZone()
    {
        var sport = Started("short-running", s => s.MeasureApparatus = new ApparatusRectangle("side-line", Box("start", 0, 400, 100, 100), 100));
        sport.Pushing(Poses.Of(("left_ankle", 50, 450), ("right_ankle", 60, 450)));
        Thread.Sleep(150);
        Assert.Equal(1, Feed(sport, Poses.Of(("left_ankle", 300, 450), ("right_ankle", 320, 450))));
        Assert.False(sport.IsCounting);
        Assert.InRange(sport.Times, 150, 999);
        Assert.Equal($"0 秒 {sport.Times} 毫秒", sport.GetFormatTimes());
        Assert.Throws<NotImplementedException>(() => sport.Pushing(Poses.Standing(), []));
    }

    [Fact]
    public void ThrowMedicineBall_MeasuresTheLandedBallAndStops()
    {
        var sport = Started("throw-medicine-ball", s => s.MeasureApparatus = new ApparatusRectangle("throw-area", Box("area", 100, 250, 500, 100), 1000));
        sport.Pushing(Poses.Standing(), [Box("ball", 90, 300, 20, 20)]);
        Assert.True(sport.IsCounting);
        sport.Pushing(Poses.Standing(), [Box("person", 0, 0, 50, 50), Box("medicine-ball", 350, 300, 20, 20)]);
        Assert.False(sport.IsCounting);
        Assert.Equal(500, sport.Counts);
        Assert.Equal("5 米", sport.GetFormatCounts());
    }

    [Theory]
    [InlineData("sit-forward-bend")]
    [InlineData("standing-long-jump")]
    [InlineData("short-running")]
    [InlineData("throw-medicine-ball")]
    public void MeasuringSports_RefuseAMissingWrongOrUncalibratedApparatus(string key)
    {
        var sport = Started(key);
        var key0 = sport.MeasureApparatusKey;
        Action Push = sport is SportShortRunning ? () => sport.Pushing(Poses.Standing()) : () => sport.Pushing(Poses.Standing(), [Box("ball", 0, 0, 10, 10)]);
        Assert.Equal("请先设置辅助测量装置", Assert.Throws<Exception>(Push).Message);
        sport.MeasureApparatus = new ApparatusRectangle("other", Box("area", 0, 0, 100, 100), 100);
        Assert.Equal("辅助测量装置类型错误", Assert.Throws<Exception>(Push).Message);
        sport.MeasureApparatus = new ApparatusRectangle(key0, Box("area", 0, 0, 100, 100), 0);
        Assert.Equal("辅助测量设备未校准", Assert.Throws<Exception>(Push).Message);
    }
}
