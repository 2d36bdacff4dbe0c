// Jobs 16-21: the main screen's parts (photo layout, screen-edge buttons, background props, item-wearables, sound, horse).
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static MainScreenTests;

public class PartsTests : GameTest
{
	[Fact]
	public void PhotoScalesItsFrameByTheScreenAspectAndPutsCloseAtTheFramesTopLeft()
	{
		MainScreenWith("AsianGirl");
		Type("click CameraButton", "wait 0.5");
		Transform photo = Find("Photo").transform, frame = photo.Find("PhotoBackground");
		Near(new Vector3(2, 2 * 0.75f / 1.5f, 1), frame.localScale);
		Near(new Vector3(1.87f, 1.9f * 0.75f / 1.5f, 1), photo.Find("snapshot").localScale);
		Bounds b = frame.renderer.bounds;
		Near(new Vector3(b.min.x, b.max.y, -5.1f), photo.Find("CloseButton").position);
	}

	[Fact]
	public void EdgeButtonsSitAtTheirScreenEdgesWithTheirPixelOffsetsScaled()
	{
		Engine.SetScreen(1280, 800);
		MainScreenWith("AsianGirl");
		float x = 20 * 1280 / 1024f, y = 20 * 800 / 768f;
		// Each button's screen corners, bottom-left and top-right.
		Vector3[] exit = OnScreen("ExitButton"), camera = OnScreen("CameraButton"), wardrobe = OnScreen("WardrobeButton"), background = OnScreen("BackgroundButton");
		Assert.Equal(new[] { x, 800 - y }, new[] { exit[0].x, exit[1].y }, Close);
		Assert.Equal(new[] { 1280 - x, 800 - y }, new[] { camera[1].x, camera[1].y }, Close);
		Assert.Equal(new[] { 1280 - x, 400 - y }, new[] { wardrobe[1].x, (wardrobe[0].y + wardrobe[1].y) / 2 }, Close);
		Assert.Equal(new[] { x, y }, new[] { background[0].x, background[0].y }, Close);
	}

	static readonly IEqualityComparer<float> Close = EqualityComparer<float>.Create((a, b) => Mathf.Abs(a - b) < 0.5f, a => 0);

	static Vector3[] OnScreen(string name)
	{
		Bounds b = Find(name).renderer.bounds;
		return new[] { Camera.main.WorldToScreenPoint(b.min), Camera.main.WorldToScreenPoint(b.max) };
	}

	// Puts a background in the scene and runs it, returning what its prop's tracks 0 and 1 held each frame.
	List<Spine.TrackEntry[]> RunProp(string background, float seconds, out int sounds)
	{
		int mark = Output.Length;
		GameObject go = (GameObject)Object.Instantiate(Resources.Load("Backgrounds/" + background));
		SkeletonAnimation prop = go.transform.Find("Prop").GetComponent<SkeletonAnimation>();
		List<Spine.TrackEntry[]> seen = new List<Spine.TrackEntry[]>();
		for (int i = 0; i < seconds * 30; i++)
		{
			Engine.Frame();
			seen.Add(new[] { prop.state.GetCurrent(0), prop.state.GetCurrent(1) });
		}
		Object.Destroy(go);
		Engine.Frame();
		sounds = Regex.Matches(Output.Substring(mark), "Sound: prop_").Count;
		return seen;
	}

	[Fact]
	public void BackgroundPropsPlayRandomSoundsOrLoopingTracksOrRandomOneShots()
	{
		Load("Loading");
		int sounds;
		// Clown_Background1: random sounds only, again and again.
		Assert.All(RunProp("Clown_Background1", 10, out sounds), t => Assert.Equal(new Spine.TrackEntry[2], t));
		Assert.InRange(sounds, 2, 99);
		// Clown_Background2: each animation loops on a track of its own.
		List<Spine.TrackEntry[]> looping = RunProp("Clown_Background2", 8, out sounds);
		Assert.All(looping, t => Assert.Equal(looping[0], t));
		Assert.All(looping[0], Assert.NotNull);
		Assert.Equal(0, sounds);
		// Cowboy_Background1: a sound, then one animation played once on track 0, and again later.
		List<Spine.TrackEntry[]> shots = RunProp("Cowboy_Background1", 12, out sounds);
		Assert.All(shots, t => Assert.Null(t[1]));
		Assert.Contains(null, shots.Select(t => t[0]).SkipWhile(e => e == null));
		Assert.InRange(shots.Select(t => t[0]).Where(e => e != null).Distinct().Count(), 2, 99);
		Assert.InRange(sounds, 2, 99);
	}

	static ItemWearable Wearable(ItemWearable basic, float x, float y)
	{
		ItemWearable item = (ItemWearable)Object.Instantiate(basic);
		item.Type = ItemWearable.ItemType.Upper;
		item.transform.position = new Vector3(x, y, -0.5f);
		return item;
	}

	[Fact]
	public void HeldItemFollowsThePointerGoesBackLeftOfTwoAndIsDiscardedRightOfIt()
	{
		MainScreenWith("AsianGirl");
		// Two tops taken off the character, as item-wearables made like the basic-clothes ones.
		ItemWearable basic = Object.FindObjectsOfType<ItemWearable>().Single(w => w.Type == ItemWearable.ItemType.Upper);
		ItemWearable kept = Wearable(basic, -8, 4), discarded = Wearable(basic, -8, -3);
		Type("down 205 538", "drag 320 307");
		Near(new Vector3(-5, -2, 1), kept.transform.position, 0.05f);
		Type("up", "wait 1");
		Near(new Vector3(MainScreenManager.Instance.CharacterWardrobePos.x, 0, 1), kept.transform.position);
		Assert.False(basic.ItemSprite.renderer.enabled);
		Type("down 205 269", "drag 900 269", "up");
		Assert.False(discarded);
		Assert.True(kept);
		Assert.True(basic.ItemSprite.renderer.enabled);
	}

	[Fact]
	public void AmbientClipIsReplacedAndSwitchedOffSoundAndMusicPlayNothing()
	{
		MainScreenWith("AsianGirl");
		SoundManager sound = SoundManager.Instance;
		AudioClip first = sound.ambientSoundSource.clip;
		Type("click BackgroundButton", "wait 1");
		AudioClip ambient = sound.ambientSoundSource.clip;
		Assert.NotSame(first, ambient);
		Assert.EndsWith("Sound: " + ambient.name, Output.TrimEnd());
		SoundManager.SoundOn = SoundManager.MusicOn = false;
		int mark = Output.Length;
		// The box, an item with the character's voice (heard only while its face is idle), the next background with its
		// prop's sounds, then the exit with its music: all silent.
		Type("click Bottom", "wait 1");
		for (int i = 0; i < 300 && Part("FaceAnimation").state.GetCurrent(0) != null; i++) Engine.Frame();
		Type("click hat_1", "click BackgroundButton", "wait 1.2");
		Assert.Same(ambient, sound.ambientSoundSource.clip);
		// The background change fades the props' sound source out, then stops it and gives its volume back.
		Assert.InRange(sound.audioSourceRandom.volume, 0.1f, 0.9f);
		Type("wait 3");
		Assert.Equal(1, sound.audioSourceRandom.volume);
		Type("click Bottom", "wait 1", "click ExitButton", "wait 0.2");
		Assert.DoesNotContain("Sound:", Output.Substring(mark));
		// A new scene's SoundManager turns both switches back on.
		Assert.True(SoundManager.SoundOn && SoundManager.MusicOn);
	}

	[Fact]
	public void CowboyHorseStartsBelowTheScreenBottomCentreAtDepthOne()
	{
		MainScreenWith("AsianGirl");
		Transform horse = Object.FindObjectsOfType<Theme_Cowboy2>().Single().transform.Find("Horse");
		// Screen point (width / 2, -height / 2): the centre, half a screen (10 units) below the bottom edge at y -10.
		Near(new Vector3(0, -20, 1), horse.position);
	}
}
