/// <summary>
/// Enemy animation kinds; ShareAnims are built only for Walk and Run.
/// </summary>
public enum EnemyAnimType {
	Idle,
	Walk,
	Run,
	Attack,
	Hit,
}
