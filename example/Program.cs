// The start: does the engine's host part. It builds the scenes (Scenes.cs), runs the frames and reads
// typed commands, `wait SECONDS` or a shown button's name, printing the screen after each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program {

    public static void Main() {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Scenes.Start();
        Console.WriteLine(Screen());
        string line;
        while (!Host.quit && (line = Console.ReadLine()) != null) {
            Console.WriteLine(Command(line.Trim()));
        }
    }

    public static string Command(string command) {
        if (command.StartsWith("wait ") && float.TryParse(command.Substring(5), out float seconds)) {
            Wait(seconds);
        } else if (!Click(command)) {
            return "no such command or shown button: " + command;
        }
        return Screen();
    }

    public static void Wait(float seconds) {
        for (float t = 0; t < seconds && !Host.quit; t += Host.Step) {
            Host.Frame();
        }
    }

    // Clicks the named button only while it is shown and interactable, then runs a frame.
    public static bool Click(string name) {
        Button button = Shown<Button>().FirstOrDefault(b => b.gameObject.name == name && b.interactable);
        if (button == null) {
            return false;
        }
        button.onClick.Invoke();
        Host.Frame();
        return true;
    }

    public static IEnumerable<T> Shown<T>() where T : Behaviour {
        return GameObject.ActiveComponents<T>().Where(c => c.enabled).ToList();
    }

    public static string Screen() {
        // A sprite that stands more than three times is counted, the others show where they are.
        IEnumerable<string> sprites = Shown<SpriteRenderer>().Where(s => Math.Abs(s.transform.position.x) <= CameraController.outerRightPoint).GroupBy(s => s.gameObject.name)
            .Select(g => g.Count() > 3 ? $"{g.Key} x{g.Count()}" : string.Join("; ", g.Select(s => $"{g.Key} {s.transform.position.x:0.0},{s.transform.position.y:0.0}")));
        return "scene: " + SceneManager.GetActiveScene().name
            + "\ntexts: " + string.Join(" | ", Shown<Text>().Select(t => t.gameObject.name + ": " + t.text))
            + "\nimages: " + string.Join(" ", Shown<Image>().Select(i => i.gameObject.name))
            + "\nsprites: " + string.Join("; ", sprites)
            + "\nbuttons: " + string.Join(" ", Shown<Button>().Select(b => b.interactable ? b.gameObject.name : "(" + b.gameObject.name + ")"));
    }
}
