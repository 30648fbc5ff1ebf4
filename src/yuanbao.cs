using UnityEngine;

/// <summary>
/// A gift of ingots: its first yuanbaocount children are shown and the rest hidden.
/// </summary>
public class yuanbao : MonoBehaviour
{
    public int yuanbaocount;

    void Start()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(i < yuanbaocount);
        }
    }
}
