/*
 * Holds one entry of PostureAnalyzer's angle list: a key joining three keypoint names, the
 * computed angle (or -1 when it could not be computed), and a label.
 */
using Zalvevan.AiSports.Postures.Things;

namespace PostureRules;

internal class JointAngle
{
    #region Private Fields
    private string _key;
    private float _angle;
    private string _label;
    #endregion

    #region Public Properties
    public string Key { get => _key; set => _key = value; }
    public float Angle { get => _angle; set => _angle = value; }
    public string Label { get => _label; set => _label = value; }
    #endregion
}
