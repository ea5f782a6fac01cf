/*
 * Checks that a server unit whose transmit time is set to instant sound shows no
 * activate-transmission button after six seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class AudioTests
{
	[Fact]
	public void InstantSoundNeverPauses()
	{
		Dictionary<string, int> prefs = App.Seasoned();
		prefs["preferenceTransmitTime"] = (int)State.TransmitTime.InstantSound;
		App app = App.Unit("Server Button", null, prefs, true);
		app.session.Wait(6f);
		Assert.False(app.Shows("Activate Transmission Button"));
	}
}
