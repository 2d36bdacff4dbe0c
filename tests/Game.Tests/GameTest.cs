// Shared start of every test: a fresh engine with the host's scenes, the console captured, and commands typed as a user does.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	readonly StringWriter output = new StringWriter();
	readonly TextWriter console = Console.Out;
	// Set by a test that expects the game to log an error.
	protected bool errorsExpected;

	protected GameTest()
	{
		Console.SetOut(output);
		Engine.Reset();
		Scenes.Register();
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
	}

	public void Dispose()
	{
		Console.SetOut(console);
		if (!errorsExpected) Assert.DoesNotContain("ERROR:", Output);
	}

	protected string Output { get { return output.ToString(); } }

	protected static void Load(string scene)
	{
		Application.LoadLevel(scene);
		Engine.Frame();
	}

	protected static void Type(params string[] commands)
	{
		foreach (string command in commands) Program.Command(command);
	}

	// Title screen, Play, then the character chosen on the select screen; seeded after the title screen seeds from the
	// clock, so the main screen's random choices are the same each run.
	protected static void MainScreenWith(string character)
	{
		Load("StartScreen");
		Type("click Play", "wait 1");
		UnityEngine.Random.seed = 0;
		Type("click " + character, "wait 1");
	}

	protected static SkeletonAnimation Part(string name)
	{
		return GameManager.Instance.leftSpineCharacter.transform.Find(name).GetComponent<SkeletonAnimation>();
	}

	// The attachment worn in a slot of the left character's FaceAnimation or BodyAnimation, or null.
	protected static string Worn(string part, string slot)
	{
		Spine.Attachment attachment = Part(part).skeleton.FindSlot(slot).Attachment;
		return attachment == null ? null : attachment.Name;
	}
}
