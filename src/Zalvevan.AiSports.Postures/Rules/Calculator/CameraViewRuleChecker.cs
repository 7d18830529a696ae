/*
 * Works out from which side the camera sees a person and checks it against a rule's expected
 * position. ClassifyCameraView rotates the human upright, then compares the nose's X with the span
 * between the two shoulders. Evaluate compares that result with CameraViewRule.Position and logs
 * any mismatch. One constructor serves the factory and type-checks a CalcBaseRule; the typed one
 * defaults the threshold to 0.3.
 */
using Zalvevan.AiSports.Common;
using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures;
using Zalvevan.AiSports.Postures.Things;

namespace PostureRules
{
    /// <summary>
    /// 实现规则 判断拍侧面时的方向
    /// </summary>
    internal class CameraViewRuleChecker : PostureRuleChecker
    {
        #region 构建
        public CameraViewRuleChecker(CalcBaseRule rule, float criticalScore)
            : base(criticalScore)
        {
            if (rule == null)
                throw new ArgumentNullException(nameof(rule));
            if (rule is not CalcCameraViewRule)
                throw new ArgumentException(rule.Name + " 无法被转换到激活函数规则 CalcCameraViewRule");
            CameraViewRule = (CalcCameraViewRule)rule;
        }
        public CameraViewRuleChecker(CalcCameraViewRule rule, float criticalScore = 0.3f)
            : base(criticalScore)
        {
            ArgumentNullException.ThrowIfNull(rule);
            CameraViewRule = rule;
        }
        #endregion

        #region 判断方向逻辑
        /// <summary>
        /// 规则名称
        /// </summary>
        private const string CalcName = InferenceConst.CalcCameraView;

        /// <summary>
        /// 规则属性
        /// </summary>
        public CalcCameraViewRule? CameraViewRule { get; set; }
        /// <summary>
        /// 角度逻辑名称
        /// </summary>
        public override string RuleName => CalcName;

        /// <summary>
        /// 计算相机拍摄位置
        /// </summary>
        /// <param name="human"></param>
        /// <returns></returns>
        internal string? ClassifyCameraView(Human human)
        {
            // 坐标系统转换
            var rotator = new HumanRotator();
            // Classification works on the human returned by HumanRotator, so left and right are
            // read in upright coordinates.
            var uprightHuman = rotator.RotateToUpright(human);

            // 定位三个部位 两个肩膀 一个鼻子
            var leftKeypoint = this.FindKeypoint(uprightHuman, KeypointName.LEFT_SHOULDER, true);
            var rightKeypoint = this.FindKeypoint(uprightHuman, KeypointName.RIGHT_SHOULDER, true);
            var noseKeypoint = this.FindKeypoint(uprightHuman, KeypointName.NOSE, true);
            if (leftKeypoint == null || rightKeypoint == null || noseKeypoint == null)
                return null;

            // 判断朝向
            var shoulderMinX = Math.Min(leftKeypoint.X, rightKeypoint.X);
            var shoulderMaxX = Math.Max(leftKeypoint.X, rightKeypoint.X);
            // A nose between the shoulders, bounds included, means Front or Back, told apart by
            // which shoulder has the larger X: left 0.6, right 0.4 and nose 0.5 give Front.
            // Otherwise the nose's side decides it: with the same shoulders, a nose at 0.7 gives
            // Right and at 0.3 gives Left.
            if (noseKeypoint.X >= shoulderMinX && noseKeypoint.X <= shoulderMaxX)
            {
                if (leftKeypoint.X > rightKeypoint.X)
                    return CameraView.Front;
                else
                    return CameraView.Back;
            }
            else if (noseKeypoint.X >= shoulderMaxX)
                return CameraView.Right;
            else
                return CameraView.Left;
        }

        /// <summary>
        /// 判断人体是否符合规则逻辑
        /// </summary>
        /// <param name="human">要判断的人体</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><paramref name="human"/> 为空</exception>
        /// <exception cref="NullReferenceException"><see cref="CameraViewRule"/> 为空</exception>
        public override bool Evaluate(Human human)
        {
            if (human == null)
                throw new ArgumentNullException(nameof(human));
            if (this.CameraViewRule == null)
                throw new NullReferenceException("当前的过滤器规则为空。");

            var viewRule = this.CameraViewRule;

            // 判断朝向
            var cameraView = this.ClassifyCameraView(human);
            var matched = viewRule.Position == cameraView;
            if (matched != true)
                DebugTracker.Output("判断失败" + viewRule.Name, "", viewRule.Position, cameraView);

            return matched;
        }
        #endregion
    }
}
