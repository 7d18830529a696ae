using PostureRules;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures.Things;

namespace Zalvevan.AiSports.Postures.Tests;

[Collection("licensed")]
public class PoseToolTests
{
    /// <summary>
    /// First throws when the pose has no keypoint of that name.
    /// </summary>
    private static Keypoint Point(Human human, string name) => human.Keypoints.First(k => k.Name == name);

    [Fact]
    public void Rotator_MirrorsRotatesAndStandsUpright_WithoutChangingTheInput()
    {
        var rotator = PostureCalculate.CreateHumanRotator();
        var standing = Poses.Standing();

        var mirrored = rotator.Mirror(standing);
        // Mirroring maps x to 480 - x and swaps sides: left_shoulder at 280 becomes right_shoulder
        // at 200.
        Assert.Equal(480 - 280, Point(mirrored, "right_shoulder").X);
        Assert.Equal(480 - 200, Point(mirrored, "left_shoulder").X);

        var turned = rotator.Rotate(standing, 90);
        var box = standing.GetBodyRange();
        // Standing spans x 185..295 and y 90..540, so the centre is (240, 315) and the nose (240,
        // 100) turns to (25, 315).
        var (cx, cy) = (box.X + box.Width / 2, box.Y + box.Height / 2);
        Assert.Equal(cx + (100 - cy), Point(turned, "nose").X, 2);
        Assert.Equal(cy, Point(turned, "nose").Y, 2);
        Assert.Equal(Point(standing, "nose").X, Point(rotator.Rotate(standing, 0.5f), "nose").X);
        Assert.Equal(Point(standing, "nose").X, Point(rotator.Rotate(standing, 200), "nose").X);

        var upright = rotator.RotateToUpright(turned);
        var uprightBox = upright.GetBodyRange();
        // Precision 1 rounds both to one decimal, so a tenth of a pixel off still passes.
        Assert.Equal(uprightBox.X + uprightBox.Width / 2, Point(upright, "nose").X, 1);
        Assert.True(Point(upright, "nose").Y < Point(upright, "left_hip").Y);

        // Mirror, Rotate and RotateToUpright leave their input unchanged.
        Assert.Equal(280, Point(standing, "left_shoulder").X);
        Assert.Equal(100, Point(standing, "nose").Y);
    }

    [Fact]
    public void PointTracker_ReportsTroughsAndPeaks_IgnoresJitter()
    {
        // Axis 1 tracks Y; nose Y runs 100, 150, 200, 150, 100, 150.
        var tracker = PostureCalculate.CreatePointTracker("nose", 1);
        tracker.TrackRecorded = true;
        var tracked = new List<(float?, float)>();
        tracker.OnTracked = (previous, current) => tracked.Add((previous, current));
        var flags = new[] { 0, 50, 100, 50, 0, 50 }.Select(dy => tracker.Tracking(Poses.Standing().Shift(0, dy))).ToArray();
        // Each turn is reported one sample late: the turn at Y 200 as 1 on the fourth sample, the
        // turn at Y 100 as 2 on the sixth.
        Assert.Equal(new short[] { 0, 0, 0, 1, 0, 2 }, flags);
        Assert.Equal(3, tracker.Points.Count);
        // Each OnTracked call pairs a recorded point with the one before it.
        Assert.Equal([(tracker.Points[0], tracker.Points[1]), (tracker.Points[1], tracker.Points[2])], tracked);

        tracker.Reset();
        Assert.Empty(tracker.Points);
        // Steps of 5 px give no turn at all, unlike the 50 px steps above.
        flags = new[] { 0, 5, 10, 5, 0, 5 }.Select(dy => tracker.Tracking(Poses.Standing().Shift(0, dy))).ToArray();
        Assert.All(flags, flag => Assert.Equal(0, flag));

        var sideways = PostureCalculate.CreatePointTracker("nose", 0);
        flags = new[] { 0, 50, 100, 50, 0, 50 }.Select(dx => sideways.Tracking(Poses.Standing().Shift(dx, 0))).ToArray();
        // Along X the same turns give the opposite codes: 2 at the highest value, 1 at the lowest.
        Assert.Equal(new short[] { 0, 0, 0, 2, 0, 1 }, flags);
        Assert.Throws<ArgumentOutOfRangeException>(() => PostureCalculate.CreatePointTracker("nose", 2));
    }

    [Fact]
    public void Comparer_ScoresPartsAndSides()
    {
        var comparer = PostureCalculate.CreatePoseComparer();
        var standing = Poses.Standing();

        var same = comparer.Comparing(standing, standing);
        Assert.Equal(1, same.Score);
        Assert.Equal(["posture", "left_shoulder", "body", "right_shoulder", "left_hand", "right_hand", "left_leg", "right_leg"], same.Parts.Select(p => p.Key));
        Assert.All(same.Parts, part => Assert.Equal(1, part.Score));

        // Only the left arm moves, so only left_hand should drop while the whole stays similar at
        // 0.8.
        var armRaised = standing.With("left_elbow", 330, 120).With("left_wrist", 370, 90);
        var changed = comparer.Comparing(standing, armRaised);
        Assert.True(changed.Parts.First(p => p.Key == "left_hand").Score < 0.8f);
        Assert.Equal(1, changed.Parts.First(p => p.Key == "right_hand").Score);
        Assert.True(comparer.IsSimilar(standing, armRaised, 0.8f));
        Assert.False(comparer.IsSimilar(standing, armRaised, 0.95f));

        // A side view keeps posture and that side's parts only, so the right view ignores the
        // raised left arm and scores 1.
        var left = comparer.Comparing(standing, armRaised, CameraViews.Left);
        Assert.Equal(["posture", "left_shoulder", "left_hand", "left_leg"], left.Parts.Select(p => p.Key));
        var right = comparer.Comparing(standing, armRaised, CameraViews.Right);
        Assert.Equal(["posture", "right_shoulder", "right_hand", "right_leg"], right.Parts.Select(p => p.Key));
        Assert.Equal(1, right.Score);
        // Front is refused here, while Left and Right are taken.
        Assert.Throws<ArgumentException>(() => comparer.Comparing(standing, armRaised, CameraViews.Front));
    }

    [Fact]
    public void Renderer_DrawsBothImagesAndTheScores()
    {
        var standardFile = Path.Combine(Path.GetTempPath(), $"standard-{Guid.NewGuid():N}.png");
        var sampleFile = Path.Combine(Path.GetTempPath(), $"sample-{Guid.NewGuid():N}.png");
        using (var red = new Image<Rgba32>(480, 640, new Rgba32(255, 0, 0)))
            red.SaveAsPng(standardFile);
        using (var blue = new Image<Rgba32>(480, 640, new Rgba32(0, 0, 255)))
            blue.SaveAsPng(sampleFile);
        var standing = Poses.Standing();
        var result = PostureCalculate.CreatePoseComparer().Comparing(standing, standing, CameraViews.Left);
        var renderer = PostureCalculate.CreateSimilarityRenderer();

        using var stream = renderer.Drawing(standardFile, standing, sampleFile, standing, result);
        using var picture = Image.Load<Rgba32>(stream);
        // 960 is the two 480-wide images side by side; the rows below 640 hold the score text.
        Assert.Equal(960, picture.Width);
        // The last black text row must sit above the bottom row, or the last part's line was
        // clipped.
        var lastTextRow = Enumerable.Range(640, picture.Height - 640).Last(y => Enumerable.Range(0, 480).Any(x => picture[x, y] == new Rgba32(0, 0, 0)));
        Assert.True(lastTextRow < picture.Height - 1, "the last part's line is cut off");
        // Standard image on the left (red), sample from x 480 (blue).
        Assert.Equal(new Rgba32(255, 0, 0), picture[10, 10]);
        Assert.Equal(new Rgba32(0, 0, 255), picture[490, 10]);

        Assert.Throws<FileNotFoundException>(() => renderer.Drawing(standardFile + ".gone", standing, sampleFile, standing, result));
        // An empty path gives ArgumentNullException, not FileNotFoundException.
        Assert.Throws<ArgumentNullException>(() => renderer.Drawing("", standing, sampleFile, standing, result));
        File.Delete(standardFile);
        File.Delete(sampleFile);
    }

    [Fact]
    public void Recorder_StoresCountsAndReplaysInOrder()
    {
        var file = Path.Combine(Path.GetTempPath(), $"poses-{Guid.NewGuid():N}.db");
        using (var recorder = new PoseRcorder(file))
        {
            // An empty store replays nothing and returns false.
            Assert.False(recorder.Replay(CancellationToken.None, (_, _, _) => { }));
            for (var i = 0; i < 3; i++)
            {
                recorder.Pushing(Poses.Standing().Shift(i * 10, 0));
                // Pushes are kept apart in time; replay below must give them back in push order
                // (nose X 240, 250, 260).
                Thread.Sleep(5);
            }
            Assert.Equal(3, recorder.Counts());

            var played = new List<(float X, int Index, int Total)>();
            using var done = new ManualResetEventSlim();
            // Replay returns before playback ends, so the test waits on the event; index runs from
            // 1 and equals total on the last pose.
            Assert.True(recorder.Replay(CancellationToken.None, (pose, index, total) =>
            {
                played.Add((pose.Keypoints.First(k => k.Name == "nose").X, index, total));
                if (index == total) done.Set();
            }, 1));
            Assert.True(done.Wait(5000));
            Assert.Equal([(240f, 1, 3), (250f, 2, 3), (260f, 3, 3)], played);
            // A pose with no keypoints is refused.
            Assert.Throws<ArgumentNullException>(() => recorder.Pushing(new Human()));
        }
        File.Delete(file);
        // A missing folder is not created.
        Assert.Throws<DirectoryNotFoundException>(() => new PoseRcorder(Path.Combine(Path.GetTempPath(), "no-such-folder", "poses.db")));
    }

    [Fact]
    public void Utility_AnglesBoxesCentresAndNames()
    {
        // The angle is taken at the first point: vectors (1, 0) and (0, 1) meet at 90 degrees.
        Assert.Equal(90, PostureUtility.Angle(new System.Drawing.PointF(0, 0), new System.Drawing.PointF(1, 0), new System.Drawing.PointF(0, 1)), 3);
        // A null point gives -1 rather than throwing.
        Assert.Equal(-1, PostureUtility.Angle(null, new System.Drawing.PointF(1, 0), new System.Drawing.PointF(0, 1)));
        // 95 lies within 90 ± 10, 105 does not; angles outside 0..180 and an offset of 91 are
        // refused.
        Assert.True(PostureUtility.AssertAngle(95, 90, 10));
        Assert.False(PostureUtility.AssertAngle(105, 90, 10));
        Assert.Throws<ArgumentOutOfRangeException>(() => PostureUtility.AssertAngle(181, 90, 10));
        Assert.Throws<ArgumentOutOfRangeException>(() => PostureUtility.AssertAngle(90, -1, 10));
        Assert.Throws<ArgumentOutOfRangeException>(() => PostureUtility.AssertAngle(90, 90, 91));

        var a = new BoundingBox { X = 0, Y = 0, Width = 10, Height = 10 };
        var b = new BoundingBox { X = 5, Y = 0, Width = 10, Height = 10 };
        // Overlap 5 x 10 = 50; union 100 + 100 - 50 = 150.
        Assert.Equal(50f / 150f, PostureUtility.IoU(a, b), 5);

        var standing = Poses.Standing();
        var shoulders = standing.Keypoints.Where(k => k.Name.EndsWith("shoulder"));
        Assert.Equal(new System.Drawing.PointF(240, 150), shoulders.ToCenterPoint());
        Assert.Throws<ArgumentOutOfRangeException>(() => PostureUtility.CenterPoint(shoulders.Take(1)));
        // An empty list gives ArgumentNullException, while a single point gives
        // ArgumentOutOfRangeException.
        Assert.Throws<ArgumentNullException>(() => PostureUtility.CenterPoint([]));
        Assert.Equal(new System.Drawing.PointF(280, 150), Point(standing, "left_shoulder").AsPointF());

        var gravity = standing.GravityLine();
        // Shoulder centre (240, 150) and hip centre (240, 300) average to (240, 225); 540 is the
        // toes' Y, the lowest point.
        Assert.Equal(new System.Drawing.PointF(240, 225), gravity[0]);
        Assert.Equal(new System.Drawing.PointF(240, 540), gravity[1]);

        Assert.Equal("左肩", PostureUtility.GetBodyKeyNameMaps()["left_shoulder"]);
        // The 17 are the nose through the ankles; heels and toes are not named.
        Assert.Equal(17, PostureUtility.GetBodyKeyNameMaps().Count);
        Assert.Equal("front_back", PostureUtility.GetCameraViewName(CameraViews.FrontBack));
    }

    [Fact]
    public void TrendTracker_ReportsTrendsAndTurns()
    {
        var tracker = new TrendTracker(640f);
        // The first sample is Steady; the first rise reports FailingToRising though nothing fell
        // before it.
        Assert.Equal(ChangeTrend.Steady, tracker.Track(100)!.Value.Trend);
        Assert.Equal(ChangeTrend.FailingToRising, tracker.Track(200)!.Value.Trend);
        var rising = tracker.Track(300)!.Value;
        Assert.Equal(ChangeTrend.Rising, rising.Trend);
        Assert.False(rising.IsChanged);
        var turn = tracker.Track(200)!.Value;
        Assert.Equal(ChangeTrend.RisingToFalling, turn.Trend);
        Assert.True(turn.IsChanged);
        Assert.Equal(ChangeTrend.Falling, tracker.Track(100)!.Value.Trend);
        Assert.Equal(ChangeTrend.FailingToRising, tracker.Track(200)!.Value.Trend);
        // A 5 step gives no trend, and 700 lies above the 640 limit.
        Assert.Null(tracker.Track(205));
        Assert.Null(tracker.Track(700));
    }
}
