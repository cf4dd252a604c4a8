/*
 * Shows a short message on the first child's Text, raises the panel 50 units over 2 seconds and
 * then snaps it back, and fades the image and text out over 1 second after a 1 second wait.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DialogPanel : MonoSingleton<DialogPanel>
{
    public void showDialog(string str)
    {
        // A message that is still visible blocks new ones until its fade reaches zero.
        if (transform.GetComponent<Image>().color.a != 0)
        {
            return;
        }

        transform.SetAsLastSibling();
        transform.GetChild(0).GetComponent<Text>().text = str;
        transform.DOLocalMoveY(50, 2f).onComplete = () =>
        {
            transform.DOLocalMoveY(0, 0);
        };
        transform.GetComponent<Image>().DOFade(1, 0f).onComplete = () =>
        {
            transform.GetComponent<Image>().DOFade(0, 1f).SetDelay(1f);
        };

        transform.GetChild(0).GetComponent<Text>().DOFade(1, 0f).onComplete = () =>
        {
            transform.GetChild(0).GetComponent<Text>().DOFade(0, 1f).SetDelay(1f);
        };
    }
}
