using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The start: builds the scenes, loads "Loading Scene" and runs frames on typed commands, one line
/// a step: the words held down, then how many frames to run (default 1), or "show".
/// </summary>
public static class Program {
	public static void Main() {
		Scenes.Register();
		Host.Begin("Loading Scene", Environment.TickCount);
		string line;
		while ((line = Console.ReadLine()) != null) {
			Run(line);
		}
	}

	public static void Run(string line) {
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#")) return;
		if (line == "show") {
			Show();
			return;
		}
		var held = new List<string>();
		var axes = new Dictionary<string, float>();
		int frames = 1, count;
		foreach (string word in line.Split(' ', StringSplitOptions.RemoveEmptyEntries)) {
			string[] axis = word.Split('=');
			if (axis.Length == 2) axes[axis[0]] = float.Parse(axis[1], CultureInfo.InvariantCulture);
			else if (int.TryParse(word, out count)) frames = count;
			else held.Add(word);
		}
		Host.Hold(held, axes);
		Host.Step(frames);
	}

	/// <summary>Prints each enabled camera, GUIText (with its text) and GUITexture (with its x
	/// scale) on an active object.</summary>
	public static void Show() {
		foreach (Camera camera in UnityEngine.Object.FindObjectsOfType<Camera>()) {
			if (camera.enabled) Console.WriteLine("Camera " + camera.name);
		}
		foreach (GUIText text in UnityEngine.Object.FindObjectsOfType<GUIText>()) {
			if (text.enabled) Console.WriteLine("GUIText " + text.name + ": " + text.text.Replace("\n", " "));
		}
		foreach (GUITexture texture in UnityEngine.Object.FindObjectsOfType<GUITexture>()) {
			if (texture.enabled) Console.WriteLine("GUITexture " + texture.name + ": " + texture.transform.localScale.x.ToString("0.###", CultureInfo.InvariantCulture));
		}
	}
}
