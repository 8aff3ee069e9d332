/*
 * Runs an end-of-level reward screen where the player spends keys opening boxes for coins, a
 * character skin or a trail. Start gives each box a random coin amount and picks one prize box for
 * a skin and another for a trail. The parity of the saved "BestR" counter decides which of the two
 * prizes can actually be won. SelectButton spends one key per pick, either unlocking the next
 * character or trail in PlayerPrefs and revealing it later through OnCH or OnTrail, or crediting
 * the box's coins and animating them through OnCoin. Android activity calls start the extra rounds
 * and direct unlocks, and the matching methods here refill the keys or apply the unlock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelCompleteShopManager : MonoBehaviour
{
    public GameObject[] players;
    public GameObject[] Buttons;
    public GameObject[] keys;
    public Sprite[] trais;    
    public GameObject Camera;
    public GameObject chooseText;
    public GameObject subShopPanel;
    public GameObject BestSkin;
    public GameObject BestTrail;
    public GameObject FinishLine;
    public GameObject FinishLineBuildings;
    public GameObject canvas;
    public GameObject GamePanel;
    public GameObject EndPanel;

    /// <summary>
    /// Index of the box holding the skin prize; trailNum is the box holding the trail prize, and
    /// Start keeps the two different.
    /// </summary>
    int characterNum;
    int trailNum;
    public Text Coinstext;
    /// <summary>
    /// Possible coin amounts; Start writes one of these into each box's label, and SelectButton
    /// later parses that label back into the coins credited.
    /// </summary>
    int[] coinsNumbers=new int[] { 5,10,15,20,25};
    /// <summary>
    /// Keys left this round; it also indexes the key icons, so the first pick hides keys[2], then
    /// keys[1], then keys[0].
    /// </summary>
    int KeysLeft = 3;
    /// <summary>
    /// Exactly one of skin and trail is set in Start, so only one of the two prize boxes can pay
    /// out.
    /// </summary>
    bool skin;
    bool trail;
    /// <summary>
    /// Makes Update set up the prize preview only once, on the first frame the sub shop panel is
    /// active.
    /// </summary>
    bool on = true;
    /// <summary>
    /// Number of extra key rounds granted, counted by MoreGift_CallBack and threeMethod.
    /// </summary>
    int get3xCount;
    void Start()
    {
        Coinstext.text = PlayerPrefs.GetInt("Coins") + "";
        // Centres the camera horizontally on the currently unlocked character.
        Camera.transform.position = new Vector3(players[PlayerPrefs.GetInt("UnlockedCH")].transform.position.x,
            Camera.transform.position.y, Camera.transform.position.z);
        for (int i = 0; i < Buttons.Length; i++)
        {
            Buttons[i].transform.GetChild(1).GetChild(0).GetComponent<Text>().text = coinsNumbers[UnityEngine.Random.Range(0, coinsNumbers.Length)] + "";
        }
        // Range with int bounds excludes the upper bound, so both picks fall in 0..8.
        characterNum = UnityEngine.Random.Range(0, 9);
        trailNum = UnityEngine.Random.Range(0, 9);
        // On a clash the trail box moves to the neighbouring index: 5 becomes 6, while 8 becomes
        // 7, so it stays in range.
        if (trailNum == characterNum)
        {
            if (characterNum <= 7)
            {
                trailNum++;
            }
            else
            {
                trailNum--;
            }
        }
        // Each reward adds 1 to BestR, so the offered prize alternates: 4 offers a skin, 5 offers
        // a trail.
        if (PlayerPrefs.GetFloat("BestR") % 2 == 0)
        {
            skin = true;
        }
        else
        {
            trail = true;
        }
    }
    
    void Update()
    {
        if(subShopPanel.activeSelf)
        {
            // The panel may open while the game is paused, so the time scale is restored here.
            Time.timeScale = 1;
            if (on)
            {
                if (trail)
                {
                    BestTrail.SetActive(true);
                    BestSkin.SetActive(false);
                    // Shows the next trail, not the current one: with UnlockedTr at 2 the preview
                    // is trais[3], which is the same sprite OnTrail shows after the unlock raises
                    // UnlockedTr to 3.
                    BestTrail.GetComponent<Image>().sprite = trais[PlayerPrefs.GetInt("UnlockedTr") + 1];
                }
                else
                {
                    BestTrail.SetActive(false);
                    BestSkin.SetActive(true);
                }
                on = false;
                players[PlayerPrefs.GetInt("UnlockedCH")].GetComponent<Animator>().SetTrigger("PreviewTrail");
            }
            
        }
       
    }

    
    public void Pifu()
    {
        Debug.Log("购买皮肤");
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            jo.Call("RewardPifu");
        }
    }
    /// <summary>
    /// Applies the same unlock as the skin branch of SelectButton without spending a key, then has
    /// ShopManager refresh its data.
    /// </summary>
    public void RewardPifu()
    {
        // The reveal runs after 0.5 s, by which time the counter increments below have already
        // happened.
        Invoke("OnCH", 0.5f);
        PlayerPrefs.SetFloat("BestR", PlayerPrefs.GetFloat("BestR") + 1);
        PlayerPrefs.SetInt("UnlockedCH", PlayerPrefs.GetInt("UnlockedCH") + 1);
        ShopManager.instance.ShuaxinShuju();
    }

    public void Tuowei()
    {
        Debug.Log("购买拖尾");
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            jo.Call("RewardTuowei");
        }
    }
    public void RewardTuowei()
    {
        Invoke("OnTrail", 0.5f);
        PlayerPrefs.SetFloat("BestR", PlayerPrefs.GetFloat("BestR") + 1);
        PlayerPrefs.SetInt("UnlockedTr", PlayerPrefs.GetInt("UnlockedTr") + 1);
        ShopManager.instance.ShuaxinShuju();
    }
    public void SelectButton(int num)
    {
        // Picks made with no keys left do nothing.
        if (KeysLeft >= 1)
        {
            
            if (num == characterNum && skin==true)
                {
                Invoke("OnCH", 0.5f);
                PlayerPrefs.SetFloat("BestR", PlayerPrefs.GetFloat("BestR") + 1);
                PlayerPrefs.SetInt("UnlockedCH", PlayerPrefs.GetInt("UnlockedCH") + 1);
                Buttons[num].transform.GetChild(0).GetComponent<Animator>().SetBool("unlock", true);
            }
                else if (num == trailNum && trail == true)
                {
                Invoke("OnTrail", 0.5f);
                PlayerPrefs.SetFloat("BestR", PlayerPrefs.GetFloat("BestR") + 1);
                PlayerPrefs.SetInt("UnlockedTr", PlayerPrefs.GetInt("UnlockedTr") + 1);
                Buttons[num].transform.GetChild(0).GetComponent<Animator>().SetBool("unlock", true);
            }
                else
                {
                    // OnCoin takes the box's index, so each coroutine reveals its own box.
                    StartCoroutine(OnCoin(num));
                    Buttons[num].transform.GetChild(0).GetComponent<Animator>().SetBool("unlock", true);
                    // Coins are saved at once from the box's label, while the displayed total only
                    // updates when OnCoin runs 0.5 s later.
                    PlayerPrefs.SetInt("Coins", PlayerPrefs.GetInt("Coins") + int.Parse(Buttons[num].transform.GetChild(1).GetChild(0).gameObject.GetComponent<Text>().text));
                }
            KeysLeft--;
            keys[KeysLeft].SetActive(false);
            // After the last key the prompt is hidden only while fewer than two extra rounds have
            // been granted.
            if (KeysLeft == 0&&get3xCount<2)
            {
                chooseText.SetActive(false);
            } 
        }
    }
    void OnTrail()
    {
        Buttons[trailNum].transform.GetChild(3).gameObject.SetActive(true);
        // Reads UnlockedTr after it was raised in the same frame as the Invoke, so this is the
        // newly unlocked trail.
        Buttons[trailNum].transform.GetChild(3).gameObject.GetComponent<Image>().sprite=trais[PlayerPrefs.GetInt("UnlockedTr")];
        Buttons[trailNum].transform.GetChild(3).GetComponent<Animator>().SetBool("unlock", true);
        Buttons[trailNum].GetComponent<Button>().interactable = false;
    }
    void OnCH()
    {
        Buttons[characterNum].transform.GetChild(2).gameObject.SetActive(true);
        Buttons[characterNum].GetComponent<Button>().interactable = false;
    }
    /// <summary>
    /// Reveals a coin box after a 0.5 s delay by showing the coin label and restarting its Animator
    /// from the first state. It then disables the button. If the label's CanvasGroup alpha is still
    /// 0 after 0.7 s more, it runs the same reveal again.
    /// </summary>
    IEnumerator OnCoin(int num)
    {
        Debug.Log(0 + " " + num + " " + characterNum);
        yield return new WaitForSeconds(0.5f);
        Coinstext.text = PlayerPrefs.GetInt("Coins") + "";
        Buttons[num].transform.GetChild(1).gameObject.SetActive(true);
        Buttons[num].transform.GetChild(1).gameObject.SetActive(true);
        Buttons[num].transform.GetChild(1).gameObject.SetActive(true);
        Buttons[num].transform.GetChild(1).gameObject.GetComponent<Animator>().Rebind();
        Buttons[num].transform.GetChild(1).gameObject.GetComponent<Animator>().enabled=true;
        Buttons[num].transform.GetChild(1).gameObject.GetComponent<Animator>().Play(0);
        Buttons[num].GetComponent<Button>().interactable = false;
        yield return new WaitForSeconds(0.7f);
        if (Buttons[num].transform.GetChild(1).gameObject.GetComponent<CanvasGroup>().alpha == 0)
        {
            Coinstext.text = PlayerPrefs.GetInt("Coins") + "";
            Buttons[num].transform.GetChild(1).gameObject.SetActive(true);
            Buttons[num].transform.GetChild(1).gameObject.SetActive(true);
            Buttons[num].transform.GetChild(1).gameObject.SetActive(true);
            Buttons[num].transform.GetChild(1).gameObject.GetComponent<Animator>().Rebind();
            Buttons[num].transform.GetChild(1).gameObject.GetComponent<Animator>().enabled = true;
            Buttons[num].transform.GetChild(1).gameObject.GetComponent<Animator>().Play(0);
            Buttons[num].GetComponent<Button>().interactable = false;
        }
       
    }
    public void Back()
    {
     
        // Loads the scene at build index 0.
        SceneManager.LoadScene(0);
    }
    /// <summary>
    /// 获取三次奖励
    /// </summary>
    public void GetThreeReward()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            jo.Call("Move");
        }

    }
    /// <summary>
    /// Starts another round: adds one to get3xCount, refills all three keys, restores their icons
    /// and shows the prompt again.
    /// </summary>
    public void MoreGift_CallBack()
    {
        get3xCount += 1;
        KeysLeft = 3;
        keys[0].SetActive(true);
        keys[1].SetActive(true);
        keys[2].SetActive(true);
        chooseText.SetActive(true);
    }

    void threeMethod(bool completed, string advertiser)
    {
        Debug.Log("Closed rewarded from: " + advertiser + " -> Completed " + completed);
        // A completed reward grants a new key round the same way as MoreGift_CallBack; otherwise
        // only the sub shop panel is shown.
        if (completed)
        {
            get3xCount += 1;
            KeysLeft = 3;
            keys[0].SetActive(true);
            keys[1].SetActive(true);
            keys[2].SetActive(true);
            chooseText.SetActive(true);
        }
        else
        {
            subShopPanel.SetActive(true);
        }
    }
    /// <summary>
    /// 马上领取按钮
    /// </summary>
    public void GetInstanLoot()
    {
        
    }

    void CompleteMethod(bool completed, string advertiser)
    {
        Debug.Log("Closed rewarded from: " + advertiser + " -> Completed " + completed);
        if (completed)
        {
            // Clears the saved key count and unpauses before showing both panels.
            PlayerPrefs.SetInt("Keys", 0);
            Time.timeScale = 1;
            subShopPanel.SetActive(true);
            UnityEngine.Random.Range(0, 2);
           
            EndPanel.SetActive(true);

        }
    }
    /// <summary>
    /// Clears the saved keys, unpauses and opens the sub shop, which makes Update show the prize
    /// preview, then calls "Move" on the Android activity.
    /// </summary>
    public void GetMyLoot()
    {
        PlayerPrefs.SetInt("Keys", 0);
        Time.timeScale = 1;
        subShopPanel.SetActive(true);
        Debug.Log("开宝箱");
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            jo.Call("Move");
        }
    }
}
