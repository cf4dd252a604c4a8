/*
 * Shows a short text notice by fading this object's image and its first three children in over 0.2
 * s, then fading them out two seconds later through the Hide coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class ImageDialog : MonoSingleton<ImageDialog>
{
    Text text;

    private void Awake()
    {
        // Child index 2 holds the notice text. Show and Hide also reach it by index, so the child
        // order must stay fixed.
        text = transform.GetChild(2).GetComponent<Text>();
    }

    public void Show(string str)
    {
        gameObject.GetComponent<Image>().DOFade(1, 0.2f);
        transform.GetChild(0).GetComponent<Image>().DOFade(1, 0.2f);
        transform.GetChild(1).GetComponent<Text>().DOFade(1, 0.2f);
        transform.GetChild(2).GetComponent<Text>().DOFade(1, 0.2f);
        text.text = str;
        // A second Show within two seconds restarts the timer, so the newer notice stays its two
        // seconds.
        StopAllCoroutines();
        StartCoroutine(Hide());
    }

    private IEnumerator Hide()
    {
        yield return new WaitForSeconds(2);
        gameObject.GetComponent<Image>().DOFade(0, 0.2f);
        transform.GetChild(0).GetComponent<Image>().DOFade(0, 0.2f);
        transform.GetChild(1).GetComponent<Text>().DOFade(0, 0.2f);
        transform.GetChild(2).GetComponent<Text>().DOFade(0, 0.2f);
    }
}
