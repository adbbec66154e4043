/// <summary>
/// A track view that reacts when the player runs into it while invincible.
/// </summary>
public interface IInvincibleHitReceiver
{
	void OnInvincibleHit();
}
