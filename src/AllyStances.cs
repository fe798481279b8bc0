/*
 * Shows a panel of four ally stance buttons and decides on each enable whether it may stay open,
 * based on the game's active sub-interface. A single Chusma selection stays unless it fails the
 * weapon check or is in FST_VENTANA_ABAJO. A multiple selection stays only if its first Chusma
 * passes that check, and any other case closes the panel. Closing or disabling gives the console
 * bottom panel back, and each button sends its TJVKey through UnityToGame.
 */
using TMPro;
using UnityEngine;

public class AllyStances : MonoBehaviour
{
	public static AllyStances Instance { get; private set; }

	// note: we're trusting this is the same order as the game sends them
	[SerializeField] private GameObject windowButton;
	[SerializeField] private GameObject[] hotkeysUnderneath;
	[SerializeField] private TextMeshProUGUI[] textMeshesForTheseHotKeys;

	/// <summary>
	/// Indexed in step with textMeshesForTheseHotKeys, so that array can hold at most four entries.
	/// </summary>
	private TJVKey[] allyJVKeys = new TJVKey[]
	{
		TJVKey.JVK_BOTON_APVEN,
		TJVKey.JVK_BOTON_AP_ARRODILLADO,
		TJVKey.JVK_BOTON_AP_TUMBADO,
		TJVKey.JVK_BOTON_AP_DEPIE
	};

	/// <summary>
	/// Console only: hides the bottom item panel and scales it to zero; with bFix false it first
	/// opens the ally multi-select.
	/// </summary>
	private void HandleConsoleBottomPanel(bool bFix)
	{
		if (ConsoleInteractionHandler.Instance != null)
		{
			if (!bFix)
				ConsoleCharacterHandler.Instance.ShowMultiSelectForAllySelection();
			ConsoleInteractionHandler.Instance.bottomItemPanel.SetActive(false);
			ConsoleInteractionHandler.Instance.bottomItemPanel.transform.localScale = Vector3.zero;
		}
	}

	private void OnEnable()
	{
		windowButton.SetActive(true);
		ToggleHotkeysBelow(false);

		// Hotkey labels are refreshed only outside console mode, matching ToggleHotkeysBelow.
		if (ConsoleInteractionHandler.Instance == null)
		{
			UpdateHotKeys();
		}

		if (Globals.g_pJuego == null)
		{
			// Deactivating here runs OnDisable at once, which shows the hotkeys and bottom panel
			// again.
			CloseThis();
			return;
		}

		if (Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo() == null)
		{
			CloseThis();
			return;
		}

		CSubInterfaz subUI = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo();

		#region Chusma Selected

		if (subUI.GetType() == typeof(CSubInterfazChusma))
		{
			HandleConsoleBottomPanel(false);
			// Returns even when the panel stays open, so the multiple-selection checks below never
			// run for a single Chusma.
			if (!DoesBichoHaveAWeapon(subUI.GetBicho()) || subUI.GetBicho().GetEstadoFisico() == CBicho.TEstadoFisico.FST_VENTANA_ABAJO)
			{
				CloseThis();
			}
			return;
		}

		#endregion

		#region Backpack Selected

		if (subUI.GetType() == typeof(CSubInterfazMochila))
		{
			CloseThis();
			return;
		}

		#endregion

		#region Multiple Selected

		bool hasChusma = false;
		bool chusmaHasWeapon = false;

		if (subUI.GetType() == typeof(CSubInterfazMultiple))
		{
			CLinkedListPtr<CBicho> LBichoSel = ((CSubInterfazMultiple)subUI).GetListaBichosSeleccionados();
			// The loop stops at the first Chusma, so only that one's check decides; later Chusma
			// in the list are not looked at.
			for (m_CBicho_Iter.Set(LBichoSel); !m_CBicho_Iter.IsAtEnd; m_CBicho_Iter++)
			{
				CBicho Pl = m_CBicho_Iter;
				if (Pl.GetTipoBicho() == TipoBicho.TPB_CHUSMA)
				{
					hasChusma = true;
					chusmaHasWeapon = DoesBichoHaveAWeapon(Pl);
					break;
				}
			}
			m_CBicho_Iter.End();
		}

		if (!hasChusma)
		{
			CloseThis();
		}
		else
		{
			// With a Chusma in a multiple selection the window button is hidden, leaving only
			// kneel, prone and stand.
			HandleConsoleBottomPanel(true);
			windowButton.SetActive(false);

			if (!chusmaHasWeapon)
			{
				CloseThis();
			}
		}

		#endregion
	}

	private void CloseThis()
	{
		if (ConsoleInteractionHandler.Instance != null)
		{
			ConsoleInteractionHandler.Instance.bottomItemPanel.SetActive(true);
			ConsoleInteractionHandler.Instance.bottomItemPanel.transform.localScale = Vector3.one;
		}
		gameObject.SetActive(false);
	}

	private void ToggleHotkeysBelow(bool aState)
	{
		if (ConsoleInteractionHandler.Instance != null)
		{
			return;
		}

		for (int i = 0; i < hotkeysUnderneath.Length; i++)
		{
			hotkeysUnderneath[i].SetActive(aState);
		}
	}

	private void UpdateHotKeys()
	{
		for (int i = 0; i < textMeshesForTheseHotKeys.Length; i++)
		{
			string keyName = KeyBindInfo.GetKeyNameByJvkey(allyJVKeys[i]);
			textMeshesForTheseHotKeys[i].text = keyName;
		}
	}

	private bool DoesBichoHaveAWeapon(CBicho bicho)
	{
		TInfoAliado infoAlly = bicho.GetInfoAliado();
		// A null TInfoAliado counts as failing; otherwise bit 0x100000 of FlagsGenerales must be
		// set.
		return infoAlly != null && infoAlly.FlagsGenerales.IsSet(0x100000u);
	}

	private void OnDisable()
	{
		if (ConsoleInteractionHandler.Instance != null)
		{
			if (ConsoleCharacterHandler.Instance != null)
			{
				ConsoleCharacterHandler.Instance.dockedWheel.transform.localScale = Vector3.one;
			}

			ConsoleInteractionHandler.Instance.bottomItemPanel.SetActive(true);
			ConsoleInteractionHandler.Instance.bottomItemPanel.transform.localScale = Vector3.one;
		}
		ToggleHotkeysBelow(true);
	}

	/// <summary>
	/// Shared by every OnEnable pass: Set starts it on a list and End is called after the loop.
	/// </summary>
	private CLinkedListPtrIterator<CBicho> m_CBicho_Iter = new CLinkedListPtrIterator<CBicho>();

	private void Awake()
	{
		// The last instance to wake is kept, and it is never cleared.
		Instance = this;
	}

	public void OnPressWindow()
	{
		UnityToGame.SendVirtualKeyPress(TJVKey.JVK_BOTON_APVEN);
	}

	public void OnPressKneel()
	{
		UnityToGame.SendVirtualKeyPress(TJVKey.JVK_BOTON_AP_ARRODILLADO);
	}

	public void OnPressProne()
	{
		UnityToGame.SendVirtualKeyPress(TJVKey.JVK_BOTON_AP_TUMBADO);
	}

	public void OnPressStand()
	{
		UnityToGame.SendVirtualKeyPress(TJVKey.JVK_BOTON_AP_DEPIE);
	}
}
