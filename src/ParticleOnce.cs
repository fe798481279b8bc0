/*
 * One-shot particle effect that plays and stops all its child systems together and removes itself
 * once its particles are gone or a time limit passes.
 */
using System.Collections;
using UnityEngine;

public class ParticleOnce : ParticleFunctionality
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
        // No live particles means immediate destruction; otherwise emission stops and
        // SelfDestructCoroutine polls.
        if (GetParticleCount() == 0)
        {
            Destroy(gameObject);
        }
        else
        {
            ParticleRef[] tList = GetEffectsList();
            for (int i = 0; i < tList.Length; i++)
            {
                tList[i].System.Stop(true, ParticleSystemStopBehavior.StopEmitting);
            }
            StartCoroutine(SelfDestructCoroutine(aTime));
        }
    }

    private IEnumerator SelfDestructCoroutine(float aTime)
    {
        // Polls every 0.1 s until particles run out or aTime is used up. Example: aTime 0.25
        // allows up to three waits, about 0.3 s; aTime 0 or less destroys at once.
        while ((aTime > 0) && GetParticleCount() > 0)
        {
            yield return new WaitForSeconds(0.1f);
            aTime -= 0.1f;
        }
        Destroy(gameObject);
    }

    public void DelayedSelfDestruct(float aTime)
    {
        StartCoroutine(DelayedSelfDestructCoroutine(aTime));
    }

    private IEnumerator DelayedSelfDestructCoroutine(float aTime)
    {
        // Waits aTime, then polls with the same aTime, so destruction comes between aTime and
        // about twice aTime later; emission is not stopped here.
        yield return new WaitForSeconds(aTime);
        yield return SelfDestructCoroutine(aTime);
    }
}
