/*
 * Start-up tests. They cover the title screen before the menu, the first counted start, and the
 * Android promo screen shown on a later start. That promo cycles through its images, opens a store
 * link only after being held past the parental gate, and can be cancelled.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void TitleThenMenuWithGameAndStartCounter()
	{
		// For the first second only the loading image shows and no game object exists. By 2.5 s
		// the menu is up and the start counter is 1.
		App app = new App();
		app.session.Wait(1f);
		Assert.True(app.Shows("Loading Image"));
		Assert.Null(GameObject.Find("Game(Clone)"));

		app.session.Wait(1.5f);
		Assert.False(app.Shows("Loading Image"));
		Assert.Equal(Game.Mode.Menu, app.Game.mode);
		Assert.True(app.Shows("Server Button"));
		Assert.Equal(1, PlayerPrefs.GetInt("startupCounter"));
	}

	/// <summary>
	/// An Android start with counter 4 and the given last promo index, which brings up the promo
	/// screen.
	/// </summary>
	private static App Promo(int lastPromoShown)
	{
		return new App(new Dictionary<string, string> { { "platform", "Android" } },
			new Dictionary<string, int> { { "startupCounter", 4 }, { "lastPromoShown", lastPromoShown } });
	}

	[Fact]
	public void HoldingThePromoPastTheGateOpensItsStoreLinkAndTheIndexCycles()
	{
		// Index 2 shows "promo2" and stores 0, so the next start cycles back to the first promo.
		App app = Promo(2);
		app.session.Wait(0.1f);
		Assert.Equal("promo2", Session.Visible("Center Button").renderer.material.mainTexture.name);
		Assert.Equal(0, PlayerPrefs.GetInt("lastPromoShown"));

		app.session.Press("Center Button", 0);
		app.session.Wait(Game.PARENTAL_GATE_DURATION + 0.2f);
		// The expected link is read by reflection from the private Android URL list, at the index
		// of the promo shown.
		string[] links = (string[])typeof(IntroScene).GetField("PROMO_URLS_ANDROID", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		Assert.Contains("url: " + links[2], app.Printed);
	}

	[Fact]
	public void ReleasingThePromoBeforeTheGateOpensNothing()
	{
		// Releasing at half the gate and then waiting a full gate must open no link.
		App app = Promo(0);
		app.session.Press("Center Button", 0);
		app.session.Wait(Game.PARENTAL_GATE_DURATION / 2);
		app.session.Release(0);
		app.session.Wait(Game.PARENTAL_GATE_DURATION);
		Assert.DoesNotContain("url:", app.Printed);
	}

	[Fact]
	public void CancelShowsTheTitleAndThenTheMenu()
	{
		App app = Promo(0);
		// Cancel replaces the promo with the title screen, and the menu follows within 2.5 s.
		app.session.Tap("Cancel Button");
		Assert.False(app.Shows("Center Button"));
		Assert.True(app.Shows("Loading Image"));
		app.session.Wait(2.5f);
		Assert.Equal(Game.Mode.Menu, app.Game.mode);
	}

	[Fact]
	public void TheDesktopNeverShowsThePromo()
	{
		App app = new App(null, new Dictionary<string, int> { { "startupCounter", 4 } });
		app.session.Wait(0.1f);
		Assert.False(app.Shows("Center Button"));
		Assert.True(app.Shows("Loading Image"));
	}
}
