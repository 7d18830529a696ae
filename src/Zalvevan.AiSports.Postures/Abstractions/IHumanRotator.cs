/*
 * Declares pose transforms that return a Human: mirroring, rotating by an angle, and rotating
 * upright.
 */
using Zalvevan.AiSports.Inferences.Things;

namespace Zalvevan.AiSports.Postures.Abstractions;


public interface IHumanRotator
{
    Human Mirror(Human human);

    Human Rotate(Human human, float angle);

    Human RotateToUpright(Human human);
}
