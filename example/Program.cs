// The start: does Unity's part for the first scene, Characters. It creates that scene's objects
// with the project's components, runs the frame loop, and between frames clicks, for each
// argument, the scene's handler it names, with its argument ("ChangeCloth:Hats", "SelectChar").
// It prints the log: Debug.Log lines, notes, scene loads and the prefs that changed.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        Host.Logged += Console.WriteLine;
        string data = Environment.GetEnvironmentVariable("GAME_DATA")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Application.productName);
        Host.Reset(data);
        Console.WriteLine("Scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + ", data in " + data);
        Text note = CharactersScene.Build().GetComponentInChildren<Text>();
        Frames(note);
        foreach (string arg in args)
        {
            string[] parts = arg.Split(':');
            Console.WriteLine("> " + arg);
            if (!Click(parts[0], parts.Skip(1).ToArray()))
            {
                Console.WriteLine("No handler " + parts[0] + " in the scene");
                return 1;
            }
            Frames(note);
        }
        return 0;
    }

    /// <summary>Calls the first public handler of that name on the scene's scripts, as a button would.</summary>
    public static bool Click(string handler, params object[] arguments)
    {
        foreach (MonoBehaviour script in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
        {
            var method = script.GetType().GetMethod(handler, arguments.Select(a => a.GetType()).ToArray());
            if (method == null) continue;
            method.Invoke(script, arguments);
            return true;
        }
        return false;
    }

    static void Frames(Text note)
    {
        for (int i = 0; i < 3; i++)
        {
            Host.Step();
            if (note != null && note.enabled) Console.WriteLine("Note: " + note.text);
        }
    }
}

/// <summary>The Characters scene as Unity would load it.</summary>
public static class CharactersScene
{
    public static readonly string[] Categories = { "Beards", "Bottoms", "Eyewears", "Gloves", "Hairs", "Masks", "Moustaches", "Shoes", "Tops", "Hats" };
    public static readonly string[] BodyParts = { "Body_1", "Body_Arm_1", "Body_Legs_1", "Body_Legs_2", "Body_Hands_1", "Body_Hands_2", "Body_Feets_1" };

    /// <summary>The character MainMale_Free, dressed from its "Male" child; returns the scene's menu object.</summary>
    public static GameObject Build()
    {
        GameObject human = BuildCharacter();
        var menu = new GameObject("CharacterMenu", typeof(CharacterMenu), typeof(Characters));
        menu.GetComponent<Characters>().human = human;
        new GameObject("TextNote", typeof(Text), typeof(TextNote)).transform.SetParent(menu.transform);
        return menu;
    }

    public static GameObject BuildCharacter()
    {
        var human = new GameObject("MainMale_Free");
        human.SetActive(false);
        var male = new GameObject("Male");
        male.transform.SetParent(human.transform);
        foreach (string category in Categories.Append("Body"))
        {
            var folder = new GameObject(category);
            folder.transform.SetParent(male.transform);
            foreach (string piece in category == "Body" ? BodyParts : Enumerable.Range(1, 3).Select(i => category + "_" + i))
                new GameObject(piece, typeof(SkinnedMeshRenderer)).transform.SetParent(folder.transform);
        }
        human.AddComponent<ClothChange>();
        human.SetActive(true);
        return human;
    }
}
