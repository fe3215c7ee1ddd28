/*
 * Main installs Scene.Build as the engine's scene builder, loads scene 0, then feeds each line of
 * standard input, split on spaces, to Run until the input ends, a line reads "quit" or a script
 * asks to quit, and then runs Quit. Run turns a command into engine state: Input fields for
 * touches and keys, direct method calls for buttons, or contacts that Hit and Land send through
 * Contact to every script on both objects. Most commands end in OneFrame, which advances the
 * engine one frame and then clears the one-frame input flags. Find and Address turn a word into a
 * GameObject. Show prints state read through reflection on GameManager's public fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The console player: builds scene 0, then takes one command a line in the place of the phone's
/// screen, touch, keys and physics contacts (shared/PLAYER.md), running frames at 60 a second.
/// </summary>
public static class Program
{
	public static void Main()
	{
		// Set before LoadScene so that loading scene 0 builds it through Scene.Build.
		Engine.SceneBuilder = Scene.Build;
		Engine.LoadScene(0);
		string line;
		// The quit flag is tested before a line is read, so a script that asks to quit stops the
		// loop without waiting for more input; ReadLine gives null at the end of input.
		while (!Application.quitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			try
			{
				Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is InvalidCastException || e is ArgumentException)
			{
				Console.WriteLine("Can't read: " + line);
			}
		}
		// Runs however the loop ended, including at the end of input.
		Quit();
	}

	/// <summary>OnApplicationQuit to every script, then the prefs are written.</summary>
	public static void Quit()
	{
		Engine.Broadcast("OnApplicationQuit");
		PlayerPrefs.Flush();
	}

	/// <summary>
	/// Invariant culture, so "0.5" reads the same whatever the machine's locale.
	/// </summary>
	static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

	/// <summary>Runs one command of shared/PLAYER.md's table.</summary>
	public static void Run(string[] words)
	{
		// A blank line has no words and runs no frame.
		if (words.Length == 0)
			return;
		switch (words[0])
		{
			case "wait":
				Wait(Number(words[1]));
				break;
			case "down":
			case "move":
				Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0f);
				// down and move share the position and the held flag; only down raises the
				// one-frame mouseDown edge.
				Input.mouseDown = words[0] == "down";
				Input.mouseHeld = true;
				OneFrame();
				break;
			case "up":
				// The position is left where the last down or move put it.
				Input.mouseHeld = false;
				Input.mouseUp = true;
				OneFrame();
				break;
			case "key":
				Input.keyDown = Enum.Parse<KeyCode>(words[1]);
				OneFrame();
				break;
			case "click":
				GameObject target = Find(words[1]);
				if (target == null)
					return;
				// The method is tried on every script of the object, with the optional fourth word
				// as its argument; the message is printed only when no call returned true. A frame
				// runs either way.
				if (Scripts(target).All(s => !Engine.Call(s, words[2], words.Length > 3 ? words[3] : null)))
					Console.WriteLine("No method " + words[2] + " on " + words[1]);
				OneFrame();
				break;
			case "tap":
				// A missing object prints Find's message and still costs a frame.
				Find(words[1])?.SendMessage("OnMouseDown");
				OneFrame();
				break;
			case "scroll":
				ScrollRect scroll = Find(words[1])?.GetComponent<ScrollRect>();
				if (scroll == null)
					return;
				scroll.horizontalNormalizedPosition = Number(words[2]);
				// After the position is set, onValueChanged is raised here with the new position,
				// so its listeners, such as the help scroll's in Scene.cs, run.
				scroll.onValueChanged.Invoke(new Vector2(scroll.horizontalNormalizedPosition, scroll.verticalNormalizedPosition));
				OneFrame();
				break;
			case "hit":
				Hit(Address(words[1]), Address(words[2]));
				break;
			case "land":
				Land(words.Length > 1 ? Number(words[1]) : (float?)null);
				break;
			case "pause":
				// Pause and resume are broadcast back to back with no frame between them.
				Engine.Broadcast("OnApplicationPause", true);
				Engine.Broadcast("OnApplicationPause", false);
				break;
			case "show":
				Show();
				break;
			default:
				Console.WriteLine("Unknown command: " + words[0]);
				break;
		}
	}

	public static void Wait(float seconds)
	{
		// The frame count is seconds × 60 rounded: 0.5 gives 30 frames, 0.01 gives 1, and 0.008
		// (0.48) gives none.
		for (int i = 0; i < Math.Round(seconds * 60f); i++)
			OneFrame();
	}

	static void OneFrame()
	{
		Engine.Frame();
		// The edges are cleared only after the frame has run, so each down, up or key is seen for
		// exactly one frame, while mouseHeld stays set until up.
		Input.mouseDown = Input.mouseUp = false;
		Input.keyDown = KeyCode.None;
	}

	static GameObject Find(string name)
	{
		// When several objects share a name, an active one wins over an inactive one, such as a
		// template under the inactive Prefabs; among equals the first in Engine.Objects is kept.
		GameObject found = Engine.Objects.Where(o => o.name == name).OrderBy(o => o.activeInHierarchy ? 0 : 1).FirstOrDefault();
		if (found == null)
			Console.WriteLine("No object " + name);
		return found;
	}

	static List<GameObject> Balls()
	{
		Transform parent = GameManager.instance.BallsParent.transform;
		// Child order under BallsParent gives the ball numbers used by Address and Show: b0 is
		// child 0.
		return Enumerable.Range(0, parent.childCount).Select(i => parent.GetChild(i).gameObject).ToList();
	}

	/// <summary>The block or item in each slot of a row, by its index in the parent row.</summary>
	static GameObject[] Slots(GameObject row)
	{
		GameObject[] slots = new GameObject[7];
		for (int i = 0; i < row.transform.childCount; i++)
		{
			GameObject child = row.transform.GetChild(i).gameObject;
			// The slot comes from a block's Row or an item's Break index. Children that are
			// inactive, or that have neither component or an index outside 0–6, are left out, and
			// a later child with the same index replaces an earlier one.
			int slot = child.GetComponent<Row>()?.myIndexInParent ?? child.GetComponent<Break>()?.myIndexInParent ?? -1;
			if (child.activeInHierarchy && slot >= 0 && slot < 7)
				slots[slot] = child;
		}
		return slots;
	}

	/// <summary>Balls are b0, b1 …; a block or item is R.C; anything else goes by its name.</summary>
	static GameObject Address(string address)
	{
		GameObject found = null;
		string[] parts = address.Split('.');
		// "b2" gives the third ball and "3.4" row 3, slot 4. A word such as "bar" fails the number
		// parse and falls through to the name lookup.
		if (address.StartsWith("b") && int.TryParse(address.Substring(1), out int ball))
			found = ball < Balls().Count ? Balls()[ball] : null;
		else if (parts.Length == 2 && int.TryParse(parts[0], out int row) && int.TryParse(parts[1], out int slot))
			found = row < 8 && GameManager.instance.InstantiatedRowPrefabs[row] != null && slot < 7 ? Slots(GameManager.instance.InstantiatedRowPrefabs[row])[slot] : null;
		else
			return Find(address);
		if (found == null)
			Console.WriteLine("Nothing at " + address);
		return found;
	}

	/// <summary>A contact: OnTriggerEnter2D where a collider is a trigger, else OnCollisionEnter2D, to both; then one frame.</summary>
	static void Hit(GameObject a, GameObject b)
	{
		if (a == null || b == null)
			return;
		Collider2D colliderA = a.GetComponent<Collider2D>(), colliderB = b.GetComponent<Collider2D>();
		// A contact needs an enabled collider on each object and both objects active in the
		// hierarchy.
		if (colliderA == null || colliderB == null || !colliderA.enabled || !colliderB.enabled || !a.activeInHierarchy || !b.activeInHierarchy)
		{
			Console.WriteLine("No contact between " + a.name + " and " + b.name);
			return;
		}
		Contact(a, b);
		OneFrame();
	}

	static void Contact(GameObject a, GameObject b)
	{
		// One trigger collider on either side makes the whole contact a trigger. Each side's
		// scripts then get the other side's Collider2D, or for a collision a Collision2D naming
		// the other object, first a's scripts and then b's.
		bool trigger = a.GetComponent<Collider2D>().isTrigger || b.GetComponent<Collider2D>().isTrigger;
		foreach ((GameObject self, GameObject other) in new[] { (a, b), (b, a) })
			foreach (MonoBehaviour script in Scripts(self))
				Engine.Call(script, trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D", trigger ? (object)other.GetComponent<Collider2D>() : new Collision2D(other));
	}

	/// <summary>Each moving ball reaches the floor at X, or at its own x kept within the board; then one frame.</summary>
	static void Land(float? x)
	{
		GameObject floor = Find("Down");
		foreach (GameObject ball in Balls())
		{
			Rigidbody2D body = ball.GetComponent<Rigidbody2D>();
			// Hidden balls, kinematic bodies and balls with zero velocity are left where they are.
			if (!ball.activeInHierarchy || body.isKinematic || body.velocity == Vector2.zero)
				continue;
			// y −7.2 sits just above Down at −7.5 (Scene.cs). The ±3.6 clamp matches the outer
			// slot positions, so a ball at x 5 lands at 3.6.
			ball.transform.position = new Vector3(x ?? Mathf.Clamp(ball.transform.position.x, -3.6f, 3.6f), -7.2f, ball.transform.position.z);
			Contact(ball, floor);
		}
		OneFrame();
	}

	/// <summary>
	/// A copied list, so the callers do not loop over obj.components itself while the called
	/// methods run.
	/// </summary>
	static List<MonoBehaviour> Scripts(GameObject obj) => obj.components.OfType<MonoBehaviour>().ToList();

	/// <summary>Prints the time scale, the manager's active objects, the texts, the balls and the board.</summary>
	public static void Show()
	{
		GameManager manager = GameManager.instance;
		Console.WriteLine("time scale " + Time.timeScale + ", volume " + AudioListener.volume + (Heyzap.HZBannerAd.showing ? ", banner" : "") + (KetchappPromo.squareShowing ? ", cross-promotion square" : ""));
		IEnumerable<FieldInfo> fields = typeof(GameManager).GetFields();
		// Lists the GameObject fields whose object is active, leaving out the two parents and any
		// object not named as some field, so numbered objects such as SelectedInShare0 never
		// appear.
		Console.WriteLine("active: " + string.Join(" ", fields.Where(f => f.FieldType == typeof(GameObject)).Select(f => (GameObject)f.GetValue(manager))
			.Where(o => o != null && o.activeInHierarchy && o != manager.BallsParent && o != manager.InstantiatedRowsParent && fields.Any(f => f.Name == o.name)).Select(o => o.name).Distinct()));
		Console.WriteLine("texts: " + string.Join("  ", fields.Where(f => f.FieldType == typeof(Text)).Select(f => f.Name + " " + ((Text)f.GetValue(manager)).text)));
		if (manager.HelpScreen.activeInHierarchy)
			Console.WriteLine("help page " + (manager.HelpPage1.color == Color.white ? 1 : 2));
		if (manager.ShopScreen.activeInHierarchy)
			Console.WriteLine("shop: " + string.Join(" ", manager.ShopSets.Select(s => s.GetComponent<ShopSet>()).Select(s => s.numberOfBallColor + (s.LockedObject.activeSelf ? " locked" : "") + (s.Selected.enabled ? " selected" : "") + ","))
				+ " shared: " + string.Join(" ", Enumerable.Range(0, 3).Select(i => (manager.BallInShare[i].activeSelf ? "earned" : "-") + (manager.SelectedInShare[i].activeSelf ? " selected" : ""))));
		if (manager.OnlyNumberOfTextUsed != null)
			Console.WriteLine("label: \"" + manager.OnlyNumberOfTextUsed.GetComponent<TextMesh>().text + "\"");
		if (manager.CollectedBallTextObject != null)
			Console.WriteLine("popup: \"" + manager.CollectedBallTextObject.GetComponent<TextMesh>().text + "\"");
		foreach (GameObject obj in Engine.Objects.Where(o => o.activeInHierarchy && (o.name == "PickUpBall(Clone)" || o.name == "Beam")))
			Console.WriteLine(obj.name + " " + obj.transform.position);
		List<GameObject> balls = Balls();
		for (int i = 0; i < balls.Count; i++)
			Console.WriteLine("b" + i + " " + balls[i].transform.position + (balls[i].GetComponent<Rigidbody2D>().velocity == Vector2.zero ? " still" : " moving") + (balls[i].activeInHierarchy ? "" : " hidden"));
		// Rows print from the highest y down. Each slot shows its R.C address as Address reads it,
		// then the block's number, the item's tag, or "." when empty.
		foreach (int r in Enumerable.Range(0, 8).Where(r => manager.InstantiatedRowPrefabs[r] != null).OrderByDescending(r => manager.InstantiatedRowPrefabs[r].transform.position.y))
		{
			GameObject[] slots = Slots(manager.InstantiatedRowPrefabs[r]);
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "row {0} y {1:F2}: ", r, manager.InstantiatedRowPrefabs[r].transform.position.y)
				+ string.Join("  ", Enumerable.Range(0, 7).Select(c => r + "." + c + " " + (slots[c] == null ? "." : slots[c].GetComponent<Row>() != null ? slots[c].GetComponent<Row>().NumberText.text.Trim() : slots[c].tag))));
		}
	}
}
