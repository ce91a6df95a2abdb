/*
 * Moves a chip to a screen position, either snapping it there or tweening its move, spin and scale
 * while an Animator flag marks it as running.
 */
using DG.Tweening;
using UnityEngine;

public class ChipSprite : MonoBehaviour {
    public bool isOwner;
    public int chipIndex;

    Animator anim;
    RectTransform rect;

    public static readonly string chipTweenId = "chipTweenId";

    void Start () {		
	}
	
	void Update () {		
	}

    public void SetPosition(Vector3 position, bool isAnimate, float delay = 0, bool destroyOnComplete = false, float fixedRotate = 0) {
        anim = GetComponent<Animator>();
        rect = GetComponent<RectTransform>();

        var time = 0.5f;

        // Zero means no fixed angle, so a random whole angle from 0 to 499 degrees is used.
        var angle = fixedRotate == 0 ? Random.Range(0, 500) : fixedRotate;

        // Stops tweens still running on this chip so a new move does not fight an earlier one.
        rect.DOKill();

        if (isAnimate) {

            rect.DOMove(position, time).SetDelay(delay).SetEase(Ease.Linear).OnStart(() => {
                anim.SetBool("isRunning", true);
            }).OnComplete(() => {
                if (destroyOnComplete) {
                    gameObject.Recycle();
                }
            }).SetId(chipTweenId);

            rect.DORotate(Vector3.forward * angle, time, RotateMode.FastBeyond360).SetDelay(delay).SetId(chipTweenId);

            // The scale tween takes half the move time (0.25 s), so isRunning turns false while
            // the chip is still moving.
            rect.DOScale(Vector3.one * 0.6f, time * 0.5f).SetDelay(delay).OnComplete(() => {
                anim.SetBool("isRunning", false);
            }).SetId(chipTweenId);
            
        } else {
            anim.SetBool("isRunning", false);
            transform.position = position;
            transform.localScale = Vector3.one * 0.6f;
            transform.rotation = Quaternion.Euler(Vector3.forward * angle);
        }
    }
}
