/*
 * Declares CounterTicked, a callback carrying two integers: counts and times.
 */
using Zalvevan.AiSports.Inferences;
using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures.Things;

namespace Zalvevan.AiSports.Postures.Sports;

public delegate void CounterTicked(int counts, int times);
