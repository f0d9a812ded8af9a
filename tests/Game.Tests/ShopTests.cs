/*
 * Drives the shop through TestPlayer, which replays typed commands against the client and returns
 * text dumps of the current panel. The GameServerStandIn behind the shared fixture lets a test set
 * balances and owned packs directly and inspect the orders it received. Each test signs up its own
 * email so that accounts on the shared server stay apart. Billing and ad state are read or armed
 * with player.Static, and a paid purchase is armed with TestMakeNextPurchaseSucceed before each
 * tap that should be paid.
 */
using GameServer;

// The shop from the start, driven as a player types it: the token balance, category packs bought with
// tokens, token packs and ad removal through the billing stand-in (unpaid unless a test makes it pay),
// and the ads.
public class ShopTests : IClassFixture<ServerFixture>
{
	/// <summary>
	/// xUnit builds one fixture per test class, so every test here shares this server and its
	/// accounts.
	/// </summary>
	private readonly ServerFixture m_server;

	public ShopTests(ServerFixture server)
	{
		m_server = server;
	}

	/// <summary>Signs up, gives the account this many tokens on the server, and opens the shop.</summary>
	private TestPlayer InShop(string email, int tokens)
	{
		TestPlayer player = new TestPlayer(m_server.Root).SignUp(email);
		m_server.Server.FindUser(email).Tokens = tokens;
		// Changing the balance on the server alone does not reach the client; the pause and resume
		// make it refetch, as the count test below shows.
		player.Run("pause", "resume", "tap OnShopButtonClicked");
		return player;
	}

	[Fact]
	public void TheTokenCountShowsTheServersCountAndFollowsIt()
	{
		TestPlayer player = new TestPlayer(m_server.Root).SignUp("count@example.com");
		player.Run("tap OnShopButtonClicked");
		// A fresh account starts with 10 tokens.
		Assert.Contains("m_label: 10\n", player.Run("show"));
		m_server.Server.FindUser("count@example.com").Tokens = 42;
		player.Run("pause", "resume");
		Assert.Contains("m_label: 42\n", player.Run("show"));
	}

	[Fact]
	public void ABoughtCategoryPackIsOwnedAndUnlocked()
	{
		TestPlayer player = InShop("pack@example.com", 120);
		// The pack at OnClick 2 costs 50: the balance goes from 120 to 70, and the server records
		// it as item 1.
		player.Run("tap OnClick 2", "tap OnBuyButtonClicked");
		string shop = player.Run("show");
		Assert.StartsWith("panel: ShopPanel", shop);
		Assert.Contains("m_label: 70\n", shop);
		Assert.Contains("m_buyLabel: OWNED", shop);
		Assert.Equal(new[] { 1 }, m_server.Server.FindUser("pack@example.com").OwnedItems);

		// In the category picker pack 1 now toggles; pack 2 is still locked and opens the shop.
		player.Run("tap OnBackButtonClicked", "tap OnStartGameButtonClicked", "tap OnInviteFriendButtonClicked",
			"tap OnUsernameButtonClicked", "tap OnChooseCategoriesButtonClicked", "tap OnClick 2");
		Assert.Equal("ChooseCategoriesPanel", player.Panel);
		player.Run("tap OnClick 3");
		Assert.Equal("ShopPanel", player.Panel);
	}

	[Fact]
	public void ConfirmPurchaseRoutesTooFewTokensAndAnOwnedPack()
	{
		TestPlayer player = InShop("refused@example.com", 10);
		player.Run("tap OnClick 2");
		// With only 10 tokens the client refuses at the tap itself and never offers the buy
		// button.
		Assert.Equal("NotEnoughTokensPanel", player.Panel);

		// The client believes 60 tokens; the server has 20, then the pack is already owned there.
		GameServerStandIn.User user = m_server.Server.FindUser("refused@example.com");
		user.Tokens = 60;
		// The pause and resume make the client take 60 as the balance; the server is then lowered
		// to 20 without a refresh, so the refusal comes from the server.
		player.Run("tap OnOkayButtonClicked", "pause", "resume");
		user.Tokens = 20;
		player.Run("tap OnClick 2", "tap OnBuyButtonClicked");
		Assert.Equal("NotEnoughTokensPanel", player.Panel);
		player.Run("tap OnOkayButtonClicked");
		Assert.Equal("ShopPanel", player.Panel);

		user.Tokens = 60;
		user.OwnedItems.Add(2);
		// The pack at OnClick 3 is item 2, which the server already lists as owned.
		player.Run("pause", "resume", "tap OnClick 3", "tap OnBuyButtonClicked");
		Assert.Equal("ItemAlreadyOwnedPanel", player.Panel);
		player.Run("tap OnOkayButtonClicked");
		Assert.Equal("ShopPanel", player.Panel);
		// Neither refusal charged anything.
		Assert.Equal(60, user.Tokens);
	}

	[Fact]
	public void TokenPacksAreCreditedOnlyWhenPaidAndEachOrderOnce()
	{
		TestPlayer player = new TestPlayer(m_server.Root).SignUp("tokens@example.com");
		player.Run("tap OnShopButtonClicked", "tap OnGetMoreTokensButtonClicked");
		string store = player.Run("show");
		Assert.StartsWith("panel: IAPShopPanel", store);
		// The placeholder $4.99 is replaced by the price the store's inventory reports.
		Assert.Contains("m_nameLabel: 600 Tokens\n  label 4 m_priceLabel: $0.99", store);

		player.Run("tap OnClick 2");
		Assert.Equal(10, m_server.Server.FindUser("tokens@example.com").Tokens);
		Assert.Contains("m_label: 10\n", player.Run("show"));

		player.Static("GoogleIAB", "TestMakeNextPurchaseSucceed");
		player.Run("tap OnClick 2");
		// 10 + 600 = 610.
		Assert.Contains("m_label: 610\n", player.Run("show"));

		// The credited order is consumed: the same pack sells again, and the store hands no order back.
		player.Static("GoogleIAB", "TestMakeNextPurchaseSucceed");
		player.Run("tap OnClick 2");
		player.Run("tap OnBackButtonClicked", "tap OnGetMoreTokensButtonClicked");
		// 610 + 600 = 1210; reopening the store would resend any order left unconsumed, so a total
		// above 1210 would show double crediting.
		Assert.Equal(1210, m_server.Server.FindUser("tokens@example.com").Tokens);
		Assert.Contains("m_label: 1210\n", player.Run("show"));
	}

	[Fact]
	public void PendingPurchasesAreKeptUntilCreditedAndSentOneAtATime()
	{
		// A private server is used because this test stops it, which would break the shared one
		// for the other tests.
		GameServerStandIn server = new GameServerStandIn(7);
		// The port is kept so that the restart below listens where the client already connects.
		int port = server.Start();
		try
		{
			TestPlayer player = new TestPlayer(server.Root).SignUp("queue@example.com");
			player.Run("tap OnShopButtonClicked", "tap OnGetMoreTokensButtonClicked");
			server.Stop();
			player.Static("GoogleIAB", "TestMakeNextPurchaseSucceed");
			player.Run("tap OnClick 1");
			player.Static("GoogleIAB", "TestMakeNextPurchaseSucceed");
			player.Run("tap OnClick 2");
			// With the server down, neither paid order can be credited, so the balance stays at
			// 10.
			Assert.Contains("m_label: 10\n", player.Run("show"));

			// Back online, opening the store queues both orders again behind the two kept ones; the four
			// go out one after another, and the server credits each order once.
			server.Start(port);
			player.Run("tap OnBackButtonClicked", "tap OnGetMoreTokensButtonClicked");
			IReadOnlyList<string> sent = server.TokenOrderRequests;
			Assert.Equal(4, sent.Count);
			Assert.NotEqual(sent[0], sent[1]);
			Assert.Equal(sent.Take(2), sent.Skip(2));
			// 10 + 100 for the pack at OnClick 1 + 600 for the pack at OnClick 2 = 710, despite
			// four requests.
			Assert.Equal(710, server.FindUser("queue@example.com").Tokens);
			// The file of kept orders is removed once all of them are credited.
			Assert.False(File.Exists(Path.Combine(player.DataPath, "pendingPurchases.fcx")));
		}
		finally
		{
			// Stopping in finally shuts the server down even when an assertion fails while it is
			// running.
			server.Stop();
		}
	}

	[Fact]
	public void AStoreThatCannotListItsProductsSellsNothing()
	{
		TestPlayer player = new TestPlayer(m_server.Root).SignUp("closed@example.com");
		player.Run("tap OnShopButtonClicked");
		// After the reset the store cannot list its products, so even the armed purchase below
		// sells nothing.
		player.Static("GoogleIAB", "TestReset");
		player.Static("GoogleIAB", "TestMakeNextPurchaseSucceed");
		player.Run("tap OnGetMoreTokensButtonClicked", "tap OnRemoveAdsButtonClicked");
		string shop = player.Run("show");
		Assert.StartsWith("panel: ShopPanel", shop);
		Assert.Contains("remove ads", shop);
		// A spinner left in the dump would mean the shop stayed waiting on the store.
		Assert.DoesNotContain("(spinner)", shop);
		Assert.True((bool)player.Static("AdManager", "AreAdsEnabled"));
	}

	[Fact]
	public void RemovingAdsNeedsAPaidPurchaseAndLastsAfterARestart()
	{
		TestPlayer player = new TestPlayer(m_server.Root).SignUp("noads@example.com");
		player.Run("tap OnShopButtonClicked", "tap OnRemoveAdsButtonClicked");
		Assert.Contains("remove ads", player.Run("show"));
		Assert.True((bool)player.Static("AdManager", "AreAdsEnabled"));

		player.Static("GoogleIAB", "TestMakeNextPurchaseSucceed");
		player.Run("tap OnRemoveAdsButtonClicked");
		Assert.DoesNotContain("remove ads", player.Run("show"));
		// Exactly one ad-free order reached the server.
		Assert.Single(m_server.Server.AdFreeOrders);
		player.Run("tap OnBackButtonClicked");
		Assert.False((bool)player.Static("AdMobAndroid", "IsBannerShowing"));
		player.Run("quit");

		// Reusing the data path stands in for a restart that keeps the saved local state.
		TestPlayer again = new TestPlayer(m_server.Root, player.DataPath);
		// A known password is set on the server so that the sign-in below can succeed.
		m_server.Server.FindUser("noads@example.com").Password = "secret1";
		again.SignIn("noads@example.com", "secret1");
		Assert.Equal("GameListPanel", again.Panel);
		// Ads stay off after the restart.
		Assert.False((bool)again.Static("AdMobAndroid", "IsBannerShowing"));
		again.Run("tap OnShopButtonClicked");
		Assert.DoesNotContain("remove ads", again.Run("show"));
	}

	[Fact]
	public void TheBannerShowsOnTheGameListOnlyAndAGameAsksForAnInterstitial()
	{
		// An opponent with the username "adsfoe" lets the player below start a game by typing that
		// name.
		new TestPlayer(m_server.Root).SignUp("adsfoe@example.com", "adsfoe");
		TestPlayer player = new TestPlayer(m_server.Root).SignUp("ads@example.com");
		Assert.Contains("  ad: banner\n", player.Run("show"));
		Assert.DoesNotContain("ad: banner", player.Run("tap OnShopButtonClicked", "show"));
		Assert.Contains("  ad: banner\n", player.Run("tap OnBackButtonClicked", "show"));

		player.Run("tap OnStartGameButtonClicked", "tap OnInviteFriendButtonClicked", "tap OnUsernameButtonClicked",
			"type 1 adsfoe", "tap OnStartGameButtonClicked");
		Assert.Equal("OverviewPanel", player.Panel);
		Assert.False((bool)player.Static("AdMobAndroid", "IsBannerShowing"));
		// Entering a game hides the banner and requests an interstitial.
		Assert.True((bool)player.Static("MoPubAndroid", "IsInterstitialLoaded"));

		// Back on the overview after a turn, the requested interstitial shows.
		string shown = player.Run("tap OnPlayButtonClicked", "tap OnFinishedButtonClicked", "tap OnSubmitButtonClicked", "show");
		Assert.StartsWith("panel: OverviewPanel", shown);
		Assert.Contains("  ad: interstitial\n", shown);
		// One wait step later the interstitial is gone.
		Assert.DoesNotContain("ad: interstitial", player.Run("wait 1", "show"));
	}
}
