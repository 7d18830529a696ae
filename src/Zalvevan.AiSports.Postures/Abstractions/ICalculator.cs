/*
 * Declares rule checks on a human pose: one rule, all of several rules, or any of them, plus a
 * settable point threshold.
 */
using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures.Things;

namespace Zalvevan.AiSports.Postures.Abstractions;

public interface ICalculator
{
    float PointThreshold { get; set;  }

    bool Calculating(Human human, CalcBaseRule rule);
    bool CalculatingAnd(Human human, IEnumerable<CalcBaseRule> rules);
    bool CalculatingOr(Human human, IEnumerable<CalcBaseRule> rules);
}
