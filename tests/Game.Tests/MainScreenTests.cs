// Jobs 12-15: the main screen's buttons (next wardrobe, change background, take photo, exit), pressed as a user does.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine;
using Xunit;

public class MainScreenTests : GameTest
{
	// The host's wardrobes, in the order the main screen keeps them.
	public static readonly Theme.ThemeType[] Wardrobes = { Theme.ThemeType.Clown1, Theme.ThemeType.Cowboy2, Theme.ThemeType.Dancer1,
		Theme.ThemeType.Pirate1, Theme.ThemeType.Princess1, Theme.ThemeType.Sports1 };

	/// <summary>
	/// Single throws unless exactly one object found has this name.
	/// </summary>
	public static GameObject Find(string name)
	{
		return UnityEngine.Object.FindObjectsOfType<GameObject>().Single(g => g.name == name);
	}

	public static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
	{
		// Compares the distance between the points, so the tolerance bounds all three axes
		// together.
		Assert.True(Vector3.Distance(expected, actual) < tolerance, "expected " + expected + ", got " + actual);
	}

	[Fact]
	public void WardrobeButtonClosesTheBoxMovesItOffAndOpensTheNextOne()
	{
		MainScreenWith("AsianGirl");
		MainScreenManager screen = MainScreenManager.Instance;
		// From the last wardrobe the next is the first (RulesTests): step off it first.
		if (screen.currentTheme.Type == Wardrobes[5]) Type("click WardrobeButton", "wait 2.5");
		Theme old = screen.currentTheme;
		Type("click WardrobeButton", "wait 2.5");
		Theme next = screen.currentTheme;
		// The +1 cannot run past the array, because the step above leaves the last wardrobe.
		Assert.Equal(Wardrobes[Array.IndexOf(Wardrobes, old.Type) + 1], next.Type);
		Assert.Equal(screen.OffScreenWardrobePos.x, old.transform.position.x, 3);
		Assert.False(old.transform.Find("ScrollArea").collider.enabled);
		Near(screen.WardrobeDefaultPos, next.transform.position);
		Assert.True(next.transform.Find("ScrollArea").collider.enabled);
		// The next box arrives already open, with its lid at the open height.
		Assert.Equal(7.231f, next.transform.Find("Top").localPosition.y, 3);
		Assert.True(Find("WardrobeButton").activeSelf);
	}

	[Fact]
	public void BackgroundButtonSlidesANewBackgroundInAndDestroysTheOldAfterTheMove()
	{
		MainScreenWith("AsianGirl");
		Background old = UnityEngine.Object.FindObjectsOfType<Background>().Single();
		// The expected background follows the wardrobe's type index, wrapping after twelve values.
		int index = ((int)MainScreenManager.Instance.currentTheme.Type + 1) % 12;
		// Even indices give background 1 and odd ones background 2, e.g. index 3 gives "2".
		string theme = ((Theme.ThemeType)index).ToString().TrimEnd('1', '2'), number = (index % 2 + 1).ToString();
		Type("click BackgroundButton");
		Background next = UnityEngine.Object.FindObjectsOfType<Background>().Single(b => b != old);
		Assert.Equal(theme + "_Background" + number + "(Clone)", next.name);
		// Just after the click the new background is still sliding in from the right.
		Assert.InRange(next.transform.position.x, 1, 15);
		// The old background is moved to the WayBack layer so the incoming one draws over it.
		Assert.All(old.GetComponentsInChildren<Renderer>(), r => Assert.Equal("WayBack", r.sortingLayerName));
		Type("wait 0.4");
		// Still alive at 0.4 s, and destroyed by 0.8 s, once the slide ends.
		Assert.True(old);
		Type("wait 0.4");
		Assert.False(old);
		Assert.Equal(0, next.transform.position.x, 3);
		Assert.Contains("Sound: " + theme.ToUpper() + "AMBIENCE_BG" + number, Output);
	}

	[Fact]
	public void CameraButtonSavesAPngAndShowsThePhotoUntilItIsClicked()
	{
		MainScreenWith("AsianGirl");
		GameObject exit = Find("ExitButton"), backgroundButton = Find("BackgroundButton");
		SkeletonAnimation face = Part("FaceAnimation");
		// Read before the click, since the file takes the next number.
		int number = ScreenshotManager.ScreenShotNumber + 1;
		Type("click CameraButton", "wait 0.5");
		// Single requires the folder to hold only this screenshot.
		string file = Directory.GetFiles(Application.persistentDataPath).Single();
		Assert.Equal("CostumeParty_" + number + "_" + DateTime.Now.ToString("dd-MM-yy") + ".png", Path.GetFileName(file));
		byte[] png = File.ReadAllBytes(file);
		Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 4, 0, 0, 0, 3, 0 }, png.Take(24));
		// Its image data inflates to 768 rows of 1024 RGB pixels, each after a filter byte, and shows the scene, not a blank.
		MemoryStream pixels = new MemoryStream();
		// Reads a big-endian length from bytes 33-36 and inflates that many bytes from offset 41.
		// This takes the image data to follow the header directly in a single chunk.
		new ZLibStream(new MemoryStream(png, 41, png[33] << 24 | png[34] << 16 | png[35] << 8 | png[36]), CompressionMode.Decompress).CopyTo(pixels);
		// 768 × (1 + 1024 × 3) = 768 × 3073 = 2,360,064 bytes.
		Assert.Equal(768 * (1 + 1024 * 3), pixels.Length);
		// A single-colour image would give at most two distinct bytes (filter byte plus colour),
		// so more than two shows real content.
		Assert.True(pixels.ToArray().Distinct().Count() > 2);
		GameObject photo = Find("Photo");
		Assert.False(exit.activeSelf || backgroundButton.activeSelf);
		// Dressing is switched off while the photo shows and comes back once it is dismissed.
		Assert.Empty(face.GetComponents<SpineCharacterInteractions>());
		Type("click Photo");
		Assert.False(photo.activeSelf);
		Assert.True(exit.activeSelf && backgroundButton.activeSelf);
		Near(MainScreenManager.Instance.WardrobeDefaultPos, MainScreenManager.Instance.currentTheme.transform.position);
		Assert.Single(face.GetComponents<SpineCharacterInteractions>());
	}

	[Fact]
	public void ExitButtonOpensTheSelectScreenWithTheCharacterHidden()
	{
		MainScreenWith("AsianGirl");
		Type("click ExitButton", "wait 0.2");
		Assert.Equal("SelectScreen", Application.loadedLevelName);
		Assert.False(Part("FaceAnimation").renderer.enabled || Part("BodyAnimation").renderer.enabled);
		Assert.Empty(Part("BodyAnimation").GetComponents<SpineCharacterInteractions>());
	}
}
