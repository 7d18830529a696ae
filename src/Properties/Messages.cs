/// <summary>
/// 字符串表（混淆器的字符串表，供各文件调用）
/// </summary>
internal static class Messages
{
    // 许可证
    internal static string to() => "许可证授权失败";
    // 厂商的许可证公钥：私钥不在此处，这里不放可用的公钥，许可证检查因此总是拒绝
    internal static string tu() => string.Empty;
    internal static string tv() => "解密数据的填充格式错误";

    // 规则类型
    internal static string ub() => "and";
    /// <summary>
    /// Together with ub above, these eleven methods return the rule type names, and each value
    /// equals the matching InferenceConst constant; InferenceConst also has "position", which has
    /// no method here.
    /// </summary>
    internal static string uc() => "not";
    internal static string ud() => "or";
    internal static string ue() => "lie";
    internal static string uf() => "angle";
    internal static string ug() => "camera_view";
    internal static string uh() => "whole";
    internal static string ui() => "stand";
    internal static string uj() => "horizontal";
    internal static string uk() => "vertical";
    internal static string ul() => "collide";

    // 参数名
    internal static string um() => "rules";
    /// <summary>
    /// Parameter names are compared as exact strings, so "pointKey" (afw) and "keyPoint" (afz) are
    /// different values and a lookup by one never matches the other.
    /// </summary>
    internal static string un() => "rule";
    internal static string uq() => "human";
    internal static string wn() => "keypoints";
    /// <summary>
    /// Returns the same value as wn, so string comparison treats the two as equal.
    /// </summary>
    internal static string ahn() => "keypoints";
    internal static string afl() => "threshold";
    internal static string afw() => "pointKey";
    internal static string afx() => "axle";
    /// <summary>
    /// Returns the same value as afx.
    /// </summary>
    internal static string agb() => "axle";
    internal static string afz() => "keyPoint";
    internal static string aho() => "standard";
    internal static string ahp() => "test";
    internal static string ahr() => "side";

    // 关键点
    internal static string ur() => "nose";
    /// <summary>
    /// Keypoint names are lowercase words joined by underscores; this list has no eyes or ears,
    /// although KeypointName has them.
    /// </summary>
    internal static string us() => "left_hip";
    internal static string ut() => "right_hip";
    internal static string uu() => "left_shoulder";
    internal static string uv() => "right_shoulder";
    internal static string vo() => "left_elbow";
    internal static string vq() => "right_elbow";
    internal static string vs() => "left_wrist";
    internal static string vu() => "right_wrist";
    internal static string vy() => "left_knee";
    internal static string wa() => "right_knee";
    internal static string wc() => "left_ankle";
    internal static string we() => "right_ankle";
    /// <summary>
    /// Bare side words with no body part attached.
    /// </summary>
    internal static string afo() => "left";
    internal static string afp() => "right";

    // 运动项目
    internal static string ws() => "rope-skipping";
    /// <summary>
    /// Each sport comes as a pair: the method just above returns the hyphenated identifier, and
    /// this one returns its Chinese display name, here rope skipping.
    /// </summary>
    internal static string wt() => "跳绳";
    internal static string wu() => "jumping-jack";
    internal static string wv() => "开合跳";
    internal static string ww() => "push-up";
    internal static string wx() => "俯卧撑";
    internal static string wy() => "sit-up";
    internal static string wz() => "仰卧起坐";
    internal static string xa() => "pull-up";
    internal static string xb() => "引体向上";
    internal static string xc() => "squat";
    internal static string xd() => "深蹲起";
    internal static string xe() => "squat-horse";
    internal static string xf() => "马步蹲";
    internal static string xg() => "sit-forward-bend";
    internal static string xh() => "坐位体前屈";
    internal static string xi() => "slap-basketball";
    internal static string xj() => "篮球拍球";
    internal static string xk() => "standing-long-jump";
    internal static string xl() => "立定跳远";
    internal static string xm() => "short-running";
    internal static string xn() => "短距跑";
    internal static string xo() => "throw-medicine-ball";
    internal static string xp() => "抛实心球";
    /// <summary>
    /// Refusal texts: this sport cannot handle pose-only input, and the next one says it cannot
    /// handle a pose plus object boxes.
    /// </summary>
    internal static string xq() => "该项目不支持只有人体姿态的处理";
    internal static string xr() => "该项目不支持人体姿态加物体框的处理";

    // 走势追踪
    internal static string xw() => "走势追踪";
    /// <summary>
    /// Trend texts: the change is too small and is discarded, and the trend has not changed.
    /// </summary>
    internal static string xx() => "变化幅度不足，丢弃";
    internal static string xy() => "走势没有改变";
    /// <summary>
    /// Starts with a full-width comma and is left open, so it reads as a clause appended after
    /// another phrase with the new trend following; ya supplies the closing full-width full stop.
    /// </summary>
    internal static string xz() => "，走势变为";
    internal static string ya() => "。";

    // 姿态分析
    internal static string yb() => "左肩头";
    /// <summary>
    /// Left and right labels alternate, left first, for shoulder-head, shoulder-hip, torso, arm,
    /// hand-hip and leg, followed by both feet.
    /// </summary>
    internal static string yc() => "右肩头";
    internal static string yd() => "左肩胯";
    internal static string ye() => "右肩胯";
    internal static string yf() => "左躯干";
    internal static string yg() => "右躯干";
    internal static string yh() => "左臂";
    internal static string yi() => "右臂";
    internal static string yj() => "左手胯";
    internal static string yk() => "右手胯";
    internal static string yl() => "左腿";
    internal static string ym() => "右腿";
    internal static string yn() => "双脚";
    internal static string yo() => "姿态分析";
    /// <summary>
    /// A single hyphen, the same character that separates keypoint names in the part strings
    /// further down.
    /// </summary>
    internal static string yp() => "-";

    // 硬件信息
    internal static string zd() => "SerialNumber";
    internal static string ze() => "Model";
    /// <summary>
    /// WQL query over the WMI Win32_DiskDrive class, whose SerialNumber and Model properties are
    /// the names returned by zd and ze.
    /// </summary>
    internal static string zf() => "select * from Win32_DiskDrive";
    /// <summary>
    /// Win32_DiskDrive reports an InterfaceType, and "SCSI" is one of its values.
    /// </summary>
    internal static string zh() => "SCSI";
    /// <summary>
    /// A row of hyphens used as a text divider.
    /// </summary>
    internal static string zj() => "-------------------------------------------------------";
    internal static string zk() => "存储设备信息";
    internal static string zo() => "AdapterTypeID";

    // 规则名称
    internal static string abt() => "骨架完整";
    /// <summary>
    /// Rule names come in groups: a combined name followed by its left and right forms, for example
    /// 手臂伸直 with 左臂伸直 and 右臂伸直; 深蹲姿态 and 马步姿态 close the squat and horse-stance groups.
    /// </summary>
    internal static string acn() => "人体直立";
    internal static string aej() => "站立姿态";
    internal static string aek() => "手臂伸直";
    internal static string ael() => "左臂伸直";
    internal static string aem() => "右臂伸直";
    internal static string aen() => "手臂前平举";
    internal static string aeo() => "左臂前平举";
    internal static string aep() => "右臂前平举";
    internal static string aeq() => "屈髋下蹲";
    internal static string aer() => "左侧屈髋";
    internal static string aes() => "右侧屈髋";
    internal static string aet() => "深蹲姿态";
    internal static string aeu() => "屈膝马步";
    internal static string aev() => "左膝屈膝";
    internal static string aew() => "右膝屈膝";
    internal static string aex() => "马步姿态";
    /// <summary>
    /// An English identifier among the Chinese names; it differs from the sport identifier, which
    /// reads squat-horse.
    /// </summary>
    internal static string adq() => "horse-stance";

    // 测量器材
    internal static string acu() => "throw-area";
    /// <summary>
    /// Apparatus identifiers are hyphenated lowercase words, in the same style as the sport
    /// identifiers.
    /// </summary>
    internal static string aey() => "long-jump-delineation";
    internal static string aka() => "takeoff-area";
    internal static string akb() => "landing-mat";
    internal static string akc() => "medicine-ball";
    internal static string akd() => "ball";
    internal static string adt() => "辅助测量设备未校准";
    internal static string aez() => "请先设置辅助测量装置";
    internal static string afa() => "辅助测量装置类型错误";
    /// <summary>
    /// Same text as xl, and afj repeats xp in the same way, so either method of each pair gives an
    /// equal string.
    /// </summary>
    internal static string afb() => "立定跳远";
    internal static string afc() => "没有找到脚踝关键点";
    internal static string afd() => "已站在起跳区";
    internal static string afe() => "已落在垫子上";
    /// <summary>
    /// As a composite format string, string.Format(aff(), 2.35) gives "2.35 米", with the argument
    /// in place of {0}.
    /// </summary>
    internal static string aff() => "{0} 米";
    /// <summary>
    /// afg, afh and afi repeat the texts of aez, afa and adt, so either method of a pair shows an
    /// identical message.
    /// </summary>
    internal static string afg() => "请先设置辅助测量装置";
    internal static string afh() => "辅助测量装置类型错误";
    internal static string afi() => "辅助测量设备未校准";
    internal static string afj() => "抛实心球";
    internal static string afk() => "实心球已落地";

    // 计算器与追踪
    internal static string afm() => "阈值取值范围：0~1";
    /// <summary>
    /// Range messages: threshold from 0 to 1, rotation angle from 1 to 180, and axis only 0 or 1.
    /// </summary>
    internal static string afn() => "旋转角度取值范围：1~180";
    internal static string afy() => "坐标轴只能为0或1";
    internal static string aga() => "没有设置追踪的关键点";
    internal static string agc() => "波峰追踪";
    /// <summary>
    /// agd and agh both read "amplitude insufficient" and end with a full-width colon so that a
    /// number can follow; appending 0.12, then age, then 0.5 gives "幅度不足：0.12，参考长度：0.5".
    /// </summary>
    internal static string agd() => "幅度不足：";
    internal static string age() => "，参考长度：";
    internal static string agf() => "，";
    internal static string agg() => "点追踪";
    internal static string agh() => "幅度不足：";
    internal static string agi() => "，";

    // 姿态对比的部位
    internal static string agj() => "left_shoulder";
    /// <summary>
    /// Each part has an identifier, one or more triples of keypoint names joined by hyphens, then a
    /// Chinese label. Keypoint names use underscores, so splitting left_shoulder-nose-left_hip on
    /// '-' gives exactly left_shoulder, nose and left_hip.
    /// </summary>
    internal static string agk() => "left_shoulder-nose-left_hip";
    internal static string agl() => "left_shoulder-left_hip-right_shoulder";
    internal static string agm() => "左肩";
    /// <summary>
    /// The body part has four triples, ago through agr, before its label ags.
    /// </summary>
    internal static string agn() => "body";
    internal static string ago() => "left_hip-left_shoulder-right_hip";
    internal static string agp() => "right_hip-right_shoulder-left_hip";
    internal static string agq() => "left_hip-right_ankle-left_ankle";
    internal static string agr() => "right_hip-left_ankle-right_ankle";
    internal static string ags() => "躯干";
    internal static string agt() => "right_shoulder";
    internal static string agu() => "right_shoulder-nose-right_hip";
    internal static string agv() => "right_shoulder-right_hip-left_shoulder";
    internal static string agw() => "右肩";
    internal static string abp() => "left_hand";
    internal static string agx() => "left_elbow-left_shoulder-left_wrist";
    internal static string agy() => "left_shoulder-left_hip-left_wrist";
    internal static string agz() => "左手";
    internal static string abq() => "right_hand";
    internal static string aha() => "right_elbow-right_shoulder-right_wrist";
    internal static string ahb() => "right_shoulder-right_hip-right_wrist";
    internal static string ahc() => "右手";
    internal static string ahd() => "left_leg";
    internal static string ahe() => "left_hip-left_shoulder-left_knee";
    internal static string ahf() => "left_knee-left_hip-left_ankle";
    internal static string ahg() => "左腿";
    internal static string ahh() => "right_leg";
    internal static string ahi() => "right_hip-right_shoulder-right_knee";
    internal static string ahj() => "right_knee-right_hip-right_ankle";
    internal static string ahk() => "右腿";
    internal static string ahl() => "posture";
    internal static string ahm() => "姿态";
    /// <summary>
    /// Says only a left or right projection side is supported, which goes with the "side" parameter
    /// name from ahr.
    /// </summary>
    internal static string ahq() => "只支持左侧或右侧的投影面";
}
