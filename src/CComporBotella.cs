/*
 * Runs a throwable bottle object. When thrown, it pulls its object out of the world lists and sets
 * a flight timer from the throw distance. Run counts that timer down and puts the object back,
 * visible, when it reaches zero. A narcotize message switches its animation sequence and its type,
 * and that type then selects the grid graphic and the tooltip. Serialise stores the tooltip
 * handles and the timer, and PostCarga re-applies the sprite's depth-test cursor mode after a
 * load.
 */
using System;
using Tayx.Graphy;
using UnityEngine;

public class CComporBotella : CCompor
{
	// Secuencias ------------------------------------------------------------------------------
	private const string SEC_NORMAL = "BASE";
	private const string SEC_NARCOTIZADA = "NARCOTIZADA";

	private const float VEL_BOTELLA = 30f;

	private uint m_iHTipBotellaNormal;
	private uint m_iHTipBotellaNarcotizada;

	private int m_iTimerBotella;

	public CComporBotella() { }

	public override int Init(CMsb pMsb)
	{
		// End runs before BorraVars, so calling Init on a live component first releases its
		// current state and then resets its fields.
		End();
		BorraVars();
		return base.Init(pMsb);
	}

	public override void End()
	{
		if (IsOk())
		{
			LiberaVars();
			base.End();
		}
	}

	public override void RecibeMensaje(int iMensaje, System.Object objParam)
	{
		TMensaje msgId = (TMensaje)iMensaje;
		switch (msgId)
		{
			case TMensaje.MSG_TE_LANZO:
				Globals.g_pMundo.SacaBichoDeListas(m_pBicho, 5u, true);

				TMsgTeLanzo teLanzo = (TMsgTeLanzo)objParam;
				TDescriptorPosicion desc = new TDescriptorPosicion( teLanzo.DescPosLanzamiento );
				CBicho pBichoLanzador = teLanzo.pBichoLanzador;

				// Si el descriptor que recibimos es de cuando estabamos dentro, calculamos de aquella manera y en el otro caso saliendo
				if (m_pBicho.m_nEscenario == pBichoLanzador.m_nEscenario)
				{
					// The timer is in ticks and the cast truncates it: a distance of 90 gives 90 /
					// 30 = 3 ticks.
					m_iTimerBotella = (int)(GlobalMembers.DistVector(pBichoLanzador.GetPos(), desc.Posicion) / VEL_BOTELLA);
				}
				else
				{
					// When the thrower is in another scenario, the distance is measured from the
					// partner of the window the thrower is leaning out of.
					TInfoVentana pInfoVentana = (TInfoVentana)pBichoLanzador.GetBichoVentanaAsomado().GetInfoEspecial();
					m_iTimerBotella = (int)(GlobalMembers.DistVector(pInfoVentana.GetHermano().GetPos(), desc.Posicion) / VEL_BOTELLA);
				}

				// A distance under 30 truncates to 0, which Run treats as idle, so the bottle
				// would never return to the lists. Clamping to 1 brings it back on the next Run.
				if (m_iTimerBotella == 0)
				{
					m_iTimerBotella = 1;
				}
				break;

			case TMensaje.MSG_TE_HE_NARCOTIZADO:
				m_pBicho.GetAnimador2d().SetSecuencia(SEC_NARCOTIZADA, 0);
				m_pBicho.SetTipoBicho(TipoBicho.TPB_BOTELLA_NARCOTIZADA, null);
				break;
		}
	}

	public override int Attach(CBicho pBicho)
	{
		int iOk = base.Attach(pBicho);

		if (iOk == 0)
		{
			// Tipo de bicho y propiedades
			m_pBicho.SetTipoBicho(TipoBicho.TPB_BOTELLA, null);
			m_pBicho.GetFlagsCogible().Set(CBicho.TFlagsCoger.FC_BOTELLA);
			m_pBicho.GetFlagsCursor().Set(4096u);
			m_pBicho.GetFlagsVisibilidad().Set(38);

			// Secuencia por defecto
			m_pBicho.GetAnimador2d().SetSecuencia(SEC_NORMAL, 0);
		}

		// Sacamos el ToolTip oportuno
		m_iHTipBotellaNormal = Base.STR2FLI('T','B','O','T');
		m_iHTipBotellaNarcotizada = Base.STR2FLI('T','B','O','T');

		// Activamos el depth test
		MoveToBackground();

		return iOk;
	}

	public override void Detach()
	{
		m_pBicho = null;
	}

	public override void Run()
	{
		// Zero means no flight is pending. The tick that reaches zero undoes the removal done on
		// MSG_TE_LANZO.
		if (m_iTimerBotella != 0)
		{
			// Actualizamos el timer
			m_iTimerBotella -= 1;
			if (m_iTimerBotella == 0)
			{
				m_pBicho.SetPintable(true);
				Globals.g_pMundo.MeteBichoEnListas(m_pBicho, 5u, true);
			}
		}
	}

	public override void GetGfxBichoEnCuadricula(ref string pszGfx)
	{
		// This type is set by MSG_TE_HE_NARCOTIZADO.
		if (m_pBicho.GetTipoBicho() == TipoBicho.TPB_BOTELLA_NARCOTIZADA)
		{
			pszGfx = "CBotellaNarcotizada";
			return;
		}

		pszGfx = "CBotella";
	}

	public override string GetToolTip()
	{
		string pszRes = null;

		if (m_pBicho.GetTipoBicho() == TipoBicho.TPB_BOTELLA_NARCOTIZADA)
		{
			pszRes = Globals.g_pGestorStrGlobal.FindString(m_iHTipBotellaNarcotizada, false);
		}
		else
		{
			pszRes = Globals.g_pGestorStrGlobal.FindString(m_iHTipBotellaNormal, false);
		}

		return pszRes;
	}

	public void BorraVars()
	{
		m_iHTipBotellaNormal = 0;
		m_iHTipBotellaNarcotizada = 0;
		m_iTimerBotella = 0;
	}

	public void LiberaVars() { }

	public override int Serialise(ISavRW _pRW)
	{
		// Init previo a cargarnos
		if (_pRW.IsReading())
		{
			// Fields are reset before reading, and own fields are read or written only when the
			// base is OK. The order of the three savType calls must match between saving and
			// loading.
			BorraVars();
		}

		base.Serialise(_pRW);

		if (IsOk())
		{
			// variables propias
			m_iHTipBotellaNormal = _pRW.savType(m_iHTipBotellaNormal);
			m_iHTipBotellaNarcotizada = _pRW.savType(m_iHTipBotellaNarcotizada);
			m_iTimerBotella = _pRW.savType(m_iTimerBotella);
		}

		// Ok
		return 0;
	}

	public override void PostCarga()
	{
		MoveToBackground();
	}

	private void MoveToBackground()
	{
		CAnm2D anim = m_pBicho.GetAnimador2d();

		// A missing animator or sprite makes this call do nothing.
		if (anim != null)
		{
			SpriteInstance spr = anim.GetSpriteInstance();

			if (spr != null)
			{
				spr.ChangeCursorMode(SpriteInstance.CursorMode.DroppedObject_DepthTest);
			}
		}
	}
}
