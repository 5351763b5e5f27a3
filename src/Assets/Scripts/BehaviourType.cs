/// <summary>
/// Two enemy behaviour modes: wandering at random, or chasing and fighting.
/// </summary>
public enum BehaviourType {
	RandomWalk,
	ChaseAndFight,
}
