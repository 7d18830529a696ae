/*
 * In these trend codes the tens digit gives direction (2 rising, 1 falling) and a ones digit of 1
 * marks a reversal.
 */
namespace Zalvevan.AiSports.Postures.Things;

public enum ChangeTrend
{
    Rising = 20,
    RisingToFalling = 21,
    Falling = 10,
    FailingToRising = 11,
    Steady = 0
}
