using System.Drawing;
using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures;
using Zalvevan.AiSports.Postures.Sports;
using Zalvevan.AiSports.Postures.Things;

// 1. A rule written in JSON
var rule = (CalcAngleRule)CalcRuleParser.Parse(
    """{ "type": "angle", "Name": "left elbow bent", "AngleKey": "left_elbow", "SecondKey": "left_shoulder", "ThirdKey": "left_wrist", "Angle": 90, "Offset": 15 }""");
Console.WriteLine($"rule: {rule.Calc} '{rule.Name}' at {rule.AngleKey}, {rule.Angle}±{rule.Offset}");

// 2. Record three poses and count them
var file = Path.Combine(Path.GetTempPath(), $"poses-{Guid.NewGuid():N}.db");
using (var recorder = new PoseRcorder(file))
{
    for (var i = 0; i < 3; i++)
    {
        recorder.Pushing(new Human([
            new Keypoint { Name = Keypoint.LeftShoulder, X = 100, Y = 100 + i * 10, Score = 0.9f },
            new Keypoint { Name = Keypoint.LeftElbow, X = 100, Y = 150 + i * 10, Score = 0.9f }
        ]) { Width = 480, Height = 640 });
        Thread.Sleep(40); // frames arrive over time; each record is keyed by its millisecond
    }
    Console.WriteLine($"recorded poses: {recorder.Counts()}");
}
File.Delete(file);

// 3. Geometry
Console.WriteLine($"angle at (0,0) between (1,0) and (0,1): {PostureUtility.Angle(new PointF(0, 0), new PointF(1, 0), new PointF(0, 1))}");

// 4. The sports stand behind the vendor's licence check
try
{
    Console.WriteLine($"sports: {SportBase.GetSports().Count}");
}
catch (TypeInitializationException error)
{
    Console.WriteLine($"sports refused: {error.InnerException?.Message}");
}
