/// <summary>
/// The gift kinds, in the order of Player's switch; ImgsGift is indexed by them.
/// </summary>
public enum Save
{
	Life,
	Level,
	Rock,
	Gun,
	Protect,
	Clock,
	Fuck
}
