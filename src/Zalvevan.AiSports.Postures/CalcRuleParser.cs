/*
 * Turns JSON rule definitions into a tree of CalcBaseRule objects, choosing the concrete class
 * from the "type" field. For CalcLogicAndRule, CalcLogicOrRule and CalcLogicNotRule the child list
 * or child object is taken out of the JSON first, the rest is bound with ToObject, and the
 * children are parsed recursively through Parses or Parse. Other types are bound directly. The
 * string overloads only deserialize and delegate to the JObject overloads.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Zalvevan.AiSports.Postures.Things;
using PostureRules;

namespace Zalvevan.AiSports.Postures;

/// <summary>
///     计算机规则解析器
/// </summary>
public sealed class CalcRuleParser
{
    /// <summary>
    ///     通过json进行翻译
    /// </summary>
    /// <param name="json">字符串类型</param>
    public static CalcBaseRule Parse(JObject json)
    {
        if (json == null)
            throw new ArgumentNullException(nameof(json));
        // A missing type field throws a plain Exception, while an unknown type value reaches the
        // NotSupportedException at the end.
        if (!json.ContainsKey("type"))
            throw new Exception("json解析错误，缺少type参数");
        var typeName = json.Value<string>("type");
        JArray jArray = null;
        // Cases are compared in order against values from Messages calls and
        // RuleCalculator.RuleKeys.Position; the first match wins.
        switch (typeName)
        {
            case var t when t == Messages.ub():
                // The child array is read under the exact property name and removed before
                // ToObject, so binding sees only the plain properties and the children are built
                // by Parses; the caller's JObject is changed as a side effect.
                jArray = json[nameof(CalcLogicAndRule.Rules)].Value<JArray>();
                json.Remove(nameof(CalcLogicAndRule.Rules));
                var calcAndProperty = json.ToObject<CalcLogicAndRule>();
                calcAndProperty.Rules = Parses(jArray);
                return calcAndProperty;

            case var t when t == Messages.ud():
                jArray = json[nameof(CalcLogicOrRule.Rules)].Value<JArray>();
                json.Remove(nameof(CalcLogicOrRule.Rules));
                var calcOrProperty = json.ToObject<CalcLogicOrRule>();
                calcOrProperty.Rules = Parses(jArray);
                return calcOrProperty;

            case var t when t == Messages.uc():
                // The single child is handled the same way but parsed with Parse, so it can be any
                // supported rule type, including another composite.
                var obj = json[nameof(CalcLogicNotRule.Rule)].Value<JObject>();
                json.Remove(nameof(CalcLogicNotRule.Rule));
                var calcNotProperty = json.ToObject<CalcLogicNotRule>();
                calcNotProperty.Rule = Parse(obj);
                return calcNotProperty;

            case var t when t == Messages.uf():
                return json.ToObject<CalcAngleRule>();

            case var t when t == Messages.ug():
                return json.ToObject<CalcCameraViewRule>();

            case var t when t == Messages.uh():
                return json.ToObject<CalcWholeRule>();

            case var t when t == Messages.uj():
                return json.ToObject<CalcHorizontalRule>();

            case var t when t == Messages.uk():
                return json.ToObject<CalcVerticalRule>();

            case var t when t == Messages.ue():
                return json.ToObject<CalcLieRule>();

            case var t when t == Messages.ui():
                return json.ToObject<CalcStandRule>();

            case var t when t == Messages.ul():
                return json.ToObject<CalcCollideRule>();

            case var t when t == RuleCalculator.RuleKeys.Position:
                return json.ToObject<CalcPositionRule>();
        }

        // Any type not matched above ends here, with the offending name in the message.
        throw new NotSupportedException("不支持 " + typeName + "类型规则解析");
    }

    /// <summary>
    ///     通过json进行翻译
    /// </summary>
    /// <param name="json">字符串类型</param>
    public static CalcBaseRule Parse(string json)
    {
        if (string.IsNullOrWhiteSpace(json))
            throw new ArgumentNullException(nameof(json));

        return Parse(JsonConvert.DeserializeObject<JObject>(json));
    }

    /// <summary>
    ///     通过json进行翻译
    /// </summary>
    /// <param name="json">json全局变量数组体</param>
    public static List<CalcBaseRule> Parses(JArray json)
    {
        // A null array yields null rather than an empty list.
        if (json == null)
            return null;

        var rules = new List<CalcBaseRule>();
        foreach (var j in json)
        {
            // Each element must be a JSON object, since the cast throws for arrays or primitive
            // values; child order is kept.
            var r = Parse((JObject)j);
            rules.Add(r);
        }

        return rules;
    }

    /// <summary>
    ///     通过json进行翻译
    /// </summary>
    /// <param name="json">json全局变量数组体</param>
    public static List<CalcBaseRule> Parses(string json)
    {
        if (string.IsNullOrWhiteSpace(json))
            throw new ArgumentNullException(nameof(json));

        return Parses(JsonConvert.DeserializeObject<JArray>(json));
    }
}
