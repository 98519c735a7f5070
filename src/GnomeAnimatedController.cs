/*
 * Drives the gnome sprite inside a box. It picks one of three look variants at random and plays
 * idle, then every 5–14 seconds plays work, or sad while the parent BoxController reports a trap,
 * and returns to idle 5 seconds later. PlayFinishAnim stops that loop from changing the animation,
 * plays smile and then walk, runs the given action and destroys the parent.
 */
using UnityEngine;
using System.Collections;

public class GnomeAnimatedController : MonoBehaviour{
    private tk2dAnimatedSprite anim_sprite;
    private BoxController current_controller;
    private bool isfinish;
    private string current_gnome = string.Empty;

    void Start(){
        current_controller = transform.parent.GetComponent<BoxController>();
        anim_sprite = GetComponent<tk2dAnimatedSprite>();
        if (anim_sprite != null){
            // The coroutine runs up to its first wait at once, so its idle plays before a variant
            // is chosen; the Play call below repeats idle with the variant.
            StartCoroutine("animcontroller");

            // Integer roll from 0 to 99: 34–65 gives variant 2, 67–99 gives variant 3, and 0–33 or
            // exactly 66 keep the default.
            float random_anim = Random.Range(0, 100);
            if (random_anim > 33 && random_anim < 66){
                current_gnome = "2";
            }
            else if (random_anim > 66){
                current_gnome = "3";
            }

            Play("idle");
        }
    }

    public void PlayFinishAnim(System.Action finishaction){
        isfinish = true;
        StartCoroutine("finishanim", finishaction);
    }

    private IEnumerator finishanim(System.Action action){
        gameObject.layer = 12;
        Play("smile");
        yield return new WaitForSeconds(0.7f);
        animation.Play();
        Play("walk");
        yield return new WaitForSeconds(animation.clip.length);
        action();
        DestroyObject(transform.parent.gameObject);
    }

    private IEnumerator animcontroller(){
        Play("idle");
        while (true){
            yield return new WaitForSeconds(Random.Range(5, 15));
            if (!isfinish && current_controller.set_get_trapped == -1){
                Play("work");
            }
            else if (!isfinish){
                Play("sad");
            }
            yield return new WaitForSeconds(5.0f);
            if (!isfinish){
                Play("idle");
            }
        }
    }

    private void Play(string anim){
        if (anim_sprite != null){
            string anim_name = anim + current_gnome;
            anim_sprite.Play(anim_name);

            Vector3 pos = transform.localPosition;
            // Base y is -40. Work uses -52 for the default variant and -46 for variant 2. Variant
            // 3 is always 8 lower, which gives -48.
            pos.y = -40;
            if (anim == "work" && current_gnome == string.Empty){
                pos.y = -52;
            }
            if (anim == "work" && current_gnome == "2"){
                pos.y = -46;
            }
            if (current_gnome == "3"){
                pos.y -= 8;
            }
            pos.z = -0.01f;
            transform.localPosition = pos;
        }
    }
}
