/*
 * Menu tests. The stored startupCounter and preferenceVersion decide which dialog, if any, the
 * menu opens with on each start. They also cover how the menu buttons, the Android store bridge
 * and the platform setting change what is shown and printed.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MenuTests
{
	/// <summary>
	/// Builds prefs for a start after the given number of earlier starts, storing the current
	/// version so that no version warning appears.
	/// </summary>
	private static Dictionary<string, int> Started(int times)
	{
		return new Dictionary<string, int> { { "startupCounter", times }, { "preferenceVersion", Game.VERSION } };
	}

	/// <summary>
	/// Settings that make the app run as on Android, where the store and Java bridge calls are
	/// printed.
	/// </summary>
	private static readonly Dictionary<string, string> Android = new Dictionary<string, string> { { "platform", "Android" } };

	[Fact]
	public void TheFirstStartShowsTheDisclaimerAndClosingItOpensHelp()
	{
		// With no stored prefs this is the first start: the disclaimer titled "Important" opens,
		// closing it opens help (dialog 7), and closing help leaves the menu Ready.
		App app = App.Menu();
		Assert.Equal("Important", app.Text("Title"));

		app.Tap("Close Dialog Button");
		Assert.Equal(app.Game.state.GetDialog(7), app.Text("Title"));

		app.Tap("Close Dialog Button");
		Assert.False(app.Shows("Close Dialog Button"));
		Assert.Equal(Menu.Mode.Ready, app.Find<Menu>("Menu").mode);
	}

	[Fact]
	public void TheThirdStartOffersTheDesktopVersions()
	{
		// A stored counter of 2 makes this the third start, which opens dialog 64.
		App app = App.Menu(null, Started(2));
		Assert.Equal(app.Game.state.GetDialog(64), app.Text("Title"));
	}

	[Fact]
	public void AnotherStoredVersionWarnsOnce()
	{
		// A stored version of 1 differs from Game.VERSION, so dialog 65 appears. The current
		// version is then stored, so the warning does not return on the next start.
		App app = App.Menu(null, new Dictionary<string, int> { { "startupCounter", 5 }, { "preferenceVersion", 1 } });
		Assert.Equal(app.Game.state.GetDialog(65), app.Text("Title"));
		Assert.Equal(Game.VERSION, PlayerPrefs.GetInt("preferenceVersion"));
	}

	[Fact]
	public void CreditsOpenAndATouchAnywhereClosesThem()
	{
		App app = App.Menu(null, Started(5));
		Assert.False(app.Shows("Close Dialog Button"));

		app.Tap("Credits Button");
		Assert.Equal(app.Game.state.GetDialog(5), app.Text("Title"));
		// Tapping the background closes the credits dialog, as no close button remains.
		app.Tap("Background Image");
		Assert.False(app.Shows("Close Dialog Button"));

		app.Tap("Help Button");
		Assert.Equal(app.Game.state.GetDialog(7), app.Text("Title"));
	}

	[Fact]
	public void RateItAsksTheStoreOnThePhone()
	{
		App app = App.Menu(Android, Started(5));
		app.Tap("RateIt Button");
		// The rate button goes through the Java bridge and prints a call to showMarketDialog on
		// some instance.
		Assert.Matches(@"java: \S+\.instance\.showMarketDialog\(\)", app.Printed);
	}

	[Fact]
	public void TheFourthStartOnAPhoneAsksForARatingAndTheDesktopDoesNot()
	{
		// A counter of 3 makes this the fourth start. Only the Android unit asks for a rating and
		// marks the counter as displayed.
		App phone = App.Menu(Android, Started(3));
		Assert.Contains("showMarketDialog", phone.Printed);
		Assert.True(phone.Game.state.hasStartupCounterBeenDisplayed);

		App desktop = App.Menu(null, Started(3));
		Assert.False(desktop.Game.state.hasStartupCounterBeenDisplayed);
	}

	[Fact]
	public void UpgradeBuysThroughTheBridgeAndStaysUnpaidUntilTheStoreAnswers()
	{
		App app = App.Menu(Android, Started(5));
		// Tapping upgrade only asks the bridge to buy product 0; the button and the unpaid state
		// stay until the store's answer arrives.
		app.Tap("Upgrade Button");
		Assert.Contains("buyProduct(0)", app.Printed);
		Assert.True(app.Shows("Upgrade Button"));
		Assert.False(app.Game.state.jniBridge.isProduct0Acquired);

		// The store's callback, as the phone would send it.
		app.Game.state.SwitchToProductAcquiredBySend("product0");
		Assert.False(app.Shows("Upgrade Button"));
		Assert.True(app.Game.state.jniBridge.isProduct0Acquired);
	}

	[Fact]
	public void AnUnknownProductKeepsThePaygate()
	{
		App app = App.Menu(null, Started(5));
		// Neither "product1" nor product index 1 unlocks product 0, so the upgrade button stays.
		app.Game.state.SwitchToProductAcquiredBySend("product1");
		app.Game.SwitchToProductAcquired(1);
		Assert.True(app.Shows("Upgrade Button"));
		Assert.False(app.Game.state.jniBridge.IsProductAcquired(0));
	}

	[Fact]
	public void QuitEndsTheApp()
	{
		App app = App.Menu(null, Started(5));
		app.Tap("Quit Button");
		Assert.True(Engine.IsQuitting);
	}

	[Fact]
	public void TheIPhoneHasNoQuitButton()
	{
		// On the IPhonePlayer platform the quit button is left out while the other menu buttons
		// remain.
		App app = App.Menu(new Dictionary<string, string> { { "platform", "IPhonePlayer" } }, Started(5));
		Assert.False(app.Shows("Quit Button"));
		Assert.True(app.Shows("Preferences Button"));
	}
}
