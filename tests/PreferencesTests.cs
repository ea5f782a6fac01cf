/*
 * Preferences-screen tests. Each opens the screen from a seasoned menu and drives it by taps, keys
 * and drags. They check the value stored in PlayerPrefs and the text the list then shows, and
 * cover dropdowns, radio dialogs, the port text inputs, scrolling and the help and menu buttons.
 */
using UnityEngine;
using Xunit;

public class PreferencesTests
{
	/// <summary>
	/// Opens preferences from a menu whose prefs skip the first-start dialogs and checks that the
	/// mode switched.
	/// </summary>
	private static App Opened()
	{
		App app = App.Menu(null, App.Seasoned());
		app.Tap("Preferences Button");
		Assert.Equal(Game.Mode.Preferences, app.Game.mode);
		return app;
	}

	[Fact]
	public void ADropdownChoiceIsStoredAndShown()
	{
		App app = Opened();
		// The dropdown opens a radio dialog whose first entry reads "5 seconds". Choosing "2"
		// stores 2, closes the dialog and shows dialog 28 as the row's text.
		app.Tap("Button Dropdown Transmit Time");
		Assert.Equal("5 seconds", app.Text("Radio 0"));

		app.Tap("2");
		Assert.Equal(2, PlayerPrefs.GetInt("preferenceTransmitTime"));
		Assert.Equal(app.Game.state.GetDialog(28), app.Text("Item Transmit Time"));
		Assert.False(app.Shows("Close Dialog Button"));
	}

	[Fact]
	public void TheRadioDialogMarksTheStoredChoice()
	{
		App app = Opened();
		// The choice is stored before the dialog opens, so radio "1" must use the ON mapping and
		// "0" the OFF one; each is told apart by uv[1].x.
		app.Game.state.SetPreferenceStartStopSound(1);
		app.Tap("Button Dropdown Alert Sound");
		Vector2[] on = Session.Visible("1").GetComponent<MeshFilter>().mesh.uv;
		Vector2[] off = Session.Visible("0").GetComponent<MeshFilter>().mesh.uv;
		Assert.Equal(Game.GUI_UV_RADIO_BUTTON_ON.z, on[1].x);
		Assert.Equal(Game.GUI_UV_RADIO_BUTTON_OFF.z, off[1].x);

		// Tapping the dimmed background closes the dialog and keeps the stored choice.
		app.Tap("Dim Background");
		Assert.False(app.Shows("Close Dialog Button"));
		Assert.Equal(1, PlayerPrefs.GetInt("preferenceStartStopSound"));
	}

	[Fact]
	public void APortTakesDigitsOnlyUpToFiveAndReturnAccepts()
	{
		App app = Opened();
		app.Tap("Button TextInput Monitor Port");
		// Five backspaces clear the port field. Letters are dropped and input stops at five
		// digits: "2a6b9x01234" keeps 2, 6, 9, 0, 1, giving "26901".
		for (int i = 0; i < 5; i++)
		{
			app.session.Key("Backspace");
		}
		app.session.Type("2a6b9x01234");
		Assert.Equal("26901", app.Text("Value"));
		// Two left arrows put the cursor between "269" and "01". Delete removes the "0", and
		// typing 5 there gives "26951".
		app.session.Key("LeftArrow");
		app.session.Key("LeftArrow");
		app.session.Key("Delete");
		app.session.Type("5");
		Assert.Equal("26951", app.Text("Value"));

		app.session.Key("Return");
		app.session.Wait(0.1f);
		Assert.Equal(26951, PlayerPrefs.GetInt("preferenceServerPort"));
		Assert.Equal("26951", app.Text("Item Monitor Port"));
	}

	[Fact]
	public void EqualPortsGiveAWarningAndKeepTheStoredPort()
	{
		App app = Opened();
		app.Tap("Button TextInput Broadcast Port");
		for (int i = 0; i < 5; i++)
		{
			app.session.Key("Backspace");
		}
		// Entering the monitor port 26843 as broadcast port warns with dialog 30 and keeps the
		// stored 23144.
		app.session.Type("26843");
		app.session.Key("Return");
		app.session.Wait(0.1f);
		Assert.Equal(app.Game.state.GetDialog(30), app.Text("Content"));
		Assert.Equal(23144, PlayerPrefs.GetInt("preferenceBroadcastPort"));
	}

	[Fact]
	public void ThePhoneTypesPortsOnTheScreenKeyboard()
	{
		App app = App.Menu(new System.Collections.Generic.Dictionary<string, string> { { "platform", "Android" } }, App.Seasoned());
		app.Tap("Preferences Button");
		app.Tap("Button TextInput Monitor Port");
		// On Android, one backspace turns 26843 into "2684" and typing 7 gives 26847.
		app.session.Key("Backspace");
		app.session.Type("7");
		app.session.Key("Return");
		app.session.Wait(0.1f);
		Assert.Equal(26847, PlayerPrefs.GetInt("preferenceServerPort"));
	}

	[Fact]
	public void TheListScrollsByDragToTheLastRows()
	{
		App app = Opened();
		Assert.False(app.Shows("Button Dropdown Mirror Camera"));
		// The drag starts on the broadcast-port label and moves through screen points x 240, y 400
		// to 800 in steps of 50. This scrolls the list far enough to reveal the mirror-camera row.
		app.session.Press("Label Broadcast Port", 0);
		for (int y = 400; y <= 800; y += 50)
		{
			app.session.Press("240 " + y, 0);
		}
		app.session.Release(0);
		Assert.True(app.Shows("Button Dropdown Mirror Camera"));

		app.Tap("Button Dropdown Mirror Camera");
		Assert.Equal(app.Game.state.GetDialog(52), app.Text("Title"));
	}

	[Fact]
	public void HelpOpensAndBackReturnsToTheMenu()
	{
		App app = Opened();
		app.Tap("Help Button");
		Assert.Equal(app.Game.state.GetDialog(0), app.Text("Title"));
		app.Tap("Close Dialog Button");

		// The menu button leaves preferences for the menu and its server button.
		app.Tap("Menu Button");
		Assert.Equal(Game.Mode.Menu, app.Game.mode);
		Assert.True(app.Shows("Server Button"));
	}
}
