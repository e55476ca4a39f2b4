/*
 * Keeps its GameObject alive across scene loads by calling DontDestroyOnLoad in Awake.
 */
using UnityEngine;
public class UIListView : MonoBehaviour
{
    public UIListView() { }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
