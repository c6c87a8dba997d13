using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BottomPanel : MonoBehaviour
{
    public GameObject buttons;
    public Text modeText;

    // ButtonAnimation.Start collapses the buttons, so they grow in a frame later.
    void Start()
    {
        StartCoroutine(growLater());
    }

    IEnumerator growLater()
    {
        yield return null;
        grow();
    }

    public void updateState()
    {
        bool show = !buttons.activeSelf;
        // A shown bar finds its buttons here and collapses them, so the next show grows them in.
        foreach (ButtonAnimation button in buttons.GetComponentsInChildren<ButtonAnimation>())
        {
            button.OnExit();
        }
        buttons.SetActive(show);
        if (show)
        {
            grow();
        }
    }

    void grow()
    {
        foreach (ButtonAnimation button in buttons.GetComponentsInChildren<ButtonAnimation>())
        {
            button.OnEnter(gameObject, "");
        }
    }

    public void ShowMode(Game.GameMode mode)
    {
        modeText.text = mode.ToString();
    }
}
