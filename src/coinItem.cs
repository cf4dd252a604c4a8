/*
 * Animates one coin sprite that drifts upward and fades out. Start picks a left or right path at
 * random and chains three linear segments using delays: 0–3 s, 3–5 s and 5–6 s. Each segment
 * moves, fades and shrinks the coin together. The object is destroyed at 6 s, when the last
 * segment ends. Update spins the coin every frame.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class coinItem : MonoBehaviour
{
    /// <summary>
    /// Used as a rotation axis along negative z; Update turns the coin 20 degrees per second around
    /// it.
    /// </summary>
    private Vector3 rotateVec = new Vector3(0, 0, -10);
    private Vector2 leftPoint1 = new Vector2(20, 90);
    private Vector2 leftPoint3 = new Vector2(-10, 170);
    private Vector2 leftPoint5 = new Vector2(5, 220);
    /// <summary>
    /// The right-hand points mirror the left-hand points across x, with the same heights.
    /// </summary>
    private Vector2 rightPoint1 = new Vector2(-20, 90);
    private Vector2 rightPoint3 = new Vector2(10, 170);
    private Vector2 rightPoint5 = new Vector2(-5, 220);
    private Image image;

    private void Start()
    {
        image = transform.GetComponent<Image>();
        // Range(0, 2) on ints returns 0 or 1, giving each path an even chance.
        if (Random.Range(0, 2) == 1)
        {
            transform.DOLocalMove(leftPoint1, 3).SetEase(Ease.Linear);
            image.DOFade(0.8f, 3).SetEase(Ease.Linear);
            transform.DOScale(0.8f, 3).SetEase(Ease.Linear);
            // SetDelay(3) starts the second segment as the first ends; overall, alpha goes 0.8,
            // 0.4, 0 and scale goes 0.8, 0.6, 0.4.
            transform.DOLocalMove(leftPoint3, 2).SetDelay(3).SetEase(Ease.Linear);
            image.DOFade(0.4f, 2).SetDelay(3).SetEase(Ease.Linear);
            transform.DOScale(0.6f, 2).SetDelay(3).SetEase(Ease.Linear);
            transform.DOLocalMove(leftPoint5, 1).SetDelay(5).SetEase(Ease.Linear);
            image.DOFade(0.0f, 1).SetDelay(5).SetEase(Ease.Linear);
            transform.DOScale(0.4f, 1).SetDelay(5).SetEase(Ease.Linear);
        }
        else
        {
            transform.DOLocalMove(rightPoint1, 3).SetEase(Ease.Linear);
            image.DOFade(0.8f, 3).SetEase(Ease.Linear);
            transform.DOScale(0.8f, 3).SetEase(Ease.Linear);
            transform.DOLocalMove(rightPoint3, 2).SetDelay(3).SetEase(Ease.Linear);
            image.DOFade(0.4f, 2).SetDelay(3).SetEase(Ease.Linear);
            transform.DOScale(0.6f, 2).SetDelay(3).SetEase(Ease.Linear);
            transform.DOLocalMove(rightPoint5, 1).SetDelay(5).SetEase(Ease.Linear);
            image.DOFade(0.0f, 1).SetDelay(5).SetEase(Ease.Linear);
            transform.DOScale(0.4f, 1).SetDelay(5).SetEase(Ease.Linear);
        }

        // A 6 s delay matches the 5 s delay plus 1 s duration of the last tweens.
        Destroy(transform.gameObject, 6);
    }

    private void Update()
    {
        // The angle scales with Time.deltaTime, so the spin speed does not depend on frame rate.
        transform.Rotate(rotateVec, Time.deltaTime * 20f);
    }



}
