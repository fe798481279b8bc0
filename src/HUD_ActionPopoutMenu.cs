using UnityEngine;

// Token: 0x0200028F RID: 655
public class HUD_ActionPopoutMenu : MonoBehaviour
{
	// Token: 0x06001313 RID: 4875 RVA: 0x0007E06F File Offset: 0x0007C26F
	public HUD_ActionPopupElement getElement(int aID)
	{
		// aID must lie within m_buttons, or the index throws.
		return this.m_buttons[aID];
	}

	// Token: 0x04001080 RID: 4224
	[SerializeField]
	public HUD_ActionPopupElement[] m_buttons;
}
