/// <summary>
/// Ten enemy kinds, valued 0 (Cheetah) through 9 (Shark) in declaration order.
/// </summary>
public enum EnemyType
{
    Cheetah,
    Giraffe,
    Gorilla,
    Hyena,
    Robo,
    Creature,
    Monster,
    Man,
    Trex,
    Shark,
}
