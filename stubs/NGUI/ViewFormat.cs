// Stand-in for NGUI prefabs: builds a GameObject hierarchy from the view format the README describes (Resources/**/*.prefab).
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// One object a line, two spaces of indent per level: [-]name (or "quoted name"), then component
/// types, UILabel(key) for a label's starting text, UIToggle(N) for a toggle's group, and
/// onClick=M / onChange=M / onSubmit=M for EventDelegates calling public method M on the nearest
/// component upward that has it.
/// </summary>
public static class ViewFormat
{
	private static Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

	public static GameObject Build(string text)
	{
		GameObject root = null;
		List<GameObject> stack = new List<GameObject>();
		List<GameObject> inactive = new List<GameObject>();
		string[] lines = text.Replace("\r", string.Empty).Split('\n');
		for (int n = 0; n < lines.Length; n++)
		{
			string line = lines[n];
			string body = line.TrimStart(' ');
			if (body.Length == 0 || body[0] == '#')
			{
				continue;
			}
			int level = (line.Length - body.Length) / 2;
			if (level > stack.Count || (level == 0 && root != null))
			{
				throw new FormatException("view line " + (n + 1) + ": bad indent or second root: " + line);
			}
			bool startsInactive = body[0] == '-';
			List<string> words = Split(startsInactive ? body.Substring(1) : body);
			GameObject go = new GameObject(words[0]);
			if (level == 0)
			{
				root = go;
				// Built inactive so that Awake runs once the whole hierarchy is there.
				go.SetActive(false);
			}
			else
			{
				go.transform.parent = stack[level - 1].transform;
			}
			stack.RemoveRange(level, stack.Count - level);
			stack.Add(go);
			if (startsInactive)
			{
				inactive.Add(go);
			}
			// Components first, then the EventDelegates that go on them.
			for (int i = 1; i < words.Count; i++)
			{
				if (!IsDelegate(words[i]))
				{
					AddComponent(go, words[i], n + 1);
				}
			}
			for (int i = 1; i < words.Count; i++)
			{
				if (IsDelegate(words[i]))
				{
					AddDelegate(go, words[i], n + 1);
				}
			}
		}
		if (root == null)
		{
			throw new FormatException("view has no object");
		}
		foreach (GameObject go in inactive)
		{
			go.SetActive(false);
		}
		if (!inactive.Contains(root))
		{
			root.SetActive(true);
		}
		return root;
	}

	private static void AddDelegate(GameObject go, string word, int lineNo)
	{
		int eq = word.IndexOf('=');
		string what = word.Substring(0, eq);
		EventDelegate del = new EventDelegate(go, word.Substring(eq + 1));
		if (what == "onClick")
		{
			UIButton button = go.GetComponent<UIButton>();
			if (button == null)
			{
				button = go.AddComponent<UIButton>();
			}
			button.onClick.Add(del);
		}
		else if (what == "onChange" && go.GetComponent<UIToggle>() != null)
		{
			go.GetComponent<UIToggle>().onChange.Add(del);
		}
		else if (what == "onChange" && go.GetComponent<UIProgressBar>() != null)
		{
			go.GetComponent<UIProgressBar>().onChange.Add(del);
		}
		else if (what == "onSubmit" && go.GetComponent<UIInput>() != null)
		{
			go.GetComponent<UIInput>().onSubmit.Add(del);
		}
		else
		{
			throw new FormatException("view line " + lineNo + ": nothing takes " + word);
		}
	}

	private static bool IsDelegate(string word)
	{
		int eq = word.IndexOf('=');
		int paren = word.IndexOf('(');
		return eq > 0 && (paren < 0 || eq < paren);
	}

	private static void AddComponent(GameObject go, string word, int lineNo)
	{
		string arg = null;
		int paren = word.IndexOf('(');
		if (paren > 0 && word.EndsWith(")"))
		{
			arg = word.Substring(paren + 1, word.Length - paren - 2);
			word = word.Substring(0, paren);
		}
		Component c = go.AddComponent(FindType(word, lineNo));
		if (arg != null)
		{
			UILabel label = c as UILabel;
			UIToggle toggle = c as UIToggle;
			if (toggle != null)
			{
				toggle.group = int.Parse(arg);
				return;
			}
			if (label == null)
			{
				throw new FormatException("view line " + lineNo + ": only UILabel (text) and UIToggle (group) take an argument");
			}
			label.text = arg;
		}
	}

	private static Type FindType(string name, int lineNo)
	{
		Type found;
		if (s_Types.TryGetValue(name, out found))
		{
			return found;
		}
		foreach (System.Reflection.Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
		{
			Type[] types;
			try
			{
				types = asm.GetTypes();
			}
			catch (System.Reflection.ReflectionTypeLoadException e)
			{
				types = e.Types;
			}
			foreach (Type t in types)
			{
				if (t != null && t.Name == name && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
				{
					s_Types[name] = t;
					return t;
				}
			}
		}
		throw new FormatException("view line " + lineNo + ": no component type " + name);
	}

	/// <summary>
	/// Splits on spaces outside double quotes and parentheses; quotes are dropped.
	/// </summary>
	private static List<string> Split(string body)
	{
		List<string> words = new List<string>();
		StringBuilder word = new StringBuilder();
		bool quoted = false;
		int depth = 0;
		foreach (char ch in body)
		{
			if (ch == '"')
			{
				quoted = !quoted;
				continue;
			}
			if (ch == ' ' && !quoted && depth == 0)
			{
				if (word.Length > 0)
				{
					words.Add(word.ToString());
					word.Length = 0;
				}
				continue;
			}
			if (ch == '(' && !quoted)
			{
				depth++;
			}
			else if (ch == ')' && !quoted && depth > 0)
			{
				depth--;
			}
			word.Append(ch);
		}
		if (word.Length > 0)
		{
			words.Add(word.ToString());
		}
		return words;
	}
}
