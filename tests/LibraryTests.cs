using System;
using System.Reflection;
using System.Runtime.Serialization;
using UnityEngine;
using mygui;
using Xunit;

public class LibraryTests
{
	[Fact]
	public void LineBreakingWrapsByWordsAndKeepsGivenBreaks()
	{
		// Each word comes out followed by a space. "one two " fits in 9 characters and adding
		// "three" would not, so a break goes in before it. The newline already in the input still
		// breaks before "four".
		Assert.Equal("one two \nthree \nfour ", MyGUI.LineBreakString("one two three\nfour", 9));
		Assert.Equal("as it is", MyGUI.LineBreakString("as it is", MyGUI.NO_LINE_BREAK));
		// Text longer than the limit is cut to 3 characters and gets " ..." appended; text of
		// exactly the limit is left alone.
		Assert.Equal("abc ...", MyGUI.ShortenString("abcdef", 3));
		Assert.Equal("abc", MyGUI.ShortenString("abc", 3));
	}

	[Fact]
	public void DigitsAreCountedFromTheRight()
	{
		// Position 0 is the ones digit of 123. Position 2 is its hundreds digit, and a position
		// past the highest digit gives 0.
		Assert.Equal(3, MyGUI.GetDigitOfNumber(0, 123));
		Assert.Equal(1, MyGUI.GetDigitOfNumber(2, 123));
		Assert.Equal(0, MyGUI.GetDigitOfNumber(3, 123));
	}

	[Fact]
	public void UVMappingsSetTheQuadAndPatchCorners()
	{
		new App();
		Mesh quad = Assets.guiPrefab.GetComponent<MyGUI>().quad;
		// The Vector4 is read as (x, y, z, w) corners: uv[0] = (x, y), uv[1] = (z, w), uv[2] = (z,
		// y), uv[3] = (x, w).
		MyGUI.SetUVMapping(quad, new Vector4(0.25f, 0.5f, 0.75f, 1f));
		Assert.Equal(new Vector2(0.25f, 0.5f), quad.uv[0]);
		Assert.Equal(new Vector2(0.75f, 1f), quad.uv[1]);
		Assert.Equal(new Vector2(0.75f, 0.5f), quad.uv[2]);
		Assert.Equal(new Vector2(0.25f, 1f), quad.uv[3]);

		Mesh patch = Assets.guiPrefab.GetComponent<MyGUI>().ninePatch;
		// The nine-patch and four-patch mappings share one mesh. The four-patch call rewrites
		// vertex 1 from the nine-patch's quarter point to the half point.
		MyGUI.SetUVMappingNinePatch(patch, Vector2.zero, Vector2.one);
		Assert.Equal(new Vector2(0.25f, 0.75f), patch.uv[1]);
		Assert.Equal(new Vector2(1f, 0f), patch.uv[15]);
		MyGUI.SetUVMappingFourPatch(patch, Vector2.zero, Vector2.one);
		Assert.Equal(new Vector2(0.5f, 0.5f), patch.uv[1]);
	}

	[Fact]
	public void AlignPlacesInsideTheParentByItsBorders()
	{
		new App();
		GameObject parent = new GameObject("parent");
		parent.transform.localScale = new Vector3(4f, 2f, 1f);
		GameObject child = new GameObject("child");
		child.transform.localScale = new Vector3(1f, 1f, 1f);
		// Align also reparents the child under the parent. Both cases are checked by the child's
		// world position, with the parent scaled 4 by 2 at the origin.
		MyGUI.Align(child.transform, parent.transform, MyGUI.GUIAlignment.Left, 0.5f, MyGUI.GUIAlignment.Top, 0f);
		Assert.Equal(new Vector3(-0.5f, 0.5f, 0f), child.transform.position);
		Assert.Same(parent.transform, child.transform.parent);

		MyGUI.Align(child.transform, parent.transform, MyGUI.GUIAlignment.Right, 0f, MyGUI.GUIAlignment.Center, 0.25f);
		Assert.Equal(new Vector3(1.5f, 0.25f, 0f), child.transform.position);
	}

	[Fact]
	public void PressAnimationsRunTheirDelegateWhenTheyEnd()
	{
		App app = App.Menu(null, App.Seasoned());
		GameObject button = Session.Visible("Credits Button");
		GUIObject o = button.GetComponent<ImageButton>();
		int ins = 0, outs = 0;
		// The in animation enlarges the button past its default size partway through. Its delegate
		// runs exactly once by the time the animation ends, within 0.15 s.
		MyGUI.PlayButtonInAnimation(new GUIEvent(MyGUI.GUIEventType.TouchDown, Vector3.zero, button, o, 0), e => ins++);
		app.session.Wait(0.05f);
		Assert.True(button.transform.localScale.x > o.DefaultSize.x);
		app.session.Wait(0.1f);
		Assert.Equal(1, ins);

		// The out animation restores the default size to three decimals and fires only its own
		// delegate, so ins stays at 1.
		MyGUI.PlayButtonOutAnimation(new GUIEvent(MyGUI.GUIEventType.TouchDown, Vector3.zero, button, o, 0), e => outs++);
		app.session.Wait(0.2f);
		Assert.Equal(1, outs);
		Assert.Equal(1, ins);
		Assert.Equal(o.DefaultSize.x, button.transform.localScale.x, 3);
	}

	[Fact]
	public void Button3DSizesItsMeshAndSelectPlaysAndCalls()
	{
		App app = App.Menu(null, App.Seasoned());
		GameObject model = new GameObject("Model");
		// The model handed to Initialize is an asset whose skinned-mesh child uses the GUI quad
		// mesh.
		Engine.MakeAsset(model);
		GameObject skin = new GameObject("Skin");
		skin.transform.parent = model.transform;
		skin.AddComponent<SkinnedMeshRenderer>().sharedMesh = Assets.guiPrefab.GetComponent<MyGUI>().quad;

		GameObject o = new GameObject("Button3D");
		o.transform.position = new Vector3(3f, -2f, 0f);
		GameObject mesh = new GameObject("Mesh");
		mesh.transform.parent = o.transform;
		mesh.AddComponent<BoxCollider>();
		Button3D b = o.AddComponent<Button3D>();
		int calls = 0;
		b.Initialize(app.Game.gui, () => calls++, new Vector3(2f, 2f, 1f), model);
		// With a requested size of 2 on x, Initialize scales the "Mesh" child to 1.1 on x.
		Assert.Equal(1.1f, mesh.transform.localScale.x, 3);

		b.Select();
		Assert.Equal(1, calls);
		// Select both calls the action once and plays sound 42, which the session prints as
		// "sound: sound42".
		Assert.Contains("sound: sound42", app.Printed);
		Assert.True(b.IsSameAs(o));
		// The focus flag is private, so it is read by reflection: SetGUIInFocus sets it and
		// LostFocus clears it.
		FieldInfo inFocus = typeof(MyGUI).GetField("isGUIElementInFocus", BindingFlags.NonPublic | BindingFlags.Instance);
		app.Game.gui.SetGUIInFocus(b);
		Assert.True((bool)inFocus.GetValue(app.Game.gui));
		b.LostFocus();
		Assert.False((bool)inFocus.GetValue(app.Game.gui));

		// Hide and Show switch the collider on the "Mesh" child, so a hidden button cannot be hit.
		b.Hide();
		Assert.False(mesh.GetComponent<Collider>().enabled);
		b.Show();
		Assert.True(mesh.GetComponent<Collider>().enabled);
	}

	[Fact]
	public void ButtonEffectGrowsFadesAndThenCalls()
	{
		App app = App.Menu(null, App.Seasoned());
		// The effect is built from one quad image and a clone of it; Initialize hides the outer
		// image's renderer.
		Image outer = app.Game.gui.Image(app.Game.gui.AddImage("Outer", app.Game.gui.AddContainer("Effect"), Vector3.one, MyGUI.GUIImageType.Quad, Vector4.zero, 0));
		GameObject inner = GameObject.Instantiate(outer.gameObject) as GameObject;
		ButtonEffect effect = new GameObject("Effect").AddComponent<ButtonEffect>();
		effect.Initialize(app.Game.gui, Vector3.one, outer.transform, inner.transform);
		Assert.False(outer.renderer.enabled);

		int calls = 0;
		// 0.05 s in, the effect is in Animate1. By 0.55 s it is Off, its callback has run once and
		// the inner image is hidden again.
		effect.StartEffect(Vector3.zero, () => calls++);
		app.session.Wait(0.05f);
		Assert.Equal(ButtonEffect.Mode.Animate1, effect.mode);
		app.session.Wait(0.5f);
		Assert.Equal(ButtonEffect.Mode.Off, effect.mode);
		Assert.Equal(1, calls);
		Assert.False(inner.renderer.enabled);
	}

	[Fact]
	public void TimesAreFormattedAsHoursMinutesSeconds()
	{
		// 3665 s is 1 h, 1 min and 5 s, giving "1:01:05". A negative count comes out as zero.
		Assert.Equal("1:01:05", DateTimeHelper.GetFormattedTime(3665));
		Assert.Equal("0:00:00", DateTimeHelper.GetFormattedTime(-5));
	}

	/// <summary>
	/// This serializable type differs from float[], so deserializing it as float[] must throw a
	/// SerializationException.
	/// </summary>
	[Serializable]
	private class Other { }

	[Fact]
	public void SerializeRoundTripsOnlyTheExpectedType()
	{
		float[] samples = { 0.5f, -1f };
		Assert.Equal(samples, NetSync.Deserialize<float[]>(NetSync.Serialize(samples)));
		Assert.Throws<SerializationException>(() => NetSync.Deserialize<float[]>(NetSync.Serialize(new Other())));
	}
}
