/*
 * Exercises UI widget components in a booted scene: fitting, wrapping and shadowing of text,
 * device-dependent sprite and atlas textures, button states, screen-corner alignment and loading
 * indicators. Each test calls Main first for a fixed orthographic camera, builds objects, then
 * advances with Scene.Frames or UIScene.Seconds before asserting. Components are often added to
 * inactive objects and activated afterwards, so their setup runs with every field already set.
 * DeviceSupportInfo.GraphicPrefix is static, so it is reset where a test depends on its value.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class WidgetTests
{
	// The boot scene with its camera looking along z from z -10, orthographic over a view of 6 x 10.
	static GameObject Main()
	{
		GameObject main = Scene.Main();
		// With orthographicSize 5 the view spans y -5 to 5, and the alignment expectations later
		// depend on that.
		Camera.main.orthographic = true;
		Camera.main.orthographicSize = 5;
		Camera.main.transform.position = new Vector3(0, 0, -10);
		return main;
	}

	static TextMesh Label(string name, string text, int fontSize)
	{
		GameObject go = new GameObject(name, typeof(MeshRenderer));
		TextMesh mesh = go.AddComponent<TextMesh>();
		mesh.text = text;
		mesh.fontSize = fontSize;
		return mesh;
	}

	[Fact]
	public void TextsShrinkToTheirWidthWrapAndCastShadows()
	{
		Main();
		// a character is 0.05 units per font size point wide in the stand-in
		TextMesh caption = Label("caption", "A long caption text", 40);
		// Worked number: 19 characters at size 40 are 19 × 0.05 × 40 = 38 wide; size 15 gives
		// 14.25 and size 16 gives 15.2, so 15 is the largest size that fits.
		caption.gameObject.AddComponent<TextAlignment>().maxWidth = 15;
		TextMesh story = Label("story", "one two three four five six", 20);
		// At size 20 each character is 1 unit, so "one two three" (13) fits in 15 but adding "
		// four" (18) does not, which gives the expected break.
		story.gameObject.AddComponent<TextWrapper>().maxWidth = 15;
		ShadowText shadow = caption.gameObject.AddComponent<ShadowText>();
		shadow.down = shadow.right = true;
		shadow.shift = 0.1f;
		// too long for its box at any size: the smallest size, not 0 (the font's default size)
		TextMesh title = Label("title", "A title", 10);
		// Even at size 1, the 7 characters are 0.35 wide, which is still over 0.1.
		title.gameObject.AddComponent<SpecialTextAlignment>().textBoundsX = 0.1f;
		Scene.Frames(1);
		Assert.Equal(15, caption.fontSize);
		Assert.Equal(1, title.fontSize);
		Assert.Equal("one two three\nfour five six", story.text);
		TextMesh down = caption.transform.Find("captionShadowDown").GetComponent<TextMesh>();
		// The down shadow sits 0.1 below the text and 0.01 further along z, behind it from the
		// camera's view.
		Assert.Equal(new Vector3(0, -0.1f, 0.01f), down.transform.localPosition);
		Assert.Equal(new Color(0, 0, 0), down.color);
		// The shadow carries the caption's TextAlignment width, so it shrinks the same way as the
		// caption.
		Assert.Equal(15, down.GetComponent<TextAlignment>().maxWidth);

		caption.text = "Short";
		Scene.Frames(1);
		// "Short" is 5 × 0.05 × 40 = 10 wide at the first size, so the size returns to 40 rather
		// than staying at 15, and both shadows copy the new text.
		Assert.Equal(40, caption.fontSize);
		Assert.Equal(new[] { "Short", "Short" }, new[] { down.text, caption.transform.Find("captionShadowRight").GetComponent<TextMesh>().text });
	}

	[Fact]
	public void SpritesTakeTheirTexturesAndAtlasFramesForTheDevice()
	{
		GameObject main = Main();
		// Cleared so the sprite below wakes before any prefix is known.
		DeviceSupportInfo.GraphicPrefix = null;
		// woken before the boot chain has looked at the device
		GameObject sprite = new GameObject("sprite", typeof(MeshRenderer));
		sprite.AddComponent<SingleSprite>().assetName = "Map/chest";
		Assert.Null(sprite.renderer.material.mainTexture);
		main.GetComponent<DeviceSupportInfo>().Check();
		Assert.Equal("Low", DeviceSupportInfo.GraphicPrefix);
		sprite.SetActive(false);
		// Re-enabling makes the sprite load again, now under the "Graphics/Low/" prefix.
		sprite.SetActive(true);
		Assert.Same(Resources.Load("Graphics/Low/Map/chest"), sprite.renderer.material.mainTexture);

		EngineHost.AddResource("Graphics/Low/Map/atlas", new TextAsset("{\"frames\": {\"star.png\": {\"frame\": {\"x\": 64, \"y\": 32, \"w\": 64, \"h\": 32}, "
			+ "\"rotated\": false, \"trimmed\": false}}, \"meta\": {\"size\": {\"w\": 256, \"h\": 128}}}"));
		GameObject star = UIScene.Build("Map", "stars/star");
		star = star.transform.Find("stars/star").gameObject;
		// Kept inactive until the renderer, the filter and both names are in place.
		star.SetActive(false);
		star.AddComponent<MeshRenderer>();
		star.AddComponent<MeshFilter>();
		AtlasSprite atlasSprite = star.AddComponent<AtlasSprite>();
		atlasSprite.assetName = "Map/atlas";
		atlasSprite.spriteName = "star.png";
		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		// The warning goes to the console, so it is captured here; finally restores the real
		// writer even if activation throws.
		Console.SetOut(log);
		try { star.SetActive(true); } finally { Console.SetOut(console); }
		// Worked number: u runs from 64/256 = 0.25 to 128/256 = 0.5, and v runs downward from
		// -32/128 = -0.25 to -64/128 = -0.5.
		Assert.Equal(new[] { new Vector2(0.25f, -0.25f), new Vector2(0.5f, -0.25f), new Vector2(0.25f, -0.5f), new Vector2(0.5f, -0.5f) },
			star.GetComponent<MeshFilter>().mesh.uv);
		// no texture under that name: the warning names the object by its place in the scene
		Assert.Contains("Game object 'Map/stars/star'", log.ToString());

		GameObject button = new GameObject("button");
		button.AddComponent<MeshRenderer>();
		button.AddComponent<Button>();
		ButtonSprite buttonSprite = button.AddComponent<ButtonSprite>();
		// The expected idle and click textures share this name's "green_button_" stem, under
		// Graphics/Low/Popups.
		buttonSprite.disableButtonName = "green_button_disable";
		Scene.Frames(1);
		Texture idle = Resources.Load("Graphics/Low/Popups/green_button_idle") as Texture;
		Assert.Same(idle, button.renderer.material.mainTexture);
		Vector2 screen = Camera.main.WorldToScreenPoint(button.transform.position);
		// The touch is placed at the button's own screen point, so it hits the button.
		Input.SetTouches(new Touch(screen, TouchPhase.Began));
		Scene.Frames(1);
		Assert.Same(Resources.Load("Graphics/Low/Popups/green_button_click"), button.renderer.material.mainTexture);
		Input.SetTouches(new Touch(screen, TouchPhase.Ended));
		Scene.Frames(1);
		Assert.Same(idle, button.renderer.material.mainTexture);
		// The setter swaps the texture at once, with no frame stepped.
		buttonSprite.InactiveButton = true;
		Assert.Same(Resources.Load("Graphics/Low/Popups/green_button_disable"), button.renderer.material.mainTexture);
		buttonSprite.InactiveButton = false;
		Assert.Same(idle, button.renderer.material.mainTexture);
	}

	[Fact]
	public void OrthoAlignmentPinsObjectsToScreenCornersAndLoadersShowTheyAreBusy()
	{
		Main();
		GameObject topLeft = new GameObject("topLeft"), bottomRight = new GameObject("bottomRight");
		foreach (GameObject go in new[] { topLeft, bottomRight }) {
			// Half of this scale (0.5 wide, 0.25 high) is what keeps each object inside the screen
			// edge.
			go.transform.localScale = new Vector3(1f, 0.5f, 1f);
			go.SetActive(false);
		}
		OrthoAlignment a = topLeft.AddComponent<OrthoAlignment>(), b = bottomRight.AddComponent<OrthoAlignment>();
		a.horizontalAlignment = hAligment.Left;
		a.verticalAlignment = vAligment.Top;
		a.screenWidthProportion = 0f;
		a.screenHeightProportion = 1f;
		b.horizontalAlignment = hAligment.Right;
		b.verticalAlignment = vAligment.Bottom;
		b.screenWidthProportion = 1f;
		b.screenHeightProportion = 0f;
		topLeft.SetActive(true);
		bottomRight.SetActive(true);
		// Worked number: the left edge -3 plus 0.5 gives -2.5, and the top 5 minus 0.25 gives
		// 4.75.
		Assert.Equal(new Vector3(-2.5f, 4.75f, 0f), topLeft.transform.position);
		Assert.Equal(new Vector3(2.5f, -4.75f, 0f), bottomRight.transform.position);

		TextMesh loading = Label("loading", "", 10);
		loading.gameObject.AddComponent<LoaderIndicator>();
		string[] shown = new string[5];
		for (int i = 0; i < 5; i++) {
			// Five samples 0.55 s apart see one, two and three dots, then none, then the count
			// wraps to one.
			UIScene.Seconds(0.55f);
			shown[i] = loading.text;
		}
		Assert.Equal(new[] { "Loading.", "Loading..", "Loading...", "Loading", "Loading." }, shown);

		GameObject loader = Scene.Build("loader", "Squirell_Animation", "loaderText");
		loader.SetActive(false);
		loader.transform.Find("Squirell_Animation").gameObject.AddComponent<Animation>();
		loader.transform.Find("loaderText").gameObject.AddComponent<TextMesh>();
		GameObject popup = new GameObject("popup");
		SpinnerLoader spinner = popup.AddComponent<SpinnerLoader>();
		spinner.loaderPrefab = loader;
		spinner.loaderText = "Buying";
		spinner.Show();
		// The second Show must not add a second loader; the assertion below finds exactly one
		// child.
		spinner.Show();
		Assert.Single(popup.GetComponentsInChildren<SpinnerLoader>(), s => s.transform.childCount == 1);
		Transform shownLoader = popup.transform.GetChild(0);
		Assert.True(shownLoader.gameObject.activeSelf);
		Assert.Equal("Buying", shownLoader.Find("loaderText").GetComponent<TextMesh>().text);
		Assert.Equal(1.5f, shownLoader.Find("Squirell_Animation").animation["Squirell_Animation"].speed);
		spinner.Hide();
		// One frame lets the hidden loader's removal take effect before the child count is
		// checked.
		Scene.Frames(1);
		Assert.Equal(0, popup.transform.childCount);
	}
}
