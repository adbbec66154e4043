/// <summary>
/// The kinds of pickup. A pickup's definition asset is named "Pickup_" and the kind's name, and
/// the name is also its localisation key. The values stay below 24: PickupManager keeps arrays of
/// 24 by kind. The shop lists the upgrades from Hugo up to Count.
/// </summary>
public enum ePickups
{
	None = 0,
	Hugo,
	CoinSmall,
	CoinLarge,
	CoinRing,
	CoinJump,
	CoinMultiplier,
	ScoreMultiplier,
	Invincibility,
	Rocket,
	DoubleJump,
	Magnet,
	Gem,
	Token,
	MysteryBox,
	GiftDice,
	TimeExtend,
	LetterPickup,
	Skateboard,
	BoostStart,
	PointsLarge,
	TrickGrind,
	Count
}

// Pickup scripts import this namespace; it holds no type of its own.
namespace FFPickups
{
}
