/*
 * Turns HUD actions into game input. Each public method sends one or more virtual keys through
 * UnityToGame, while SendHotKey passes a raw Base.KEY instead. The first instance becomes the
 * singleton returned by Instance.
 */
using UnityEngine;

public class HudOutputToGame : MonoBehaviour
{
    private static HudOutputToGame s_instance;

    private bool m_attackCoverageSet = false;

    private void Awake()
    {
        if (!s_instance)
        {
            s_instance = this;
        }
        else
        {
            // A duplicate destroys only this component and leaves its GameObject in place.
            Destroy(this);
        }
    }

    public static HudOutputToGame Instance()
    {
        return s_instance;
    }
	
	/// <summary>
	/// Each select or action method below sends one virtual key. The key, not the method name,
	/// decides what the game does.
	/// </summary>
	public void ToggleStandCrawl()
	{
		UnityToGame.SendVirtualKeyPress(TJVKey.JVK_AGACHARSE_LEVANTARSE);
	}

	public void SelectExamine()
	{
		UnityToGame.SendVirtualKeyPress(TJVKey.JVK_BOTON_EXAMINAR);
	}
	
	public void SelectAttackCoverage()
	{
		// Sends all four keys in one call, in the listed order.
		UnityToGame.SendVirtualKeyPress(new TJVKey[]
		{
			TJVKey.JVK_BOTON_SALIR, 
			TJVKey.JVK_BOTON_APUNTARVENTANA,
			TJVKey.JVK_BOTON_AP_DEPIE,
			TJVKey.JVK_BOTON_AP_ALIADO
		});
	}

	public void SelectPistol()
	{
		UnityToGame.SendVirtualKeyPress(TJVKey.JVK_BOTON_PISTOLA);
	}
	
	public void SelectRifle()
	{
		UnityToGame.SendVirtualKeyPress(TJVKey.JVK_BOTON_RIFLECORTO);
	}
	
	public void SelectCigs()
	{
		UnityToGame.SendVirtualKeyPress(TJVKey.JVK_BOTON_TABACO);
	}
	
	public void SelectGrenade()
	{
		UnityToGame.SendVirtualKeyPress(TJVKey.JVK_BOTON_GRANADA);
	}
	
	public void SelectMetalDetector()
	{
		UnityToGame.SendVirtualKeyPress(TJVKey.JVK_BOTON_ACTIVADOR);
	}

	public void SelectMineDetector()
	{
		UnityToGame.SendVirtualKeyPress(TJVKey.JVK_BOTON_DETECTOR);
	}

	public void SelectWireCutters()
	{
		UnityToGame.SendVirtualKeyPress(TJVKey.JVK_BOTON_TENAZAS);
	}

	public void SelectMine()
	{
		UnityToGame.SendVirtualKeyPress(TJVKey.JVK_BOTON_MINA);
	}

	public void SelectAntiTankMine()
	{
		UnityToGame.SendVirtualKeyPress(TJVKey.JVK_BOTON_MINACONTRACARRO);
	}
	
	public void SelectRemoteExplosives()
	{
		UnityToGame.SendVirtualKeyPress(TJVKey.JVK_BOTON_BOMBA_ACT);
	}
	public void SelectAttackPunch()
	{
		UnityToGame.SendVirtualKeyPress(TJVKey.JVK_BOTON_ATONTAR);
	}
	
	public void SelectAttackPistol()
	{
		// Sends the same key as SelectPistol.
		UnityToGame.SendVirtualKeyPress(TJVKey.JVK_BOTON_PISTOLA);
	}

	public void ExitVehicle()
	{
		UnityToGame.SendVirtualKeyPress(TJVKey.JVK_BOTON_SALIR);
	}

	public void Dive()
	{
		UnityToGame.SendVirtualKeyPress(TJVKey.JVK_BOTON_SUMERGIR);
	}
	
	public void Emerge()
	{
		UnityToGame.SendVirtualKeyPress(TJVKey.JVK_BOTON_EMERGER);
	}
	public void WaterPeak()
	{
		Debug.Log("ye boi");
		UnityToGame.SendVirtualKeyPress(TJVKey.JVK_BOTON_DESASOMAR_BUCEANDO);
	}
	
	public void StopWaterPeak()
	{
		Debug.Log("nay boi");
		UnityToGame.SendVirtualKeyPress(TJVKey.JVK_BOTON_ASOMAR_BUCEANDO);
	}
	
	public void SendHotKey(Base.KEY aKey)
	{
		// Uses SendKeyPress with a Base.KEY rather than SendVirtualKeyPress with a TJVKey.
		UnityToGame.SendKeyPress(aKey);
	}
}
