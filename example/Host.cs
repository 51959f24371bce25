// The host's part of the start: reads the commands of README.md, drives the engine stand-in's frame
// loop and prints what the game shows (IMGUI text that changed, Debug output, opened URLs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Host
{
	static List<string> lastDrawn = new List<string>();

	/// <summary>Runs one command line and returns what it printed.</summary>
	public static string Execute(string line)
	{
		var output = new StringBuilder();
		string[] parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0) return "";
		string arg = parts.Length > 1 ? parts[1].Trim().Trim('"') : "";
		try {
			switch (parts[0]) {
			case "wait": EngineLoop.Run(float.Parse(arg, CultureInfo.InvariantCulture)); break;
			case "key": Key(arg); EngineLoop.Step(); break;
			case "hold": Input.Hold(ParseKey(arg)); break;
			case "release": Input.Release(ParseKey(arg)); break;
			case "axis": {
				string[] a = arg.Split(' ');
				Input.SetAxis(string.Join(" ", a.Take(a.Length - 1)).Trim('"'), float.Parse(a[a.Length - 1], CultureInfo.InvariantCulture));
				break;
			}
			case "call": Call(arg); EngineLoop.Step(); break;
			case "click": Click(arg); EngineLoop.Step(); break;
			case "set": Set(arg); EngineLoop.Step(); break;
			case "show": output.Append(Show()); break;
			default: output.AppendLine("unknown command: " + parts[0]); break;
			}
		} catch (Exception e) {
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			output.AppendLine("error: " + e.Message);
		}
		output.Append(Changes());
		return output.ToString();
	}

	static KeyCode ParseKey(string name)
	{
		return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
	}

	// "key Shift+P" presses P with the Shift modifier held for IMGUI's Event.current.
	static void Key(string arg)
	{
		string[] names = arg.Split('+');
		var modifiers = EventModifiers.None;
		foreach (string m in names.Take(names.Length - 1))
			modifiers |= (EventModifiers)Enum.Parse(typeof(EventModifiers), m, true);
		KeyCode key = ParseKey(names[names.Length - 1]);
		Input.Press(key);
		IMGUIHost.QueueKey(key, modifiers);
	}

	/// <summary>The type of a game or engine class by its simple name.</summary>
	public static Type FindType(string name)
	{
		return typeof(EngineLoop).Assembly.GetTypes().FirstOrDefault(t => t.Name == name)
			?? throw new ArgumentException("no class " + name);
	}

	// "call Component.Method [arg]": a button wired to that method on the first active object that
	// has the component, or a static method.
	static void Call(string arg)
	{
		string[] a = arg.Split(new[] { ' ' }, 2);
		string[] target = a[0].Split('.');
		Type type = FindType(target[0]);
		MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)
			.Where(m => m.Name == target[1] && m.GetParameters().Length == (a.Length > 1 ? 1 : 0))
			.FirstOrDefault() ?? throw new ArgumentException("no method " + a[0]);
		object[] args = a.Length > 1 ? new[] { Convert(a[1].Trim('"'), method.GetParameters()[0].ParameterType) } : new object[0];
		object self = null;
		if (!method.IsStatic) {
			self = Object.FindObjectsOfType<Component>().FirstOrDefault(c => type.IsInstanceOfType(c))
				?? throw new ArgumentException("no active " + type.Name);
		}
		object result = method.Invoke(self, args);
		if (result is System.Collections.IEnumerator routine && self is MonoBehaviour mb) mb.StartCoroutine(routine);
	}

	static object Convert(string value, Type type)
	{
		if (type == typeof(string)) return value;
		if (type == typeof(GameObject)) return GameObject.Find(value);
		if (typeof(Component).IsAssignableFrom(type)) return GameObject.Find(value).GetComponent(type);
		return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
	}

	// An active object by name, or "name#n": the n-th active object of that name in show's order.
	static GameObject Find(string name)
	{
		int hash = name.LastIndexOf('#');
		if (hash < 0 || !int.TryParse(name.Substring(hash + 1), out int n)) return GameObject.Find(name);
		return Objects().Where(g => g.name == name.Substring(0, hash)).ElementAtOrDefault(n - 1)
			?? throw new ArgumentException("no active " + name);
	}

	// Active objects, each followed by its children, siblings by name (same names in sibling order).
	static IEnumerable<GameObject> Objects()
	{
		return Walk(Object.FindObjectsOfType<Transform>().Where(t => !t.parent));
	}

	static IEnumerable<GameObject> Walk(IEnumerable<Transform> level)
	{
		return level.OrderBy(t => t.name).SelectMany(t => new[] { t.gameObject }.Concat(Walk(t.Cast<Transform>().Where(c => c.gameObject.activeInHierarchy))));
	}

	// A uGUI Button on an active object of that name (its pointer-down handlers are pressed too), or
	// an IMGUI button by its label: a mouse down in its rect where it is on screen, else the next
	// button drawn with that label.
	static void Click(string label)
	{
		GameObject go = Find(label);
		Button button = go ? go.GetComponent<Button>() : null;
		IPointerDownHandler[] pressed = go ? go.GetComponents<IPointerDownHandler>() : new IPointerDownHandler[0];
		foreach (IPointerDownHandler handler in pressed) handler.OnPointerDown(new PointerEventData(null));
		IMGUIHost.Item drawn = IMGUIHost.Drawn.FirstOrDefault(i => i.Kind == "Button" && i.Text == label);
		if (button) {
			if (button.IsInteractable()) button.onClick.Invoke();
		}
		else if (drawn != null) IMGUIHost.QueueMouseDown(new Vector2(drawn.Rect.x + drawn.Rect.width / 2, drawn.Rect.y + drawn.Rect.height / 2));
		else if (pressed.Length == 0) IMGUIHost.Click(label);
	}

	static void Set(string arg)
	{
		string[] a = arg.Split(new[] { ' ' }, 2);
		GameObject go = Find(a[0]) ?? throw new ArgumentException("no active " + a[0]);
		string value = a.Length > 1 ? a[1].Trim('"') : "";
		InputField field = go.GetComponent<InputField>();
		if (field) field.text = value;
		Dropdown dropdown = go.GetComponent<Dropdown>();
		if (dropdown) dropdown.value = int.Parse(value);
	}

	/// <summary>Active objects with their texts and the key fields.</summary>
	public static string Show()
	{
		var sb = new StringBuilder();
		foreach (GameObject go in Objects()) {
			var details = new List<string>();
			foreach (Component c in go.GetComponents<Component>()) {
				if (c is Text text) details.Add("\"" + text.text + "\"");
				else if (c is InputField input) details.Add("input \"" + input.text + "\"");
				else if (c is Dropdown dropdown && dropdown.options.Count > 0) details.Add("dropdown " + dropdown.options[Mathf.Clamp(dropdown.value, 0, dropdown.options.Count - 1)].text);
				else if (c is PlayerDamage damage) details.Add("hp " + damage.currentHp);
				else if (c is MultiplayerAi bot) details.Add("health " + bot.health);
				else if (c is AI enemy) details.Add("health " + enemy.health);
				else if (c is Image image && image.sprite) details.Add("sprite " + image.sprite.name);
				else if (c is AudioSource audio && audio.isPlaying) details.Add("playing " + audio.clip.name);
				else if (c is FloatingImage && go.GetComponent<CanvasRenderer>().GetAlpha() > 0) details.Add("at " + go.transform.position);
			}
			sb.AppendLine(Path(go) + (details.Count > 0 ? "  " + string.Join("  ", details) : ""));
		}
		return sb.ToString();
	}

	static string Path(GameObject go)
	{
		return go.transform.parent ? Path(go.transform.parent.gameObject) + "/" + go.name : go.name;
	}

	/// <summary>The IMGUI text that changed since the last call.</summary>
	public static string Changes()
	{
		var sb = new StringBuilder();
		List<string> drawn = IMGUIHost.Drawn.Where(i => !string.IsNullOrEmpty(i.Text)).Select(i => i.Kind + ": " + i.Text).ToList();
		if (!drawn.SequenceEqual(lastDrawn)) {
			foreach (string text in drawn) sb.AppendLine("  " + text);
			lastDrawn = drawn;
		}
		foreach (string label in IMGUIHost.Dropped) sb.AppendLine("  click " + label + ": no button took it, dropped");
		IMGUIHost.Dropped.Clear();
		// Debug output and opened URLs are printed by the engine stand-in as they happen.
		Debug.Output.Clear();
		Application.OpenedUrls.Clear();
		return sb.ToString();
	}
}
