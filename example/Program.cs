// The host's part: loads the level-complete shop scene, runs its frames, and passes each typed line to
// the script as a button click or the Android app's message would.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Example
{
    /// <summary>
    /// SetParent appends to the parent's child list, so children keep the order they are made in.
    /// The GetChild indices in Print and the tests depend on that order.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent);
        go.SetActive(active);
        return go;
    }

    static GameObject[] Make(string name, int count, Action<GameObject, int> fill = null)
    {
        // ToArray runs fill at once for each object with its index; the objects are named
        // "SkinLock0" through "SkinLock9" and so on.
        return Enumerable.Range(0, count).Select(i =>
        {
            GameObject go = Make(name + i);
            fill?.Invoke(go, i);
            return go;
        }).ToArray();
    }

    // The scene, as Unity would load it: the shop's objects and the game's ShopManager.
    public static LevelCompleteShopManager LoadScene()
    {
        // Clearing the engine first keeps the previous scene's scripts and timers out of the
        // frames. AddComponent runs Awake at once, but Start waits for the first Engine.Run, so
        // the fields below can still be filled after the component is added.
        Engine.NewScene();
        ShopManager shop = Make("ShopManager").AddComponent<ShopManager>();
        shop.skinLocks = Make("SkinLock", 10);
        shop.trailLocks = Make("TrailLock", 10);
        LevelCompleteShopManager m = Make("LevelCompleteShop").AddComponent<LevelCompleteShopManager>();
        m.players = Make("Player", 10, (p, i) =>
        {
            p.AddComponent<Animator>();
            // Player i stands at x = 3i, e.g. player 2 at 6, so the camera's x shows which player
            // was picked.
            p.transform.position = new Vector3(i * 3, 0, 0);
        });
        // Each box's children are Lock, Coin (hidden, with its Label as child 0), Skin (hidden)
        // and Trail (hidden, with an Image).
        m.Buttons = Make("Box", 9, (box, i) =>
        {
            box.AddComponent<Button>();
            Make("Lock", box.transform).AddComponent<Animator>();
            GameObject coin = Make("Coin", box.transform, false);
            coin.AddComponent<Animator>();
            coin.AddComponent<CanvasGroup>();
            Make("Label", coin.transform).AddComponent<Text>();
            Make("Skin", box.transform, false);
            GameObject trail = Make("Trail", box.transform, false);
            trail.AddComponent<Image>();
            trail.AddComponent<Animator>();
        });
        m.keys = Make("Key", 3);
        m.trais = Enumerable.Range(0, 10).Select(i => new Sprite { name = "Trail" + i }).ToArray();
        m.Camera = Make("Camera");
        m.Camera.transform.position = new Vector3(0, 1, -10);
        m.chooseText = Make("ChooseText");
        m.subShopPanel = Make("SubShopPanel", null, false);
        m.BestSkin = Make("BestSkin", null, false);
        m.BestTrail = Make("BestTrail", null, false);
        m.BestTrail.AddComponent<Image>();
        m.EndPanel = Make("EndPanel", null, false);
        m.GamePanel = Make("GamePanel");
        m.canvas = Make("Canvas");
        m.FinishLine = Make("FinishLine");
        m.FinishLineBuildings = Make("FinishLineBuildings");
        m.Coinstext = Make("Coinstext").AddComponent<Text>();
        return m;
    }

    static string OnOff(GameObject go)
    {
        return go.activeSelf ? "on" : "off";
    }

    static void Print(LevelCompleteShopManager m)
    {
        Console.WriteLine("Coins label " + m.Coinstext.text + " | saved Coins " + PlayerPrefs.GetInt("Coins")
            + " UnlockedCH " + PlayerPrefs.GetInt("UnlockedCH") + " UnlockedTr " + PlayerPrefs.GetInt("UnlockedTr")
            + " BestR " + PlayerPrefs.GetFloat("BestR"));
        Image best = m.BestTrail.GetComponent<Image>();
        Console.WriteLine("keys " + m.keys.Count(k => k.activeSelf) + " | prompt " + OnOff(m.chooseText)
            + " | sub-shop panel " + OnOff(m.subShopPanel) + " | BestSkin " + OnOff(m.BestSkin)
            + " | BestTrail " + OnOff(m.BestTrail) + " " + best.sprite?.name + " | camera x " + m.Camera.transform.position.x);
        for (int i = 0; i < m.Buttons.Length; i++)
        {
            Transform box = m.Buttons[i].transform;
            Transform trail = box.GetChild(3);
            // Coin is checked before skin and trail, and a box with none of them shown reads
            // "closed". The label is printed even while the coin is hidden.
            string shown = box.GetChild(1).gameObject.activeSelf ? "coin" : box.GetChild(2).gameObject.activeSelf ? "skin"
                : trail.gameObject.activeSelf ? "trail " + trail.GetComponent<Image>().sprite.name : "closed";
            Console.WriteLine("box " + i + ": label " + box.GetChild(1).GetChild(0).GetComponent<Text>().text + ", " + shown
                + (m.Buttons[i].GetComponent<Button>().interactable ? ", clickable" : ""));
        }
        ShopManager shop = ShopManager.instance;
        Console.WriteLine("shop locks: skins " + string.Join(",", shop.skinLocks.Where(l => l.activeSelf).Select(l => l.name))
            + " | trails " + string.Join(",", shop.trailLocks.Where(l => l.activeSelf).Select(l => l.name)));
    }

    static void Main(string[] args)
    {
        foreach (string arg in args)
        {
            // Each argument is key=value, e.g. Coins=40, parsed with a dot as the decimal point.
            // An argument without '=' makes keyValue[1] throw.
            string[] keyValue = arg.Split('=');
            PlayerPrefs.SetFloat(keyValue[0], float.Parse(keyValue[1], CultureInfo.InvariantCulture));
        }
        LevelCompleteShopManager m = LoadScene();
        // One frame runs every active script's Start before the first print.
        Engine.Run(Engine.Frame);
        Print(m);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // A line is a method name plus one integer for a one-parameter method, e.g.
            // "SelectButton 4" or "Back". DeclaredOnly keeps inherited methods such as Invoke out
            // of reach.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            MethodInfo method = typeof(LevelCompleteShopManager).GetMethod(words[0],
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            int number = 0;
            bool numbered = method != null && method.GetParameters().Length == 1;
            if (method == null || words.Length != (numbered ? 2 : 1) || (numbered && !int.TryParse(words[1], out number)))
            {
                Console.WriteLine("No such call: " + line);
                continue;
            }
            // A box that is gone or already opened takes no click.
            if (method.Name == "SelectButton" && (number < 0 || number >= m.Buttons.Length
                || !m.Buttons[number].GetComponent<Button>().interactable))
            {
                Console.WriteLine("Box " + number + " can't be clicked.");
                continue;
            }
            method.Invoke(m, numbered ? new object[] { number } : null);
            // Two seconds is 100 frames of 0.02. Timers count in scaled time, so waits of up to
            // two scaled seconds have fired before the print.
            Engine.Run(2f);
            Print(m);
        }
    }
}
