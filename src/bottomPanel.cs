/*
 * Manages a four-tab bar. Each of the first four child toggles has a name that parses to a sibling
 * index, and selecting it makes that sibling of the bar's parent the only panel this bar keeps
 * active. curSelectIndex records the panel shown, starting at sibling 0. GotoOtherPanel lets other
 * code select a tab by a 1-based index and stops the current song when tab 2, 3 or 4 is chosen.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class bottomPanel : MonoSingleton<bottomPanel>
{
    private int curSelectIndex = 0;

    private void Start()
    {
        for (int i = 0; i < 4; i++)
        {
            Toggle tog = transform.GetChild(i).GetComponent<Toggle>();

            // Each lambda captures its own tog, because the variable is declared inside the loop
            // body.
            tog.onValueChanged.AddListener((isOn) =>
            {
                OnValueChange(tog, isOn);
            });
        }
    }

    private void OnValueChange(Toggle tog, bool ison)
    {
        // Toggle names must parse as integers. An event from the toggle of the current tab, such
        // as its own off event, matches curSelectIndex and is ignored.
        if (curSelectIndex == int.Parse(tog.name))
        {
            return;
        }
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
        // The old panel is hidden before the index changes, so exactly one of the switched
        // siblings stays active.
        transform.parent.GetChild(curSelectIndex).gameObject.SetActive(false);
        curSelectIndex = int.Parse(tog.name);
        transform.parent.GetChild(curSelectIndex).gameObject.SetActive(true);
    }

    public void GotoOtherPanel(int index)
    {
        // A change of tab plays the click in OnValueChange.
        if (curSelectIndex == index - 1)
            MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
        // Index 1 maps to child 0. Setting isOn raises onValueChanged only when the value actually
        // changes, which leads to OnValueChange.
        transform.GetChild(index - 1).GetComponent<Toggle>().isOn = true;
        if (index == 2 || index == 3 || index == 4)
        {
            // Peek leaves the song in the queue and only stops its playback.
            if (mainPanel.Instance.songQueue.Count != 0)
            {
                MonoSingleton<AudioManager>.Instance.StopMp3(mainPanel.Instance.songQueue.Peek());
            }
        }
    }


}
