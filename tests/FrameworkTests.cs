/*
 * Drives engine-wide framework parts on the bare main object from Scene.Main(). The first test
 * runs the boot task chain against a server port where nothing listens. The second uses
 * PopupManager, which shows one popup at a time. The third runs a SceneChange task through
 * TaskManager. Each test steps frames and then checks which components, popups and scenes remain.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

public class FrameworkTests {

	[Fact]
	public void BootChainStopsAtTheFailingConfigTask()
	{
		GameObject main = Scene.Main();
		// Port 0 makes the listener take a free loopback port. Stopping it at once leaves a port
		// that refuses connections, so the first request to the server fails.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		WWW.BaseAddress = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		string problem = null;
		// The handler keeps the message of the connection problem; a non-null value ends the wait
		// loop below.
		main.GetComponent<EventManager>().AddHandler("ConnectionProblemEvent", e => problem = ((ConnectionProblemEvent)e).messageToSend);
		new GameObject("Bootstrap").AddComponent<Bootstrap>().loadLevel = "Loader";

		// Waits at most 3000 frames, sleeping 2 ms between frames so background work has time to
		// run. The 30 further frames let the chain settle before the checks.
		for(int i = 0; i < 3000 && problem == null; i++){
			Scene.Frames(1);
			Thread.Sleep(2);
		}
		Scene.Frames(30);

		Assert.NotNull(problem);
		Assert.NotNull(main.GetComponent<BubbleAgeManager>().apiConfig);
		Assert.Null(main.GetComponent<APIConfigRemote>());
		// The next task removes itself once run; it and the rest are still waiting.
		Assert.NotNull(main.GetComponent<LangDetermination>());
		Assert.NotNull(main.GetComponent<StartPopups>());
		Assert.Equal("Loader", Application.loadedLevelName);
	}

	[Fact]
	public void PopupsShowOneAtATimeAndTheNextShowsWhenTheTopOneCloses()
	{
		GameObject main = Scene.Main();
		GameObject prefab = Scene.Build("Info_popup", "closeBtn", "title", "description");
		prefab.SetActive(false);
		prefab.transform.Find("closeBtn").gameObject.AddComponent<Button>();
		InfoPopup info = prefab.AddComponent<InfoPopup>();
		info.titleText = prefab.transform.Find("title").gameObject.AddComponent<TextMesh>();
		info.descriptionText = prefab.transform.Find("description").gameObject.AddComponent<TextMesh>();
		main.GetComponent<PopupManager>().popups.Add(new NamePrefabPair { name = "Info_popup", prefab = prefab });

		BubbleLand.GameHelpers.ShowInfoPopup("first");
		BubbleLand.GameHelpers.ShowInfoPopup("second");
		Scene.Frames(1);
		InfoPopup[] popups = main.GetComponentsInChildren<InfoPopup>(true);
		Assert.Equal(2, popups.Length);
		// Only the first popup is active; the second waits inactive under the main object.
		Assert.Equal(new[] { true, false }, new[] { popups[0].gameObject.activeSelf, popups[1].gameObject.activeSelf });
		Assert.Equal("first", popups[0].descriptionText.text);

		popups[0].transform.Find("closeBtn").GetComponent<Button>().onTouchEnded(true);
		Scene.Frames(1);
		// Unity's == reports a destroyed object as null, so this checks that closing the top popup
		// destroyed it.
		Assert.True(popups[0] == null);
		Assert.True(popups[1].gameObject.activeSelf);
		Assert.Equal("second", popups[1].descriptionText.text);
	}

	[Fact]
	public void SceneChangeRunsThroughItsTransition()
	{
		GameObject main = Scene.Main();
		SceneChange sceneChange = main.AddComponent<SceneChange>();
		sceneChange.newScene = "Map";
		string levelAtEnd = null;
		sceneChange.complete += task => levelAtEnd = Application.loadedLevelName;
		TaskManager taskManager = main.GetComponent<TaskManager>();
		taskManager.AddTask(sceneChange, 0, -1);
		taskManager.StartTasks();

		Scene.Frames(5);
		// Five frames in, no scene has loaded yet and ButtonManager is disabled.
		Assert.Equal("", Application.loadedLevelName);
		Assert.False(main.GetComponent<ButtonManager>().enabled);
		Scene.Frames(30);

		// The complete callback recorded the loaded scene at the moment it fired. By then buttons
		// are enabled again and the fade component has been removed.
		Assert.Equal("Map", levelAtEnd);
		Assert.True(main.GetComponent<ButtonManager>().enabled);
		Assert.Null(main.GetComponent<SceneFadeTranstion>());
	}
}
