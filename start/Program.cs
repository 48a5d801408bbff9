using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Object = UnityEngine.Object;

/// <summary>
/// Starts the game: builds the scene, runs the frame loop and takes one command a line from standard
/// input until its end: wait SECONDS, touch, click NAME, slide NAME VALUE, swipe N, look.
/// With the argument "demo" it runs the CalneLor DemoScene instead.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        if (args.Length > 0 && args[0] == "demo")
        {
            new GameObject("DemoScene").AddComponent<DemoScene>();
            Engine.Run(3);
            return;
        }
        Scene.Build();
        Engine.Run(1);
        string line;
        while ((line = Console.ReadLine()) != null)
            Run(line);
    }

    /// <summary>Runs one command; the tests drive the scene through it too.</summary>
    public static void Run(string line)
    {
        var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
            return;
        Debug.Log("> " + line.Trim());
        switch (words[0])
        {
            case "wait":
                Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "touch":
                var panel = Object.FindObjectOfType<TouchPanelEventScript>();
                if (panel != null)
                    panel.OnPointerDown(new PointerEventData());
                else
                    Debug.Log("the touch panel is not on screen");
                break;
            case "click":
                Click(words[1]);
                break;
            case "slide":
                var slider = Find<Slider>(words[1]);
                if (slider != null && slider.interactable)
                    slider.value = float.Parse(words[2], CultureInfo.InvariantCulture);
                else
                    Debug.Log(words[1] + " is not on screen");
                break;
            case "swipe":
                var snap = Object.FindObjectOfType<HorizontalScrollSnap>();
                if (snap != null)
                    snap.GoToScreen(snap.CurrentPage + int.Parse(words[1]));
                break;
            case "look":
                foreach (var text in Engine.All<Text>().Where(x => x.isActiveAndEnabled && !string.IsNullOrEmpty(x.text)))
                    Debug.Log("[" + text.name + "] " + text.text.Replace("\n", " | "));
                break;
            default:
                Debug.Log("unknown command: " + words[0]);
                break;
        }
        Engine.Step();
    }

    /// <summary>Presses a button or flips a toggle that is on screen; "card" is the carousel's current card.</summary>
    static void Click(string name)
    {
        if (name == "card")
        {
            var snap = Object.FindObjectOfType<HorizontalScrollSnap>();
            var card = snap != null ? snap.GetCurrentView<Button>() : null;
            if (card != null)
                card.onClick.Invoke();
            return;
        }
        var button = Find<Button>(name);
        var toggle = Find<Toggle>(name);
        if (button != null && button.interactable)
            button.onClick.Invoke();
        else if (toggle != null && toggle.interactable)
            toggle.isOn = !toggle.isOn;
        else
            Debug.Log(name + " is not on screen");
    }

    static T Find<T>(string name) where T : Component
    {
        return Engine.All<T>().FirstOrDefault(x => x.name == name && x.gameObject.activeInHierarchy);
    }
}
