using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void TitleThenMenuWithGameAndStartCounter()
	{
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
}
