// The start: does the host's part (Unity loading the main scene and running it) and plays one path through the game,
// printing what the game shows at each step. The platform's server is the REST server stand-in on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using TALNETRO;
using Example;

using var server = new RestServerStandIn();
NetworkCommunication.BaseUrl = server.Url;
// Holds the number of server requests already printed; Requests prints only the ones after it and
// then moves it to the end.
int seen = 0;

// A signed-in player who finished the in-game tutorial earlier; no progress saved yet.
PlayerPrefs.SetString("BigTimeUserID", "player-1");
PlayerPrefs.SetInt("BigTimeInGameTutorialSlot001", 1);

SceneBuilder scene = SceneBuilder.Build();
// Build leaves the first frame unrun, so half a second of frames lets the scene start and send its
// first requests before anything is read.
Engine.Run(0.5f);
Say("start", $"platform scene {scene.platform.currentScene}, panel {PanelManager.Instance.type}; behind it the game's home (shown: {scene.home.activeSelf})");
Requests();

SceneBuilder.Tap(scene.playButton);
Engine.Run(0.2f);
Say("play button", $"platform scene {scene.platform.currentScene}; level select shown: {scene.levelSelect.activeSelf}");
LevelSelect();

// Taps level 1's button and runs 0.1 s of frames so the level loads and starts.
scene.PlayLevel(1);
Say("level 1", $"'{scene.main.levelText.text}', ropes {scene.main.chainHolders.Count}, score {LevelController.Score.GetDecryptedInt}, gravity {Physics2D.gravity}, challenge bar shown: {scene.platform.isShowChallenge}");
Say("", $"candy held still while the bar shows: {scene.candy.rb.isKinematic}");
// A down frame and then an up frame; the next line shows whether the bar closed and the candy was
// let go.
SceneBuilder.TapScreen();
Engine.Run(0.3f);
Say("tap", $"challenge bar shown: {scene.platform.isShowChallenge}, in-game UI shown: {scene.foreground.ingameUI.gameObject.activeSelf}, candy held still: {scene.candy.rb.isKinematic}");

// Swipes across the middle link of the first rope over three frames, so the rope count and the
// candy's joints drop afterwards.
scene.CutRope();
Say("swipe", $"ropes left {scene.main.chainHolders.Count}, ropes holding the candy {scene.candy.GetConnectedChainHolders().Count}, candy joints {scene.candy.GetComponents<DistanceJoint2D>().Length}");
// Each Touch moves the candy onto the star and sends both trigger contacts; the count printed
// after each one should rise by one.
foreach (string star in new[] { "Star0", "Star1", "Star2" })
{
	scene.Touch(star);
	Say("star", $"candy at {scene.candy.transform.position} touches {star}: {Stars.instance.numStars.GetDecryptedInt} star(s)");
}
scene.Touch("Ticket");
// Objects destroyed by the pickup go only at the end of a frame, so one Step must run before
// Find("Ticket") can return null.
Engine.Step();
Say("ticket", $"picked up (pickup gone: {scene.main.activeLevelRoot.Find("Ticket") == null}); tickets queued {Queue()}");
scene.Touch("Character");
Say("character", $"lights open: {Character.instance.lights.All(l => l.isPlaying)}");
// The mouth reacts to the candy's child body collider, not to the candy's own collider.
SceneBuilder.Contact(scene.Find<Collider2D>("Character/Mouth"), scene.candyBody);
Engine.Run(0.5f);
Say("mouth", $"candy in {scene.candy.transform.parent.name}, status {MainController.instance.status}; stars {Stars.instance.numStars.GetDecryptedInt}, stored {LevelController.GetNumStar(1)} (4 = perfect), total {LevelController.TotalStars.GetDecryptedInt}, platinum {LevelController.PlatinumStars.GetDecryptedInt}, unlocked level {LevelController.UnlockLevel}, score {LevelController.Score.GetDecryptedInt}");
Say("", $"tickets queued {Queue()}; reported: {string.Join(", ", Analytics.events.Select(e => e.Name + " " + string.Join(" ", e.Data.Select(d => d.Key + "=" + d.Value))))}");
// Three seconds give the game over panel time to open before it is printed.
Engine.Run(3f);
GameOverPanel();

SceneBuilder.Tap(scene.nextButton);
Engine.Run(0.2f);
// Level 2 uses the gadget layout, so the next line names each of these types that has an object in
// the loaded level.
Type[] gadgets = { typeof(Spider), typeof(Bubble), typeof(Blower), typeof(Portal), typeof(Spike), typeof(GravityButton), typeof(Slide), typeof(LightningRegion), typeof(CircleSuspension) };
Say("next level", $"'{scene.main.levelText.text}', gadgets: {string.Join(", ", gadgets.Where(g => UnityEngine.Object.FindObjectOfType(g) != null).Select(g => g.Name))}");
Spider spider = UnityEngine.Object.FindObjectOfType<Spider>();
scene.CutRope();
Say("swipe", $"ropes left {scene.main.chainHolders.Count}; the spider let go of the rope and falls: {spider.transform.parent == scene.main.activeLevelRoot && !spider.GetComponent<Rigidbody2D>().isKinematic}");
// Puts the candy at y -9 falling; the panel is still closed after 0.4 s and opens during the extra
// second run next.
scene.MoveCandy(new Vector3(0, -9, 0));
Engine.Run(0.4f);
Say("candy falls", $"off screen at y {scene.candy.transform.position.y}: status {MainController.instance.status}, score {LevelController.Score.GetDecryptedInt}; game over panel yet: {scene.gameover.gameObject.activeSelf}");
Engine.Run(1f);
GameOverPanel();

SceneBuilder.Tap(scene.retryButton);
Engine.Run(0.2f);
Say("retry", $"'{scene.main.levelText.text}' again, attempts {PlayerPrefs.GetInt("MiniGameLevel2Attempt")}, score {LevelController.Score.GetDecryptedInt}");
SceneBuilder.Contact(scene.Find<Collider2D>("Spike"), scene.candyBody);
Engine.Step();
// A destroyed candy makes FindObjectOfType return null, so the candy property compares equal to
// null.
Say("spike", $"candy broken: {scene.candy == null}, status {MainController.instance.status}");
Engine.Run(1.1f);
GameOverPanel();

SceneBuilder.Tap(scene.levelListButton);
Engine.Run(0.2f);
Say("level list", $"level select shown: {scene.levelSelect.activeSelf}, play shown: {scene.play.activeSelf}");
LevelSelect();

SceneBuilder.Tap(scene.homeButton);
Engine.Run(0.2f);
Say("quit", $"platform scene {scene.platform.currentScene}, panel {PanelManager.Instance.type}; game's home shown: {scene.home.activeSelf}");
Say("errors", Engine.Exceptions.Count == 0 ? "none" : string.Join("; ", Engine.Exceptions.Select(e => e.Message)));
// The exit code is 0 only when Engine recorded no exceptions during the run.
return Engine.Exceptions.Count == 0 ? 0 : 1;

void Say(string step, string what)
{
	Console.WriteLine($"{step,-12} {what}");
}

string Queue()
{
	Dictionary<string, int> queue = OfflineCache.Instance.Data.QueueCredits;
	// Prints "none" for a null queue, else each key with its count, e.g. "Slot001 x2".
	return queue == null ? "none" : string.Join(", ", queue.Select(q => q.Key + " x" + q.Value));
}

void Requests()
{
	foreach (RestServerStandIn.Request r in server.Requests.Skip(seen))
	{
		// Only the fields listed here that the form actually holds are printed.
		string[] fields = { "gameName", "achievements", "eventName", "num", "combo" };
		Say("  server got", r.Path + " " + string.Join(" ", fields.Where(r.Form.ContainsKey).Select(f => f + "=" + r.Form[f])));
	}
	seen = server.Requests.Count;
}

void LevelSelect()
{
	// The scroll's normalized position runs from 0 to 1 across five pages, so times 4 and rounded
	// it gives the page index 0..4; e.g. 0.5 gives 2, shown as page 3.
	int page = Mathf.RoundToInt(scene.scroll.scrollRect.horizontalNormalizedPosition * 4);
	string Button(int n)
	{
		LevelButton b = scene.levelButtons[n - 1];
		// A hidden button text marks a locked level; a hidden star row marks the newest unlocked
		// level.
		if (!b.cButton.buttonText.activeSelf) return n + " locked";
		string text = b.cButton.buttonText.GetComponent<TextMeshProUGUI>().text;
		if (!b.starRoot.activeSelf) return text + " (newest, no stars)";
		// Counts the active star images; the first star's sprite tells platinum from gold.
		return text + " " + b.stars.Count(s => s.activeSelf) + (b.stars[0].GetComponent<Image>().sprite == b.platinumStar ? " platinum" : " gold") + " stars";
	}
	Say("level select", $"page {page + 1} of 5, total stars {scene.select.numStarText.text}, unlocked level {LevelController.UnlockLevel}; buttons: {Button(1)}, {Button(2)}, {Button(3)}; prev {scene.select.prev.activeSelf}, next {scene.select.next.activeSelf}");
}

void GameOverPanel()
{
	Say("game over", $"panel shown: {scene.gameover.gameObject.activeSelf}, score {scene.gameover.scoreText.text} (total + platinum stars); saved progress wwsd_player-1 = \"{PlayerPrefs.GetString("wwsd_player-1")}\"; tickets queued {Queue()} (sent)");
	// Prints the requests the finished level sent, such as the queued tickets.
	Requests();
}
