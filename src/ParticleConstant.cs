/*
 * Particle effect that plays, stops and queries all its child particle systems together; Play
 * ignores Strength. SelfDestruct destroys the object at once when no playing system has live
 * particles; otherwise it stops emission, letting current particles finish, and destroys the
 * object after aTime seconds.
 */
using System.Collections;
using UnityEngine;

public class ParticleConstant : ParticleFunctionality
{
    public override void Play(float Strength = 1f)
    {
        ParticleRef[] tList = GetEffectsList();
        for (int i = 0; i < tList.Length; i++)
        {
            tList[i].System.Play();
        }
    }

    public override void Stop()
    {
        ParticleRef[] tList = GetEffectsList();
        for (int i = 0; i < tList.Length; i++)
        {
            tList[i].System.Stop();
        }
    }

    public override bool IsPlaying()
    {
        ParticleRef[] tList = GetEffectsList();
        for (int i = 0; i < tList.Length; i++)
        {
            if (tList[i].System.isPlaying)
            {
                return true;
            }
        }
        return false;
    }

    public override void SelfDestruct(float aTime)
    {
        int tTotalParticles = 0;
        foreach (ParticleRef bItem in GetEffectsList())
        {
            if (bItem.System.isPlaying)
            {
                tTotalParticles += bItem.System.particleCount;
            }
        }
        if (tTotalParticles == 0)
        {
            Destroy(gameObject);
        }
        else
        {
            foreach (ParticleRef bRef in GetEffectsList())
            {
                bRef.System.Stop(true, ParticleSystemStopBehavior.StopEmitting);
            }
            StartCoroutine(DelayedSelfDestruct(aTime));
        }
    }

    private IEnumerator DelayedSelfDestruct(float aTime)
    {
        // A zero aTime is replaced by 0.1 seconds.
        yield return new WaitForSeconds(aTime == 0 ? 0.1f : aTime);
        Destroy(gameObject);
    }
}
