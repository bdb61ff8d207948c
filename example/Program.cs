// The host's part of the Unity engine, and no more: it builds each scene in code as the editor
// would have (sprites are blank placeholders), runs the frame loop, and turns typed lines into
// taps, time, app installs and network changes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Scenes
{
	/// <summary>
	/// Length of each frame that Wait runs: wait 0.25 runs frames of 0.1, 0.1 and then the 0.05
	/// that is left.
	/// </summary>
	public const float FrameTime = 0.1f;

	/// <summary>Loads the level as the game does, builds it and runs its first frame.</summary>
	public static void Load(string name)
	{
		Application.LoadLevel(name);
		Settle();
	}

	/// <summary>Builds the level that a script asked for, if any.</summary>
	public static void Settle()
	{
		// Loops because code run in the new level's first frame, such as a Start that loads
		// another level, can set LevelToBuild again. Each pass builds one level and runs a
		// zero-length frame, so Start and the first Update have run before control returns.
		while (Engine.LevelToBuild != null)
		{
			string name = Engine.LevelToBuild;
			// Cleared before building, so a load asked for while building, or in the frame after,
			// is kept for the next pass instead of being wiped.
			Engine.LevelToBuild = null;
			Build(name);
			Engine.Frame(0);
		}
	}

	public static void Wait(double seconds)
	{
		// The 1e-6 margin absorbs floating-point remainders, so wait 0.3, which subtracts 0.1
		// three times, runs no fourth near-empty frame. Settle after each frame builds any level a
		// script asked for before the next frame.
		for (double left = seconds; left > 1e-6; left -= FrameTime)
		{
			Engine.Frame((float)Math.Min(FrameTime, left));
			Settle();
		}
	}

	static void Build(string name)
	{
		if (name == "GetRubies")
		{
			var plugin = Make("NativePlugin").AddComponent<TorritiaNativeAndroidPlugin>();
			plugin.showbuttnHideAdmobDelayTime = 3;
			plugin.autoHideAdmobTime = 10;
			plugin.admobButtonStyle = new GUIStyle();
			var sounds = Make("Sounds");
			sounds.AddComponent<SoundsController>().click_Sound = sounds.AddComponent<AudioSource>();
			var rubies = Make("GetRubies").AddComponent<GetRubiesController>();
			rubies.coin = Text("Coin", rubies.transform, 0, 4, "");
			rubies.Popup = Make("Popup", rubies.transform).transform;
			rubies.messagePopup = Text("PopupMessage", rubies.Popup, 0, 0, "");
			rubies.Applist = new List<GameItemsApps>();
			for (int i = 1; i <= 6; i++)
			{
				var app = Make("App" + i).AddComponent<GameItemsApps>();
				app.Name = "Quiz App " + i;
				app.PackageName = "com.example.quiz" + i;
				app.url = "market://details?id=" + app.PackageName;
				// Set through Inspector because these may be private serialized fields that plain
				// assignment can't reach.
				Inspector(app, "Avatar", new Sprite());
				Inspector(app, "nameTxt", Text("App" + i + "Name", app.transform, 1, 0, ""));
				Inspector(app, "icon", Make("App" + i + "Icon", app.transform).AddComponent<SpriteRenderer>());
				Inspector(app, "bonusRubiesTxt", Text("App" + i + "Bonus", app.transform, 4, 0, ""));
				Button(app.gameObject, app.gameObject, "ButtonClick");
				rubies.Applist.Add(app);
			}
			Button(Make("Play", null, 0, -9), rubies.gameObject, "PlayBtn").isAutoChangeScale = true;
		}
		else if (name == "Level")
		{
			var level = Make("Level").AddComponent<CharGroupController>();
			level.levelTxt = Text("LevelText", level.transform, 0, 4, "");
			level.youAreFalse = Text("YouAreFalse", level.transform, 0, 0, "Wrong answer");
		}
		else
			Debug.Log("No scene " + name);
	}

	static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0)
	{
		var o = new GameObject(name);
		o.transform.parent = parent;
		o.transform.localPosition = new Vector3(x, y, 0);
		return o;
	}

	static TextMesh Text(string name, Transform parent, float x, float y, string text)
	{
		var mesh = Make(name, parent, x, y).AddComponent<TextMesh>();
		mesh.text = text;
		return mesh;
	}

	static JPUIButton Button(GameObject o, GameObject controller, string method)
	{
		var button = o.AddComponent<JPUIButton>();
		Inspector(button, "ControllerOBJ", controller);
		Inspector(button, "MethodName", method);
		return button;
	}

	/// <summary>Sets a serialized field, private ones too, as the editor's inspector does.</summary>
	static void Inspector(object target, string field, object value)
	{
		// GetField gives null for an unknown or misspelt name, so SetValue then throws
		// NullReferenceException while the scene is being built.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}
}

public static class Program
{
	public static void Main()
	{
		Scenes.Load("GetRubies");
		for (string line; (line = Console.ReadLine()) != null; )
		{
			try
			{
				Run(line);
			}
			catch (Exception e)
			{
				// Reflection's Invoke wraps an exception from the called game method in a
				// TargetInvocationException, so the inner message is the useful one.
				Console.WriteLine("Error: " + (e.InnerException ?? e).Message);
			}
		}
	}

	/// <summary>One typed line: tap, wait, install, offline, online, call or show.</summary>
	public static void Run(string line)
	{
		// A blank line splits into no words, so FirstOrDefault gives null and nothing happens. A
		// command missing its argument throws IndexOutOfRangeException, which Main reports.
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch (words.FirstOrDefault())
		{
			case null:
				break;
			case "tap":
				var target = Engine.Objects.FirstOrDefault(o => o.name == words[1] && o.activeInHierarchy);
				if (target == null)
					Console.WriteLine("No object " + words[1]);
				else
					target.SendMessage("OnMouseUp");
				break;
			case "wait":
				Scenes.Wait(double.Parse(words[1], CultureInfo.InvariantCulture));
				break;
			case "install":
				AndroidNativeUtility.InstalledPackages.Add(words[1]);
				break;
			case "offline":
				Application.internetReachability = NetworkReachability.NotReachable;
				break;
			case "online":
				Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
				break;
			case "call":
				Call(words[1], words.Skip(2).ToArray());
				break;
			case "show":
				Show(null, "");
				break;
			default:
				Console.WriteLine("Unknown command " + words[0]);
				break;
		}
		// Runs after every command, so a level load that the command caused is built before the
		// next line is read.
		Scenes.Settle();
	}

	/// <summary>A public method of a game class, static or on the scene's instance.</summary>
	static void Call(string name, string[] args)
	{
		int dot = name.LastIndexOf('.');
		// The name splits at its last dot into a type, looked up in the assembly holding
		// GAME_DATA, and a method: "GAME_DATA.GetRubiesNumber" gives GAME_DATA and
		// GetRubiesNumber.
		Type type = typeof(GAME_DATA).Assembly.GetType(name.Substring(0, Math.Max(dot, 0)));
		// Takes the first public method of that name that can take this many arguments, with any
		// extra parameters optional. "SubmitScore board 120" needs one with at least two
		// parameters.
		MethodInfo method = type?.GetMethods().FirstOrDefault(m => m.Name == name.Substring(dot + 1)
			&& m.GetParameters().Length >= args.Length && m.GetParameters().Skip(args.Length).All(p => p.IsOptional));
		if (method == null)
		{
			Console.WriteLine("No method " + name + " with " + args.Length + " arguments");
			return;
		}
		object instance = method.IsStatic ? null : Engine.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent(type)).FirstOrDefault(c => c != null);
		if (!method.IsStatic && instance == null)
		{
			Console.WriteLine("No " + type + " in the scene");
			return;
		}
		// Missing trailing arguments take their declared defaults and enums are parsed by member
		// name. The rest are converted with invariant culture, so "120" becomes the int 120.
		object[] values = method.GetParameters().Select((p, i) => i >= args.Length ? p.DefaultValue
			: p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, args[i])
			: Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
		object result = method.Invoke(instance, values);
		if (method.ReturnType != typeof(void))
			Console.WriteLine(name + " = " + result);
	}

	/// <summary>
	/// Prints active objects depth first from the roots (parent null), two more spaces per level,
	/// each with its local position and any TextMesh text in quotes.
	/// </summary>
	static void Show(Transform parent, string indent)
	{
		foreach (var o in Engine.Objects.Where(o => o.transform.parent == parent && o.activeInHierarchy).ToArray())
		{
			var text = o.GetComponent<TextMesh>();
			Console.WriteLine(indent + o.name + " " + o.transform.localPosition + (text == null ? "" : " \"" + text.text + "\""));
			Show(o.transform, indent + "  ");
		}
	}
}
