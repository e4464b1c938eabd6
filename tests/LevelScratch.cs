using BubblesEngine;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class LevelScratch {
	readonly ITestOutputHelper o;
	public LevelScratch(ITestOutputHelper o) { this.o = o; }

	[Fact]
	public void Scratch4()
	{
		foreach (string l in new[] { "2 3 - - 1 1,\n- - - 33,", "1 3 - - 2 2,\n- - - 33,", "1 2 - - 3 3,\n- - - 33," }) {
			LevelScene s = LevelScene.Load(l, 3);
			LevelScene.Frames(2);
			o.WriteLine(l + " actual " + s.ActualType + " next " + s.controler.nextBall.GetComponent<Bubble>().type);
		}
	}

	[Fact]
	public void Scratch3()
	{
		LevelScene s = LevelScene.Load("- - - - 1 1 - - 2 2 - - 3 3 - - 4 4 - - 33,\n- - - 2 - - - 3 - - - 4 - - - 1,");
		LevelScene.Frames(2);
		Bubble hanging = s.At(1, 4 * s.ActualType - 1);
		s.ShootAtPair();
		for (int i = 0; i < 400; i++) { LevelScene.Frames(1); if (i % 10 == 0) o.WriteLine(i * 0.02f + " " + (hanging ? hanging.transform.position.ToString() : "gone") + " score " + s.data.playerScore); }
	}

	[Fact]
	public void Scratch2()
	{
		LevelScene s = LevelScene.Load("- 3 1 2 1 2 - - - - - - - - - - - - - - 33,\n4,");
		LevelScene.Frames(2);
		GameObject ball = s.controler.actualBall;
		o.WriteLine("actual " + s.ActualType);
		s.ShootUpAt(0.2f);
		Bubble b = ball.GetComponent<Bubble>();
		o.WriteLine("cell " + b.line + "," + b.column + " static " + b.IsStatic + " pos " + b.transform.localPosition + " ex " + EngineHost.LastException);
		float r = s.grid.transform.worldToLocalMatrix.MultiplyVector(b.transform.localToWorldMatrix.MultiplyVector(Vector3.right * b.radius)).magnitude;
		o.WriteLine("radius " + r);
	}

	[Fact]
	public void Scratch()
	{
		LevelScene s = LevelScene.Load("1 1 2 2 3 3 4 4 1 1 2 2 3 3 4 4 - - - - 33,");
		LevelScene.Frames(2);
		o.WriteLine("actual " + s.ActualType + " next " + s.controler.nextBall.GetComponent<Bubble>().type + " shots " + s.data.playerBubbles);
		o.WriteLine("actual pos " + s.controler.actualBall.transform.position + " scale " + s.controler.actualBall.transform.lossyScale + " rot " + s.controler.actualBall.transform.rotation);
		o.WriteLine("layout y " + s.layout.transform.localPosition + " freeze " + PlayerControler.freezeShootForLookup);
		int t = s.ActualType;
		GameObject ball = s.controler.actualBall;
		s.shooter.transform.position = new Vector3(0.25f + 0.5f * (2 * (t - 1) + 0.5f), -7, 0);
		LevelScene.Tap(new Vector3(3, -3, 0));
		for (int i = 0; i < 60; i++) { LevelScene.Frames(1); o.WriteLine(i + " " + (ball ? ball.transform.localPosition.ToString() : "gone") + " score " + s.data.playerScore + " count " + s.Count()); }
		o.WriteLine("shots " + s.data.playerBubbles + " ex " + EngineHost.LastException);
	}
}
