using DG.Tweening;
using UnityEngine;

namespace SynoMex
{
    /// <summary>
    /// On the reward effect prefabs (P_GetReward_Coin, P_GetReward_Diamond). Forms keep three of
    /// each and pick one whose particles are not playing, so an effect is reused: Play shows it,
    /// starts its particles and flies it to the target, then stops the particles and hides it.
    /// </summary>
    public class ParMove : MonoBehaviour
    {
        [SerializeField]
        private float m_Duration = 0.8f;

        public void Play(RectTransform target)
        {
            gameObject.SetActive(true);
            ParticleSystem particle = GetComponent<ParticleSystem>();
            if (particle != null)
            {
                particle.Play();
            }

            DOTween.Kill(transform);
            if (target == null)
            {
                Finish();
                return;
            }

            transform.DOMove(target.position, m_Duration).SetEase(Ease.InQuad).OnComplete(Finish);
        }

        private void Finish()
        {
            ParticleSystem particle = GetComponent<ParticleSystem>();
            if (particle != null)
            {
                particle.Stop();
            }

            gameObject.SetActive(false);
        }
    }
}
