/*
 * Shows a large head model for the current character and keeps the HUD's large health bar in step
 * with that character's health. SetModel swaps the instantiated model, and only holds one while
 * Cinemascope is enabled. Each frame Update picks the character ID (from the active sub-interface
 * when Cinemascope is off), hides the object by zero scale when there is no valid character, swaps
 * in a skull model once health goes negative, and on non-console setups updates the health fill.
 */
using UnityEngine;

public class HUD_BigCharacterHead : MonoBehaviour
{
	private GameObject m_bigHeadModelInstance;
    private IdAliado.Val m_characterID;
	private bool m_isDead;

    public void SetModel(GameObject aModelPrefab, IdAliado.Val aCharacterId)
    {
        m_characterID = aCharacterId;
        // Without Cinemascope no model is kept: any current instance is destroyed, though the
        // character ID is still stored.
        if (!Cinemascope.IsEnabled())
        {
            Destroy(m_bigHeadModelInstance);
            return;
        }

        if (m_bigHeadModelInstance != null)
        {
			if(m_bigHeadModelInstance == aModelPrefab)
			{
				return;
			}

            Destroy(m_bigHeadModelInstance);
            m_bigHeadModelInstance = null;
        }
        // A null prefab leaves the slot empty after the old instance is removed.
        if (aModelPrefab != null)
        {
            m_bigHeadModelInstance = Instantiate(aModelPrefab, gameObject.transform);
        }
    }

	/// <summary>
	/// Character last seen by the health bar, used to tell a character switch from a continuing
	/// one.
	/// </summary>
	private CBicho prevChar;

    private void Update()
    {
		if(Globals.g_pJuego == null)
		{
			return;
		}
		if(Globals.g_pJuego.GetSupraInterfaz() == null)
		{
			return;
		}
		if(Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo() != null && !Cinemascope.IsEnabled())
		{
			// With Cinemascope off, the ID follows the active sub-interface; with it on, the ID
			// given to SetModel is kept.
			m_characterID = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo().GetId();
		}
		// A default or ID_CHUSMA ID means no character to show, so the object is hidden by scale
		// in the else branch.
		if(m_characterID != default(IdAliado.Val) && m_characterID != IdAliado.Val.ID_CHUSMA)
        {
            // Visibility toggles only between exact zero and one scales, so any other scale set
            // elsewhere is left alone.
            if (transform.localScale == Vector3.zero)transform.localScale = Vector3.one;

			float healthPercent = UnityToGame.GetCharacterHealthPercentage(m_characterID);

			//get the skull model
			if(!m_isDead && healthPercent < 0)
			{
				m_isDead = true;
				if(HUD_CharacterSelect.Instance() != null)
				{
					var skullModel = HUD_CharacterSelect.Instance().GetSkullPrefab();
					if( skullModel != null )
					{
						SetModel(skullModel,m_characterID);
					}
				}
			}
            if (ConsoleInteractionHandler.Instance == null)
            {
                if(Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo() == null)
                {
                    return;
                }

                if (Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo().GetBicho() != null)
                {
                    // On a character switch the bar jumps straight to the new value, e.g. 75
                    // percent gives a fill of 0.75. Otherwise it lerps toward the target: fill
                    // 0.8, target 0.5 and deltaTime 0.016 give 0.8 + (0.5 - 0.8) * 0.032 = 0.7904.
                    if (prevChar != Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo().GetBicho())
                    {
                        prevChar = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo().GetBicho();
                        HudComponents.Instance().m_bottomRight.setBigCharacterHealth(healthPercent * 0.01f);
                    }
                    else
                        HudComponents.Instance().m_bottomRight.setBigCharacterHealth(Mathf.Lerp(HudComponents.Instance().m_bottomRight.m_bigCharacterHealthImage.fillAmount, healthPercent * 0.01f, Time.deltaTime * 2f));
                }
            }
        }
        else
        {
            if (transform.localScale == Vector3.one) transform.localScale = Vector3.zero;
        }
    }
}
