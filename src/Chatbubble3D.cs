using TMPro;
using UnityEngine;

/// <summary>
/// A guard's speech bubble with its exclamation mark.
/// </summary>
public class Chatbubble3D : MonoBehaviour
{
    public TextMeshProUGUI text;
    public GameObject mark;

    public void init()
    {
        setText("");
        enableMark(true);
    }

    public void setText(string value)
    {
        text.text = value;
    }

    public void enableMark(bool show)
    {
        mark.SetActive(show);
    }
}
