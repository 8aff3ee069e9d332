/*
 * Tests that drive LevelCompleteShopManager through the example's scene. Each test resets saved
 * data and time scale, loads the scene, and runs one frame so every script's Start has run. It
 * then makes the calls a click or the Android app would make and runs frames so pending timers
 * fire. The results are read from PlayerPrefs, from the active flags of each box's children, and
 * from Engine.Log, which records Android calls and scene loads.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's state (saved data, time, the scene's scripts) is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LevelCompleteShopTests
{
    // Saved data as key, value pairs; then the example's scene and its first frame.
    static LevelCompleteShopManager Load(params object[] saved)
    {
        PlayerPrefs.DeleteAll();
        Time.timeScale = 1;
        for (int i = 0; i < saved.Length; i += 2)
        {
            PlayerPrefs.SetFloat((string)saved[i], (int)saved[i + 1]);
        }
        LevelCompleteShopManager m = Example.LoadScene();
        Engine.Run(Engine.Frame);
        return m;
    }

    static GameObject Child(LevelCompleteShopManager m, int box, int child)
    {
        // Child 0 is Lock, 1 is Coin, 2 is Skin and 3 is Trail, in the order LoadScene adds them.
        return m.Buttons[box].transform.GetChild(child).gameObject;
    }

    static string Label(LevelCompleteShopManager m, int box)
    {
        return Child(m, box, 1).transform.GetChild(0).GetComponent<Text>().text;
    }

    [Fact]
    public void StartShowsCoinsCentresTheCameraAndLabelsTheBoxes()
    {
        // With UnlockedCH at 2, the camera must reach player 2's x, which is 6, while keeping y 1
        // and z -10.
        LevelCompleteShopManager m = Load("Coins", 40, "UnlockedCH", 2);
        Assert.Equal("40", m.Coinstext.text);
        Vector3 camera = m.Camera.transform.position;
        Assert.Equal(m.players[2].transform.position.x, camera.x);
        Assert.Equal((1f, -10f), (camera.y, camera.z));
        Assert.All(Enumerable.Range(0, 9), i => Assert.Contains(Label(m, i), new[] { "5", "10", "15", "20", "25" }));
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void OpeningAllBoxesGrantsOnePrizeOfTheRoundAndCoinsForTheRest(int bestR)
    {
        LevelCompleteShopManager m = Load("BestR", bestR, "UnlockedTr", 2, "Coins", 7);
        // Three keys open three boxes, so the keys are refilled before boxes 3 and 6 to open all
        // nine. Each two-second run lets the box's timers finish before the next click.
        for (int i = 0; i < 9; i++)
        {
            if (i == 3 || i == 6) m.MoreGift_CallBack();
            m.SelectButton(i);
            Engine.Run(2);
        }
        int[] coinBoxes = Enumerable.Range(0, 9).Where(i => Child(m, i, 1).activeSelf).ToArray();
        int[] skinBoxes = Enumerable.Range(0, 9).Where(i => Child(m, i, 2).activeSelf).ToArray();
        int[] trailBoxes = Enumerable.Range(0, 9).Where(i => Child(m, i, 3).activeSelf).ToArray();
        // One box holds the round's prize and the other eight hold coins. BestR 0 gives a skin and
        // unlocks skin 1. BestR 1 gives a trail, raises UnlockedTr from 2 to 3 and shows trais[3].
        // Either way BestR goes up by one.
        Assert.Equal(8, coinBoxes.Length);
        Assert.Equal(bestR == 0 ? 1 : 0, skinBoxes.Length);
        Assert.Equal(bestR == 1 ? 1 : 0, trailBoxes.Length);
        Assert.Equal(bestR == 0 ? 1 : 0, PlayerPrefs.GetInt("UnlockedCH"));
        Assert.Equal(bestR == 1 ? 3 : 2, PlayerPrefs.GetInt("UnlockedTr"));
        Assert.Equal(bestR + 1, PlayerPrefs.GetFloat("BestR"));
        if (bestR == 1) Assert.Same(m.trais[3], Child(m, trailBoxes[0], 3).GetComponent<Image>().sprite);
        Assert.All(m.Buttons, b => Assert.False(b.GetComponent<Button>().interactable));
        // The coin total is the starting 7 plus the label of every coin box.
        int coins = 7 + coinBoxes.Sum(i => int.Parse(Label(m, i)));
        Assert.Equal(coins, PlayerPrefs.GetInt("Coins"));
        Assert.Equal(coins + "", m.Coinstext.text);
    }

    [Fact]
    public void KeysHideInTurnAndThePromptHidesOnlyBeforeTwoRefills()
    {
        LevelCompleteShopManager m = Load();
        // Keys hide from the last to the first, one per click, and the prompt hides only after the
        // third click.
        bool[][] shown = { new[] { true, true, false }, new[] { true, false, false }, new[] { false, false, false } };
        for (int i = 0; i < 3; i++)
        {
            m.SelectButton(i);
            Engine.Run(2);
            Assert.Equal(shown[i], m.keys.Select(k => k.activeSelf));
            Assert.Equal(i < 2, m.chooseText.activeSelf);
        }
        // With no keys left, a click changes no coins and leaves the box clickable.
        int coins = PlayerPrefs.GetInt("Coins");
        m.SelectButton(3);
        Engine.Run(2);
        Assert.Equal(coins, PlayerPrefs.GetInt("Coins"));
        Assert.True(m.Buttons[3].GetComponent<Button>().interactable);

        m.MoreGift_CallBack();
        m.MoreGift_CallBack();
        for (int i = 3; i < 6; i++) m.SelectButton(i);
        // Right after the clicks, before any frame runs, the prompt is still shown; the boxes
        // become unclickable only once the frames have run.
        Assert.True(m.chooseText.activeSelf);
        Engine.Run(2);
        Assert.All(m.Buttons.Skip(3).Take(3), b => Assert.False(b.GetComponent<Button>().interactable));
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void OpenPanelPreviewsTheNextPrizeOnce(int bestR)
    {
        // Showing the panel and running one second previews the next prize. BestR 0 shows
        // BestSkin. BestR 1 shows BestTrail with trais[3], one past UnlockedTr. Player 4, given by
        // UnlockedCH, gets exactly one PreviewTrail trigger.
        LevelCompleteShopManager m = Load("BestR", bestR, "UnlockedTr", 2, "UnlockedCH", 4);
        m.subShopPanel.SetActive(true);
        Engine.Run(1);
        Assert.Equal(bestR == 1, m.BestTrail.activeSelf);
        Assert.Equal(bestR == 0, m.BestSkin.activeSelf);
        if (bestR == 1) Assert.Same(m.trais[3], m.BestTrail.GetComponent<Image>().sprite);
        Assert.Equal(new[] { "PreviewTrail" }, m.players[4].GetComponent<Animator>().triggers);
    }

    [Fact]
    public void SkinForAVideo()
    {
        LevelCompleteShopManager m = Load("UnlockedCH", 2, "BestR", 1);
        // Asking for the video only logs the Android request; skin 3 stays locked until
        // RewardPifu. The reward then raises UnlockedCH from 2 to 3 and BestR from 1 to 2, and
        // skin 4 stays locked.
        m.Pifu();
        Assert.Contains("Android: RewardPifu", Engine.Log);
        Assert.True(ShopManager.instance.skinLocks[3].activeSelf);
        m.RewardPifu();
        Engine.Run(1);
        Assert.Equal((3, 2f), (PlayerPrefs.GetInt("UnlockedCH"), PlayerPrefs.GetFloat("BestR")));
        Assert.False(ShopManager.instance.skinLocks[3].activeSelf);
        Assert.True(ShopManager.instance.skinLocks[4].activeSelf);
    }

    [Fact]
    public void TrailForAVideo()
    {
        LevelCompleteShopManager m = Load("UnlockedTr", 1);
        m.Tuowei();
        Assert.Contains("Android: RewardTuowei", Engine.Log);
        // The reward raises UnlockedTr from 1 to 2 and BestR from 0 to 1, and trail 3 stays
        // locked.
        m.RewardTuowei();
        Engine.Run(1);
        Assert.Equal((2, 1f), (PlayerPrefs.GetInt("UnlockedTr"), PlayerPrefs.GetFloat("BestR")));
        Assert.False(ShopManager.instance.trailLocks[2].activeSelf);
        Assert.True(ShopManager.instance.trailLocks[3].activeSelf);
    }

    [Fact]
    public void ThreeMoreKeysForAVideo()
    {
        LevelCompleteShopManager m = Load();
        // All three keys are used before the video; the callback brings back every key and the
        // prompt.
        for (int i = 0; i < 3; i++) m.SelectButton(i);
        m.GetThreeReward();
        Assert.Contains("Android: Move", Engine.Log);
        m.MoreGift_CallBack();
        Assert.All(m.keys, k => Assert.True(k.activeSelf));
        Assert.True(m.chooseText.activeSelf);
    }

    [Fact]
    public void ClaimingTheLootOpensThePanel()
    {
        LevelCompleteShopManager m = Load("Keys", 5);
        // The time scale is set to 0 so the test can check that GetMyLoot sets it back to 1.
        Time.timeScale = 0;
        m.GetMyLoot();
        Assert.Equal(0, PlayerPrefs.GetInt("Keys"));
        Assert.Equal(1, Time.timeScale);
        Assert.True(m.subShopPanel.activeSelf);
        Assert.Contains("Android: Move", Engine.Log);
    }

    [Fact]
    public void BackLoadsTheFirstScene()
    {
        Load().Back();
        Assert.Contains("LoadScene 0", Engine.Log);
    }
}
