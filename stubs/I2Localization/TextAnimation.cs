// Stand-in for I2 Text Animation (I2.TextAnimation): an animation lasts its Duration, then raises OnAnimationFinished.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace I2.TextAnimation
{
    [Serializable]
    public class SE_Animation
    {
        public string Name;
        public float Duration;
    }

    public class TextAnimation : MonoBehaviour
    {
        // Filled by the host, in the order that PlayAnim's index refers to.
        public List<SE_Animation> Animations = new List<SE_Animation>();
        public event Action<SE_Animation> OnAnimationFinished;

        public void PlayAnim(int index)
        {
            if (index < Animations.Count)
            {
                StartCoroutine(Play(Animations[index]));
            }
        }

        public void StopAllAnimations(bool executeCallbacks)
        {
            StopAllCoroutines();
        }

        IEnumerator Play(SE_Animation animation)
        {
            yield return new WaitForSeconds(animation.Duration);
            OnAnimationFinished?.Invoke(animation);
        }
    }
}
