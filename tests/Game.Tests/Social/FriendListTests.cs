using Facebook.Unity;
using FuzzNetClient.FuzzServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The friends a tier card offers to challenge: fetched from the server into the card's friend
/// cache, fetched again once the player signs in with Facebook, and listed on the card.
/// </summary>
public class FriendListTests
{
	private readonly OneVsOneConfigTile m_Card;

	public FriendListTests()
	{
		MatchScene.Start();
		m_Card = MatchScene.Card("Rookie");
	}

	/// <summary>
	/// A Facebook friend of the player who plays the game.
	/// </summary>
	private static void Friend(string pName)
	{
		SocialWorld.Player(pName).FacebookId = "fb-" + pName;
		FB.AddFriend(FB.k_LocalUserId, "fb-" + pName);
	}

	private FriendChallengeBar[] Rows()
	{
		return m_Card.GetComponentsInChildren<FriendChallengeBar>();
	}

	[Fact]
	public void FriendsAreListedOnceSignedInAndOneIsChallenged()
	{
		Friend("ann");
		Friend("bob");
		FriendChallengeTests.Row(m_Card, "ButtonSetChallenge");
		Assert.True(((GameObject)SocialWorld.Get(m_Card, "m_FacebookLoginRoot")).activeSelf);

		m_Card.OnFacebookLoginSelected();
		EngineLoop.StepSeconds(1.0f);
		Assert.Equal(new[] { "ann", "bob" }, System.Array.ConvertAll(Rows(), r => ((UILabel)SocialWorld.Get(r, "m_NameLabel")).text));

		FriendChallengeTests.Click(Rows()[1], "m_ChallengeButton");
		EngineLoop.StepSeconds(5.0f);
		SocialWorld.NoExceptions();
		Assert.Equal(GameController.GameType.ChallengeSet, GameController.Instance.ActiveGameType);
		Assert.Equal("bob", MatchManager.Instance.ActiveOneOnOne.mOpponent.PlayerData.Name);
		Assert.Equal(900, SocialWorld.Balance("Currency_Coins"));
	}
}
