/*
 * Draws an on-screen AUTOPLAY button that toggles the rules' auto play on and off and stops the
 * auto-prompt timer on every click.
 */
using UnityEngine;

public class AutoPlay : MonoBehaviour
{
    /// <summary>
    /// Local toggle flag; it is not read back from the rules.
    /// </summary>
    bool isautoplay = false;

    void OnGUI()
    {
        if (GUI.Button(new Rect(Screen.width - 100, 300, 100, 100), "AUTOPLAY"))
        {
            Game.instance.stopCheckAutoPromptTimer();
            if (!isautoplay)
            {
                isautoplay = true;
                Game.instance.getRules().startAutoPlay(0.06f);
            }
            else
            {
                isautoplay = false;
                Game.instance.getRules().stopAutoPlay();
            }
        }
    }

}
