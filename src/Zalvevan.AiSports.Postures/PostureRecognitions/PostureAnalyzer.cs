/*
 * Analyses one Human entirely in the constructor. It first runs a standing rule checker and, only
 * if that fails, a lying one to set Posture. It then computes an angle for each of sixteen fixed
 * keypoint triplets into Angles. The properties therefore reflect a single snapshot, and Posture
 * stays null when neither checker matches.
 */
using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures;
using Zalvevan.AiSports.Postures.Things;

namespace PostureRules;

#region Posture Analyzer
internal class PostureAnalyzer
{
    #region Private Fields
    private readonly List<JointTriplet> _triplets;

    private readonly Human _human;
    private string _camera;
    private string _posture;
    private List<JointAngle> _angles;
    #endregion

    #region Construction
    public PostureAnalyzer(Human human)
    {
        // Subject must be assigned first because both SetIfStandingLying and ComputeAngles read
        // it.
        Subject = human ?? throw new ArgumentNullException(Messages.uq());
        SetIfStandingLying();
        // Each triplet names start, vertex and end keypoints plus a label. Several labels repeat,
        // so Angles can hold different keys with the same Label.
        _triplets =
        [
            new JointTriplet(Messages.uu(), Messages.ur(), Messages.us(), Messages.yb()),
            new JointTriplet(Messages.uv(), Messages.ur(), Messages.ut(), Messages.yc()),
            new JointTriplet(Messages.uu(), Messages.us(), Messages.uv(), Messages.yd()),
            new JointTriplet(Messages.uv(), Messages.ut(), Messages.uu(), Messages.ye()),
            new JointTriplet(Messages.us(), Messages.uu(), Messages.ut(), Messages.yf()),
            new JointTriplet(Messages.ut(), Messages.uv(), Messages.us(), Messages.yg()),
            new JointTriplet(Messages.us(), Messages.uu(), Messages.vy(), Messages.yf()),
            new JointTriplet(Messages.ut(), Messages.uv(), Messages.wa(), Messages.yg()),
            new JointTriplet(Messages.vo(), Messages.uu(), Messages.vs(), Messages.yh()),
            new JointTriplet(Messages.vq(), Messages.uv(), Messages.vu(), Messages.yi()),
            new JointTriplet(Messages.uu(), Messages.us(), Messages.vs(), Messages.yj()),
            new JointTriplet(Messages.uv(), Messages.ut(), Messages.vu(), Messages.yk()),
            new JointTriplet(Messages.vy(), Messages.us(), Messages.wc(), Messages.yl()),
            new JointTriplet(Messages.wa(), Messages.ut(), Messages.we(), Messages.ym()),
            new JointTriplet(Messages.us(), Messages.we(), Messages.wc(), Messages.yn()),
            new JointTriplet(Messages.ut(), Messages.wc(), Messages.we(), Messages.yn()),
        ];
        // Must run after _triplets is filled, since it iterates that list.
        ComputeAngles();
    }
    #endregion

    #region Public Properties
    public Human Subject { get => _human; init => _human = value; }
    public string Posture { get => _posture; private set => _posture = value; }
    public string CameraView { get => _camera; private set => _camera = value; }
    public List<JointAngle> Angles { get => _angles; private set => _angles = value; }
    #endregion

    #region Private Methods
    private void SetIfStandingLying()
    {
        // The standing check runs first and returns on success, so a pose matching both rules is
        // reported as standing.
        PostureRuleChecker standChecker = new StandRuleChecker(new CalcStandRule { Name = Messages.yo(), Offset = 25f }, 0.3f);
        if (standChecker.Evaluate(Subject))
        {
            Posture = Messages.ui();
            return;
        }
        PostureRuleChecker lieChecker = new LieRuleEvaluator(new CalcLieRule { Name = Messages.yo(), Offset = 25f }, 0.3f);
        if (lieChecker.Evaluate(Subject))
        {
            Posture = Messages.ue();
        }
    }

    private void ComputeAngles()
    {
        Angles = new List<JointAngle>();
        foreach (var triplet in _triplets)
        {
            // Each entry is added before its keypoints are looked up. Angles therefore always has
            // one entry per triplet, in list order, and -1 marks a triplet with a missing keypoint
            // or no keypoints at all.
            var jointAngle = new JointAngle
            {
                Key = $"{triplet.Start}{Messages.yp()}{triplet.Vertex}{Messages.yp()}{triplet.End}",
                Angle = -1f,
                Label = triplet.Label
            };
            Angles.Add(jointAngle);

            // When several keypoints share a name, the first match is used.
            var start = Subject.Keypoints?.FirstOrDefault(x => x.Name == triplet.Start);
            var vertex = Subject.Keypoints?.FirstOrDefault(x => x.Name == triplet.Vertex);
            var end = Subject.Keypoints?.FirstOrDefault(x => x.Name == triplet.End);
            if (start != null && vertex != null && end != null)
            {
                jointAngle.Angle = PostureUtility.Angle(start, vertex, end);
            }
        }
    }
    #endregion

    /// <summary>
    /// Label is copied unchanged to JointAngle.Label, while Start, Vertex and End build the entry's
    /// Key.
    /// </summary>
    private record struct JointTriplet(string Start, string Vertex, string End, string Label);
}
#endregion
