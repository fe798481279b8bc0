/*
 * Demo scene driver: it starts each ParticleConstant child once and, if there are ParticleOnce
 * children, plays them one at a time in order, waiting 3, 4 or 5 whole seconds before each, since
 * the integer Random.Range excludes its maximum. Escape loads scene 0.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ParticleDemoManager : MonoBehaviour
{
    private ParticleOnce[]	vEffects;
    private int				vEffectIndex  = 0;
    private int				vEffectCount  = 0;

    // Use this for initialization
    private void Start()
    {
        vEffects = GetComponentsInChildren<ParticleOnce>();
        vEffectCount = vEffects.Length;
        foreach (ParticleConstant bItem in GetComponentsInChildren<ParticleConstant>())
        {
            bItem.Play();
        }
        if (vEffectCount > 0)
        {
            StartCoroutine(Countdown());
        }
    }

    private IEnumerator Countdown()
    {
        yield return new WaitForSeconds(Random.Range(3, 6));
        vEffects[vEffectIndex].Play();
        // Wraps to 0 after the last effect; with two effects the order is 0, 1, 0, 1.
        vEffectIndex++;
        if (vEffectIndex == vEffectCount)
        {
            vEffectIndex = 0;
        }
        // Each pass starts a fresh coroutine instead of looping.
        StartCoroutine(Countdown());
    }

    // Update is called once per frame
    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            SceneManager.LoadScene(0);
        }
    }
}
