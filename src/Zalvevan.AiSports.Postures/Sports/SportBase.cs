/*
 * Base class for sport detectors. A static registry maps keys to detector types, matched
 * case-insensitively. The static constructor fills it, and Create builds a new instance of the
 * registered type for a key. Each instance keeps a count and a time total. In Count mode, elapsed
 * time is the gap between StartTime and a fresh timestamp. In Time mode, EmitTime adds elapsed
 * time step by step and PauseTime keeps paused spans out. Subclasses override Pushing to feed
 * poses and call EmitTick or EmitTime, which only take effect between Start and Stop, and OnTicked
 * receives the running totals after each change.
 */
using PostureRules;
using System;
using System.Collections.Generic;
using System.Linq;
using Yunzhi.Common;
using Zalvevan.AiSports.Inferences.Abstractions;
using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures.Things;

namespace Zalvevan.AiSports.Postures.Sports
{
    /// <summary>
    /// 运动检测器基类
    /// </summary>
    /// <param name="pointThreshold">关键点置信度阈值</param>
    public abstract class SportBase
    {
        /// <summary>
        /// 经过Plugin类库程序初始化加载插件运行时得到的项目注册表
        /// </summary>
        private static readonly List<RegistryEntry> registry;
        /// <summary>
        /// 关键点置信度阈值
        /// </summary>
        private float pointThreshold = 0.3f;
        /// <summary>
        /// 检测项目类Key
        /// </summary>
        private string key;
        /// <summary>
        /// 检测项目名称
        /// </summary>
        private string name;
        /// <summary>
        /// 项目检测摄像头视角
        /// </summary>
        private CameraViews? view;
        /// <summary>
        /// 是否需要特定器材
        /// </summary>
        private bool equipment;
        /// <summary>
        /// 当前项目测量器
        /// </summary>
        private IMeasureApparatus measureApparatus;
        /// <summary>
        /// 当前项目测量器的Key
        /// </summary>
        private string measureApparatusKey;
        /// <summary>
        /// 计数的模式 计次或计时
        /// </summary>
        private TickMode tickMode;
        /// <summary>
        /// 是否正在运行
        /// </summary>
        private bool isCounting;
        /// <summary>
        /// 检测到的次数
        /// </summary>
        private int counts;
        /// <summary>
        /// 检测备用时间（秒）
        /// </summary>
        private int times;
        /// <summary>
        /// 开始检测备用时间戳
        /// </summary>
        private long? startTime;
        /// <summary>
        /// 检测到目标数量时的时间戳
        /// </summary>
        private long? finishedTime;
        /// <summary>
        /// 计数发生变化时的事件
        /// </summary>
        private CounterTicked onTicked;
        /// <summary>
        /// 所有规则（此变量仅为指向sportRules当前项目规则的指针，确几提速读写规则的速度）
        /// </summary>
        private Dictionary<string, CalcBaseRule> rules;
        /// <summary>
        /// 所有样本（此变量仅为指向sportSamples当前项目样本的指针，确几提速读写样本的速度）
        /// </summary>
        private Dictionary<string, Human> samples;

        /// <summary>
        /// Runs once before first use of SportBase and registers twelve detector types. The
        /// registry list must be assigned first, because each Registr call reads and appends to it.
        /// A duplicate key here would throw and fail type initialization.
        /// </summary>
        static SportBase()
        {
            registry = new List<RegistryEntry>();
            Registr<SportRopeSkipping>(Messages.ws(), Messages.wt());
            Registr<SportJumpingJack>(Messages.wu(), Messages.wv());
            Registr<SportPushUp>(Messages.ww(), Messages.wx());
            Registr<SportSitUp>(Messages.wy(), Messages.wz());
            Registr<SportPullUp>(Messages.xa(), Messages.xb());
            Registr<SportSquat>(Messages.xc(), Messages.xd());
            Registr<SportSquatHorse>(Messages.xe(), Messages.xf());
            Registr<SportSitForwardBend>(Messages.xg(), Messages.xh());
            Registr<SportSlapBasketball>(Messages.xi(), Messages.xj());
            Registr<SportStandingLongJump>(Messages.xk(), Messages.xl());
            Registr<SportShortRunning>(Messages.xm(), Messages.xn());
            Registr<SportThrowMedicineBall>(Messages.xo(), Messages.xp());
        }

        /// <summary>
        /// A null threshold keeps the field default of 0.3, so Create, which passes null, yields
        /// detectors with 0.3 unless a subclass changes it.
        /// </summary>
        public SportBase(float? pointThreshold)
        {
            if (pointThreshold != null)
            {
                this.pointThreshold = pointThreshold.Value;
            }
        }

        /// <summary>
        /// 关键点置信度阈值
        /// </summary>
        public float PointThreshold
        {
            get
            {
                return pointThreshold;
            }
            set
            {
                pointThreshold = value;
            }
        }

        /// <summary>
        /// 检测项目类Key
        /// </summary>
        public string Key
        {
            get
            {
                return key;
            }
            protected set
            {
                key = value;
            }
        }

        /// <summary>
        /// 检测项目名称
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            protected set
            {
                name = value;
            }
        }

        /// <summary>
        /// 项目检测摄像头视角
        /// </summary>
        public CameraViews? View
        {
            get
            {
                return view;
            }
            protected set
            {
                view = value;
            }
        }

        /// <summary>
        /// 是否需要特定器材
        /// </summary>
        public bool Equipment
        {
            get
            {
                return equipment;
            }
            protected set
            {
                equipment = value;
            }
        }

        /// <summary>
        /// 当前项目测量器
        /// </summary>
        public IMeasureApparatus MeasureApparatus
        {
            get
            {
                return measureApparatus;
            }
            set
            {
                measureApparatus = value;
            }
        }

        /// <summary>
        /// 当前项目测量器的Key
        /// </summary>
        public string MeasureApparatusKey
        {
            get
            {
                return measureApparatusKey;
            }
            protected set
            {
                measureApparatusKey = value;
            }
        }

        /// <summary>
        /// 计数的模式 计次或计时
        /// </summary>
        public TickMode TickMode
        {
            get
            {
                return tickMode;
            }
            protected set
            {
                tickMode = value;
            }
        }

        /// <summary>
        /// 是否正在运行
        /// </summary>
        public bool IsCounting
        {
            get
            {
                return isCounting;
            }
            protected set
            {
                isCounting = value;
            }
        }

        /// <summary>
        /// 检测到的次数
        /// </summary>
        public int Counts
        {
            get
            {
                return counts;
            }
            protected set
            {
                counts = value;
            }
        }

        /// <summary>
        /// 检测备用时间（秒）
        /// </summary>
        public int Times
        {
            get
            {
                return times;
            }
            protected set
            {
                times = value;
            }
        }

        /// <summary>
        /// 开始检测备用时间戳（TickMode=Count时用途）
        /// </summary>
        public long? StartTime
        {
            get
            {
                return startTime;
            }
            protected set
            {
                startTime = value;
            }
        }

        /// <summary>
        /// 检测到目标数量时的时间戳（TickMode=Count时用途）
        /// </summary>
        public long? FinishedTime
        {
            get
            {
                return finishedTime;
            }
            protected set
            {
                finishedTime = value;
            }
        }

        /// <summary>
        /// 计数发生变化时的事件
        /// </summary>
        public CounterTicked OnTicked
        {
            get
            {
                return onTicked;
            }
            set
            {
                onTicked = value;
            }
        }

        /// <summary>
        /// 所有规则（此变量仅为指向sportRules当前项目规则的指针，确几提速读写规则的速度）
        /// </summary>
        public Dictionary<string, CalcBaseRule> Rules
        {
            get
            {
                return rules;
            }
            protected set
            {
                rules = value;
            }
        }

        /// <summary>
        /// 所有样本（此变量仅为指向sportSamples当前项目样本的指针，确几提速读写样本的速度）
        /// </summary>
        public Dictionary<string, Human> Samples
        {
            get
            {
                return samples;
            }
            protected set
            {
                samples = value;
            }
        }

        /// <summary>
        /// 获取当前计算的时间（秒）
        /// </summary>
        protected int CountTimes()
        {
            // In Time mode the total is built by EmitTime and PauseTime, so it is returned as is.
            if (TickMode == TickMode.Time)
            {
                return Times;
            }
            else
            {
                // Count mode measures from StartTime to now and overwrites Times. This relies on
                // StartTime having been set by Start or Reset.
                FinishedTime = Saber.Timestamp();
                Times = (int)(FinishedTime - StartTime);
                return Times;
            }
        }

        /// <summary>
        /// 通知“计数变化”的事件
        /// </summary>
        protected void EmitTick(int count = 1)
        {
            // Ticks that arrive before Start or after Stop are dropped, so neither the count nor
            // the event changes.
            if (!IsCounting)
            {
                return;
            }
            // The default step is 1, but callers may add more at once. The event gets the new
            // total count, not the step, along with the current Times.
            Counts += count;
            OnTicked?.Invoke(Counts, Times);
        }

        /// <summary>
        /// 主动计算及通知计时变化的事件
        /// </summary>
        protected void EmitTime()
        {
            if (!IsCounting)
            {
                return;
            }
            // The first call after Start, Reset or PauseTime only sets the baseline and adds no
            // time.
            if (StartTime == null)
            {
                StartTime = Saber.Timestamp();
            }
            else
            {
                FinishedTime = Saber.Timestamp();
                var seconds = FinishedTime - StartTime;
                // Gaps under one timestamp unit return without moving StartTime, so short gaps
                // pile up until they reach a whole unit instead of being lost.
                if (seconds < 1)
                {
                    return;
                }
                // Example: StartTime 100 and now 103 add 3 to Times, and StartTime moves to 103 so
                // those 3 units are not counted again on the next call.
                Times += (int)seconds;
                StartTime = FinishedTime;
                // A count of 0 signals a time-only update to the OnTicked handler.
                OnTicked?.Invoke(0, Times);
            }
        }

        /// <summary>
        /// 间歇性时暂停计时
        /// </summary>
        protected void PauseTime()
        {
            // Count mode measures one continuous span from StartTime, so pausing does not apply
            // there.
            if (TickMode != TickMode.Time)
            {
                return;
            }
            // Elapsed time since the last step is added first. Clearing both timestamps afterwards
            // makes the next EmitTime start a new baseline, so the paused span is never counted.
            EmitTime();
            StartTime = null;
            FinishedTime = null;
        }

        /// <summary>
        /// 重置状态，数据置为0，如果正在运行时，就恢复计时
        /// </summary>
        public virtual void Reset()
        {
            Counts = 0;
            Times = 0;
            StartTime = null;
            FinishedTime = null;
            // In Count mode a running detector gets a new baseline at once, because CountTimes and
            // Stop subtract StartTime. In Time mode the baseline stays null until the next
            // EmitTime.
            if (IsCounting && TickMode == TickMode.Count)
            {
                StartTime = Saber.Timestamp();
                FinishedTime = Saber.Timestamp();
            }
        }

        /// <summary>
        /// 单纯开始计时
        /// </summary>
        public virtual void Start()
        {
            // Repeated Start calls do nothing, so an existing baseline is not overwritten while
            // running.
            if (IsCounting)
            {
                return;
            }
            IsCounting = true;
            // Time mode clears the timestamps so time spent stopped is not added by the first
            // EmitTime.
            if (TickMode == TickMode.Time)
            {
                StartTime = null;
                FinishedTime = null;
            }
            else if (StartTime == null)
            {
                // Count mode only sets a baseline when none exists, so a Start after Stop without
                // Reset keeps measuring from the original StartTime.
                StartTime = Saber.Timestamp();
                FinishedTime = Saber.Timestamp();
            }
        }

        /// <summary>
        /// 单纯主动性停止计时
        /// </summary>
        public virtual void Stop()
        {
            if (!IsCounting)
            {
                return;
            }
            // Count mode stores the full span from StartTime to now as Times.
            if (TickMode == TickMode.Count)
            {
                FinishedTime = Saber.Timestamp();
                Times = (int)(FinishedTime - StartTime);
            }
            else
            {
                // PauseTime goes through EmitTime, which needs IsCounting to still be true, so the
                // flag is cleared only after this call.
                PauseTime();
            }
            IsCounting = false;
        }

        /// <summary>
        /// 处理姿势（只需要人体样本的）
        /// </summary>
        public virtual void Pushing(Human human)
        {
            // The base class handles no poses; a detector must override the overload that fits its
            // input, and calling the other one throws.
            throw new NotImplementedException(Messages.xq());
        }

        /// <summary>
        /// 处理姿势（需要人体样本+物体样本框的）
        /// </summary>
        public virtual void Pushing(Human human, IEnumerable<BoundingBox> thingBoxes)
        {
            // Overload for detectors that also need object boxes; it throws unless overridden.
            throw new NotImplementedException(Messages.xr());
        }

        /// <summary>
        /// 获取当前的用时，格式化时间
        /// </summary>
        public virtual string GetFormatTimes()
        {
            // Builds mm:ss, or hh:mm:ss from 3600 up, with each part padded to at least two
            // digits. Example: 3725 gives "01:02:05", 45 gives "00:45", 3605 gives "01:00:05", and
            // 0 or less gives "00:00".
            var times = Times;
            if (times <= 0)
            {
                return "00:00";
            }
            List<string> timeList = new List<string>();
            string segment;
            if (times >= 3600)
            {
                segment = (times / 3600).ToString().PadLeft(2, '0');
                timeList.Add(segment);
                times = times % 3600;
            }
            // When fewer than 60 remain, a "00" minute part is added so the seconds are never
            // shown alone.
            if (times >= 60)
            {
                segment = (times / 60).ToString().PadLeft(2, '0');
                timeList.Add(segment);
                times = times % 60;
            }
            else
            {
                timeList.Add("00");
            }
            segment = times.ToString().PadLeft(2, '0');
            timeList.Add(segment);
            var formated = string.Join(':', timeList.ToArray());
            return formated;
        }

        /// <summary>
        /// 获取当前运行状态下，格式化后的计次
        /// </summary>
        public virtual string GetFormatCounts()
        {
            // Subclasses can override this to format counts in another way.
            return Counts.ToString();
        }

        /// <summary>
        /// 注册运动检测项目
        /// </summary>
        /// <typeparam name="T">继承自SportDetector的类型</typeparam>
        /// <param name="key">项目唯一Key</param>
        /// <param name="name">项目显示名称</param> 
        public static void Registr<T>(string key, string name) where T : SportBase
        {
            // Each public static entry point calls LicenseValidator.Validate before touching the
            // registry.
            LicenseValidator.Validate();
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException(nameof(name));
            }
            // Keys compare case-insensitively, so "abc" and "ABC" count as duplicates. The first
            // registration stays and the second throws.
            var registered = registry.Any(x => x.Key.Equals(key, StringComparison.OrdinalIgnoreCase));
            if (registered)
            {
                throw new Exception($"{key}重复调用了注册方法");
            }
            var entry = new RegistryEntry()
            {
                Key = key,
                Name = name,
                Target = typeof(T)
            };
            registry.Add(entry);
        }

        /// <summary>
        /// 获取项目列表
        /// </summary>
        public static List<SportDescriptor> GetSports()
        {
            LicenseValidator.Validate();
            // Builds new descriptors in registration order on each call, so callers can change the
            // list without affecting the registry.
            return registry.Select(x => new SportDescriptor(x.Key, x.Name)).ToList();
        }

        /// <summary>
        /// 加载专项检测处理类
        /// </summary>
        public static SportBase? Create(string key)
        {
            LicenseValidator.Validate();
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            // Lookup uses the same case-insensitive match as Registr, and an unknown key throws
            // instead of returning null.
            var item = registry.FirstOrDefault(x => x.Key.Equals(key, StringComparison.OrdinalIgnoreCase));
            if (item == null)
            {
                throw new KeyNotFoundException($"{key}检测项目没有被注册过");
            }
            // Passes one null argument, so each registered type needs a public constructor with a
            // single nullable parameter. Every call returns a fresh instance with its own
            // counters.
            return Activator.CreateInstance(item.Target, new object[] { null }) as SportBase;
        }
    }
}
