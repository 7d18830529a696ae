using Zalvevan.AiSports.Postures.Things;

namespace PostureRules;

internal class JointAngle
{
    #region Private Fields
    private string _action;
    private float _angle;
    private string _mark;
    #endregion

    #region Public Properties
    public string Key { get => _action; set => _action = value; }
    public float Angle { get => _angle; set => _angle = value; }
    public string Label { get => _mark; set => _mark = value; }
    #endregion
}
