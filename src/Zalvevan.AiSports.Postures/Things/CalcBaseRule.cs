/*
 * Base for all rule settings. It holds a fixed rule key, Calc, supplied by each subclass
 * constructor, and an editable display Name. Subclasses call its Validate before checking their
 * own fields.
 */
using Newtonsoft.Json;

namespace Zalvevan.AiSports.Postures.Things;

/// <summary>
/// 校验规则基类
/// </summary>
public abstract class CalcBaseRule
{
    //规则特征名称
    private readonly string _calc;
    //规则名称
    private string _name;
    /// <summary>
    /// 校验特征名称
    /// </summary>
    public string Calc => _calc;
    /// <summary>
    /// 校验器名称
    /// </summary>
    public string Name { get => _name; set => _name = value; }
    /// <summary>
    /// 构造函数
    /// </summary>
    /// <exception cref="ArgumentNullException"></exception>
    public CalcBaseRule(string calc, string name)
    {
        // Construction rejects null or empty values but lets whitespace through. Validate rejects
        // whitespace, so such a rule can be built yet fails validation.
        if (string.IsNullOrEmpty(calc))
        {
            throw new ArgumentNullException(nameof(calc));
        }
        if (string.IsNullOrEmpty(name)) 
        {
            throw new ArgumentNullException(nameof(name));
        }
        this._calc = calc;
        this.Name = name;
    }

    /// <summary>
    /// 检查是否有空值
    /// </summary>
    public virtual bool Validate()
    {
        // Failures throw NullReferenceException, so this method only ever returns true. Name is
        // checked again because its setter accepts any value.
        if (string.IsNullOrWhiteSpace(Calc))
        {
            throw new NullReferenceException($"{nameof(Calc)}值不能为空");
        }
        if (string.IsNullOrWhiteSpace(Name))
        {
            throw new NullReferenceException($"{nameof(Name)}值不能为空");
        }
        return true;
    }
}
