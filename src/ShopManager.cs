using UnityEngine;

public class ShopManager : MonoBehaviour
{
    public static ShopManager instance;
    // The lock shown over each skin and each trail in the shop; index 0 is always owned.
    public GameObject[] skinLocks;
    public GameObject[] trailLocks;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        ShuaxinShuju();
    }

    /// <summary>
    /// 刷新数据: a lock shows while its item is above the last one unlocked.
    /// </summary>
    public void ShuaxinShuju()
    {
        for (int i = 0; i < skinLocks.Length; i++)
        {
            skinLocks[i].SetActive(i > PlayerPrefs.GetInt("UnlockedCH"));
        }
        for (int i = 0; i < trailLocks.Length; i++)
        {
            trailLocks[i].SetActive(i > PlayerPrefs.GetInt("UnlockedTr"));
        }
    }
}
