/*
 * Gives a Spine object idle motion in one of three modes chosen in Start. The first plays looping
 * random background sounds only. The second loops every listed animation on its own track after a
 * random start delay. The third plays one random animation at a time on track 0. Both coroutines
 * start a fresh copy of themselves at the end of each pass, so they keep running while this
 * component stays active.
 */
using System.Collections;
using UnityEngine;

public class SpineAnimationHelper : MonoBehaviour {

    [SerializeField]
    private GameObject animationObject;

    [SerializeField]
    private AudioClip[] randomSoundEffects;

    [SerializeField]
    private float delayAnimationAfterAudioFor = 0.0f;

    [SerializeField]
    private float delayBetween = 0.0f;

    [SerializeField]
    private bool justRandomizeSounds = false;

    // Use this for initialization
	void Start () {
        if (justRandomizeSounds) {
            StartCoroutine(RandomSounds(delayBetween));
        }
        else if (delayBetween == 0.0f) {
            var skeletonAnimation = animationObject.GetComponent<SkeletonAnimation>();
            // Each animation name gets track i and loops, with a start delay drawn from 0 to 3
            // seconds.
            for (int i = 0; i < skeletonAnimation.skeletonDataAsset.fromAnimation.Length; i++) {
                var animationName = skeletonAnimation.skeletonDataAsset.fromAnimation[i];
                skeletonAnimation.state.AddAnimation(i, animationName, true, Random.Range(0f, 3f));
            }
        }
        else {
            var skeletonAnimation = animationObject.GetComponent<SkeletonAnimation>();
	        StartCoroutine(RandomAnimations(skeletonAnimation, skeletonAnimation.skeletonDataAsset.fromAnimation, delayBetween));
        }
	}

    System.Collections.IEnumerator RandomSounds(float initialDelayMax)
    {
        // delayBetween arrives as the upper bound of a random wait; with 4 the wait falls anywhere
        // from 0 to 4 seconds.
        yield return new WaitForSeconds(Random.Range(0f, initialDelayMax));

        if (randomSoundEffects.Length > 0) {
            SoundManager.Instance.PlayRandomBackgroundSoundEffect(randomSoundEffects);        
            if (delayAnimationAfterAudioFor > 0f) { yield return new WaitForSeconds(delayAnimationAfterAudioFor); }
        }

        StartCoroutine(RandomSounds(initialDelayMax));
    }

    System.Collections.IEnumerator RandomAnimations(SkeletonAnimation skeletonAnimation, string[] animationNames, float initialDelayMax)
    {
        yield return new WaitForSeconds(Random.Range(0f, initialDelayMax));

        // Polls every half second until track 0 has no current entry, so a new animation never
        // replaces one that is still playing.
        while (skeletonAnimation.state.GetCurrent(0) != null) 
        {
            yield return new WaitForSeconds(0.5f);
        }

        // The sound plays only when a post-audio delay is set, and the animation then waits that
        // long after it.
        if (randomSoundEffects.Length > 0 && delayAnimationAfterAudioFor > 0f) {
            SoundManager.Instance.PlayRandomBackgroundSoundEffect(randomSoundEffects);        
            yield return new WaitForSeconds(delayAnimationAfterAudioFor); 
        }

        var animationName = animationNames[Random.Range(0, animationNames.Length)];
        skeletonAnimation.state.SetAnimation(0, animationName, false);

        while (skeletonAnimation.state.GetCurrent(0) != null)
        {
            yield return new WaitForSeconds(0.5f);
        }

        StartCoroutine(RandomAnimations(skeletonAnimation, animationNames, initialDelayMax));
    }
}
