// Does the editor's part: builds the scene that a scene file would hold from the game's own
// classes, then plays it from typed commands, one a line, printing the board after each.
using System;
using System.Text;
using UnityEngine;

/// <summary>
/// Holds the wired MainManager: Build makes the objects a scene file would hold, Command feeds
/// input and then plays game time, and Board reads the state back as text.
/// </summary>
public class Scene
{
    public MainManager manager;

    /// <summary>
    /// Commands passed straight to MainManager through SendMessage; a word not in this list is
    /// refused first, since a message that no component takes throws MissingMethodException.
    /// </summary>
    static readonly string[] messages = { "InitGame", "Left", "Right", "Up", "Down", "ContinueGame", "RestartGame", "ResetCurrentGame" };

    public static Scene Build()
    {
        GameObject main = new GameObject("MainManager");
        MainManager manager = main.AddComponent<MainManager>();
        manager.player = main.AddComponent<PlayerData>();
        // The slide clip sits on an AudioSource on the main object itself, while the merge and pop
        // sources sit on children.
        main.AddComponent<AudioSource>().clip = Clip("slide");
        manager.soundMerge = Child(main, "merge sound").AddComponent<AudioSource>();
        manager.soundPop = Child(main, "pop sound").AddComponent<AudioSource>();
        // Five clips, named "pop 0" to "pop 4".
        manager.popSounds = new AudioClip[5];
        for (int i = 0; i < 5; i++)
        {
            manager.popSounds[i] = Clip("pop " + i);
        }
        manager.mergeMaterials = new Material[11];
        for (int i = 0; i < 11; i++)
        {
            // 2 << i gives 2, 4, 8 … 2048 for i from 0 to 10, so the materials are named "tile 2"
            // to "tile 2048".
            manager.mergeMaterials[i] = Blank("tile " + (2 << i));
        }
        manager.rockMesh = Blank("rock");
        manager.skin = new GUISkin();
        manager.gameArea = new GameObject("gameArea");

        // Prefabs are assets, not scene objects: they sit under an inactive root.
        GameObject prefabs = new GameObject("prefabs");
        // FindObjectsOfType skips objects that are not active in the hierarchy, so the prefabs
        // never get Start, Update or OnGUI from Engine.Frame; a copy made with Instantiate has no
        // parent, so it runs.
        prefabs.SetActive(false);
        manager._blockEmpty = Child(prefabs, "blockEmpty");
        manager._blockEmpty.AddComponent<MeshRenderer>().material = Blank("empty block");
        manager._blockNumber = Child(prefabs, "blockNumber");
        Numb tile = manager._blockNumber.AddComponent<Numb>();
        // The number prefab starts with material "tile 2", matching Numb's default number 2.
        manager._blockNumber.AddComponent<MeshRenderer>().material = manager.mergeMaterials[0];
        // The clip is empty: Animation.Play("perIn") then returns true, and any other name is
        // logged and returns false.
        manager._blockNumber.AddComponent<Animation>().AddClip(new AnimationClip(), "perIn");
        tile.text = Child(manager._blockNumber, "label").AddComponent<TextMesh>();
        tile.text.text = "2";
        manager.FX = Child(prefabs, "FX");
        manager.FX.AddComponent<ScoreFX>().text = manager.FX.AddComponent<TextMesh>();

        manager.stat = new GameObject("stat");
        // The back reference lets ActivateWin and ActivateLose reach p_win, p_lose and player.
        manager.stat.AddComponent<Stat>().mainManager = manager;
        // Panels start hidden; Board reports each one only while it is active.
        manager.p_win = Panel(manager.stat, "p_win");
        manager.p_lose = Panel(manager.stat, "p_lose");
        GameObject counter = new GameObject("score");
        manager.gui_score = counter.AddComponent<ScoreCounterUpdate>();
        manager.gui_score.text = counter.AddComponent<TextMesh>();
        manager.progres = new GameObject("progres").AddComponent<TextMesh>();
        manager._currentResoultAvatar = new GameObject("currentAvatar").AddComponent<MeshRenderer>();
        manager._currentResoultAvatar.material = Blank("current avatar");
        manager.bestScorePopup = Panel(main, "bestScorePopup");
        manager.bestScorePopupText = Child(manager.bestScorePopup, "text").AddComponent<TextMesh>();
        manager.lineURL = new GameObject("lineURL").AddComponent<OpenUrl>();
        manager.lineURL.url = "https://example.com/";
        return new Scene { manager = manager };
    }

    /// <summary>
    /// A child counts as active in the hierarchy only while its parent is; its position stays in
    /// world space.
    /// </summary>
    static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    static GameObject Panel(GameObject parent, string name)
    {
        GameObject panel = Child(parent, name);
        panel.SetActive(false);
        return panel;
    }

    // Placeholder art: a material with a blank texture.
    static Material Blank(string name)
    {
        return new Material { name = name, mainTexture = new Texture { name = name } };
    }

    static AudioClip Clip(string name)
    {
        // 22050 samples at 44100 Hz give a length of 0.5 s, so a played sound counts as playing
        // for half a second of game time.
        return AudioClip.Create(name, 22050, 1, 44100, false);
    }

    /// <summary>
    /// Carries out one command, then plays about a second of game time.
    /// </summary>
    public void Command(string line)
    {
        // The limit of 2 keeps the rest of the line whole in words[1], so "name A B" types "A B"
        // and "drag 0 0 100 0" keeps its four numbers together.
        string[] words = line.Trim().Split(' ', 2);
        switch (words[0])
        {
            // A pressed key lasts only the first frame of Engine.Play, because Input.EndFrame
            // clears it.
            case "up": Input.PressKey(KeyCode.UpArrow); break;
            case "down": Input.PressKey(KeyCode.DownArrow); break;
            case "left": Input.PressKey(KeyCode.LeftArrow); break;
            case "right": Input.PressKey(KeyCode.RightArrow); break;
            case "drag":
                // drag needs four numbers, x0 y0 x1 y1; with fewer, the indexing below throws.
                float[] at = Array.ConvertAll(words[1].Split(' '), float.Parse);
                Input.PressMouse(new Vector3(at[0], at[1], 0f));
                for (int step = 1; step <= 10; step++)
                {
                    Engine.Frame();
                    Input.mousePosition = new Vector3(at[0] + (at[2] - at[0]) * step / 10, at[1] + (at[3] - at[1]) * step / 10, 0f);
                }
                Engine.Frame();
                Input.ReleaseMouse();
                break;
            // Sets the flag directly; the second of play below still runs.
            case "pause": MainManager.PAUSE = true; break;
            // The text reaches GUI.TextField only in the next frame, since GUI.EndFrame clears it;
            // a bare "name" types an empty string.
            case "name": GUI.Type(words.Length > 1 ? words[1] : ""); break;
            // GUI.Button returns true for this label only if OnGUI draws that button in the next
            // frame.
            case "save": GUI.Click("Save"); break;
            case "cancel": GUI.Click("Cancel"); break;
            // Acts as a click on the link object.
            case "link": manager.lineURL.SendMessage("OnMouseDown"); break;
            default:
                if (Array.IndexOf(messages, words[0]) < 0)
                {
                    Console.WriteLine("unknown command: " + words[0]);
                    return;
                }
                // The three overlays are hidden before the game gets InitGame, so a new game
                // starts with none of them showing.
                if (words[0] == "InitGame")
                {
                    manager.p_win.SetActive(false);
                    manager.p_lose.SetActive(false);
                    manager.bestScorePopup.SetActive(false);
                }
                manager.SendMessage(words[0]);
                break;
        }
        // At a deltaTime of 0.02 this is about 50 frames.
        Engine.Play(1f);
    }

    /// <summary>
    /// Four rows from the top (a tile's number, X for a rock, . for empty), then what shows.
    /// </summary>
    public string Board()
    {
        var board = new StringBuilder();
        // i is the column and j the row; row 3 prints first, so the top of the board is at the top
        // of the text.
        for (int j = 3; j >= 0; j--)
        {
            for (int i = 0; i < 4; i++)
            {
                Numb tile = manager.NumbersGrid[i, j];
                // A negative number marks a rock. Each cell is padded to six characters, so 2048
                // prints as "  2048".
                board.Append((tile == null ? "." : tile.number < 0 ? "X" : tile.number.ToString()).PadLeft(6));
            }
            board.AppendLine();
        }
        board.AppendLine("score: " + manager.gui_score.text.text + "   progress: " + manager.progres.text + "   set: " + manager.player.GetCurrentSet());
        if (manager.p_win.activeSelf) board.AppendLine("win panel: the set is won");
        if (manager.p_lose.activeSelf) board.AppendLine("lose panel: game over");
        if (manager.bestScorePopup.activeSelf) board.AppendLine("best score popup: " + manager.bestScorePopupText.text);
        // GUI.shown is cleared at the start of each frame, so this reflects the OnGUI of the last
        // frame played.
        if (GUI.shown.Contains("new global High score!")) board.AppendLine("name overlay: new global High score! [name field] [Save] [Cancel]");
        return board.ToString();
    }
}

public static class Program
{
    public static void Main()
    {
        // Starts a game before reading any input, so the first board is printed without a command;
        // input then runs until end of stream.
        Scene scene = Scene.Build();
        scene.Command("InitGame");
        Console.Write(scene.Board());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // A blank line is skipped here, because Command would report an empty word as unknown.
            if (line.Trim() == "") continue;
            scene.Command(line);
            Console.Write(scene.Board());
        }
    }
}
