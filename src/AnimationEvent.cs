/*
 * Shows a random tip, drawn from the first six TipsStrArray entries, in the child object named
 * Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimationEvent : MonoBehaviour {

    private Text tipsText;
    public string[] TipsStrArray;
    void Start () {
        tipsText = transform.Find("Text").GetComponent<Text>();
    }

    public void ChangeTips()
    {

        tipsText.text  =TipsStrArray[UnityEngine.Random.Range(0,6)];

    }

   
}
